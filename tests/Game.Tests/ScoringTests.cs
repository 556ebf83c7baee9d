/*
 * Drives the free-roam level through the command player and checks the Scoreboard statics after
 * jumps, flips and gate passes. Each test starts a new launch with Play.Run and then steps the
 * same game with Play.More, so the scores seen are those of that run alone. UntilLanded watches
 * the front-left Wheel to find the end of a flight, and some tests set the car's rigidbody
 * velocity directly to make flights of a chosen length. The last test reads and writes a
 * preferences file, so the best score is checked across two launches.
 */
using UnityEngine;
using Xunit;

public class ScoringTests
{
	/// <summary>Runs until the car has flown for half a second and landed again.</summary>
	static void UntilLanded()
	{
		// Only this one wheel is polled, so a flight ends when it touches down, whatever the other
		// wheels do.
		Wheel wheel = Car.SP.transform.Find("Wheel FrontLeft").GetComponent<Wheel>();
		int i = 0;
		// The counter counts consecutive flying steps and drops to 0 on any grounded step, so 25
		// steps of 0.02 s means half a second of flight; i caps the wait at 3000 steps, that is 60
		// s.
		for (int flown = 0; flown < 25 && i < 3000; flown = wheel.IsFlying() ? flown + 1 : 0, i++) Play.More("wait 0.02\n");
		// i carries over from the first loop, so both loops together stop after 6000 steps even if
		// the car never lands.
		for (; wheel.IsFlying() && i < 6000; i++) Play.More("wait 0.02\n");
	}

	[Fact]
	public void TheRampJumpScoresItsAirTimeAndDistanceWithTheirMessages()
	{
		Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 20\n");
		int before = Scoreboard.score;
		UntilLanded();
		string output = Play.More("wait 0.1\nscreen\nclick stats\nscreen\n");
		float air = Scoreboard.lastAirTime, jump = Scoreboard.lastJump;
		Assert.InRange(air, 2f, 4f);
		Assert.True(jump > 50f, "jump " + jump);
		// Only whole seconds and half-metres count: an air time of 2.7 s and a jump of 61 m add 20
		// + 30 = 50 points.
		Assert.Equal(before + (int)air * 10 + (int)(jump * 0.5f), Scoreboard.score);
		Assert.Contains("\"New best air time: " + air + " s!\"", output);
		Assert.Contains("\"New best jump: " + jump + " m!\"", output);
		Assert.Contains("\"Last air time: " + air + " s\"", Play.LastScreen(output));
		Assert.Contains("\"Best jump: " + jump + " m\"", Play.LastScreen(output));
		// Three more seconds later the last screen no longer shows a record message.
		output = Play.More("wait 3\nscreen\n");
		Assert.DoesNotContain("New best", Play.LastScreen(output));
	}

	[Fact]
	public void OnlyFlightsOfTwoToThirtySecondsScore()
	{
		// A lift of 7 gives a flight too short to count, so lastAirTime stays at the 0 a fresh
		// launch has.
		Play.Run(Play.FreeRoam + "wait 1\n");
		Car.SP.rigidbody.velocity = new Vector3(0, 7, 5);
		UntilLanded();
		Assert.Equal(0f, Scoreboard.lastAirTime);
		Car.SP.rigidbody.velocity = new Vector3(0, 12, 5);
		UntilLanded();
		Assert.InRange(Scoreboard.lastAirTime, 2f, 3f);
		int score = Scoreboard.score;

		// Kept up by pushes for over half a minute.
		Car.SP.rigidbody.velocity = new Vector3(0, 25, 2);
		// Seven pushes 4.5 s apart keep the car up for more than 31.5 s, past the 30 s limit, so
		// neither the score nor lastAirTime changes.
		for (int i = 0; i < 7; i++)
		{
			Play.More("wait 4.5\n");
			Car.SP.rigidbody.velocity = new Vector3(0, 25, 2);
		}
		UntilLanded();
		Assert.Equal(score, Scoreboard.score);
		Assert.InRange(Scoreboard.lastAirTime, 2f, 3f);
	}

