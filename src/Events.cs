/*
 * Runs one timed multiplayer event at a time: a purple gap, a checkpoint race, a score gain or a
 * coin pickup. StartEvent runs only on the server or offline. It picks an event, starts it on the
 * tagged scene objects and forwards the start to clients as buffered RPCs in group 3. It then sets
 * a shared deadline. Update watches that deadline, and the Finished or Failed handlers decide the
 * result and broadcast FinishedEvent. FinishedEvent clears the buffered RPCs, then either ends a
 * challenge game or waits ten seconds and starts the next random event. The runningEvent and
 * eventLoopRunning flags stop two events, or two endings, from overlapping.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton in SP, set in Awake; other scripts read eventStatusInt and the event goal through it.
/// </summary>
public class Events : MonoBehaviour {
    public static Events SP;
    /// <summary>
    /// True from an event's start until FinishedEvent; every Finished and Failed handler returns
    /// early while it is false, so an event ends only once.
    /// </summary>
    bool runningEvent;
    /// <summary>
    /// True during the ten-second pause after an event ends, so StartEvent refuses to start another
    /// one then.
    /// </summary>
    bool eventLoopRunning;
    /// <summary>
    /// Index of the last randomly chosen event, used to make an immediate repeat less likely; an
    /// explicit start index does not update it.
    /// </summary>
    int lastEvent = -1;
    string eventDescription = string.Empty;
    GameEvent currentEvent;
    Scoreboard scoreboard;
    GameSetup gameSetup;
    string eventStatusText = string.Empty;
    /// <summary>
    /// Absolute deadline in whole seconds of Time.time, truncated to int.
    /// </summary>
    int eventTimeout;
    public GUISkin skin;

    /// <summary>
    /// Read from PlayerPrefs only in challenge mode; 0 means use each event's default goal or
    /// timeout.
    /// </summary>
    int challengeParamter = 0;
    /// <summary>
    /// Coin goal of the current pickup event, which FinishedPickupEvent compares against.
    /// </summary>
    int thisEventParameter = 0;
    public AudioClip endGameSound;
    /// <summary>
    /// Whole seconds to the deadline, recomputed every Update; it goes negative once the deadline
    /// passes.
    /// </summary>
    int timeLeft;
    int eventStatusInt;

    void Awake() {
        SP = this;
        // Puts this view's RPCs in group 3, so Network.RemoveRPCsInGroup(3) can drop the buffered
        // event starts and late joiners do not replay an event that has ended.
        networkView.group = 3;
    }

    public int GetEventParameter() {
        return thisEventParameter;
    }

    void Start() {
        challengeParamter = 0;
        // A nonzero challenge number means a single-challenge game, which ends the match after the
        // first event in FinishedEvent.
        if (GameSetup.SP.GetChallengeNr() != 0) {
            audio.Play();
            challengeParamter = PlayerPrefs.GetInt("challengeParameter", 0);
        }
        scoreboard = Scoreboard.SP;
        gameSetup = GameSetup.SP;
    }

    public void SetStatusInt(int newI) {
        eventStatusInt = newI;
    }

    public void MyOnGUI() {
        if (runningEvent) {
            SGUI.Label(new Rect(Screen.width - 500, -10, 500, 60), "\\cfffc00ff" + Language.Get("EVENT_CURRENTEVENT") + " \\cff0000ff" + eventDescription, "labelRight");
            // The countdown shows only before the deadline; for example timeLeft 125 gives mins
            // "2" and secs "5", padded to "05", so it shows 2:05.
            if (eventTimeout > Time.time) {
                string secs = timeLeft % 60 + "";
                string mins = Mathf.Ceil(timeLeft / 60) + "";
                if (secs.Length <= 1) {
                    secs = "0" + secs;
                }

                SGUI.Label(new Rect(Screen.width - 95, 20, 90, 45), "\\cffffffff" + mins + ":" + secs, "labelRight");
            }

            // Only the pickup and checkpoint events set a status label; FinishedEvent clears it
            // back to empty, which hides this line.
            if (eventStatusText != string.Empty) {
                SGUI.Label(new Rect(3, 140, 160, 30), eventStatusText + "\\cff0000ff " + eventStatusInt, skin.label);
            }
        }
    }

    [RPC]
    public void SetTimeLeft(int timeLeft) {
        // Converts a remaining-seconds count into this machine's own Time.time deadline, since
        // each machine's clock has a different origin.
        eventTimeout = (int) (Time.time + timeLeft);
    }

    public void OnPlayerConnected(NetworkPlayer player) {
        // Sends the remaining seconds to a player who joins mid-event, so their countdown matches
        // the server's.
        networkView.RPC("SetTimeLeft", player, timeLeft);
    }

    void Update() {
        if (!runningEvent) {
            return;
        }

        timeLeft = (int) (eventTimeout - Time.time);
        if (timeLeft <= 0) {
            // Only the server, or a game with no connections, ends events; connected clients wait
            // for the FinishedEvent RPC.
            if (Network.isServer || Network.connections.Length == 0) {
                if (currentEvent == GameEvent.purplegap) {
                    GapEventFailed();
                } else if (currentEvent == GameEvent.checkpointrace) {
                    CheckpointEventFailed();
                } else if (currentEvent == GameEvent.scoregain) {
                } else if (currentEvent == GameEvent.pickupevent) {
                    FinishedPickupEvent();
                } else {
                    Debug.LogError("Unknown event!");
                }
            }
        } else if (GameSetup.SP.GetChallengeNr() != 0 && currentEvent == GameEvent.scoregain && GameSetup.SP.localPlayerInfo.score >= challengeParamter) {
            // In a challenge, reaching the score target moves scoreWaitTime into the past, so the
            // waiting StartScoreEvent loop ends at its next one-second check.
            scoreWaitTime = Time.time - 1.0f;
        }
    }

    public IEnumerator StartEvent(int startEvent) {
        // Connected clients never choose events; they only receive the start RPCs.
        if (eventLoopRunning || runningEvent || (!Network.isServer && Network.connections.Length != 0)) {
            yield break;
        }

        if (Network.isServer) {
            networkView.RPC("StopAllEvents", RPCMode.AllBuffered);
        } else {
            StopAllEvents();
        }
        // Short wait before choosing the next event, after the stop has been sent.
        yield return new WaitForSeconds(0.2f);

        if (startEvent >= 0) {
            currentEvent = (GameEvent) startEvent;
        } else {
            // Random.Range with ints excludes the upper bound, so only enum values 0 to 2 are
            // drawn here; one redraw lowers the chance of repeating the last event but does not
            // rule it out.
            currentEvent = (GameEvent) UnityEngine.Random.Range(0, 3);
            if (lastEvent != -1 && lastEvent == (int) currentEvent) {
                currentEvent = (GameEvent) UnityEngine.Random.Range(0, 3);
            }
            lastEvent = (int) currentEvent;
        }

        runningEvent = true;
        int timeoutSeconds = 10;
        if (currentEvent == GameEvent.purplegap) {
            StartPurpleGapEvent();
            timeoutSeconds = (int) GameEventTimeouts.purplegap;
        } else if (currentEvent == GameEvent.checkpointrace) {
            StartCheckpointRace();
            if (challengeParamter != 0) {
                // A challenge parameter is read as minutes for the checkpoint race, so 3 gives a
                // 180-second timeout.
                timeoutSeconds = challengeParamter * 60;
            } else {
                timeoutSeconds = (int) GameEventTimeouts.checkpointrace;
            }
        } else if (currentEvent == GameEvent.scoregain) {
            int score = 2000;
            if (challengeParamter != 0) {
                score = challengeParamter;
            }
            timeoutSeconds = (int) GameEventTimeouts.scoregain;
            // Runs as a coroutine because it waits for the whole score window before judging the
            // result.
            StartCoroutine(StartScoreEvent(score));
        } else if (currentEvent == GameEvent.pickupevent) {
            int goal = 15;
            if (challengeParamter != 0) {
                goal = challengeParamter;
            }
            timeoutSeconds = (int) GameEventTimeouts.pickupevent;
            // The goal is stored before the pickup starts, because FinishedPickupEvent reads it
            // when time runs out.
            thisEventParameter = goal;
            StartPickupEvent(goal);
        } else {
            Debug.LogError("Unknown event!");
        }

        if (Network.isServer) {
            // Sent to all players, so each one computes its own deadline from its local Time.time.
            networkView.RPC("StartTimer", RPCMode.All, timeoutSeconds);
        } else {
            StartTimer(timeoutSeconds);
        }
    }

    [RPC]
    void StartTimer(int seconds) {
        eventTimeout = (int) Time.time + seconds;
    }

    [RPC]
    void StartPickupEvent(int pickupGoal) {
        // Every machine reaches this point, either from StartEvent or from the RPC, so each one
        // sets its own banner and flags before the network check below.
        StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("EVENT_STARTED_PICKUP").Replace("${X}", "" + pickupGoal), 5.0f));
        eventDescription = Language.Get("EVENT_DESCR_PICKUP").Replace("${X}", "" + pickupGoal);
        runningEvent = true;
        currentEvent = GameEvent.pickupevent;

        if (!Network.isServer && Network.connections.Length != 0) {
            return;
        }

        if (Network.isServer) {
            // Buffered to the other players only, because this machine has already run the method.
            networkView.RPC("StartPickupEvent", RPCMode.OthersBuffered, pickupGoal);
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("PickupEvent");
        foreach (GameObject go in gos) {
            if (Network.isServer) {
                go.networkView.RPC("StartPickupEvent", RPCMode.AllBuffered);
            } else {
                // Offline there is no network view to route an RPC through, so the message is sent
                // straight to the object.
                go.SendMessage("StartPickupEvent");
            }
        }
        eventStatusText = "Collected coins:";
        eventStatusInt = 0;
    }

    [RPC]
    IEnumerator StartScoreEvent(int scoreGoal) {
        StartCoroutine(scoreboard.NewScoreMessage(Language.Get("EVENT_STARTED_SCORE").Replace("${X}", string.Empty + scoreGoal), 5.0f));
        eventDescription = Language.Get("EVENT_DESCR_SCORE").Replace("${X}", string.Empty + scoreGoal);
        runningEvent = true;
        currentEvent = GameEvent.scoregain;

        if (!Network.isServer && Network.connections.Length != 0) {
            yield break;
        }

        if (Network.isServer) {
            networkView.RPC("StartScoreEvent", RPCMode.OthersBuffered, scoreGoal);
        }

        // Clones each player's info so their scores at the event start are kept for the later
        // comparison.
        ArrayList players = gameSetup.GetPlayerListCopy();
        ArrayList scoreListCopy = new ArrayList();

        foreach (PlayerInfo playerI in players) {
            scoreListCopy.Add(playerI.Clone());
        }

        scoreWaitTime = Time.time + (int) GameEventTimeouts.scoregain;
        // Checked once a second, so a deadline moved earlier by Update ends the wait within about
        // one second.
        while (scoreWaitTime > Time.time) {
            yield return new WaitForSeconds(1.0f);
        }

        // Judges gains against the start snapshot, e.g. a player at 500 who now has 2700 gained
        // 2200, which meets a 2000 goal.
        FinishedScoreEvent(scoreListCopy, scoreGoal);
    }

    [RPC]
    void StartCheckpointRace() {
        Debug.Log("StartCheckpointRace 1");
        StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("EVENT_STARTED_CHECKPOINTS"), 5.0f));
        eventDescription = Language.Get("EVENT_DESCR_CHECKPOINTS");
        runningEvent = true;
        currentEvent = GameEvent.checkpointrace;
        if (!Network.isServer && Network.connections.Length != 0) {
            return;
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Checkpoint");
        foreach (GameObject go in gos) {
            if (Network.isServer) {
                go.networkView.RPC("StartCPEvent", RPCMode.AllBuffered);
            } else {
                go.SendMessage("StartCPEvent");
            }
        }
        Debug.Log("StartCheckpointRace3");

        if (Network.isServer) {
            // Here the checkpoints are started before the race is forwarded to clients, the
            // reverse of the pickup event's order.
            networkView.RPC("StartCheckpointRace", RPCMode.OthersBuffered);
        }
        eventStatusText = "Checkpoints:";
        eventStatusInt = 0;
    }

    [RPC]
    void StartPurpleGapEvent() {
        StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("EVENT_STARTED_PURPLEGAP"), 5.0f));
        eventDescription = Language.Get("EVENT_DESCR_PURPLEGAP");
        runningEvent = true;
        currentEvent = GameEvent.purplegap;

        if (!Network.isServer && Network.connections.Length != 0) {
            return;
        }

        if (Network.isServer) {
            networkView.RPC("StartPurpleGapEvent", RPCMode.OthersBuffered);
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Gaps");
        // Only one randomly chosen gap is activated for the event.
        GameObject picked = gos[UnityEngine.Random.Range(0, gos.Length)];
        ScoreColliderScript picked_scs = picked.GetComponent<ScoreColliderScript>();
        if (Network.isServer) {
            picked_scs.networkView.RPC("StartGAPEvent", RPCMode.AllBuffered);
        } else {
            picked_scs.StartGAPEvent();
        }
    }

    public void FinishedPickupEvent() {
        if (!runningEvent) {
            return;
        }

        ArrayList players = gameSetup.GetPlayerList();
        foreach (PlayerInfo pi in players) {
            // Resets the scratch counters before counting, so counts from an earlier pickup event
            // are not added in.
            pi.tmpCounter = 0;
        }

        NetworkPlayer our_best_picker = Network.player;
        GameObject[] gos = GameObject.FindGameObjectsWithTag("PickupEvent");
        int numEventObjects = gos.Length;
        foreach (GameObject go in gos) {
            PickupEvent pEvent = go.GetComponent<PickupEvent>();
            if (pEvent.WasPickedUp()) {
                PlayerInfo pickerInfo = gameSetup.GetPlayer(pEvent.GetPicker());
                if (pickerInfo != null) {
                    pickerInfo.tmpCounter += 1;
                }
            }
            if (Network.isServer) {
                go.networkView.RPC("ClearEvent", RPCMode.All);
            } else {
                go.SendMessage("ClearEvent");
            }
        }

        int ourBestCounter = 0;
        int totalCoinsPicked = 0;
        foreach (PlayerInfo pi in players) {
            totalCoinsPicked += pi.tmpCounter;
            // The >= comparison lets a later player in the list win a tie, and with zero coins the
            // last player becomes the best picker.
            if (pi.tmpCounter >= ourBestCounter) {
                our_best_picker = pi.networkPlayer;
                ourBestCounter = pi.tmpCounter;
            }
        }

        // Success depends on the total coins from all players, but the 1000 points go only to the
        // best picker; for example, a goal of 15 with picks of 9 and 7 totals 16, so the player
        // with 9 scores.
        if (totalCoinsPicked >= thisEventParameter) {
            // Equal to the local player, or either player printing as "-1", means the score is
            // added on this machine instead of sent by RPC.
            if (our_best_picker == Network.player || "" + our_best_picker == "-1" || "" + Network.player == "-1") {
                scoreboard.AddScore(1000);
            } else {
                scoreboard.networkView.RPC("AddScore", our_best_picker, 1000);
            }
        }

        bool didWin = false;
        string scoreBoardMessage = Language.Get("EVENT_COINS_FAILED").Replace("${X}", "" + thisEventParameter);
        string playerName = gameSetup.GetPlayer(our_best_picker).name;
        if (totalCoinsPicked >= thisEventParameter) {
            scoreBoardMessage = Language.Get("EVENT_PICKUP_FINISHED").Replace("${PLAYER}", playerName).Replace("${COINS}", "" + ourBestCounter).Replace("${TOTAL}", "" + numEventObjects);
            didWin = true;
        }
        networkView.RPC("FinishedEvent", RPCMode.All, didWin, our_best_picker, scoreBoardMessage);
    }

    public void GapEventFailed() {
        if (!runningEvent) {
            return;
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Gaps");
        foreach (GameObject go in gos) {
            if (Network.isServer) {
                go.networkView.RPC("ClearEvent", RPCMode.All);
            } else {
                go.SendMessage("ClearEvent");
            }
        }

        string scoreBoardMessage = Language.Get("EVENT_GAP_FAILED");
        // A failed event passes the local player as the winner; FinishedEvent ignores the winner
        // when didWin is false.
        networkView.RPC("FinishedEvent", RPCMode.All, false, Network.player, scoreBoardMessage);
    }

    public void FinishedPurpleGapEvent(NetworkPlayer theWinner) {
        if (!runningEvent) {
            return;
        }

        // Adds the points and takes the name from PlayerPrefs on the machine that calls this, so
        // it is meant to run on the winner's machine.
        scoreboard.AddScore(1000);

        string scoreBoardMessage = Language.Get("EVENT_GAP_FINISHED").Replace("${PLAYER}", PlayerPrefs.GetString("playerName"));
        networkView.RPC("FinishedEvent", RPCMode.All, true, theWinner, scoreBoardMessage);
    }

    public void FinishedScoreEvent(ArrayList scoreListCopy, int scoreGoal) {
        if (!runningEvent) {
            return;
        }

        PlayerInfo bestGainer = null;
        int gain = 0;
        foreach (PlayerInfo pi in scoreListCopy) {
            int newScore = gameSetup.GetPlayer(pi.networkPlayer).score;
            int myGain = newScore - pi.score;
            // Because the comparison is >= from zero, ties go to the later player in the snapshot.
            if (myGain >= gain) {
                gain = myGain;
                bestGainer = pi;
            }
        }
        string scoreBoardMessage;
        bool didWin = false;
        if (gain >= scoreGoal) {
            didWin = true;
            if (bestGainer.networkPlayer == Network.player || "" + bestGainer.networkPlayer == "-1" || "" + Network.player == "-1") {
                Scoreboard.SP.AddScore(1000);
            } else {
                Scoreboard.SP.networkView.RPC("AddScore", bestGainer.networkPlayer, 1000);
            }
            scoreBoardMessage = Language.Get("EVENT_SCORE_WINNER").Replace("${PLAYER}", bestGainer.name).Replace("${X}", "" + gain);
        } else {
            scoreBoardMessage = Language.Get("EVENT_SCORE_NOONE").Replace("${X}", "" + gain).Replace("${Y}", "" + scoreGoal);
        }

        networkView.RPC("FinishedEvent", RPCMode.All, didWin, bestGainer.networkPlayer, scoreBoardMessage);
    }

    public void CheckpointEventFailed() {
        if (!runningEvent) {
            return;
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Checkpoint");
        foreach (GameObject go in gos) {
            if (Network.isServer) {
                go.networkView.RPC("ClearEvent", RPCMode.All);
            } else {
                go.SendMessage("ClearEvent");
            }
        }

        string scoreBoardMessage = Language.Get("EVENT_CP_FAILED");
        networkView.RPC("FinishedEvent", RPCMode.All, false, Network.player, scoreBoardMessage);
    }

    public void FinishedCPEvent(NetworkPlayer theWinner) {
        if (!runningEvent) {
            return;
        }
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Checkpoint");
        foreach (GameObject go in gos) {
            if (Network.isServer) {
                go.networkView.RPC("ClearEvent", RPCMode.All);
            } else {
                go.SendMessage("ClearEvent");
            }
        }

        // Like the gap finish, the points and the name come from the machine that calls this.
        Scoreboard.SP.AddScore(1000);

        string scoreBoardMessage = Language.Get("EVENT_CP_FINISHED").Replace("${PLAYER}", PlayerPrefs.GetString("playerName"));
        networkView.RPC("FinishedEvent", RPCMode.All, true, theWinner, scoreBoardMessage);
    }

    [RPC]
    public IEnumerator FinishedEvent(bool didWin, NetworkPlayer winner, string scoreBoardMessage) {
        // Drops any repeat call, so a second finish RPC for the same event does nothing.
        if (!runningEvent) {
            yield break;
        }

        StartCoroutine(Scoreboard.SP.NewScoreMessage(scoreBoardMessage, 4.0f));
        eventStatusText = string.Empty;
        eventStatusInt = 0;

        // Set before runningEvent is cleared, so a StartEvent call in between still returns at its
        // guard.
        eventLoopRunning = true;
        runningEvent = false;
        // Removes the buffered start RPCs so players who join later do not restart the event that
        // just ended.
        Network.RemoveRPCsInGroup(3);

        if (didWin) {
            // Each machine checks whether it is the winner, so only the winner's machine requests
            // the 25 credits.
            if (winner == Network.player || "" + winner == "-1" || "" + Network.player == "-1") {
                StartCoroutine(Scoreboard.SP.NewScoreMessage("You won 25 crashdrive credits!", 6.0f));
                StartCoroutine(APIFunctions.SP.ReceiveCredits(25));
            }
        }

        if (!Network.isServer && Network.connections.Length != 0) {
            yield break;
        }

        if (GameSetup.SP.GetChallengeNr() != 0) {
            if (didWin) {
                // Records the challenge as completed under a key built from the scene index and
                // the challenge number.
                PlayerPrefs.SetInt("challenge_" + Application.loadedLevel
                + "_" + GameSetup.SP.GetChallengeNr(), 1
                );
                StartCoroutine(Scoreboard.SP.NewScoreMessage("You completed the challenge!", 6.0f));
            } else {
                StartCoroutine(Scoreboard.SP.NewScoreMessage("You failed the challenge!", 6.0f));
            }
            GameSetup.SP.localPlayerInfo.transform.audio.volume = 0;
            audio.Stop();
            audio.PlayOneShot(endGameSound);
            yield return new WaitForSeconds(0.1f);
            // Freezes gameplay after the end sound starts; the loop below uses real time because
            // scaled waits would not advance while timeScale is 0.
            Time.timeScale = 0.0f;
            float pauseStart = Time.realtimeSinceStartup;
            while (pauseStart + 4.0f > Time.realtimeSinceStartup) {
                yield return 0;
            }

            PlayerPrefs.SetInt("justPlayedChallenge", 1);
            // Waits for StopGame to finish before disconnecting and loading scene 1.
            yield return StartCoroutine(GameSetup.SP.StopGame());
            if (Network.isServer) {
                Network.Disconnect(0);
            }
            Application.LoadLevel(1);
            yield break;
        }

        int waitSecs = 10;

        yield return new WaitForSeconds(waitSecs);
        // Cleared only after the pause, so StartEvent's guard lets the next random event begin.
        eventLoopRunning = false;
        StartCoroutine(StartEvent(-1));
    }

    /// <summary>
    /// Score-event deadline in Time.time, shared by StartScoreEvent's wait loop and Update's early
    /// finish.
    /// </summary>
    float scoreWaitTime;

    [RPC]
    public void StopAllEvents() {
        // Also clears the buffered RPCs when called directly, as StartEvent does when offline.
        Network.RemoveRPCsInGroup(3);
        // Only gaps are reset here; the other events' objects are cleared by their own Finished
        // and Failed handlers.
        if (currentEvent == GameEvent.purplegap) {
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Gaps");
            foreach (GameObject go in gos) {
                ScoreColliderScript scs = go.GetComponent<ScoreColliderScript>();
                scs.ClearEvent();
            }
        }
    }
}
