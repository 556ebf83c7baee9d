// Stand-in for the publisher's branding library shown by the preloader: a blank logo texture.
using UnityEngine;

public class SpilBranding {
	static Texture2D logo;

	public static Texture2D GetLogo () {
		if (logo == null) {
			logo = new Texture2D(256, 128);
			logo.name = "publisher logo";
		}
		return logo;
	}
}
