/*
 * Drives the main menu and garage to check options, credits, level choice, challenge list, the
 * daily credit check, buying and selecting cars and the cap on tampered credits. Each test runs a
 * command script through Play.Run, usually after the Menu prefix, with prefs built by Play.Prefs
 * from a day, a credit count and extra pref lines. It then checks the printed screens and the
 * PlayerPrefs and static fields the menu writes. A later Play.Run in the same test starts again
 * from its own prefs, so the second half of a test does not see the first half's changes unless
 * they were saved.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Waits out the intro and passes the start screen to reach the main menu.
	/// </summary>
	const string Menu = "wait 4\nclick continue\n";

	[Fact]
	public void OptionsSaveVolumeQualityAndATakenName()
	{
		string output = Play.Run(Menu + "click options\nclick 390 275\nclick 450 335\nclick 390 410\ntype A\ntype Speedy Driver With A Long Name\nscreen\nclick back\nscreen\n");
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume"), 3);
		Assert.Equal(0.5f, AudioListener.volume, 3);
		Assert.Equal(4, PlayerPrefs.GetInt("quality"));
		Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);
		// The typed name is cut to its first 20 characters.
		Assert.Equal("Speedy Driver With A", PlayerPrefs.GetString("playerName"));
		Assert.Contains("\"PLAY\"", Play.LastScreen(output));

		Play.Run(Menu + "click options\nclick 390 410\ntype Guest\ntype B\n", Play.Prefs(Play.Today, 0, "string playerName Racer\n"));
		// With "Racer" saved beforehand, the typed names end as "Player" and a number of one to
		// three digits.
		Assert.Matches("^Player [0-9]{1,3}$", PlayerPrefs.GetString("playerName"));
	}

	[Fact]
	public void CreditsShowTheGameVersion()
	{
		string output = Play.Run(Menu + "click credits\nscreen\n");
		Assert.Contains("\"1.2 - Stunt car game\"", Play.LastScreen(output));
	}

	[Fact]
	public void TheLevelPictureSwitchesLevelsWithAFadeAndIsKeptForTheNextLaunch()
	{
		string prefs = Play.Prefs(Play.Today, 0, "int bestscore3 1234\n");
		string output = Play.Run(Menu + "click desert level\nwait 0.1\nscreen\nwait 1\nscreen\n", prefs);
		string fading = output.Substring(output.IndexOf("screen at"));
		// During the first 0.1 seconds the black overlay is not yet fully transparent; after one
		// more second it is, with alpha 00.
		Assert.DoesNotContain("color #00000000", fading.Substring(0, fading.IndexOf("> wait 1")));
		Assert.Contains("[green level]", Play.LastScreen(output));
		Assert.Contains("\"Best score: 1234\"", Play.LastScreen(output));
		Assert.Contains("guitexture MainMenu [black] inset (-400,-300,800,600) color #00000000", Play.LastScreen(output));
		Assert.Equal(3, PlayerPrefs.GetInt("lastLevelToLoad"));

		output = Play.Run("wait 4\nscreen\n", prefs);
		Assert.Contains("[green level]", Play.LastScreen(output));
		// The chosen level 3 is saved as lastLevelToLoad and comes back as MainMenuGUI.levelToLoad
		// on the next launch.
		Assert.Equal(3, MainMenuGUI.levelToLoad);
	}

	[Fact]
	public void ChallengesOpenInRowsAndStartTheChosenOne()
	{
		string prefs = Play.Prefs(Play.Today, 0, "int lastLevelToLoad 3\nint challenge_3_1 1\nint challenge_3_2 1\nint challenge_3_3 1\nint challenge_3_4 1\n");
		string output = Play.Run("wait 4\nscreen\nclick play\nscreen\nclick 2\nwait 0.5\nclick 4\nwait 0.1\n", prefs);
		Assert.Contains("\"Challenges: 4/18\"", output.Substring(0, output.IndexOf("> click play")));
		string list = output.Substring(output.IndexOf("> click play"));
		// Four of 18 done: challenges 3_1 to 3_4 from the prefs.
		Assert.Contains("\"Challenges: 4/18\"", list);
		// Row one done with its trophy; row two (6/4/2 minutes here) open up to the one after the last done.
		Assert.Contains("label (545,265,60,40) [trophy]", list);
		Assert.DoesNotContain("label (430,305,20,20)", list);
		Assert.Contains("label (505,305,20,20) [lock]", list);
		Assert.Contains("label (430,345,20,20) [lock]", list);
		Assert.Contains("label (545,305,60,40) [trophy locked]", list);
		// Starting the challenge loads level 3 once, turns events on and saves challenge 5 with
		// parameter 4.
		Assert.Equal(1, Occurrences(output, "level 3 loaded"));
		Assert.True(GameSetup.RUNEVENTS);
		Assert.Equal(5, PlayerPrefs.GetInt("currentChallenge"));
		Assert.Equal(4, PlayerPrefs.GetInt("challengeParameter"));

		output = Play.Run(Menu + "click play\nclick freeroam\nwait 0.1\n");
		Assert.Contains("level 2 loaded", output);
		// Free roam clears both the event flag and the current challenge.
		Assert.False(GameSetup.RUNEVENTS);
		Assert.Equal(0, PlayerPrefs.GetInt("currentChallenge"));
	}

	/// <summary>
	/// Counts matches by splitting: "a-a-a" split on "a" gives four pieces, so three.
	/// </summary>
	static int Occurrences(string text, string part) { return text.Split(part).Length - 1; }

	[Fact]
	public void EachLaunchChecksTheLastPlayedDay()
	{
		string output = Play.Run("wait 4\nscreen\n");
		// A first launch gets 100 credits and a welcome, and saves today as the last day.
		Assert.Equal("100", PlayerPrefs.GetString("CDcredits"));
		Assert.Contains("\"WELCOME\"", output);
		Assert.Equal(Play.Today.ToString(), PlayerPrefs.GetString("lastday"));

		output = Play.Run("wait 4\nscreen\n", Play.Prefs(Play.Today - 3, 10));
		// Three days away raises 10 credits to 60, with a welcome back.
		Assert.Equal("60", PlayerPrefs.GetString("CDcredits"));
		Assert.Contains("\"WELCOME BACK\"", output);

		output = Play.Run("wait 4\nscreen\n", Play.Prefs(Play.Today, 10));
		Assert.Equal("10", PlayerPrefs.GetString("CDcredits"));
		Assert.DoesNotContain("WELCOME", output);
		// On the same day credits stay at 10 and are shown in #e7c718.
		Assert.Contains("\"10\" #e7c718ff", output);

		output = Play.Run("wait 4\nscreen\n", Play.Prefs(Play.Today + 2, 300, "string unlockedcars 0#3\n"));
		Assert.Equal("0", PlayerPrefs.GetString("CDcredits"));
		Assert.Equal("timeWarped", PlayerPrefs.GetString("isCheater"));
		Assert.Equal("", PlayerPrefs.GetString("unlockedcars"));
		Assert.Equal(2, Occurrences(output, "level 1 loaded"));
		// A last day two days ahead is treated as a clock change: credits and unlocked cars are
		// cleared, the cheat flag is set, and level 1 is loaded a second time.
		Assert.Contains("\"Unlocked cars: 1/51\"", Play.LastScreen(output));
	}

	[Fact]
	public void TheGarageSellsShowsAndSelectsCars()
	{
		string output = Play.Run(Menu + "click change car\nwait 1\nclick minis\nscreen\nclick car 3\nwait 0.5\nclick buy for\nwait 0.5\nscreen\n"
			+ "click change car\nwait 0.5\nclick car 4\nwait 0.3\nclick buy for\nscreen\nclick back\nclick supercars\nclick car 48\nwait 0.3\nclick select\nwait 0.3\n"
			+ "click change car\nwait 0.3\nclick car 5\nwait 0.3\nclick back\nwait 0.3\nscreen\n");
		string minis = output.Substring(output.IndexOf("[car 5]", output.IndexOf("> click minis")));
		// Most expensive first, each locked one with its price.
		int last = -1;
		// Each item must appear after the previous one, so the minis run from car 5 at 150 down to
		// car 1 at 50, each price after its car.
		foreach (string price in new[] { "[car 5]", "\"150\"", "[car 4]", "\"125\"", "[car 3]", "\"100\"", "[car 2]", "\"75\"", "[car 1]", "\"50\"" })
		{
			Assert.True(minis.IndexOf(price) > last, price);
			last = minis.IndexOf(price);
		}
		string bought = output.Substring(output.IndexOf("> click buy for"));
		Assert.Contains("sound garage", bought);
		Assert.Contains("\"Unlocked cars: 2/51\"", bought);
		Assert.Contains("\"0\" #e7c718ff", bought);
		Assert.Contains("\"NOT ENOUGH CREDITS\"", output);
		// Car 3 cost all 100 starting credits, so car 4 at 125 could not be bought; car 48 joins
		// the unlocked list and is selected.
		Assert.Equal("0", PlayerPrefs.GetString("CDcredits"));
		Assert.Equal("0#3#48", PlayerPrefs.GetString("unlockedcars"));
		Assert.Equal(48, PlayerPrefs.GetInt("carInt"));
		Assert.Equal(48, Garage.currentCarNr);
		Assert.Contains("\"PLAY\"", output.Substring(output.LastIndexOf("> click back")));
	}

	[Fact]
	public void AfterTheClockResetTheGarageOpensOnTheFreeCarsType()
	{
		string prefs = Play.Prefs(Play.Today + 10, 300, "string unlockedcars 0#1#2#48\nint carInt 2\n");
		string output = Play.Run("wait 3\nclick change car\nwait 1\nscreen\n", prefs);
		// The cleared unlock list must not break the garage, which opens on car 48 of the Starter
		// type as selected.
		Assert.DoesNotContain("exception", output);
		string garage = Play.LastScreen(output);
		Assert.Contains("[car 48]", garage);
		Assert.Contains("\"Starter\"", garage);
		Assert.Contains("\"SELECTED\"", garage);
	}

	[Fact]
	public void ALockedCarOnTheStandIsDarkened()
	{
		Play.Run(Menu + "click change car\nwait 0.5\nclick car 50\nwait 0.5\n");
		Renderer body = GameObject.Find("Car 50(Clone)").transform.Find("Body").renderer;
		// A locked car's body is tinted to 0.15 grey, while the unlocked car 48 keeps white.
		Assert.Equal(new Color(0.15f, 0.15f, 0.15f, 1), body.material.color);
		Play.Run(Menu + "click change car\nwait 0.5\n");
		Assert.Equal(Color.white, GameObject.Find("Car 48(Clone)").transform.Find("Body").renderer.material.color);
	}

	[Fact]
	public void TheMoreGamesLogoOpensThePortal()
	{
		// Clicking the logo prints an "open" line with the portal address.
		Assert.Contains("open http://www.games-portal.example/", Play.Run(Menu + "click more games\n"));
	}

	[Fact]
	public void CreditsAboveHalfTheirDoubledCopyAreCappedAsCheating()
	{
		Play.Run("wait 0.2\n", Play.Prefs(Play.Today, 40));
		// A memory editor raises the credits without their doubled copy.
		typeof(APIFunctions).GetField("crashdriveCredits", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(APIFunctions.SP, 5000);
		// The session holds 40 credits; after 5000 is written straight into the private field,
		// receiving 25 gives 40 + 25 = 65, so the tampered value is dropped.
		APIFunctions.SP.StartCoroutine(APIFunctions.SP.ReceiveCredits(25));
		Assert.Equal(65, APIFunctions.SP.GetCredits());
		Assert.Equal("65", PlayerPrefs.GetString("CDcredits"));
	}
}
