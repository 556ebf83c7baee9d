/*
 * Drives the game with command scripts (wait, click, hold, key, screen) and checks the challenge
 * events: the purple gap, the checkpoint race, coins and the score goal. Evidence comes from
 * printed screen dumps, object colours, static counters such as Scoreboard.score and saved
 * PlayerPrefs. Play.Run starts a session from the given prefs, and Play.More keeps scripting that
 * same session, so later assertions read the state left by earlier commands. Colours in the dumps
 * are hex RGBA, so #ff0000ff is opaque red.
 */
using UnityEngine;
using Xunit;

public class EventTests
{
	/// <summary>Starts the challenge whose button shows that text, with the ones before it done.</summary>
	static string Challenge(string button, string done = "")
	{
		// Waits out the intro, opens the challenge list, picks the button, then dismisses the help
		// screen; done holds extra pref lines such as "int challenge_2_4 1" that mark earlier
		// challenges as completed, and the second Prefs argument is the credits the session starts
		// with.
		return Play.Run("wait 4\nclick play\nclick " + button + "\nwait 0.2\nclick start playing\nwait 0.3\n", Play.Prefs(Play.Today, 10, done));
	}

	static Color ColourOf(GameObject go) { return go.renderer.material.color; }

	[Fact]
	public void RandomEventsStartWhenPlayStartsAndFollowEachOtherTenSecondsApart()
	{
		// The second seed starts with the purple gap.
		string output = Play.Run(Play.FreeRoam.Replace("freeroam", "random events") + "wait 1\nscreen\n", seed: 2);
		// After one second the event name is shown in red and its clock has dropped to 3:58 from
		// the four minutes the failing test waits out.
		Assert.Contains("\"Event: \" #fffc00ff", Play.LastScreen(output));
		Assert.Contains("\"Purple gap\" #ff0000ff", Play.LastScreen(output));
		Assert.Contains("\"3:58\" #ffffffff", Play.LastScreen(output));
		Play.More("hold Vertical 1\n");
		while (Scoreboard.score < 1000) Play.More("wait 0.1\n");
		// The loops step time in 0.1-second slices until the score reaches 1000, which wins the
		// gap; then screens are taken at 0.2, 9.8 and 10.4 seconds after that.
		output = Play.More("wait 0.2\nscreen\nwait 9.6\nscreen\nwait 0.6\nscreen\n");
		Assert.Contains(" drove through the gap and wins!\"", output);
		int calm = output.IndexOf("> wait 9.6");
		// The slice between the two commands holds the dump taken 9.8 seconds after the win, which
		// must show no event, while the dump at 10.4 seconds shows the next one: a gap of about
		// ten seconds.
		Assert.DoesNotContain("\"Event: \"", output.Substring(calm, output.IndexOf("> wait 0.6") - calm));
		Assert.Contains("\"Event: \"", Play.LastScreen(output));
	}

	[Fact]
	public void ThePurpleGapIsLitBlueAndFailsAfterFourMinutes()
	{
		Play.Run(Play.FreeRoam.Replace("freeroam", "random events") + "wait 1\n", seed: 2);
		GameObject[] gaps = GameObject.FindGameObjectsWithTag("Gaps");
		// A gap counts as the lit one when its "Gate post" child is blue; the next line then
		// requires exactly one such gap.
		GameObject lit = System.Array.Find(gaps, g => ColourOf(g.transform.Find("Gate post").gameObject) == Color.blue);
		Assert.NotNull(lit);
		Assert.Single(gaps, g => ColourOf(g.transform.Find("Gate post").gameObject) == Color.blue);
		string output = Play.More("wait 240\nscreen\n");
		Assert.Contains("\"Nobody found the gap in time.\"", Play.LastScreen(output));
		Assert.Equal(Color.red, ColourOf(lit.transform.Find("Gate post").gameObject));
		Assert.Equal(0, Scoreboard.score);
		// No prefs are given, so the starting 100 credits are left as they were: a failed event
		// awards nothing.
		Assert.Equal("100", PlayerPrefs.GetString("CDcredits"));
	}

	[Fact]
	public void TheCheckpointRaceLightsTheNextOnesAndIsWonByPassingAll()
	{
		string output = Challenge("5");
		GameObject[] cps = GameObject.FindGameObjectsWithTag("Checkpoint");
		// FindGameObjectsWithTag's order is taken as the race order from here on, so cps[0] is the
		// first checkpoint to pass.
		Assert.All(cps, cp => Assert.Equal(Color.green, ColourOf(cp)));
		Play.More("hold Vertical 1\n");
		while (Checkpoint.passedCheckpoints < 1) Play.More("wait 0.1\n");
		Assert.False(cps[0].renderer.enabled);
		// After one pass the first checkpoint is hidden, the next two turn yellow and the rest
		// stay white; after the second pass cps[3] becomes the new yellow one.
		Assert.Equal(new[] { Color.yellow, Color.yellow, Color.white, Color.white }, System.Array.ConvertAll(cps[1..], ColourOf));
		output = Play.More("wait 0.1\nscreen\n");
		Assert.Contains("\"Checkpoints:\" #ffffffff", output);
		// The label stays white and the count of passed checkpoints is printed in red.
		Assert.Contains("\" 1\" #ff0000ff", output);
		while (Checkpoint.passedCheckpoints < 2) Play.More("wait 0.1\n");
		Assert.Equal(Color.yellow, ColourOf(cps[3]));
		Assert.Equal(Color.white, ColourOf(cps[4]));
		while (Checkpoint.passedCheckpoints < 5) Play.More("wait 0.1\n");
		output = Play.More("wait 0.2\nscreen\n");
		Assert.Contains(" passed all checkpoints and wins!\"", output);
		Assert.True(Scoreboard.score >= 1000);
	}

