/*
 * Checks the start of the game: the preloader, the welcome and main menu screens, the Language
 * text lookup and the coloured labels drawn by SGUI. Each test begins with a fresh launch through
 * Play.Run.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstLaunchGoesFromThePreloaderToTheWelcomeAndTheMainMenu()
	{
		// Four seconds cover the preloader before the welcome screen.
		string output = Play.Run("wait 4\nscreen\nclick continue\nscreen\n");
		Assert.Contains("[0.00] level 0 loaded", output);
		Assert.Contains("level 1 loaded", output);
		// The welcome screen is the output before the echoed continue click.
		string welcome = output.Substring(0, output.IndexOf("> click continue"));
		Assert.Contains("\"WELCOME\"", welcome);
		Assert.Contains("\"UNLOCK CARS\"", welcome);
		string menu = Play.LastScreen(output);
		foreach (string text in new[] { "\"PLAY\"", "\"OPTIONS\"", "\"CREDITS\"", "\"CHANGE CAR\"", "[desert level]", "\"100\" #e7c718ff", "\"Unlocked cars: 1/51\"" })
			Assert.Contains(text, menu);
		// "??" is the mark Language.Get puts on missing keys.
		Assert.DoesNotContain("??", output);
		Assert.DoesNotContain("exception", output);
	}

	[Fact]
	public void LanguageReadsTheEnglishTextsWithPlaceholdersAndMarksMissingKeys()
	{
		Play.Run("wait 0.1\n");
		Assert.True(Language.isInitialized);
		Assert.Equal("Unlocked cars: 3/51", Language.Get("GARAGE_UNLOCKED").Replace("${X}", "3").Replace("${TOTAL}", "51"));
		Assert.Equal("Welcome back!\nYou get 50 credits for playing today.", Language.Get("MAINMENU_WELCOMEBACK_TEXT"));
		Assert.Equal("??NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));
		Assert.Equal("fallback", Language.Get("NO_SUCH_KEY", "fallback"));
	}

	class ColouredLabel : MonoBehaviour
	{
		/// <summary>
		/// Each "\c" with eight hex digits starts a new colour run, and the newline starts a second
		/// line.
		/// </summary>
		void OnGUI() { SGUI.Label(new Rect(100, 100, 300, 60), "\\cff0000ffRed \\c00FF00ffgreen\nwhite", new GUIStyle("right", TextAnchor.UpperRight)); }
	}

	[Fact]
	public void SGUIDrawsEachColourRunInItsColourPlacedByTheFont()
	{
		Play.Run("wait 0.1\n");
		new GameObject("label").AddComponent<ColouredLabel>();
		// One short wait is enough to run a GUI pass; GUI.lastPass then holds the runs that were
		// drawn.
		StandInPlayer.Program.Execute("wait 0.06", new System.IO.StringWriter());
		var runs = GUI.lastPass.FindAll(r => r.text == "Red " || r.text == "green" || r.text == "white");
		Assert.Equal(3, runs.Count);
		Assert.Equal(Color.red, runs[0].color);
		Assert.Equal(new Color(0, 1, 0, 1), runs[1].color);
		// Right-aligned by the font's advances: "Red " is 29 wide, "green" and "white" 40.
		Assert.Equal(new Rect(331, 100, 29, 18), runs[0].rect);
		Assert.Equal(new Rect(360, 100, 40, 18), runs[1].rect);
		// The second line sits one line height (18) lower and keeps the green from the line above.
		Assert.Equal(new Rect(360, 118, 40, 18), runs[2].rect);
		Assert.Equal(new Color(0, 1, 0, 1), runs[2].color);
	}
}