	[Fact]
	public void AFullTurnInTheAirScoresItsDegrees()
	{
		Play.Run(Play.FreeRoam + "wait 1\n");
		Car.SP.rigidbody.velocity = new Vector3(0, 14, 6);
		Play.More("wait 0.1\n");
		// The spin is about the z axis and is set just after take-off.
		Car.SP.rigidbody.angularVelocity = new Vector3(0, 0, 5.3f);
		UntilLanded();
		string output = Play.More("wait 0.1\nclick stats\nscreen\n");
		float degrees = Scoreboard.lastAngles;
		Assert.True(degrees >= 360f, "degrees " + degrees);
		Assert.Equal(degrees, Scoreboard.bestAngles);
		Assert.Contains("\"New best flip: " + degrees + " degrees!\"", output);
		Assert.Contains("\"Last flip: " + degrees + " degrees\"", output);
		// A fresh run starts from 0, so the score is the sum of the flip, air and jump parts: 400
		// degrees alone gives 8 points.
		Assert.Equal((int)(degrees * 0.02f) + (int)Scoreboard.lastAirTime * 10 + (int)(Scoreboard.lastJump * 0.5f), Scoreboard.score);
	}

	[Fact]
	public void GatesScoreEachPassCountTheFirstAndPayForFindingThemAll()
	{
		string output = Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 8\n");
		GameObject bridge = GameObject.Find("Gap gate");
		Assert.Equal(Color.green, bridge.transform.Find("Gate post").renderer.material.color);
		Assert.Equal(1, Scoreboard.gapCount);
		// Back through the first looping and gap gates: they score again but are not found again.
		output = Play.More("hold Vertical -1\nwait 16\nscreen\n");
		Assert.True(Car.SP.transform.position.z < 115f);
		Assert.Contains("\"Bridge gap!\"", Play.LastScreen(output));
		// The 100 points match four gate passes at 25 each, while the found counts stay at 1.
		Assert.Equal(100, Scoreboard.score);
		Assert.Equal(1, Scoreboard.gapCount);
		Assert.Equal(1, Scoreboard.loopingCount);

		Play.More("hold Vertical 1\n");
		// Drives on for at most 30 s of game time, or until the third gap gate has been found.
		for (int i = 0; i < 300 && Scoreboard.gapCount < 3; i++) Play.More("wait 0.1\n");
		output = Play.More("click stats\nscreen\n");
		Assert.Contains("\"Loopings: 2/2\"", output);
		Assert.Contains("\"Special gaps: 3/3\"", output);
		Assert.Contains("You found all loopings! 1000 points!", output);
		Assert.Contains("You found all special gaps! 1000 points!", output);
		// Five more passes at 25, plus 1000 for each of the two complete sets.
		Assert.Equal(100 + 5 * 25 + 2000, Scoreboard.score);
	}

	[Fact]
	public void ASecondVisitCountsTheGatesFromNoneAndPaysForFindingThemAllAgain()
	{
		// Leaves through the menu and starts free roam again in the same launch.
		string again = "release Vertical\nclick menu\nclick exit game\nwait 0.5\nclick play\nclick freeroam\nwait 0.2\nclick start playing\n";
		Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 16\n" + again + "hold Vertical 1\nwait 16\n");
		string output = Play.More("click stats\nscreen\n");
		Assert.Contains("\"Loopings: 2/2\"", output);
		Assert.Contains("\"Special gaps: 3/3\"", output);
		Assert.Contains("You found all loopings! 1000 points!", output);
		Assert.Contains("You found all special gaps! 1000 points!", output);
	}

	[Fact]
	public void TheScoreShowsInTheHudAndTheStatsAndTheBestIsKeptPerLevel()
	{
		// The stored best of 40 is below the 50 this run reaches, so it gets replaced.
		string prefs = Play.Prefs(Play.Today, 0, "int bestscore2 40\n");
		string output = Play.Run(Play.FreeRoam + "hold Vertical 1\nwait 11\nscreen\n", prefs);
		// The HUD score label is drawn in red.
		Assert.Contains("label (53,110,16,18) \"50\" #ff0000ff", Play.LastScreen(output));
		Assert.Equal(50, PlayerPrefs.GetInt("bestscore2"));
		output = Play.More("click stats\nscreen\nclick close\nclick menu\nclick exit game\nwait 0.5\nscreen\n");
		Assert.Contains("\"Score: 50\"", output);
		Assert.Contains("\"Best score: 50\"", Play.LastScreen(output));

		// The second launch reads the same prefs file, so the 50 written by the first run is shown
		// as the best.
		output = Play.Run(Play.FreeRoam + "wait 1\nclick menu\nclick exit game\nwait 0.5\nscreen\n", prefs);
		Assert.Contains("\"Best score: 50\"", Play.LastScreen(output));
	}
}
