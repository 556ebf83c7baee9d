/*
 * Loads localized messages from an XML asset into a static table, sets a number culture from two
 * of its entries, and installs a bitmap font. Init must run first: it creates an empty table and
 * starts SetLanguage, which parses the asset and passes the finished map to LoadFont. Only
 * LoadFont swaps the map in and sets isInitialized, so callers should poll that flag before
 * relying on Get.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

class Language
{
	public static bool isInitialized = false;
	static Hashtable messages;
	public static CultureInfo cultureInfo = CultureInfo.InvariantCulture;
	
	public static string Get(string key) 
	{	
		if (messages == null) return string.Empty;
		
		string msg = (string)messages[key];
		
		// A missing key comes back marked, e.g. "??TITLE" for key TITLE, so gaps show on screen.
		if (msg == null) return "??" + key;
		
		return msg;
	}
	
	public static string Get(string key, string defaultValue)
	{
		if (messages == null) return string.Empty;
		
		string msg = (string)messages[key];
		
		if (msg == null) return defaultValue;
		
		return msg;
	}
	
	public static void Put(string key, string value)
	{
		messages[key] = value;
	}
	
	public static IEnumerator SetLanguage(MonoBehaviour coroutine) 
	{
		// Build the hashtable for message access
		XMLParser parser = new XMLParser();
		Hashtable node = (Hashtable)parser.Parse(APIFunctions.SP.tAss.text);
		Hashtable langmap = new Hashtable();

		ArrayList arr = (ArrayList) (((ArrayList) node["messagebundle"])[0] as Hashtable)["msg"];
		for (int i = 0; i < arr.Count; i++)
		{
			Hashtable aNode = (Hashtable) arr[i];	
			
			string name = (string) aNode["@name"];
			
			// Appending the empty string turns a missing text node into an empty message instead
			// of null, and literal \n sequences become line breaks.
			string text = (aNode["_text"] + string.Empty).Trim();
			text = text.Replace("\\n", "\n");
			
			langmap[name] = text;
		}
		
		string cultureName = (string)langmap["GAME_NUMBER_FORMAT"];
		string cultureSymbol = (string)langmap["CURRENCY_SYMBOL"];
		SetCulture(cultureName, cultureSymbol);		

		coroutine.StartCoroutine(LoadFont(langmap));

		yield break;
	}
	
	static IEnumerator LoadFont(Hashtable langmap)
	{
		Texture2D fTexture = APIFunctions.SP.fTexture;
		
		messages = langmap;
		
		JFont font = new JFont(APIFunctions.SP.fontDesc.text, fTexture);	
		
		SGUI.SetFont(font);
		
		isInitialized = true;
		yield break;
	}
	
	public static void Init(MonoBehaviour coroutine)
	{
		messages = new Hashtable();
		coroutine.StartCoroutine(SetLanguage(coroutine));
	}
	
	static void SetCulture(string cultureName, string currencySymbol)
	{
		try
		{
			CultureInfo info = CultureInfo.GetCultureInfo(cultureName);
			// Cloning is needed because cultures from GetCultureInfo are read-only; currency is
			// then shown with no decimal digits.
			info = (CultureInfo)info.Clone();
			info.NumberFormat.CurrencySymbol = currencySymbol;
			info.NumberFormat.CurrencyDecimalDigits = 0;
			
			cultureInfo = info;
		}
		catch (Exception e)
		{
			// On failure cultureInfo keeps its previous value, which is invariant by default.
			Debug.Log("error retrieving culture with name[ "+cultureName+"]  and ["+currencySymbol+"]"+e);
		}
	}
	
	static void CrashAndBurn(string msg) 
	{
		Debug.LogError("Failure reading messages: " + msg);
		Application.Quit();
	}
}
