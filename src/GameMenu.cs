/*
 * Runs the in-game pause menu and its subpages as a single instance that Awake publishes through
 * SP. Awake freezes time, restores the saved volume and picks a help image from the stored
 * challenge number. Update handles the Escape, F11 and F1 keys, and reacts to showMenu changing by
 * muting sound or by restoring it and unfreezing time. MyOnGUI draws the buttons that are always
 * visible, then, while showMenu is true, picks one page method by the currentMenu string; any
 * unmatched string, including empty, draws the main list.
 */
using UnityEngine;
using System.Collections;

public class GameMenu : MonoBehaviour {
    public GUISkin skin;
    bool showMenu = true;
	
	/// <summary>
	/// Starts as "help", so the first frame with the menu open shows the help screen; closing a
	/// page resets it to empty, so the next opening lands on the main list.
	/// </summary>
	private string currentMenu = "help";

    /// <summary>
    /// Holds showMenu as of the last Update, so only a change between frames triggers the mute or
    /// restore below.
    /// </summary>
    private bool wasShowingGUI = true;

    public static GameMenu SP;
    private Texture helpImage;
    public Texture2D creditsField;

    public GUIStyle customButton;

    public GUIStyle nullStyle;
	
	public Texture2D boostButton;
	public Texture2D brakeButton;
	
	public Texture2D blackPix;
	
    void Awake() {
		SP = this;
        AudioListener.volume = PlayerPrefs.GetFloat("volume", 1);
        Time.timeScale = 0.0f;
        lastAudioVol = AudioListener.volume;
		

		// Challenges map in groups of three: 1–3 give 1, 4–6 give 2 and 7–9 give 3; for example 5
		// gives (5-1)/3+1 = 2, the checkpoint help. A stored 0 forces -1, and 10 or more gives 4
		// or above, so both fall to the default case.
		int helpID = PlayerPrefs.GetInt("currentChallenge", 0);
		helpID = (helpID-1)/3 +1;
		if(PlayerPrefs.GetInt("currentChallenge", 0) == 0)
			helpID = -1;
		
		switch( helpID ) {
		case 1:  helpImage = (Texture2D)Resources.Load("Helpscreens/coinshelp", typeof(Texture2D)); break;
		case 2:  helpImage = (Texture2D)Resources.Load("Helpscreens/checkpointhelp", typeof(Texture2D)); break;
		case 3:  helpImage = (Texture2D)Resources.Load("Helpscreens/scorehelp", typeof(Texture2D)); break;
		default: 
			if(!GameSetup.RUNEVENTS) {
				helpImage = (Texture2D)Resources.Load("Helpscreens/freeroahelp", typeof(Texture2D));
			} else {
				helpImage = (Texture2D)Resources.Load("Helpscreens/randomevents", typeof(Texture2D));
			}
			break;
		}
    }

	void Update() {
        // Opening stores the current volume in lastAudioVol before muting. Closing writes
        // lastAudioVol back, which is when a change from the options slider takes effect, and sets
        // timeScale to 1, releasing the freeze from Awake.
        if (wasShowingGUI != showMenu) {
            if (showMenu) {
                lastAudioVol = AudioListener.volume;
                AudioListener.volume = 0;
            } else {
                AudioListener.volume = lastAudioVol;
                Time.timeScale = 1;
            }
            wasShowingGUI = showMenu;
        }

        if (Input.GetKeyDown("escape")) {
            showMenu = !showMenu;
            // Clearing the page makes a reopened menu start at the main list instead of the last
            // subpage.
            currentMenu = string.Empty;
        }

        if (Input.GetKeyDown(KeyCode.F11)) {
            Screen.fullScreen = !Screen.fullScreen;
        }

        if (Input.GetKeyDown(KeyCode.F1)) {
            showDebug = !showDebug;
        }
	}

