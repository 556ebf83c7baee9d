// Stand-in for the engine's scenes and resources: builds each level (0 preloader, 1 main menu,
// 2 desert, 3 green) and the resources the game loads, out of the game's own classes. Blank
// textures and silent clips stand for the art and the sounds.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandInPlayer
{
	static class Levels
	{
		static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

		public static void Register()
		{
			Engine.levelExists = n => n >= 0 && n <= 3;
			Engine.levelBuilder = Build;
			Engine.resourceLoader = Resource;
		}

		static bool Build(int level)
		{
			if (level == 0) Preloader();
			else if (level == 1) MainMenu();
			else if (level == 2 || level == 3) InGame(level == 3);
			else return false;
			return true;
		}

		static Object Resource(string path)
		{
			// A "Cars/" path whose rest is not a whole number throws here, whereas Unity's
			// Resources.Load gives null for a path it cannot find.
			if (path.StartsWith("Cars/")) return Cars.Prefab(int.Parse(path.Substring(5)));
			if (path == "DesertLevel" || path == "GreenLevel") return Road.LevelPrefab(path);
			if (path == "Sounds/crash3") return Clip("crash3", 1f);
			if (path.StartsWith("Helpscreens/")) return Tex(path, 480, 320);
			return null;
		}

		// ---- art and helpers ----

		/// <summary>A blank texture of that name and size; the same name gives the same texture.</summary>
		public static Texture2D Tex(string name, int width, int height)
		{
			Texture2D t;
			// A later call with a name that is already cached returns the first texture and
			// ignores the width and height it is given.
			if (!textures.TryGetValue(name, out t))
			{
				t = new Texture2D(width, height);
				t.name = name;
				textures[name] = t;
			}
			return t;
		}

		public static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }

		public static GameObject Obj(string name, Vector3 position, Transform parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.position = position;
			return go;
		}

		public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
		{
			BoxCollider b = go.AddComponent<BoxCollider>();
			b.size = size;
			b.isTrigger = trigger;
			return b;
		}

		public static Renderer Rend(GameObject go, int materialCount)
		{
			Renderer r = go.AddComponent<Renderer>();
			r.sharedMaterials = new Material[materialCount];
			for (int i = 0; i < materialCount; i++) { r.sharedMaterials[i] = new Material(); r.sharedMaterials[i].name = go.name; }
			return r;
		}

		public static AudioSource Sound(GameObject go, string clip, float length)
		{
			AudioSource a = go.AddComponent<AudioSource>();
			a.clip = Clip(clip, length);
			a.playOnAwake = false;
			return a;
		}

		static GUITexture GUITex(string name, Texture texture, Rect inset, Color color)
		{
			GUITexture g = new GameObject(name).AddComponent<GUITexture>();
			g.texture = texture;
			g.pixelInset = inset;
			g.color = color;
			return g;
		}

		/// <summary>The default skin with the custom styles the game names.</summary>
		static GUISkin Skin()
		{
			GUISkin s = new GUISkin();
			s.name = "skin";
			s.customStyles = new[] { new GUIStyle("labelRight", TextAnchor.UpperRight), new GUIStyle("labelCentered", TextAnchor.MiddleCenter) };
			return s;
		}

		static Camera MainCamera(Vector3 position)
		{
			GameObject cam = Obj("Main Camera", position, null);
			cam.tag = "MainCamera";
			return cam.AddComponent<Camera>();
		}

		/// <summary>Every level starts with APIFunctions (a later copy removes itself) and its
		/// performance check on the same object, then the level's Fade.</summary>
		static void Common()
		{
			GameObject api = new GameObject("APIFunctions");
			APIFunctions f = api.AddComponent<APIFunctions>();
			string data = Path.Combine(AppContext.BaseDirectory, "Data");
			f.tAss = new TextAsset(File.ReadAllText(Path.Combine(data, "EN.xml")));
			f.fontDesc = new TextAsset(File.ReadAllText(Path.Combine(data, "font-latin1.fnt")));
			f.fTexture = Tex("font-latin1_0", 256, 128);
			api.AddComponent<StaticPerformanceOptimization>().shaderDetectFragmentPrograms = new Shader();
			new GameObject("Fade").AddComponent<Fade>();
		}

		// ---- the levels ----

		static void Preloader()
		{
			Common();
			MainCamera(Vector3.zero);
			Preloader p = new GameObject("Preloader").AddComponent<Preloader>();
			p.raceCarImage = Tex("race car", 64, 32);
			p.emptyStyle = new GUIStyle("empty", TextAnchor.MiddleCenter);
			p.fadeTexture = GUITex("Fade texture", Tex("white", 8, 8), new Rect(-400, -300, 800, 600), new Color(1, 1, 1, 0));
			p.brandingTexture = GUITex("Branding", null, new Rect(), new Color(0.5f, 0.5f, 0.5f, 0));
		}

		static void MainMenu()
		{
			Common();
			Camera cam = MainCamera(new Vector3(0, 1.5f, -6));
			GameObject floor = Obj("Garage stand floor", new Vector3(0, -0.5f, 0), null);
			Box(floor, new Vector3(8, 1, 8), false);
			Transform stand = Obj("Garage stand", new Vector3(0, 0.5f, 0), null).transform;

			GUISkin skin = Skin();
			GUIStyle customButton = new GUIStyle("customButton", TextAnchor.MiddleLeft);
			GameObject menu = new GameObject("MainMenu");
			GUITexture black = menu.AddComponent<GUITexture>();
			black.texture = Tex("black", 8, 8);
			black.pixelInset = new Rect(-400, -300, 800, 600);
			black.color = new Color(0, 0, 0, 0);
			Sound(menu, "garage", 1.5f);

			MainMenuGUI m = menu.AddComponent<MainMenuGUI>();
			m.skin = skin;
			m.customButton = customButton;
			m.CDLogo = Tex("game logo", 400, 110);
			m.menuButtons = Tex("menu buttons", 290, 300);
			m.changeCarButton = Tex("change car", 150, 120);
			m.creditsField = Tex("credits field", 200, 40);
			m.branding = Tex("branding", 200, 30);
			m.levelDesertSelected = Tex("desert level", 242, 101);
			m.levelGreenSelected = Tex("green level", 242, 101);
			m.crashdriveCredit = Tex("credit", 32, 32);
			m.completedImage = Tex("completed", 40, 30);
			m.trophyImage = Tex("trophy", 60, 40);
			m.trophyLockedImage = Tex("trophy locked", 60, 40);
			m.gameVersion = 1.2f;
			GameObject desert = Obj("Desert background", new Vector3(0, 0, 20), null);
			GameObject green = Obj("Green background", new Vector3(0, 0, 20), null);
			Rend(desert, 1);
			Rend(green, 1);
			green.active = false;
			m.levelBackGrounds = new[] { desert, green };

			Garage g = menu.AddComponent<Garage>();
			g.skin = skin;
			g.customButton = customButton;
			g.customButtonCentered = new GUIStyle("customButtonCentered", TextAnchor.MiddleCenter);
			g.carGarageParent = stand;
			g.garageBG = Tex("garage", 640, 420);
			g.bar_empty = Tex("bar empty", 184, 20);
			g.bar_filled = Tex("bar filled", 34, 10);
			g.lockImage = Tex("lock", 40, 40);
			g.greyPixel = Tex("grey", 8, 8);
			g.CarFOVList = new[] { 40, 42, 44, 46, 48, 50, 52 };
			g.CarRotationList = new[] { 12, 12, 13, 13, 14, 14, 15 };
			g.carTextures = new Texture2D[52];
			g.carInfo = new CarInfo[52];
			for (int n = 0; n <= 51; n++)
			{
				g.carTextures[n] = Tex("car " + n, 107, 58);
				g.carInfo[n] = Cars.Info(n, g.GetCarType(n));
			}
			cam.transform.LookAt(stand.position);
		}

		static void InGame(bool green)
		{
			Common();
			MainCamera(new Vector3(0, 5, -12)).gameObject.AddComponent<SmoothFollow>();
			GUISkin skin = Skin();

			GameSetup setup = new GameObject("GameSetup").AddComponent<GameSetup>();
			setup.skin = skin;
			setup.thisLevelsWheelSlipPrefab = Engine.BuildPrefab(() => WheelSlip()).transform;
			new GameObject("Scoreboard").AddComponent<Scoreboard>().skin = skin;

			GameObject events = new GameObject("Events");
			events.AddComponent<NetworkView>();
			Sound(events, "challenge start", 2f);
			Events e = events.AddComponent<Events>();
			e.skin = skin;
			e.endGameSound = Clip("end game", 2f);

			GameMenu menu = new GameObject("GameMenu").AddComponent<GameMenu>();
			menu.skin = skin;
			menu.blackPix = Tex("black", 8, 8);
			menu.creditsField = Tex("credits field", 200, 40);
			menu.boostButton = Tex("boost button", 64, 64);
			menu.brakeButton = Tex("brake button", 64, 64);
			menu.customButton = new GUIStyle("customButton", TextAnchor.MiddleLeft);
			menu.nullStyle = new GUIStyle();

			GameObject fps = new GameObject("FPSCounter");
			fps.AddComponent<GUIText>();
			fps.AddComponent<FPSCounter>().FPSPixel = Tex("fps pixel", 1, 1);
			GUITex("BoostGUI", Tex("boost bar", 75, 10), new Rect(-392, -262, 75, 10), new Color(0.5f, 0.5f, 0.5f, 0.5f));
			GUITex("Speedmeter", Tex("speedometer needle", 8, 64), new Rect(-90, -290, 8, 64), new Color(0.5f, 0.5f, 0.5f, 0.5f)).gameObject.AddComponent<Speedmeter>();
			new GameObject("LoadLevelPrefab").AddComponent<LoadLevelPrefab>().isGreenLevel = green;
			Road.Build();
		}

		/// <summary>The skid particles a sliding wheel leaves; they remove themselves.</summary>
		static GameObject WheelSlip()
		{
			GameObject slip = new GameObject("WheelSlip");
			slip.AddComponent<ParticleEmitter>();
			slip.AddComponent<ParticleAnimator>().autodestruct = true;
			return slip;
		}
	}
}
