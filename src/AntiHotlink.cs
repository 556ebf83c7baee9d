/*
 * In a web-player build, checks the page URL and then the player's source URL against validHost.
 * On the first mismatch it opens invalidHostRedirect with the rejected URL appended. When both
 * pass, it sends a JavaScript host check to the hosting page. ValidURLSRC adds its own rules on
 * top of ValidURL.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class AntiHotlink : MonoBehaviour {
	public static string validHost = "tmp.stuntgame.example/";
	public static string invalidHostRedirect = "http://www.stuntgame.example/?invalidHost";

	/// <summary>
	/// Does nothing outside the web player. Each failing check returns right after OpenURL, so a
	/// call opens at most one redirect.
	/// </summary>
	public static void TestPiracy(){
		if(!Application.isWebPlayer){
			return;
		}
		if(	Application.absoluteURL.IndexOf("file:///C:/")==0){
			// we are testing locally
			return;
		}
		if(!ValidURL(Application.absoluteURL, validHost)){
			Application.OpenURL(invalidHostRedirect+"&InvalidURL="+Application.absoluteURL+"invalidType=abs");
			return;
		}
		if(!ValidURLSRC(Application.srcValue, validHost)){
			Application.OpenURL(invalidHostRedirect+"&InvalidURL="+Application.srcValue+"invalidType=src");
			return;
		}
		// Strips the slash so the value can match document.location.host, which holds no path.
		// Because the field is static, it stays changed for later calls.
		validHost = validHost.Replace("/", string.Empty);
		// below is secondary security. it is easy to remove but it would already stop some pranksters
		string js = "var ind = "+
					" document.location.host.indexOf(\""+validHost+"\"); if(ind==-1)"+
					"{"+
					" document.location='"+invalidHostRedirect+"&InvalidURL='+document.location+'invalidType=js'; "+
					"}"+
					"if(ind==-1 )"+
					"{"+
					" document.location='"+invalidHostRedirect+"&InvalidURL='+document.location+'invalidType=js'; "+
					"} "+
					"";
		Application.ExternalEval(js);
	}

	/// <summary>
	/// A source URL passes if ValidURL accepts it, or if it contains none of the http, https, ftp
	/// or www markers. A bare relative file name therefore passes.
	/// </summary>
	static bool ValidURLSRC(string URL, string validH){
		if(ValidURL(URL, validH)){
			return true;
		}
		if(URL.Contains("http://")){
			return false;
		}
		if(URL.Contains("https://")){
			return false;
		}
		if(URL.Contains("ftp://")){
			return false;
		}
		if(URL.Contains("www.")){
			return false;
		}
		return true;
	}
	
	static bool ValidURL(string u, string validH){
		string URL = u.ToLower();
		Regex r = new Regex("http://[a-z]*."+validH);
		Match m = r.Match(URL);
		if(m.Success){
			return true;
		}
		if(URL.IndexOf("http://"+validH)==0){
			return true;
		}
		return false;
	}
}
