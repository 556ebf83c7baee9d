/*
 * Plays free roam to check the level: spawning, driving, steering, boosting, crashes, resets, the
 * in-game menu, the HUD, quality tuning, the slow-card check and the moving scenery. Each test
 * scripts input and waits through Play.Run and Play.More, then reads live objects such as Car.SP,
 * Camera.main and GUI textures, or the printed output and saved PlayerPrefs. Play.FreeRoam is the
 * common script prefix that enters the level, so most tests start from the same spawn. Several
 * tests set rigidbody velocities directly to put the car in a state that driving alone would not
 * reach quickly.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// LerpAngle with t = 1 returns 0 plus the shortest signed turn to y, so an eulerAngles.y of
	/// 350 gives -10 and turns to the left read as negative.
	/// </summary>
	static float Yaw(Transform t) { return Mathf.LerpAngle(0, t.eulerAngles.y, 1); }

	[Fact]
	public void PlayStartsFrozenBehindTheHelpWithTheChosenCarAtASpawnPoint()
	{
		// Only cars 0 and 3 are unlocked and car 3 is chosen, so the spawned car must be "Car
		// 3(Clone)".
		string prefs = Play.Prefs(Play.Today, 0, "string unlockedcars 0#3\nint carInt 3\n");
		string output = Play.Run("wait 4\nclick play\nclick freeroam\nwait 0.2\nscreen\nwait 1\nscreen\n", prefs);
		Assert.Contains("[Helpscreens/freeroahelp]", Play.LastScreen(output));
		string frozen = output.Substring(output.IndexOf("screen at"), 15);
		// The first 15 characters from "screen at" appear exactly twice, so the dump taken after
		// "wait 1" repeats the first one's header: time did not move while the help was shown.
		Assert.Equal(2, output.Split(frozen).Length - 1);
		Vector3 spawn = Car.SP.transform.position;
		Assert.Equal("Car 3(Clone)", Car.SP.name);
		// Spawn points sit on the lanes x = -4, 0 or 4 at z = 0.
		Assert.Contains(spawn.x, new[] { -4f, 0f, 4f });
		Assert.Equal(0f, spawn.z, 2);

		output = Play.More("click start playing\nhold Vertical 1\nwait 4\nscreen\n");
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("Helpscreens", Play.LastScreen(output));
		Assert.DoesNotContain("\"Event: \"", output);
		Transform car = Car.SP.transform, cam = Camera.main.transform;
		Assert.True(car.position.z > 20f);
		// The camera trails the car by 3 to 12 units along z.
		Assert.InRange(car.position.z - cam.position.z, 3f, 12f);
		// The needle angle is speed / 50 * 210, so 25 units per second gives 105 degrees, printed
		// with one optional decimal in invariant culture.
		float needle = Car.SP.rigidbody.velocity.magnitude / 50f * 210f;
		Assert.Contains("guitexture Speedmeter [speedometer needle] inset (-90,-290,8,64) color #80808080 angle " + needle.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture), output);
	}

	[Fact]
	public void TheCarDrivesSteersBoostsHonksAndSwitchesCamera()
	{
		Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 5\n");
		Car car = Car.SP;
		float speed = car.rigidbody.velocity.magnitude, pitch = car.audio.pitch;
		Assert.True(speed > 15f, "speed " + speed);
		// Engine pitch rises more than 0.3 above its minimum at speed.
		Assert.True(pitch > car.minEnginePitch + 0.3f);

		Play.More("hold Horizontal 1\nwait 0.5\n");
		Assert.True(Yaw(car.transform) > 3f);
		// The front-left wheel is turned at least 5 degrees further than the car body, showing the
		// steered wheels turn on their own.
		Assert.True(Yaw(car.transform.Find("Wheel FrontLeft")) - Yaw(car.transform) > 5f);
		Play.More("wait 1.5\nrelease Horizontal\nhold Vertical -1\nwait 2\n");
		Assert.True(car.rigidbody.velocity.magnitude < speed - 5f);

		GUITexture bar = GameObject.Find("BoostGUI").GetComponent<GUITexture>();
		float full = bar.pixelInset.width;
		Play.More("hold Vertical 1\nhold SpeedBoost 1\nwait 1\n");
		Assert.True(car.boostParticleEmitter.emit);
		// Holding the boost for one second shrinks the bar by more than 10 pixels; two seconds
		// after release it has grown again.
		Assert.True(bar.pixelInset.width < full - 10f);
		float empty = bar.pixelInset.width;
		// Fire2 sounds the horn and key c switches the camera to one parented to the car.
		string output = Play.More("release SpeedBoost\nwait 2\nhold Fire2 1\nwait 0.1\nrelease Fire2\nkey c\nwait 20\nscreen\n");
		Assert.False(car.boostParticleEmitter.emit);
		Assert.True(bar.pixelInset.width > empty);
		Assert.Contains("sound horn", output);
		Assert.Equal(car.transform, Camera.main.transform.parent);
		// Boosting before twenty seconds keeps the spacebar hint from ever appearing.
		Assert.DoesNotContain("spacebar", output);
	}

	[Fact]
	public void WithoutABoostTheSpacebarHintShowsAfterTwentySeconds()
	{
		string output = Play.Run(Play.FreeRoam + "wait 19\nscreen\nwait 1.5\nscreen\n");
		// Nothing before the 1.5-second wait may mention the spacebar, so the hint appears between
		// 19 and 20.5 seconds.
		Assert.DoesNotContain("spacebar", output.Substring(0, output.LastIndexOf("> wait 1.5")));
		Assert.Contains("\"Press the spacebar for a speedboost!\"", Play.LastScreen(output));
	}

	[Fact]
	public void HittingTheWallPlaysTheCrashLouderForHarderHits()
	{
		string output = Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 40\n");
		Assert.True(Car.SP.transform.position.z > 880f, "z " + Car.SP.transform.position.z);
		// The first crash sound after "[3" in the output is taken as the hard hit into the wall at
		// full speed.
		string hard = output.Substring(output.IndexOf("sound crash3", output.IndexOf("[3")));
		output = Play.More("hold Vertical -1\nwait 1.2\nhold Vertical 1\nwait 3\n");
		// Reads the number after "sound crash3 volume ", which is 20 characters long, up to the
		// next space: "sound crash3 volume 0.45 ..." gives 0.45.
		float Volume(string s) { string v = s.Substring(s.IndexOf("sound crash3 volume ") + 20); return float.Parse(v.Substring(0, v.IndexOf(' ')), System.Globalization.CultureInfo.InvariantCulture); }
		Assert.True(Volume(hard) >= 1f, hard);
		// The second hit comes after reversing for 1.2 seconds, so it is gentler and its first
		// crash sound must be quieter than 0.6.
		Assert.True(Volume(output) < 0.6f, output);
	}

	[Fact]
	public void TheCarResetsOnKeyAtMostEveryTwoSecondsAndWhenItLeavesTheLevel()
	{
		Play.Run(Play.FreeRoam + "wait 1\n");
		Transform car = Car.SP.transform;
		float y = car.position.y;
		Play.More("key r\n");
		// A reset lifts the car 2 to 2.6 above its resting height; a second press half a second
		// later does nothing, and one after three more seconds works again.
		Assert.InRange(car.position.y, y + 2f, y + 2.6f);
		Play.More("wait 0.5\nkey r\n");
		Assert.InRange(car.position.y, y, y + 2f);
		Play.More("wait 3\nkey r\n");
		Assert.InRange(car.position.y, y + 2f, y + 2.6f);

		Play.More("wait 3\n");
		Car.SP.rigidbody.velocity = new Vector3(0, 100, 0);
		Play.More("wait 2.5\n");
		// Launched straight up at 100, after 2.5 seconds the car is between 140 and 153 high and
		// starting to fall, so it was not reset while above the level.
		Assert.InRange(car.position.y, 140f, 153f);
		Assert.InRange(Car.SP.rigidbody.velocity.y, -10f, 0f);

		// Thrown off the side of the level, it falls into the respawn trigger under the level.
		Play.Run(Play.FreeRoam + "wait 1\n");
		Car.SP.rigidbody.velocity = new Vector3(0, 20, 0);
		Play.More("wait 0.2\n");
		Car.SP.rigidbody.velocity = new Vector3(-120, 0, 0);
		Play.More("wait 3\n");
		Assert.True(Car.SP.transform.position.x < -200f);
		Play.More("wait 5\n");
		// After flying beyond x = -200 the car is back on a spawn lane within five seconds; x is
		// rounded because the respawned car may have moved slightly.
		Assert.Contains(Mathf.Round(Car.SP.transform.position.x), new[] { -4f, 0f, 4f });
		Assert.InRange(Car.SP.transform.position.z, -0.5f, 0.5f);
	}

	[Fact]
	public void OnItsRoofTheCarShowsTheResetHintAndTheRespawnTriggerSpawnsIt()
	{
		Play.Run(Play.FreeRoam + "wait 1\n");
		Car.SP.rigidbody.velocity = new Vector3(0, 6, 0);
		Car.SP.rigidbody.angularVelocity = new Vector3(0, 0, 6.5f);
		string output = Play.More("wait 5\nscreen\n");
		// An up vector with y below -0.7 means the car is tilted more than about 134 degrees, so
		// it lies on its roof.
		Assert.True(Car.SP.transform.up.y < -0.7f);
		Assert.Contains("\"Stuck? Press R to reset your car.\"", Play.LastScreen(output));

		// Steering right from the start runs into the respawn trigger beside the road.
		Play.Run(Play.FreeRoam + "hold Vertical 1\nhold Horizontal 1\n");
		// At most 60 steps of 0.1 seconds; the car must first be beside the road (x above 15) and
		// later back near the spawn (z below 1 and |x| below 4.5, the lanes plus half a unit).
		bool wasBeside = false, spawned = false;
		for (int i = 0; i < 60 && !spawned; i++)
		{
			Play.More("wait 0.1\n");
			Vector3 p = Car.SP.transform.position;
			wasBeside |= p.x > 15f;
			spawned = wasBeside && p.z < 1f && Mathf.Abs(p.x) < 4.5f;
		}
		Assert.True(spawned);
	}

	[Fact]
	public void TheGameMenuMutesPagesOptionsChangesTheCarAndExits()
	{
		string output = Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 9\nkey escape\nscreen\n");
		// Escape pauses by muting the listener; pressing it again restores full volume.
		Assert.Equal(0f, AudioListener.volume);
		Assert.Contains("\"EXIT GAME\"", Play.LastScreen(output));
		Play.More("key escape\n");
		Assert.Equal(1f, AudioListener.volume);
		output = Play.More("click menu\nclick help\nscreen\nclick start playing\nclick menu\nclick options\nclick 450 280\nclick 390 330\nclick close\n");
		// The options clicks leave volume 0.5, quality 4 and autoOptimize 0 in the prefs, and the
		// volume also applies to the listener.
		Assert.Equal(0.5f, AudioListener.volume, 2);
		Assert.Contains("[Helpscreens/freeroahelp]", output);
		Assert.Equal(4, PlayerPrefs.GetInt("quality"));
		Assert.Equal(0, PlayerPrefs.GetInt("autoOptimize", 1));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume"), 2);

		output = Play.More("release Vertical\nwait 1\n");
		int score = Scoreboard.score;
		Assert.True(score > 0);
		output = Play.More("click menu\nclick change car\nscreen\nclick change car\nwait 0.5\nclick supercars\nclick car 48\nwait 0.3\nclick back\nwait 0.5\n");
		Assert.Contains("\"Change your car?\"", output);
		Assert.Contains("level 1 loaded", output);
		Assert.Contains("level 2 loaded", output);
		// Changing the car goes through level 1, the garage, and back to level 2, yet the score
		// gained earlier is kept.
		Assert.Equal(score, Scoreboard.score);
		output = Play.More("click start playing\nwait 2\nclick menu\nclick exit game\nwait 0.5\n");
		Assert.Contains("level 1 loaded", output);
		Assert.Equal("2", PlayerPrefs.GetString("totalPlayTime"));
	}

	[Fact]
	public void TheHudShowsStatsPositionFullScreenAndFrameRate()
	{
		string output = Play.Run(Play.FreeRoam + "screen\nclick stats\nscreen\nclick close\nkey f1\nkey f11\nkey 0\nwait 1\nscreen\nkey 0\nwait 1\nscreen\n");
		// The dump before the stats panel shows the Reset button, and the stats panel hides it
		// while showing the score and loopings.
		string hidden = output.Substring(output.IndexOf("screen at"), output.IndexOf("> click stats") - output.IndexOf("screen at"));
		Assert.Contains("\"Reset\"", hidden);
		string stats = output.Substring(output.IndexOf("> click stats"), output.IndexOf("> click close") - output.IndexOf("> click stats"));
		Assert.Contains("\"Score: 0\"", stats);
		Assert.Contains("\"Loopings: 0/", stats);
		Assert.DoesNotContain("\"Reset\"", stats);
		Assert.Contains("full screen on", output);
		string shown = output.Substring(output.IndexOf("> key 0"));
		Assert.Contains("\"" + Car.SP.transform.position + "\"", Play.LastScreen(output));
		// The first press of 0 shows the FPS counter with its figures; the second empties its
		// text.
		Assert.Contains("guitext FPSCounter \"Press 0 to hide\\nLowest:50 Highest:50\\nLast:50 Avg:", shown);
		Assert.Contains("guitext FPSCounter \"\"", Play.LastScreen(output));
	}

	[Fact]
	public void AutomaticQualityTuningRunsOnlyWhileThePlayerHasNotChosen()
	{
		string output = Play.Run(Play.FreeRoam + "wait 11\n", Play.Prefs(Play.Today, 0, "int quality 1\n"));
		// Starting at level 1 (Fast) with auto-tuning on, the adjuster steps up to Simple and then
		// Good within 11 seconds; the /6 is the number of quality levels.
		Assert.Contains("Quality Adjuster: higher settings, now:Simple/6", output);
		Assert.Contains("Quality Adjuster: higher settings, now:Good/6", output);
		output = Play.Run(Play.FreeRoam + "wait 11\n", Play.Prefs(Play.Today, 0, "int quality 1\nint autoOptimize 0\n"));
		Assert.DoesNotContain("Quality Adjuster", output);
		// With autoOptimize 0 the level stays at Fast and no adjuster line is printed.
		Assert.Equal(QualityLevel.Fast, QualitySettings.currentLevel);
	}

	[Fact]
	public void EachLevelLoadChecksForASlowCardAndTheSceneryMoves()
	{
		Play.Fresh(1);
		SystemInfo.graphicsDeviceVendor = "Intel";
		SystemInfo.graphicsDeviceName = "Intel GMA 950";
		System.IO.StringWriter output = new System.IO.StringWriter();
		// The player is started by hand so the faked Intel GMA 950 is in place before the first
		// load.
		StandInPlayer.Program.Start(null, null, output);
		string loads = output + Play.More(Play.FreeRoam + "wait 2\n");
		string[] levels = loads.Split(" loaded\n");
		// Splitting on " loaded\n" gives four pieces for three level loads, and each piece after a
		// load must contain the slow-card message.
		Assert.Equal(4, levels.Length);
		for (int i = 1; i < 4; i++) Assert.Contains("Slow Intel card detected", levels[i]);
		Assert.Equal(QualityLevel.Fast, QualitySettings.currentLevel);

		GameObject board = GameObject.Find("Billboard");
		Assert.Contains(board.renderer.materials[1].mainTexture, board.GetComponent<BillBoard>().textures);
		// The clouds' texture offset has scrolled past 0.5 and the windmill blades have turned
		// more than 30 degrees.
		Assert.True(GameObject.Find("Clouds").renderer.material.mainTextureOffset.x > 0.5f);
		Assert.True(Yaw(GameObject.Find("Windmill blades").transform) > 30f);
	}

	[Fact]
	public void NameTagsFaceTheCamera()
	{
		Play.Run("wait 4.5\n");
		Transform tag = GameObject.Find("rotatedName").transform;
		Vector3 toCamera = (Camera.main.transform.position - tag.position).normalized;
		// A dot product above 0.99 keeps the tag's forward within about 8 degrees of the direction
		// to the camera.
		Assert.True(Vector3.Dot(tag.forward, toCamera) > 0.99f);
	}
}