	public void MyOnGUI () {
        GUI.depth = 0;
		SGUI.Label( new Rect(Screen.width - 145, Screen.height - 19, 52, 17), Language.Get("GAME_SPEEDMETERBOOST"), "labelCentered");

        if (showDebug) {
            SGUI.Label(new Rect(10, Screen.height - 25, 150, 25), "" + Car.SP.transform.position, "labelCentered");
        }

        // The menu button, the reset button and the boost label are drawn before the showMenu
        // check, so they stay on screen during play.
        if ( SGUI.Button( new Rect( 5,  -3, 70, 40), Language.Get("GAME_MENU"), skin.button)) {
            showMenu = true;
        }

        if (Scoreboard.SP.hidestats) {
            if (SGUI.Button(new Rect(5, 73, 70, 40), "Reset", skin.button)) {
                Car.SP.resetCar();
            }
        }
        
        if (!showMenu) return;
		// There is no branch for "exit", so the main list keeps drawing while exitGame runs.
		if(currentMenu == "help")				showHelpMenu();
		else if(currentMenu == "showCreditsMenu")		showCreditsMenu();
		else if(currentMenu == "options")		showOptionsMenu();
        else if (currentMenu == "connections") showConnectionsMenu();
        else if (currentMenu == "ChangeCarSureMenu") ChangeCarSureMenu();
        else if (currentMenu == "HostChangeCarMenu") HostChangeCarMenu();
		else {
			GUI.BeginGroup(new Rect(Screen.width/2 - 100, Screen.height/2 - 140, 200, 280));
				GUI.Box(new Rect(0, 0, 200, 280), "");

				if(SGUI.Button(new Rect(25,  10, 150, 40), Language.Get("GAME_MENU_HELP"), skin.button)) currentMenu = "help";
				if(SGUI.Button(new Rect(25,  50, 150, 40), Language.Get("GAME_MENU_OPTIONS"), skin.button)) currentMenu = "options";
			
				// The && short-circuits, so the change-car button is drawn only when the challenge
				// number is 0. A server with connected clients goes to the host notice page;
				// everyone else goes to the confirmation page.
				if (GameSetup.SP.GetChallengeNr() == 0 && SGUI.Button(new Rect(25, 90, 150, 40), "\\cFFFF00FF" + Language.Get("MAINMENU_CHANGECAR"), skin.button)) {
				    if (Network.isServer && Network.connections.Length > 0) {
				        currentMenu = "HostChangeCarMenu";
				    } else {
				        currentMenu = "ChangeCarSureMenu";
				    }
				}
				if(SGUI.Button(new Rect(25, 130, 150, 40), Language.Get("GAME_MENU_EXITGAME"), skin.button)) {
					currentMenu = "exit"; StartCoroutine(exitGame());
				}
								
				if(SGUI.Button(new Rect(25, 180, 150, 40), Language.Get("GAME_MENU_CLOSEMENU"), skin.button)) showMenu = false;
			GUI.EndGroup();
		}
	}

    /// <summary>
    /// Stores the current scene index under ChangingCarFromLevel and the score under oldScore
    /// before switching to scene index 1.
    /// </summary>
    void OpenChangeCar() {
        PlayerPrefs.SetInt("ChangingCarFromLevel", Application.loadedLevel);
        PlayerPrefs.SetInt("oldScore", Scoreboard.score);
		Application.LoadLevel(1);
	}

    /// <summary>
    /// Waits for GameSetup.SP.StopGame to finish before loading scene index 1.
    /// </summary>
    IEnumerator  exitGame() {
        yield return StartCoroutine(GameSetup.SP.StopGame());
		Application.LoadLevel(1);
	}

	void showOptionsMenu() {
		SGUI.Box(new Rect(Screen.width/2 - 160, Screen.height/2 - 110, 300, 180), Language.Get("GAME_MENU_OPTIONS"), skin.box);

		GUI.BeginGroup(new Rect(Screen.width/2 - 150 , Screen.height/2 - 100, 300, 180));
			
			if( SGUI.Button( new Rect( 90,  0, 100, 40), Language.Get("GAME_MENU_CLOSEMENU"), skin.button) ) {
				currentMenu = string.Empty;
				showMenu = false;
			}
			
			// The quality index 0–5 is shown as 1–6 out of 6. The slider returns a float that the
			// int cast truncates, so 3.7 selects level 3.
			SGUI.Label( new Rect( 55,  50, 170, 25), Language.Get("GAME_MENU_QUALITYLEVEL").Replace("${X}", ""+(((int) QualitySettings.currentLevel)+1) + "/6"), skin.label);
			QualitySettings.currentLevel = (QualityLevel) ((int)GUI.HorizontalSlider(new Rect( 40,  70, 200, 20), (int)QualitySettings.currentLevel, 0, 5));
			// A manual change is saved, stores 0 under autoOptimize and sets
			// FPSCounter.MANUALLYCHANGEDQ.
			if(GUI.changed) {
				FPSCounter.MANUALLYCHANGEDQ = true;
				PlayerPrefs.SetInt("quality", (int)QualitySettings.currentLevel);
				PlayerPrefs.SetInt("autoOptimize", 0);
			}
			
			SGUI.Label( new Rect(  55,  100, 170, 25), Language.Get("GAME_MENU_SOUNDLEVEL"), skin.label);
			// The slider edits lastAudioVol only; AudioListener.volume stays muted until Update
			// sees the menu close and copies this value in.
			lastAudioVol =  GUI.HorizontalSlider(new Rect( 40,  120, 200, 20), lastAudioVol, 0, 1);
			if(GUI.changed) {
                PlayerPrefs.SetFloat("volume", lastAudioVol);
			}
		GUI.EndGroup();
	}
    float lastAudioVol;

