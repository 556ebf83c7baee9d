/*
 * Drives a Unity main menu scene. Awake resets the game flags, restores the volume, registers the
 * static SP instance and starts a level-background switch, then Start picks an opening screen from
 * PlayerPrefs flags. OnGUI redraws every frame from the string in currentMenu, which SwitchMenu
 * changes while opening or closing the Garage component; each menu draws a window whose body is
 * one of the private window methods. Challenge progress lives in PlayerPrefs keys per level and
 * challenge number. Picking a mode sets GameSetup flags and switches to "playnow", whose window
 * loads the chosen level once it can be loaded.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class MainMenuGUI : MonoBehaviour
{
    public GUISkin skin;
    /// <summary>
    /// Set in Awake to the most recently awakened menu, so other code can reach the live instance
    /// without a scene search.
    /// </summary>
    public static MainMenuGUI SP;
    public Texture2D CDLogo;
    public Texture2D menuButtons;
    public Texture2D changeCarButton;
    public Texture2D creditsField;
    public Texture2D branding;
    private string gameFileName;
    private string gameURL;
    private string gameURL2;
    private string gameHost;
    private Garage garage;
    public GUIStyle customButton;
    /// <summary>
    /// Indexed by level number minus 2, so level 2 uses element 0 and level 3 uses element 1;
    /// ChangeLevel relies on this mapping.
    /// </summary>
    public GameObject[] levelBackGrounds;
    public Texture2D levelDesertSelected;
    public Texture2D levelGreenSelected;
    public Texture2D crashdriveCredit;
    private GUITexture blackFadeTexture;
    /// <summary>
    /// Nonzero when the scene was entered to change car from inside a level; read once from
    /// PlayerPrefs in Awake.
    /// </summary>
    public int isInGame;
    public float gameVersion;
    /// <summary>
    /// The empty string stands for the main menu, the same as "mainmenu"; every other value selects
    /// one branch in OnGUI.
    /// </summary>
    private string currentMenu = string.Empty;
    private string errorMessage = string.Empty;
    private float bestScore;
    private Texture2D lockImage;
    public Texture2D completedImage;
    public Texture2D trophyLockedImage;
    public Texture2D trophyImage;
    private int totalChallenges;
    private int completedChallenges;
    private string nameInput = string.Empty;
    public bool switching;
    /// <summary>
    /// Both arrays are indexed by levelToLoad minus 2, one element per level.
    /// </summary>
    private int[] mp_FreeroamGames = new int[2];
    private int[] mp_EventGames = new int[2];
    /// <summary>
    /// Scene index of the level to play; only 2 and 3 are used, and it also indexes
    /// levelBackGrounds and the multiplayer arrays after subtracting 2.
    /// </summary>
    public static int levelToLoad = 2;
    public static bool gameIsNotOffline = true;

    private void Awake()
    {
        // Resets the per-session flags so a mode left over from a previous level does not carry
        // into the menu.
        Resources.UnloadUnusedAssets();
        GameSetup.ISMULTIPLAYER = false;
        GameSetup.RUNEVENTS = false;
        PlayerPrefs.SetInt("currentChallenge", 0);
        AudioListener.volume = PlayerPrefs.GetFloat("volume", 1f);
        Time.timeScale = 1f;

        SP = this;
        // GetComponent calls require a GUITexture and a Garage on the same GameObject; garage is
        // dereferenced on the next line.
        blackFadeTexture = GetComponent<GUITexture>();
        garage = GetComponent<Garage>();

        lockImage = garage.lockImage;

        // SGUI and Language are initialised only once per run, guarded by Language.isInitialized,
        // while the cached textures are invalidated on every menu load.
        SGUI.InvalidateTextures();

        if (!Language.isInitialized)
        {
            SGUI.Init();
            Language.Init(this);
        }
        // levelToLoad is reset to 2 before ChangeLevel runs, so the "from" background is always
        // element 0 and the saved level becomes the "to" one.
        levelToLoad = 2;
        StartCoroutine(ChangeLevel(PlayerPrefs.GetInt("lastLevelToLoad", levelToLoad)));
        // The flag is cleared right after reading, so only the first menu load after leaving a
        // level opens the garage.
        isInGame = PlayerPrefs.GetInt("ChangingCarFromLevel", 0);
        PlayerPrefs.SetInt("ChangingCarFromLevel", 0);
        StartCoroutine(CheckGameValid());

        CheckChallenges();
    }

    /// <summary>
    /// Counts finished challenges for levels 2 and 3, nine each. The product 3*2*3 gives 18, which
    /// equals the 2 levels times 9 challenges the loops visit.
    /// </summary>
    void CheckChallenges()
    {
        totalChallenges = 3 * 2 * 3;
        completedChallenges = 0;
        for (int level = 2; level <= 3; level++)
        {
            for (int chal = 1; chal <= 9; chal++)
            {
                if (CompletedChallenge(level, chal))
                {
                    completedChallenges++;
                }
            }
        }
    }

    /// <summary>
    /// A challenge counts as done only when its key, for example "challenge_3_7", holds exactly 1;
    /// a missing key reads as 0.
    /// </summary>
    bool CompletedChallenge(int level, int chal)
    {
        int done = PlayerPrefs.GetInt("challenge_" + level + "_" + chal, 0);
        if (done == 1)
        {
            return true;
        }
        return false;
    }

    private void Start()
    {
        nameInput = PlayerPrefs.GetString("playerName", "PLAYER");
        // Car loading runs as a coroutine; CanLoadLevel stays false until AssetBundleLoader
        // reports at least one car.
        StartCoroutine(AssetBundleLoader.LoadCars(this));
        // Returning to change car takes priority. Otherwise the justPlayedChallenge flag is
        // cleared and the challenge list is reopened, and with neither flag the main menu stays.
        if (isInGame != 0)
        {
            SwitchMenu("garage");
        }
        else
        {
            if (PlayerPrefs.GetInt("justPlayedChallenge", 0) == 1)
            {
                PlayerPrefs.SetInt("justPlayedChallenge", 0);
                SwitchMenu("selectchallenge");
            }
        }
    }

    /// <summary>
    /// Both handlers free unused assets and show the loading window, which starts the level as soon
    /// as it can be loaded.
    /// </summary>
    public void StartedHost()
    {
        Resources.UnloadUnusedAssets();
        SwitchMenu("playnow");
    }

    public void JoinedGame()
    {
        Resources.UnloadUnusedAssets();
        SwitchMenu("playnow");
    }

    public static bool CanLoadLevel(int levelNR)
    {
        // All three conditions must hold: a car is loaded, the scene has finished streaming, and
        // the static online flag is still set.
        return AssetBundleLoader.carCount > 0 && Application.CanStreamedLevelBeLoaded(levelNR) && gameIsNotOffline;
    }

    public IEnumerator ChangeLevel(int to)
    {
        // The switching flag drops a second request while one is still running, so repeated clicks
        // cannot overlap fades.
        if (switching)
        {
            yield break;
        }
        switching = true;
        int from = levelToLoad;
        StartCoroutine(Fade.use.Alpha(blackFadeTexture, 0, 0.8f, 0.2f, EaseType.In));
        // Within the first three seconds of play the wait is skipped, so the call from Awake swaps
        // the backgrounds at once instead of after the fade.
        if (Time.time > 3)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // Hides the old level's background and shows the new one, which works only for levels 2
        // and 3 because of the minus-2 index.
        levelBackGrounds[from - 2].SetActiveRecursively(false);
        levelBackGrounds[to - 2].SetActiveRecursively(true);
        StartCoroutine(Fade.use.Alpha(blackFadeTexture, 0.8f, 0, 0.2f, EaseType.Out));
        // Loads the saved best score for the new level and stores the level so the next menu load
        // starts on it.
        bestScore = PlayerPrefs.GetInt("bestscore" + to, 0);
        PlayerPrefs.SetInt("lastLevelToLoad", to);
        levelToLoad = to;
        switching = false;
    }

    public void SetError(string msg)
    {
        errorMessage = msg;
    }

    /// <summary>
    /// Closes the garage when leaving it, then applies the side effect for the new menu. Callers
    /// that assign currentMenu directly skip this method and its side effects.
    /// </summary>
    public void SwitchMenu(string to)
    {
        if (currentMenu == "advanced")
        {
        }
        else
        {
            if (currentMenu == "garage")
            {
                garage.CloseGarage();
            }
        }

        currentMenu = to;
        // When in-game, going back to the main menu is redirected to "playnow". The recursive call
        // sees an empty currentMenu, so it closes nothing.
        if (to == string.Empty && isInGame != 0)
        {
            SwitchMenu("playnow");
        }
        else if (to == "playnow")
        {
            garage.CheckValidCar();
        }
        else if (to == "garage")
        {
            garage.OpenGarage();
        }
        else if (to == "credits")
        {
            Screen.fullScreen = false;
        }
    }

    /// <summary>
    /// Screens 320 pixels tall or less count as small; the logo is then drawn at half size.
    /// </summary>
    public static bool IsSmallScreen()
    {
        return Screen.height <= 320;
    }

    public static float ZeroOrCenterGUIWidth()
    {
        // Offset that centres a 480-wide window. For example, width 800 gives (800-480)*0.5 = 160,
        // and a 480-wide screen gives 0.
        return (Screen.width - 480) * 0.5f;
    }

    public static float ZeroOrCenterGUIHeight()
    {
        // Same centring for a 320-high layout. For example, height 600 gives 140; every window
        // adds 50 to this.
        return (Screen.height - 320) * 0.5f;
    }
    private void OnGUI()
    {
        // Nothing is drawn until Language is ready, since almost every label comes from
        // Language.Get.
        if (!Language.isInitialized)
        {
            return;
        }

        // An error message replaces all other menu drawing until the Close button clears it.
        if (errorMessage != string.Empty)
        {
            GUI.Box(new Rect(10, 90, Screen.width - 20, Screen.height - 95), "Error", skin.box);
            GUI.Label(new Rect(Screen.width / 2 - 90, Screen.height / 2 - 15, 180, 50), errorMessage, skin.label);
            if (GUI.Button(new Rect(Screen.width / 2 - 40, Screen.height / 2 + 30, 80, 20), "Close", skin.button))
            {
                errorMessage = string.Empty;
            }
            return;
        }

        if (currentMenu == string.Empty || currentMenu == "garage" || currentMenu == "mainmenu")
        {
            if (currentMenu == "garage")
            {
                // The garage draws inside a centred 640x420 group. The credits field is anchored
                // to the group's bottom-right corner and raised by garageCreditOffeset.
                GUI.BeginGroup(new Rect(Screen.width / 2 - 320, Screen.height / 2 - 210, 640, 420));
                int garageCreditOffeset = 100;
                GUI.Label(new Rect(640 - creditsField.width, 420 - creditsField.height - garageCreditOffeset, creditsField.width, creditsField.height), creditsField, customButton);
                SGUI.Label(new Rect(640 - 60, 392 - garageCreditOffeset, 53, 25), "\\cE7C718FF" + APIFunctions.SP.GetCredits(), customButton);
                SGUI.Label(new Rect(640 - 180, 389 - garageCreditOffeset, 102, 31), Language.Get("MAINMENU_CRASHDRIVE_CREDITS"), customButton);
                GUI.EndGroup();
            }
            else
            {
                GUI.Label(new Rect(Screen.width - creditsField.width, Screen.height - creditsField.height, creditsField.width, creditsField.height), creditsField, customButton);
                SGUI.Label(new Rect(Screen.width - 60, Screen.height - 28, 53, 25), "\\cE7C718FF" + APIFunctions.SP.GetCredits(), customButton);
                SGUI.Label(new Rect(Screen.width - 180, Screen.height - 31, 102, 31), Language.Get("MAINMENU_CRASHDRIVE_CREDITS"), customButton);
            }
        }

        if (currentMenu == "garage")
        {
            garage.ShowGUI();
            // Returns before GUI.skin is set, so the garage draws with whatever skin
            // Garage.ShowGUI uses.
            return;
        }

        GUI.skin = skin;
        if (currentMenu == string.Empty || currentMenu == "mainmenu")
        {
            if (IsSmallScreen())
            {
                GUI.Label(new Rect(Screen.width / 2 - CDLogo.width / 4, 0, CDLogo.width / 2, CDLogo.height / 2), CDLogo, customButton);
            }
            else
            {
                GUI.Label(new Rect(Screen.width / 2 - CDLogo.width / 2, 10, CDLogo.width, CDLogo.height), CDLogo, customButton);
            }
        }

        if (currentMenu == "advanced")
        {
            if (SGUI.Button(new Rect(0, 0, 150, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
        }
        else if (currentMenu == "selectSPMP")
        {
            // Every menu window uses ID 0 and the same 480x250 rectangle, centred and pushed 50
            // pixels down.
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), SelectSPMPWindow, Language.Get("MAINMENU_SELECTGAMEMODE"), skin.window);
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
        }
        else if (currentMenu == "selectchallenge")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), SelectChallengeWindow, Language.Get("MAINMENU_SELECTGAMEMODE"), skin.window);
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
            // Draws the branding logo as a button that opens the branding link.
            SGUI.Label(new Rect(Screen.width/2 - 100, Screen.height - 63 + 6, 200, 20), "MORE GAMES ON:", customButton);
            if (GUI.Button(new Rect(Screen.width/2 - 100, Screen.height - 34, 200, 30), DaltavikBranding.GetLogo(), customButton))
            {
                DaltavikBranding.OpenBranding();
            }
        }
        else if (currentMenu == "selectmultiplayer")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), SelectMultiplayerWindow, Language.Get("MAINMENU_SELECTGAMEMODE"), skin.window);
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
        }
        else if (currentMenu == "playnow")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), PlayNowWindow, Language.Get("MAINMENU_LOADING_WINDOWTITLE"), skin.window);
        }
        else if (currentMenu == "credits")
        {
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), CreditsWindow, Language.Get("MAINMENU_CREDITS_BUTTON"), skin.window);
        }
        else if (currentMenu == "options")
        {
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), OptionsWindow, Language.Get("MAINMENU_OPTIONS_BUTTON"), skin.window);
        }
        else if (currentMenu == "cdcredits")
        {
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), CrashdriveCreditsWindow, Language.Get("MAINMENU_CRASHDRIVE_CREDITS2"), skin.window);
        }
        else if (currentMenu == "needslogin")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), NeedLoginWindow, Language.Get("MAINMENU_WELCOME"), skin.window);
            // Unlike the other back buttons, this one sits centred at the bottom of the screen.
            if (SGUI.Button(new Rect(Screen.width / 2 - 80, Screen.height - 40, 160, 40), Language.Get("MAINMENU_CONTINUE_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
        }
        else if (currentMenu == "welcomescreen")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), WelcomeWindow, Language.Get("MAINMENU_WELCOME"), skin.window);
            if (SGUI.Button(new Rect(Screen.width / 2 - 80 - 150, ZeroOrCenterGUIHeight() + 290, 160, 40), Language.Get("MAINMENU_CONTINUE_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
            if (SGUI.Button(new Rect(Screen.width / 2 - 80 + 150, ZeroOrCenterGUIHeight() + 290, 160, 40), Language.Get("MAINMENU_UNLOCK_CARS"), skin.button))
            {
                SwitchMenu("garage");
            }
        }
        else if (currentMenu == "welcomeback")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), WelcomeBackWindow, Language.Get("MAINMENU_WELCOMEBACK"), skin.window);
            if (SGUI.Button(new Rect(Screen.width / 2 - 80 - 150, ZeroOrCenterGUIHeight() + 290, 160, 40), Language.Get("MAINMENU_CONTINUE_BUTTON"), skin.button))
            {
                SwitchMenu(string.Empty);
            }
            if (SGUI.Button(new Rect(Screen.width / 2 - 80 + 150, ZeroOrCenterGUIHeight() + 290, 160, 40), Language.Get("MAINMENU_UNLOCK_CARS"), skin.button))
            {
                SwitchMenu("garage");
            }
        }
        else if (currentMenu == "notenoughcredits")
        {
            SGUI.Window(0, new Rect(ZeroOrCenterGUIWidth(), ZeroOrCenterGUIHeight() + 50, 480, 250), NotEnoughCreditsWindow, Language.Get("MAINMENU_NOTENOUGHCREDITSTITLE"), skin.window);
            if (SGUI.Button(new Rect(0, 0, 160, 40), Language.Get("MAINMENU_BACK_BUTTON"), skin.button))
            {
                // Back from this screen returns to the garage, where buying a car led here.
                SwitchMenu("garage");
            }
        }
        else
        {
            //main menu
            GUI.Label(new Rect(0, Screen.height - menuButtons.height, menuButtons.width, menuButtons.height), menuButtons, customButton);
            if (GUI.Button(new Rect(Screen.width - changeCarButton.width + 4, Screen.height - changeCarButton.height - 43, changeCarButton.width, changeCarButton.height),
                                        changeCarButton, customButton))
            {
                SwitchMenu("garage");
            }
            // An invisible button over a fixed area also opens the garage. While cars are still
            // downloading, the loading percentage is drawn in the same rectangle.
            if (GUI.Button(new Rect(316, 132, 287, 148), string.Empty, customButton))
            {
                SwitchMenu("garage");
            }
            if (AssetBundleLoader.currentlyLoading)
            {
                string infoText = Language.Get("PRELOADER_LOADINGTEXT").Replace("${PERCENT}", AssetBundleLoader.downloadProgress + string.Empty);
                SGUI.Label(new Rect(316, 132, 287, 148), infoText, customButton);
            }
            // Fills the ${X} and ${TOTAL} placeholders with the garage's unlocked and total car
            // counts.
            string credits = Language.Get("GARAGE_UNLOCKED").Replace("${X}", garage.unlockedCarsAmount + string.Empty);
            credits = credits.Replace("${TOTAL}", garage.totalCars + string.Empty);
            SGUI.Label(new Rect(Screen.width - 200, Screen.height - 85 - 20, 210, 28), credits, skin.label);

            // The level button shows the current level's image; a click toggles between levels 2
            // and 3 through ChangeLevel.
            Texture2D levelTexture = levelDesertSelected;
            if (levelToLoad == 3)
            {
                levelTexture = levelGreenSelected;
            }
            if (GUI.Button(new Rect(29, Screen.height - 251, 242, 101), levelTexture, customButton))
            {
                if (levelToLoad == 3)
                {
                    StartCoroutine(ChangeLevel(2));
                }
                else
                {
                    StartCoroutine(ChangeLevel(3));
                }
            }
            if (SGUI.Button(new Rect(Screen.width - 124, Screen.height - 75, 122, 22), Language.Get("MAINMENU_CHANGECAR"), customButton))
            {
                SwitchMenu("garage");
            }
            if (SGUI.Button(new Rect(65, Screen.height - 282, 200, 30), Language.Get("MAINMENU_PLAYNOW_BUTTON"), customButton))
            {
                SwitchMenu("selectchallenge");
            }
            // Options and credits are entered by assigning currentMenu directly, not through
            // SwitchMenu.
            if (SGUI.Button(new Rect(38, Screen.height - 144, 200, 30), Language.Get("MAINMENU_OPTIONS_BUTTON"), customButton))
            {
                currentMenu = "options";
            }
            if (SGUI.Button(new Rect(26, Screen.height - 89, 200, 30), "CREDITS", customButton))
            {
                currentMenu = "credits";
            }
            SGUI.Label(new Rect(20, Screen.height - 63 + 6, 200, 20), "MORE GAMES ON:", customButton);
            // Shows challenge progress, for example 4 of 18 completed, and the best score for the
            // current level on a second line.
            SGUI.Label(new Rect(220, Screen.height - 34, 200, 30), "\\cFFFFFFFF" + Language.Get("MAINMENU_HIGHSCORE").Replace("${X}", completedChallenges + string.Empty).Replace("${Y}", totalChallenges + string.Empty) + "\n" + Language.Get("MAINMENU_HIGHSCORE2").Replace("${S}", bestScore + string.Empty), customButton);

            //DaltavikBranding
            if (GUI.Button(new Rect(14, Screen.height - 34, 200, 30), DaltavikBranding.GetLogo(), customButton))
            {
                DaltavikBranding.OpenBranding();
            }
        }
    }

    private void NotEnoughCreditsWindow(int windowID)
    {
        SGUI.Label(new Rect(10, 40, 460, 260), "You need more credits to buy this car. Win in-game events\nto gain Crashdrive credits!\n", skin.label);
    }

    private void NeedLoginWindow(int windowID)
    {
        SGUI.Label(new Rect(10, 40, 460, 260), Language.Get("MAINMENU_NEEDLOGIN_TEXT"), skin.label);
    }

    private void WelcomeBackWindow(int windowID)
    {
        SGUI.Label(new Rect(10, 40, 460, 260), Language.Get("MAINMENU_WELCOMEBACK_TEXT"), skin.label);
    }

    private void WelcomeWindow(int windowID)
    {
        SGUI.Label(new Rect(10, 40, 460, 260), Language.Get("MAINMENU_WELCOME_TEXT"), skin.label);
    }

    private void CreditsWindow(int windowID)
    {
        SGUI.Label(new Rect(10, 40, 410, 160), Language.Get("MAINMENU_CREDITS_TEXT"), skin.label);
        SGUI.Label(new Rect(10, 210, 200, 20), gameVersion + " - " + Language.Get("GAME_VERSION"), skin.label);
    }

    private void CrashdriveCreditsWindow(int windowID)
    {
        SGUI.Label(new Rect(10, 40, 460, 160), Language.Get("MAINMENU_CDCREDITS_TEXT"), skin.label);
        SGUI.Label(new Rect(10, 150, 460, 60), Language.Get("MAINMENU_CDCREDITS_BUYCDCREDITS"), skin.label);
        GUI.DrawTexture(new Rect(20, 195, 32, 32), crashdriveCredit);
    }

    private void OptionsWindow(int windowID)
    {
        SGUI.Label(new Rect(40, 40, 410, 160), Language.Get("MAINMENU_OPTIONS_SOUNDVOL"), skin.label);
        // The volume slider covers 0 to 1 and is saved under the same "volume" key that Awake
        // restores.
        AudioListener.volume = GUI.HorizontalSlider(new Rect(130, 75, 200, 20), AudioListener.volume, 0, 1);
        if (GUI.changed)
        {
            PlayerPrefs.SetFloat("volume", AudioListener.volume);
        }
        SGUI.Label(new Rect(40, 100, 410, 160), Language.Get("MAINMENU_OPTIONS_QUALITY"), skin.label);
        // The slider returns a float from 0 to 5; casting to int truncates, so 2.9 selects quality
        // level 2.
        QualitySettings.currentLevel = (QualityLevel)(int)GUI.HorizontalSlider(new Rect(130, 135, 200, 20), (int)QualitySettings.currentLevel, 0, 5);
        if (GUI.changed)
        {
            PlayerPrefs.SetInt("quality", (int)QualitySettings.currentLevel);
        }
        SGUI.Label(new Rect(40, 160, 410, 160), Language.Get("MAINMENU_OPTIONS_PLAYERNAME"), skin.label);
        nameInput = GUI.TextField(new Rect(130, 200, 200, 40), nameInput);
        if (GUI.changed)
        {
            // Names shorter than 2 characters are not sent. Longer ones are cut to 20, so a
            // 25-character entry keeps its first 20 before ChangeName is called.
            if (nameInput.Length >= 2)
            {
                if (nameInput.Length > 20)
                {
                    nameInput = nameInput.Substring(0, 20);
                }
                APIFunctions.SP.ChangeName(nameInput);
            }
        }
    }
    /// <summary>
    /// Runs every frame while "playnow" is shown, so the level loads on the first frame
    /// CanLoadLevel passes. Until then it shows the stream progress, for example 0.456 as 45.
    /// </summary>
    private void PlayNowWindow(int windowID)
    {
        if (CanLoadLevel(levelToLoad))
        {
            SGUI.Label(new Rect(40, 40, 410, 160), Language.Get("MAINMENU_LOADING_STARTINGGAME"), skin.label);
            Application.LoadLevel(levelToLoad);
        }
        else
        {
            string infoText = Language.Get("PRELOADER_LOADINGTEXT").Replace("${PERCENT}", Mathf.Floor(Application.GetStreamProgressForLevel(levelToLoad) * 100) + string.Empty);
            SGUI.Label(new Rect(40, 40, 410, 160), infoText, skin.label);
        }
    }

    /// <summary>
    /// A completed challenge gets the tick image. A challenge that is not first in its row of three
    /// is locked until the one before it is done; for example, 5 needs 4 and 4 is never locked.
    /// Otherwise no image is shown.
    /// </summary>
    Texture2D GetChallengeStatusImage(int level, int chal)
    {
        if (CompletedChallenge(level, chal))
        {
            return completedImage;
        }
        else if (chal % 3 != 1 && !CompletedChallenge(level, chal - 1))
        {
            return lockImage;
        }
        return null;
    }

    /// <summary>
    /// The challenge number and its parameter go into PlayerPrefs before "playnow" loads the level.
    /// </summary>
    private void StartChallenge(int nr, int par)
    {
        PlayerPrefs.SetInt("challengeParameter", par);
        PlayerPrefs.SetInt("currentChallenge", nr);
        SwitchMenu("playnow");
    }

    private void ChallengeGUI(int chalNr, int chalPar, int xPos, int yPos)
    {
        // On level 3 the second row's time limits get one extra unit, so 5, 3 and 1 become 6, 4
        // and 2.
        if (levelToLoad == 3)
        {
            if (chalNr >= 4 && chalNr <= 6)
            {
                chalPar += 1;
            }
        }
        Texture2D image = GetChallengeStatusImage(levelToLoad, chalNr);
        if (SGUI.Button(new Rect(xPos, yPos, 40, 30), "" + chalPar, skin.button))
        {
            // Clicks on locked challenges do nothing; unlocked ones turn on events and start the
            // challenge.
            if (image != lockImage)
            {
                GameSetup.RUNEVENTS = true;
                StartChallenge(chalNr, chalPar);
            }
        }
        GUI.Label(new Rect(xPos+20, yPos, lockImage.width*0.5f, lockImage.height*0.5f), image, customButton);
        // Challenges 3, 6 and 9 end a row and show a trophy, filled only when that last challenge
        // is completed.
        if (chalNr % 3 == 0)
        {
            if (CompletedChallenge(levelToLoad, chalNr))
            {
                GUI.Label(new Rect(385, yPos, trophyImage.width, trophyImage.height), trophyImage, customButton);
            }
            else
            {
                GUI.Label(new Rect(385, yPos, trophyLockedImage.width, trophyLockedImage.height), trophyLockedImage, customButton);
            }
        }
    }

    private void SelectSPMPWindow(int windowID)
    {
        SGUI.Label(new Rect(15, 95, 450, 40), "Do you want to play alone or together with others?", skin.label);
        if (SGUI.Button(new Rect(125, 134, 100, 40), Language.Get("MAINMENU_CHALLENGES_SINGLEPLAYER"), skin.button))
        {
            SwitchMenu("selectchallenge");
        }
        // The multiplayer button shows the sum of freeroam and event players for the current
        // level.
        int nrOfPlayers = mp_EventGames[levelToLoad - 2] + mp_FreeroamGames[levelToLoad - 2];
        if (SGUI.Button(new Rect(250, 134, 100, 40), Language.Get("MAINMENU_CHALLENGES_MULTIPLAYER") + "(" + nrOfPlayers + ")", skin.button))
        {
            SwitchMenu("selectmultiplayer");
        }
    }

    private void SelectChallengeWindow(int windowID)
    {
        SGUI.Label(new Rect(15, 45, 220, 40), Language.Get("MAINMENU_CHALLENGES_ORSELECT"), skin.label);
        SGUI.Label(new Rect(250, 50, 220, 30), Language.Get("MAINMENU_HIGHSCORE").Replace("${X}", completedChallenges + string.Empty).Replace("${Y}", totalChallenges + string.Empty), skin.label);
        // Three rows of three challenges, 40 pixels apart: coin targets, checkpoint minutes and
        // score targets. Each has its number, parameter and x position.
        int row1 = 75;
        SGUI.Label(new Rect(15, row1 + 10, 100, 30), Language.Get("MAINMENU_CHALLENGES_COINS"), skin.label);
        ChallengeGUI(1, 15, 175, row1);
        ChallengeGUI(2, 25, 250, row1);
        ChallengeGUI(3, 35, 325, row1);
        row1 += 40;
        SGUI.Label(new Rect(15, row1 + 10, 100, 30), Language.Get("MAINMENU_CHALLENGES_CP"), skin.label);
        SGUI.Label(new Rect(15, row1 + 10 + 15, 100, 22), Language.Get("MAINMENU_MINUTES"), skin.label);
        ChallengeGUI(4, 5, 175, row1);
        ChallengeGUI(5, 3, 250, row1);
        ChallengeGUI(6, 1, 325, row1);
        row1 += 40;
        SGUI.Label(new Rect(15, row1 + 10, 100, 25), Language.Get("MAINMENU_CHALLENGES_SCORE"), skin.label);
        ChallengeGUI(7, 1000, 175, row1);
        ChallengeGUI(8, 1500, 250, row1);
        ChallengeGUI(9, 2500, 325, row1);

        SGUI.Label(new Rect(15, 194, 100, 25), Language.Get("MAINMENU_CHALLENGES_FREEROAM"), skin.label);
        // Freeroam and random events start the current level without a challenge number being set
        // here; the button only chooses the events flag.
        if (SGUI.Button(new Rect(175, 194, 110, 40), "FREEROAM", skin.button))
        {
            GameSetup.RUNEVENTS = false;
            SwitchMenu("playnow");
        }
        if (SGUI.Button(new Rect(315, 194, 110, 40), "RANDOM EVENTS", skin.button))
        {
            GameSetup.RUNEVENTS = true;
            SwitchMenu("playnow");
        }
    }

    private void SelectMultiplayerWindow(int windowID)
    {
        SGUI.Label(new Rect(15, 65, 450, 30), "Multiplayer", skin.label);
        SGUI.Label(new Rect(15, 95, 450, 40), "While playing you will be automatically connected to others.", skin.label);
        // Both multiplayer buttons set ISMULTIPLAYER before "playnow", and each shows the current
        // level's online count below it.
        if (SGUI.Button(new Rect(125, 134, 100, 40), "FREEROAM", skin.button))
        {
            GameSetup.ISMULTIPLAYER = true;
            GameSetup.RUNEVENTS = false;
            SwitchMenu("playnow");
        }
        SGUI.Label(new Rect(139, 174, 100, 25), mp_FreeroamGames[levelToLoad - 2] + " online", skin.label);
        if (SGUI.Button(new Rect(250, 134, 100, 40), "RANDOM EVENTS", skin.button))
        {
            GameSetup.ISMULTIPLAYER = true;
            GameSetup.RUNEVENTS = true;
            SwitchMenu("playnow");
        }
        SGUI.Label(new Rect(264, 174, 100, 25), mp_EventGames[levelToLoad - 2] + " online", skin.label);
    }

    IEnumerator CheckGameValid()
    {
        yield break;
    }
}
