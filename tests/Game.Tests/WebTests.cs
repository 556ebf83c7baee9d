/*
 * Checks the web-page side of the game: messages sent to APIFunctions, the host check made at
 * launch, and the JSON, MD5, XML, money and data-path helpers. Each launch comes from Play.Run,
 * some with a prefs file or a page address.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class WebTests
{
	[Fact]
	public void ThePageMessagesSetTheNameUserAndCreditsSplitAtTheFirstSemicolon()
	{
		// Only the first semicolon splits the message, so the name keeps "Speedy;Joe", and a
		// SetName with no semicolon leaves it unchanged.
		string output = Play.Run("wait 4\nsend APIFunctions DropMessage \"SetName;Speedy;Joe\"\nsend APIFunctions DropMessage \"SetName\"\nsend APIFunctions DropMessage \"SetUID;77\"\nsend APIFunctions DropMessage \"DoneSending;\"\n",
			Play.Prefs(Play.Today, 10));
		Assert.Equal("Speedy;Joe", PlayerPrefs.GetString("playerName"));
		Assert.Equal("77", APIFunctions.uid);
		// The user id 77 does not produce the init log line.
		Assert.DoesNotContain("API init", output);

		// The site changed the credits: the page asks the game to read them again.
		PlayerPrefs.SetString("CDcredits", "500");
		// refreshMoney makes the credits label show the 500 written to the prefs; user id -1 then
		// gives a generated guest name and logs a successful init.
		output = Play.More("send APIFunctions DropMessage \"refreshMoney;\"\nwait 0.1\nscreen\nsend APIFunctions DropMessage \"SetName;Guest\"\nsend APIFunctions DropMessage \"SetUID;-1\"\nsend APIFunctions DropMessage \"DoneSending;\"\n");
		Assert.Contains("\"500\" #e7c718ff", output);
		Assert.Matches("^Player [0-9]{1,3}$", PlayerPrefs.GetString("playerName"));
		Assert.Contains("log: API init: success", output);
	}

	[Fact]
	public void TheOwnSiteCheckLetsTheGameRunOnlyAtItsHost()
	{
		foreach (string page in new[] { "http://tmp.stuntgame.example/game.html", "http://www.tmp.stuntgame.example/play/" })
		{
			string output = Play.Run("wait 0.1\n", page: page);
			// Both pages at the host, with or without the www prefix, get the script check and no
			// redirect.
			Assert.Contains("eval var ind =  document.location.host.indexOf(\"tmp.stuntgame.example\");", output);
			Assert.DoesNotContain("open ", output);
		}
		// A local file page and a launch with no page get neither the script check nor the
		// redirect.
		string local = Play.Run("wait 0.1\n", page: "file:///C:/games/index.html");
		Assert.DoesNotContain("open ", local);
		Assert.DoesNotContain("eval ", local);
		Assert.DoesNotContain("eval ", Play.Run("wait 0.1\n"));
		foreach (string page in new[] { "http://evil.example/stolen.html", "https://tmp.stuntgame.example/", "http://evil.example/tmp.stuntgame.example/" })
		{
			string output = Play.Run("wait 0.1\n", page: page);
			// An https page and a page whose host only appears in its path are redirected in the
			// same way as another host.
			Assert.Contains("open http://www.stuntgame.example/?invalidHost&InvalidURL=" + page + "invalidType=abs", output);
			Assert.DoesNotContain("eval ", output);
		}
	}

	[Fact]
	public void TheHelpersGiveTheRightResults()
	{
		// Numbers come back as strings and key order is not kept, which is why the keys are
		// compared after Sorted.
		Hashtable json = JSON.ParseJSON("{\"name\":\"car\",\"speed\":12,\"parts\":[\"a\",{\"wheel\":\"4\"}],\"owner\":{\"id\":\"7\",\"tags\":[[\"x\"],[]]}}");
		Assert.Equal(new[] { "name", "owner", "parts", "speed" }, Sorted(json.Keys));
		Assert.Equal("12", json["speed"]);
		ArrayList parts = (ArrayList)json["parts"];
		Assert.Equal(2, parts.Count);
		Assert.Equal("4", ((Hashtable)parts[1])["wheel"]);
		Hashtable owner = (Hashtable)json["owner"];
		Assert.Equal(new[] { "id", "tags" }, Sorted(owner.Keys));
		Assert.Equal("x", ((ArrayList)((ArrayList)owner["tags"])[0])[0]);
		// Spaces and newlines between tokens are skipped, and an empty object becomes an empty
		// Hashtable.
		json = JSON.ParseJSON("{ \"id\" : 7,\n \"tags\" : [ \"x\" , { } ] ,\n \"seen\" : \"yes\" }");
		Assert.Equal(new[] { "id", "seen", "tags" }, Sorted(json.Keys));
		Assert.Equal("7", json["id"]);
		Assert.Equal("x", ((ArrayList)json["tags"])[0]);
		Assert.Empty((Hashtable)((ArrayList)json["tags"])[1]);
		Assert.Equal(2, ((ArrayList)json["tags"]).Count);

		// These are lowercase hex MD5 digests, including the one for an empty input.
		Assert.Equal("5d41402abc4b2a76b9719d911017c592", Md5.Md5Sum("hello"));
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Md5.Md5Sum(""));

		// A path alternates a tag name and an index, "@name" reads an attribute and "_text" reads
		// a node's text.
		XMLNode xml = new XMLParser().Parse("<cars><car name=\"Bolt\"><speed>5</speed></car><car name=\"Apex\"><speed>4</speed></car></cars>");
		Assert.Equal("Apex", xml.GetValue("cars>0>car>1>@name"));
		Assert.Equal("5", xml.GetNode("cars>0>car>0>speed>0").GetValue("_text"));
		Assert.Equal(2, xml.GetNodeList("cars>0>car").Count);

		// A launch is needed before Language and Application can give values.
		Play.Run("wait 0.1\n");
		Assert.Equal("$1,234", Utils.MoneyToString(1234));
		Assert.Equal("default", Language.Get("NO_SUCH_KEY", "default"));
		Assert.Equal("BOOST", Language.Get("GAME_SPEEDMETERBOOST", "default"));
		// With no page, data paths are file URLs under the parent of Application.dataPath.
		Assert.Equal("file://" + Application.dataPath + "/../Data/x.txt", Utils.GetDataPath("Data/x.txt"));
		Play.Run("wait 0.1\n", page: "http://tmp.stuntgame.example/games/play.html");
		// With a page, the path is resolved against the page's folder.
		Assert.Equal("http://tmp.stuntgame.example/games/Data/x.txt", Utils.GetDataPath("Data/x.txt"));
	}

	/// <summary>
	/// Copies the keys into an array and sorts it, so the comparisons do not depend on Hashtable
	/// order.
	/// </summary>
	static string[] Sorted(ICollection keys)
	{
		string[] list = new string[keys.Count];
		keys.CopyTo(list, 0);
		System.Array.Sort(list);
		return list;
	}
}
