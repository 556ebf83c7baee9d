// Stand-in for the game engine's API: cameras, renderers, materials, textures, text and GUI
// elements, particles, terrain and audio. Nothing is rendered; values are kept to be read.
using System.Globalization;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					// Any Camera on an object tagged MainCamera is returned, whether enabled or
					// not; the engine's Camera.main gives only an enabled one.
					if (c) return c;
				}
				return null;
			}
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();

		public Material() {}
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
			if (propertyName == "_Color") color = value;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>The materials as set on the object, shared with its copies.</summary>
		public Material[] sharedMaterials = new Material[] { new Material() };
		bool instanced;

		/// <summary>Like the engine, the first use gives this renderer its own copies of its materials.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					instanced = true;
					Material[] own = new Material[sharedMaterials.Length];
					for (int i = 0; i < own.Length; i++) own[i] = new Material(sharedMaterials[i]);
					sharedMaterials = own;
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; instanced = true; }
		}
		public Material material { get { return materials[0]; } set { materials[0] = value; } }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always true in this stub; the engine reports whether the shader can run on the graphics
		/// hardware in use.
		/// </summary>
		public bool isSupported { get { return true; } }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public class GUIElement : Behaviour {}

	public class GUIText : GUIElement
	{
		public string text = string.Empty;
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	/// <summary>With autodestruct, removes its object once its particles are gone; none are drawn, so at once.</summary>
	public class ParticleAnimator : Component
	{
		public bool autodestruct;
	}

	public class Terrain : Behaviour
	{
		public float heightmapPixelError = 5f;
		public float treeDistance = 2000f;
		public float treeBillboardDistance = 50f;
		public float detailObjectDistance = 80f;
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		float playingUntil = -1f;

		internal void PlayOnAwake() { if (playOnAwake && clip) Play(); }

		public void Play()
		{
			if (!clip) return;
			playingUntil = loop ? float.MaxValue : Time.time + clip.length / Mathf.Max(pitch, 0.01f);
			Played(clip, volume);
		}

		public void Stop() { playingUntil = -1f; }

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (oneShot) Played(oneShot, volume * volumeScale);
		}
		public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }

		public bool isPlaying { get { return Time.time < playingUntil; } }

		void Played(AudioClip c, float v)
		{
			// No sound is made. Each play prints a line with the volume scaled by the listener's,
			// so a source at 0.8 with AudioListener.volume 0.5 prints volume 0.4.
			Engine.Print("sound " + c.name + " volume " + R(v * AudioListener.volume) + " pitch " + R(pitch));
		}

		static string R(float v) { return System.Math.Round(v, 2).ToString(CultureInfo.InvariantCulture); }
	}
}
