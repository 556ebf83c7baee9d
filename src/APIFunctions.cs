/*
 * Keeps the player's name, id, credits, unlocked cars, last played day and total play time,
 * storing each value in PlayerPrefs as a string. One instance survives scene loads, and Awake logs
 * in under the saved name with ID 1, so uid becomes "1" before GotAppData loads the stored values.
 * Credit changes go through ReceiveCredits or RemoveCredits, which update a plain total and a
 * doubled copy before SetCredits compares them and saves. Several coroutines return early while
 * uid is "-1", and DropMessage takes "key;value" strings that change uid, the name or the tokens.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class APIFunctions : MonoBehaviour
{
	public TextAsset tAss;
	public TextAsset fontDesc;
	public Texture2D fTexture;
	
	public static int APIFunctionsRetryCount=0;
	public static int APIFunctionsMaxRetryCount=4;
	
	public static APIFunctions SP;
	
	static bool initialized=false;
	
	int crashdriveCredits=0;
	/// <summary>
	/// Kept at twice crashdriveCredits; SetCredits compares half of it with the plain total.
	/// </summary>
	int crashdriveCreditsDoubled=0;
	string unlockedCarsString="";
	int lastPlayedDayInt=-1;
	public static int totalPlayTime=0;
	
	public static string uid;// User id to be used on the scoreboard on the website
	public static string username;// Display name
	public static Hashtable theAPIResponse;
	
	string netlogToken="";
	string netlogLanguage="";
	
	float timeStarted;
	
	void Awake()
	{
		// A second instance destroys its own GameObject, so SP keeps pointing at the first one.
		if (SP && SP!=this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(this);
		SP=this;
		
		string nick=PlayerPrefs.GetString("playerName","Guest");
		
		LoggedIn(nick,nick,1);
		initialized=true;
		
		GotAppData();
		
	}
	
	public void ChangeName(string name){
		username=name;
		// Integer Random.Range excludes its upper bound, so the name becomes one of "Player 1" to
		// "Player 998".
		if (username=="Guest"){
			username="Player "+Random.Range(1,999);	
		}
		PlayerPrefs.SetString("playerName",username);
	}

	public void LoggedIn(string nickname,string name,int ID){
		ChangeName(name);
		uid=string.Empty+ID;
		
		StartCoroutine(RequestAppData());
	}
	
	public IEnumerator RequestAppData(){
		if (uid=="-1"){
			yield break;	
		}
		
		GotAppData();
		
	}
	
	public void GotAppData(){
		// Missing keys fall back to the defaults shown; int.Parse throws a FormatException if a
		// stored value is not a number. The doubled copy is rebuilt from the loaded credits, so
		// 120 stored gives 240.
		lastPlayedDayInt=int.Parse(PlayerPrefs.GetString("lastday","-1"));
		crashdriveCredits=int.Parse(PlayerPrefs.GetString("CDcredits","0"));
		crashdriveCreditsDoubled=crashdriveCredits*2;
		unlockedCarsString=PlayerPrefs.GetString("unlockedcars",string.Empty);
		totalPlayTime=int.Parse(PlayerPrefs.GetString("totalPlayTime","0"));

		initialized=true;
	}
	
	public IEnumerator PostAppData(string key, string value){
		PlayerPrefs.SetString(key,value);
		
		yield break;
	}
	
	public static bool HasLoaded(){
		return initialized;	
	}
	
	IEnumerator Start ()
	{
		yield return new WaitForSeconds (0.1f);
		// Application.ExternalCall asks the hosting page's JavaScript for the user details; the
		// loop then waits one frame at a time until initialized is true.
		if (!initialized && Utils.IsWebPlayer())
		{
			Application.ExternalCall("GetUserDetails", "");
		}
		while (!initialized)
		{
			yield return 0;
		}
	}
	
	public void PrintError(string err){
		Debug.LogError("Gatcha->PrintError: "+err);
	}
	
	
	public IEnumerator StartGame(){
		if (uid=="-1"){
			yield break;	
		}
		
		timeStarted=Time.time;
	}
	
	public IEnumerator EndGame(){
		if (uid=="-1"){
			yield break;	
		}
		
		// Adds the whole seconds since StartGame, truncated: a game started at 12.4 and ended at
		// 75.9 adds 63.
		totalPlayTime+=(int)(Time.time-timeStarted);
		
		yield return StartCoroutine( PostAppData("totalPlayTime",totalPlayTime+string.Empty));
	}
	
	public IEnumerator UpdateHighscore(int score)
	{
		if (uid=="-1"){
			yield break;	
		}
		// Time.time counts from application start, so at 10 seconds any score above 5000 is logged
		// and dropped.
		if (score > Time.time * 500){
			Debug.LogError("Impossible score:"+score+" in "+Time.time);
			yield break;
		}
		
	}
	
	public int GetCredits(){
		return crashdriveCredits;	
	}
	
	public string GetUnlockedCars(){
		// Reloads every stored value first, which also replaces the in-memory credits and last
		// played day with the saved ones.
		GotAppData();
		return unlockedCarsString;	
	}
	
	public int GetLastPlayedDay(){
		return lastPlayedDayInt;
	}
	
	public void SetLastPlayedDay(int newDay){
		// Only the in-memory value changes; nothing here writes it to PlayerPrefs.
		lastPlayedDayInt=newDay;
	}
	
	public IEnumerator SetCredits(){
		
		// The total is cut down only when it exceeds half the doubled copy. Example: credits 100
		// and doubled 200, receiving 50 gives 150 and 300; half of 300 is not below 150, so 150 is
		// saved under "CDcredits".
		if (crashdriveCreditsDoubled*.5f<crashdriveCredits) {
			crashdriveCredits=(int)(crashdriveCreditsDoubled*.5f);
			Debug.LogError("Cheater: credits");
		}

		yield return StartCoroutine(PostAppData("CDcredits",crashdriveCredits+string.Empty));
	}
	
	public IEnumerator ReceiveCredits(int much){
		crashdriveCredits+=much;
		crashdriveCreditsDoubled+=(much*2);
		yield return StartCoroutine(SetCredits());		
	}
	
	public IEnumerator RemoveCredits(int much){
		crashdriveCredits-=much;
		crashdriveCreditsDoubled-=(much*2);
		yield return StartCoroutine(SetCredits());		
	}
	
	public void DropMessage(string msg)
	{
		Debug.Log("DropMessage "+msg);
		// Splits at the first semicolon only, so "SetUID;42" sets uid to "42" and later semicolons
		// stay in the value; a message without a semicolon is ignored.
		int dotIndex = msg.IndexOf(";");
		if (dotIndex != -1)
		{
			string key = msg.Substring(0,dotIndex);
			string val = msg.Substring(dotIndex+1,msg.Length - (dotIndex+1));
			if (key == "refreshMoney")
			{
				StartCoroutine(RequestAppData());
			}
			else if (key == "SetUID")
			{
				uid=val+string.Empty;
			}
			else if (key == "SetName")
			{
				// Only the stored name changes; username keeps its old value until ChangeName
				// runs.
				if (val=="Guest"){
					val="Player "+Random.Range(1,999);	
				}
				PlayerPrefs.SetString("playerName",val);
			}
			else if (key == "NetlogToken")
			{
				netlogToken = val;
			}
			else if (key == "NetlogLanguage")
			{
				netlogLanguage = val;
			}
			else if (key == "DoneSending")
			{
				// Initialization is marked done here only while uid is still "-1".
				if (uid=="-1"){
					Debug.Log("API init: success");
					initialized=true;	
				}
			}
		}
	}
	
	public static void SetPanicText(string p){
		Debug.LogError("SHOULD NEVER HAPPEN! Error:"+p);
	}
}