    void showConnectionsMenu() {
        SGUI.Box(new Rect(Screen.width / 2 - 160, Screen.height / 2 - 110, 340, 240), "Connection(s)", skin.box);

        GUI.BeginGroup(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 100, 340, 240));

        if (SGUI.Button(new Rect(120, 0, 100, 40), Language.Get("GAME_MENU_CLOSEMENU"), skin.button)) {
            currentMenu = string.Empty;
            showMenu = false;
        }

        // The disconnect button appears only while at least one connection exists.
        if (Network.connections.Length > 0) {
            if (SGUI.Button(new Rect(100, 180, 120, 40), "JOIN NEW SERVER", skin.button)) {
                Network.Disconnect();
            }
        }

        // Players are listed from y = 50 downward inside the group, one row every 20 pixels.
        int fromY = 50;
        foreach (PlayerInfo player in GameSetup.SP.GetPlayerList())
        {
            SGUI.Label(new Rect(55, fromY, 170, 25), "" + player.networkPlayer + " " + player.name, skin.label);
            fromY += 20;
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Draws only a close button and the host notice; this page has no button that leaves for car
    /// selection.
    /// </summary>
    void HostChangeCarMenu() {
        SGUI.Box(new Rect(Screen.width / 2 - 190, Screen.height / 2 - 110, 360, 180), "", skin.box);

        GUI.BeginGroup(new Rect(Screen.width / 2 - 180, Screen.height / 2 - 100, 360, 180));

        if (SGUI.Button(new Rect(120, 0, 100, 40), Language.Get("GAME_MENU_CLOSEMENU"), skin.button)) {
            currentMenu = string.Empty;
            showMenu = false;
        }

        SGUI.Label(new Rect(3, 50, 326, 220), Language.Get("GAME_MENU_HOST_CHANGECAR"), skin.label);
        GUI.EndGroup();
    }

    /// <summary>
    /// Asks before leaving; the page's change-car button leaves for the garage.
    /// </summary>
    void ChangeCarSureMenu() {
        SGUI.Box(new Rect(Screen.width / 2 - 190, Screen.height / 2 - 110, 360, 180), "", skin.box);

        GUI.BeginGroup(new Rect(Screen.width / 2 - 180, Screen.height / 2 - 100, 360, 180));

        if (SGUI.Button(new Rect(120, 0, 100, 40), Language.Get("GAME_MENU_CLOSEMENU"), skin.button)) {
            currentMenu = string.Empty;
            showMenu = false;
        }

        SGUI.Label(new Rect(3, 50, 326, 220), Language.Get("GAME_MENU_CLIENT_CHANGECAR"), skin.label);

        if (SGUI.Button(new Rect(120, 110, 100, 40), Language.Get("MAINMENU_CHANGECAR"), skin.button)) {
            OpenChangeCar();
        }

        GUI.EndGroup();
    }

    void showCreditsMenu() {
        SGUI.Box(new Rect(Screen.width / 2 - 190, Screen.height / 2 - 110, 360, 180), "", skin.box);

        GUI.BeginGroup(new Rect(Screen.width / 2 - 180, Screen.height / 2 - 100, 360, 180));

        if (SGUI.Button(new Rect(120, 0, 100, 40), Language.Get("GAME_MENU_CLOSEMENU"), skin.button)) {
            currentMenu = string.Empty;
            showMenu = false;
        }

        SGUI.Label(new Rect(3, 40, 326, 220), "You can earn crashdrive credits by\nwinning events.\nUse these credits to unlock\nnew cars in the main menu!", skin.label);
        GUI.EndGroup();
    }

    void showHelpMenu() {
        // A stretched blackPix covers the whole screen behind the centred 480 by 320 help image.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackPix, ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(Screen.width / 2 - 240, Screen.height / 2 - 160, 480, 320), helpImage, ScaleMode.StretchToFill);

        // Starting play clears the page and hides the menu, and Update then restores sound and
        // time.
        if (SGUI.Button(new Rect(Screen.width / 2 - 150, Screen.height / 2 + 115, 300, 40), Language.Get("GAME_HELP_STARTPLAYING"), skin.button)) {
            currentMenu = string.Empty;
            showMenu = false;
        }
    }

    /// <summary>
    /// Toggled by F1; when set, MyOnGUI prints the car position at the bottom left.
    /// </summary>
    bool showDebug;
}