	[Fact]
	public void ACheckpointChallengeFailsWhenItsTimeRunsOutAndSavesNothing()
	{
		// With challenges 2_4 and 2_5 done, button "1" starts challenge 2_6; its one-minute limit
		// runs out, and five seconds later level 1 shows the challenge list again.
		string output = Challenge("1", "int challenge_2_4 1\nint challenge_2_5 1\n") + Play.More("wait 60\nscreen\nwait 5\nscreen\n");
		Assert.Contains("\"Time is up: the checkpoint race is lost.\"", output);
		Assert.Contains("\"You failed the challenge!\"", output);
		Assert.Contains("level 1 loaded", output);
		Assert.Contains("\"Select a challenge:\"", Play.LastScreen(output));
		Assert.DoesNotContain("label (505,305,20,20) [completed]", Play.LastScreen(output));
		Assert.Equal(0, PlayerPrefs.GetInt("challenge_2_6"));
		// The session started with 10 credits and still has them, and challenge_2_6 stays 0, so a
		// lost race saves nothing.
		Assert.Equal("10", PlayerPrefs.GetString("CDcredits"));
	}

	[Fact]
	public void CoinsAppearCountOnceHideAndTheGoalWins()
	{
		Challenge("15");
		GameObject[] coins = GameObject.FindGameObjectsWithTag("PickupEvent");
		// A coin is shown by its "Coin model" child; once driven through, that child is
		// deactivated and WasPickedUp stays true.
		Assert.True(coins[0].transform.Find("Coin model").gameObject.active);
		string output = Play.More("hold Vertical 1\nwait 3\nscreen\n");
		Assert.False(coins[0].transform.Find("Coin model").gameObject.active);
		Assert.True(coins[0].GetComponent<PickupEvent>().WasPickedUp());
		Assert.Contains("\"Collected coins:\" #ffffffff", output);
		Assert.Contains("\" 1\" #ff0000ff", output);
		output = Play.More("wait 7\nscreen\n");
		// Exactly 15 coins are counted as picked up, and the goal message reports 15 of the 35
		// coins in the level.
		Assert.Equal(15, System.Array.FindAll(coins, c => c.GetComponent<PickupEvent>().WasPickedUp()).Length);
		Assert.Contains(" took 15 of 35 coins and wins!\"", output);
		Assert.Contains("\"You won 25 crashdrive credits!\"", output);
		Assert.True(Scoreboard.score >= 1000);
		// 10 starting credits plus the 25 won give "35".
		Assert.Equal("35", PlayerPrefs.GetString("CDcredits"));
	}

	[Fact]
	public void CoinsFailWhenTooFewAreTakenInTime()
	{
		// With 2_1 and 2_2 done, button "35" starts challenge 2_3; after 240 seconds fewer than 35
		// coins have been taken.
		string output = Challenge("35", "int challenge_2_1 1\nint challenge_2_2 1\n") + Play.More("wait 240\nscreen\n");
		Assert.Contains("\"Too few coins: 35 were needed.\"", output);
		Assert.Contains("\"You failed the challenge!\"", output);
	}

	[Fact]
	public void TheScoreEventEndsOnceTheChallengeScoreIsGainedAndFailsAfterThreeMinutes()
	{
		string output = Challenge("1000");
		Assert.Contains("\"Gain 1000 points\"", Play.More("wait 1\nscreen\n"));
		Play.More("hold Vertical 1\n");
		while (Scoreboard.score < 1000) Play.More("wait 0.1\n");
		output = Play.More("wait 1.2\nscreen\n");
		Assert.Contains(" gained 1100 points and wins!\"", output);
		// The event reports 1100 points gained while the total is 2100, so it counts from its own
		// baseline of 1000 rather than from zero.
		Assert.Equal(2100, Scoreboard.score);

		// A fresh session waits 181 seconds, one past the three-minute limit, without driving.
		output = Challenge("1000") + Play.More("wait 181\nscreen\n");
		Assert.Contains("\"Nobody wins: 0 of 1000 points gained.\"", output);
	}

	[Fact]
	public void AWonChallengeIsSavedAndTheListShowsItsTrophy()
	{
		Challenge("35", "int challenge_2_1 1\nint challenge_2_2 1\n");
		string output = Play.More("hold Vertical 1\nwait 17\nscreen\n");
		Assert.Contains("\"You completed the challenge!\"", output);
		Assert.Contains("sound end game", output);
		// Time.timeScale of 0 freezes the game on the win screen, and level 1 is only loaded about
		// 4.5 seconds later.
		Assert.Equal(0f, Time.timeScale);
		Assert.DoesNotContain("level 1 loaded", output);
		output = Play.More("wait 4.5\nscreen\n");
		Assert.Contains("level 1 loaded", output);
		Assert.Equal(1, PlayerPrefs.GetInt("challenge_2_3"));
		Assert.Contains("label (505,265,20,20) [completed]", Play.LastScreen(output));
		Assert.Contains("label (545,265,60,40) [trophy]", Play.LastScreen(output));
		// Three of the 18 challenges count as done: 2_1 and 2_2 from the prefs and 2_3 just won.
		Assert.Contains("\"Challenges: 3/18\"", Play.LastScreen(output));
	}
}
