/*
 * Tracks the session score and jump statistics in static fields, saves the best score per level
 * index, and draws them through MyOnGUI, which other code must call since it is not OnGUI. Start
 * takes GameSetup.SP before adding any score saved under "oldScore", an order AddScore needs
 * because it writes to the local player's info. Every 0.6 seconds RebuildScoreList rebuilds the
 * compact score label from GameSetup's player list, and NewScoreMessage shows a centred message
 * for a given number of seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scoreboard : MonoBehaviour {

	[HideInInspector]
	public string playerName = string.Empty;
	
	public GUISkin skin;
	
	public static Scoreboard SP;
	
	public static float lastAirTime;
	public static float bestAirTime;
	public static float lastJump;
	public static float bestJump;
	public static float bestAngles;
	public static float lastAngles;
	public static int loopingCount;
	public static int gapCount;
	
	public static int score;
	
	public static int totalLoopings=0;
	public static int totalGaps=0;
	
	public static string newRecordMessage=string.Empty;
	
	private GameSetup gameSetup;
	
	public float lastScoreShare;
	private int bestScore;
	
	string scoreText="Loading scores";
	int scoreTextLines=1;
	
	[HideInInspector]
	public int onlineScoreID;
	public int nextRanksScore=1000;
	public int lastRanksScore;
	public int nextRanksRank=-1;
	public int currentRank=100;
	public string nextRankPlayer="Loading..";
	public float lastHighscorePosting=-10f;
	public float newRankTextTimeout;
	
	[HideInInspector]
	public bool hidestats=true;
	
	public bool currentlyPosting=false;
	
	public string WEBSITEURL="http://www.games-portal.example/games/";
	
	void Awake(){
		// The key is "bestscore" plus the level index, so level 2 reads "bestscore2"; the static
		// counters left from the previous level are cleared here too.
		bestScore=PlayerPrefs.GetInt("bestscore"+Application.loadedLevel,0);
		SP=this;
		score=0;
		loopingCount=0;
		gapCount=0;
	}
	
	private ArrayList messagesList;
	
	void Start () {
		gameSetup=GameSetup.SP;
		
		// The carried-over score is reset to 0 right after reading, so it is added only once.
		int oldscore=PlayerPrefs.GetInt("oldScore",0);
		PlayerPrefs.SetInt("oldScore",0);
		AddScore(oldscore);
		
		nextRanksScore=1000;
		nextRankPlayer="Loading..";
		
		messagesList=new ArrayList();
		
		// Each total is the tagged object count, e.g. 4 objects tagged "Loopings" show a total of 4.
		totalLoopings=GameObject.FindGameObjectsWithTag("Loopings").Length;
		totalGaps=GameObject.FindGameObjectsWithTag("Gaps").Length;
		
		playerName = PlayerPrefs.GetString("playerName");
	
		// Moving the last posting 10 seconds back lets the first postScore call pass the 5-second
		// check.
		lastHighscorePosting=Time.time-10;
		InvokeRepeating("RebuildScoreList",0,0.6f);
	}
	
	public IEnumerator NewScoreMessage(string message,float seconds){
		// Remove drops the first equal string, so two identical messages each clear one entry when
		// their time runs out.
		messagesList.Add(message);
		yield return new WaitForSeconds(seconds);
		messagesList.Remove(message);
		yield return 0;
	}

	public void MyOnGUI () {
		string messageText=string.Empty;
		int messageLines=0;
		
		foreach (string message in messagesList){
			messageText+=message+"\n";	
			// Each message reserves 45 pixels and the block is centred vertically: two messages
			// take 90 pixels starting 45 above the middle.
			messageLines+=45;
		}
		
		if(messageLines!=0){
		SGUI.Label(new Rect(Screen.width/2-250,Screen.height/2-messageLines*.5f,500,messageLines),messageText,"labelCentered");
		}
	
		// 30 pixels per line; scoreTextLines is one plus the player count, though only the local
		// player's line is written.
		int scoreHeight=30*scoreTextLines;
		// With stats hidden, only the score label and the show button are drawn, and the method
		// returns before the panel.
		if (hidestats){
			SGUI.Label(new Rect(3,110,160,scoreHeight),scoreText,skin.label);
		}
				
		if (hidestats){
			if (SGUI.Button(new Rect(5,35,70,40),Language.Get("GAME_SHOWSTATS"),skin.button))
			{
				hidestats=false;
			}
			return;
		}

		GUI.depth=-1;
		
		GUI.BeginGroup(new Rect(2,45,200,230));
		
		GUI.Box(new Rect(0,0,200,230),string.Empty);
		
		GUILayout.BeginArea(new Rect(5,0,200,230));
		
		int StatsHeight=0;
		
		// Each localized string has ${X} replaced by its value and, for loopings and gaps,
		// ${TOTAL} by the count of tagged objects in the level.
		string statsText=	Language.Get("GAME_STATS_LASTAIRTIME").Replace("${X}",lastAirTime+string.Empty)+"\n"+
								Language.Get("GAME_STATS_LASTJUMP").Replace("${X}",lastJump+string.Empty)+"\n"+
								Language.Get("GAME_STATS_LASTANGLE").Replace("${X}",lastAngles+string.Empty)+"\n\n"+
						
								
								Language.Get("GAME_STATS_BESTAIR").Replace("${X}",bestAirTime+string.Empty)+"\n"+
								Language.Get("GAME_STATS_BESTJUMP").Replace("${X}",bestJump+string.Empty)+"\n"+
								Language.Get("GAME_STATS_BESTANGLE").Replace("${X}",bestAngles+string.Empty)+"\n\n"+
								
								Language.Get("GAME_STATS_LOOPINGS").Replace("${X}",loopingCount+string.Empty).Replace("${TOTAL}",totalLoopings+string.Empty)+"\n"+
								Language.Get("GAME_STATS_SPECIAL").Replace("${X}",gapCount+string.Empty).Replace("${TOTAL}",totalGaps+string.Empty)+"\n"+

								Language.Get("GAME_STATS_SCORE").Replace("${X}",score+string.Empty)+string.Empty
								;
								
		StatsHeight+=10;
		SGUI.Label(new Rect(5,StatsHeight,184,185),statsText,skin.label);
		
		if (SGUI.Button(new Rect(60,184,70,40),Language.Get("GAME_STATS_CLOSE"),skin.button))
		{
			hidestats=true;
		}
		
		GUILayout.EndArea();

		GUI.EndGroup();
		
		
	}
	
	public void ResetStats(){
		
	}
	
	public GUIStyle statBoxStyle;

	public void RebuildScoreList(){
		ArrayList players=gameSetup.GetPlayerList();
		players.Sort(new PlayerInfoListSorter());
		
		scoreTextLines=1;
		scoreText=string.Empty;
		foreach (PlayerInfo p in players){
			scoreTextLines++;
			// Only the local player adds a line, wrapped in the escape codes shown.
			if (p.isLocal){
				scoreText+="Score: \\cFF0000FF"+p.score+"\\cFFFFFFFF\n";	
			}
		}
	}
	
	[RPC]
	public void AddScore(int points){
		score+=points;
		gameSetup.localPlayerInfo.score+=points;
		
		if (score>bestScore){
			bestScore=score;
			PlayerPrefs.SetInt("bestscore"+Application.loadedLevel,score);
		}
	}
	
	public void postScore(string name,int score,int onlyUpdate){
		// Skips while a post runs, within 5 seconds of the last one, or within 30 when onlyUpdate
		// is 1: a posting at 100 blocks calls until after 105, and update-only calls until after
		// 130.
		if (currentlyPosting || lastHighscorePosting+5f>=Time.time ||
			(onlyUpdate==1 && lastHighscorePosting+30f>=Time.time)){
			return;
		}
		lastHighscorePosting=Time.time;
	}
}
