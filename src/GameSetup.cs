using UnityEngine;
using System.Collections;

/// <summary>
/// Sets up a level: the player list, the chosen car at a spawn point, the play time and the
/// events, and draws the level's GUI.
/// </summary>
public class GameSetup : MonoBehaviour {
	public static GameSetup SP;
	public static bool ISMULTIPLAYER = false;
	public static bool RUNEVENTS = false;

	public GUISkin skin;
	public Transform thisLevelsWheelSlipPrefab;
	public PlayerInfo localPlayerInfo;

	ArrayList playerList = new ArrayList();

	void Awake () {
		SP = this;
		localPlayerInfo = new PlayerInfo();
		localPlayerInfo.networkPlayer = Network.player;
		localPlayerInfo.name = PlayerPrefs.GetString("playerName");
		localPlayerInfo.isLocal = true;
		playerList.Add(localPlayerInfo);
	}

	void Start () {
		// The car chosen in the garage; 48 is the free car.
		GameObject car = (GameObject) Instantiate(AssetBundleLoader.GetCar(PlayerPrefs.GetInt("carInt", 48)));
		Car carScript = car.GetComponent<Car>();
		carScript.SpawnCar();
		car.GetComponent<CarNetworkInit>().SetOwner(true);
		localPlayerInfo.transform = car.transform;

		Speedmeter speedmeter = (Speedmeter) FindObjectOfType(typeof(Speedmeter));
		if (speedmeter) speedmeter.SetCar(carScript);

		StartCoroutine(APIFunctions.SP.StartGame());

		if (RUNEVENTS) {
			StartCoroutine(Events.SP.StartEvent(GetChallengeEvent(GetChallengeNr())));
		}
	}

	/// <summary>
	/// Challenges 1-3 collect coins, 4-6 race the checkpoints and 7-9 gain score; no challenge
	/// (0) gives -1, a random event.
	/// </summary>
	static int GetChallengeEvent (int challengeNr) {
		if (challengeNr <= 0) return -1;
		if (challengeNr <= 3) return (int) GameEvent.pickupevent;
		if (challengeNr <= 6) return (int) GameEvent.checkpointrace;
		return (int) GameEvent.scoregain;
	}

	public int GetChallengeNr () {
		return PlayerPrefs.GetInt("currentChallenge", 0);
	}

	public ArrayList GetPlayerList () {
		return playerList;
	}

	public ArrayList GetPlayerListCopy () {
		return new ArrayList(playerList);
	}

	/// <summary>
	/// Null when no player in the list has that network player.
	/// </summary>
	public PlayerInfo GetPlayer (NetworkPlayer player) {
		foreach (PlayerInfo info in playerList) {
			if (info.networkPlayer == player) return info;
		}
		return null;
	}

	/// <summary>
	/// Ends the play time, hands in the score and leaves a network game.
	/// </summary>
	public IEnumerator StopGame () {
		yield return StartCoroutine(APIFunctions.SP.EndGame());
		yield return StartCoroutine(APIFunctions.SP.UpdateHighscore(Scoreboard.score));
		if (Network.isServer || Network.isClient) {
			Network.Disconnect();
		}
	}

	void OnGUI () {
		GUI.skin = skin;
		Scoreboard.SP.MyOnGUI();
		Events.SP.MyOnGUI();
		GameMenu.SP.MyOnGUI();
	}
}
