// Stand-in for the games portal's branding library shown in the main menu: a blank logo texture,
// and the portal's address opened through Application.OpenURL.
using UnityEngine;

public class DaltavikBranding {
	public static string portalURL = "http://www.games-portal.example/";
	static Texture2D logo;

	public static Texture2D GetLogo () {
		if (logo == null) {
			logo = new Texture2D(200, 30);
			logo.name = "more games";
		}
		return logo;
	}

	public static void OpenBranding () {
		Application.OpenURL(portalURL);
	}
}
