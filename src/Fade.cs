using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the alpha of a GUITexture. use points at the instance in the running level.
/// </summary>
public class Fade : MonoBehaviour {
	public static Fade use;

	void Awake () {
		use = this;
	}

	/// <summary>
	/// Eases the texture's alpha from start to end over the given seconds, a step each frame.
	/// </summary>
	public IEnumerator Alpha (GUITexture guiTexture, float start, float end, float seconds, EaseType easeType) {
		float t = 0f;
		while (t < 1f) {
			t = seconds > 0f ? Mathf.Clamp01(t + Time.deltaTime / seconds) : 1f;
			Color c = guiTexture.color;
			c.a = Mathf.Lerp(start, end, Ease(t, easeType));
			guiTexture.color = c;
			yield return 0;
		}
	}

	/// <summary>
	/// In starts slow, Out ends slow, InOut does both, None is linear.
	/// </summary>
	static float Ease (float t, EaseType easeType) {
		if (easeType == EaseType.In) return t * t;
		if (easeType == EaseType.Out) return 1f - (1f - t) * (1f - t);
		if (easeType == EaseType.InOut) return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		return t;
	}
}
