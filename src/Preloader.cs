/*
 * Drives the startup screen: it starts language loading, fades in a branding logo, waits for saved
 * settings, and switches to level 1 once everything is ready. Start, LoadSettings and Update share
 * the flags brandingDone and loadedSettings. Update changes level only when both flags are set,
 * level 1 can be streamed, and at least 1.5 seconds of real time have passed. OnGUI draws a car
 * image that moves across the screen with stream progress, plus a percentage text once messages
 * are loaded.
 */
using UnityEngine;
using System.Collections;

public class Preloader : MonoBehaviour
{
    float progress = 0.0f;
    
    public Texture2D raceCarImage;
    public GUITexture fadeTexture;
    public GUITexture brandingTexture;
    
    public GUIStyle emptyStyle;
    
    bool loadedSettings = false;
    bool brandingDone = false;
    
    void Awake()
    {
        // The own-site check, once at the start of the program; outside a web page it does nothing.
        AntiHotlink.TestPiracy();
        Time.timeScale = 1.0f;
        SGUI.Init();
        
        Language.Init(this);
        
        // Resets this saved flag to 0 at every startup.
        PlayerPrefs.SetInt("ChangingCarFromLevel", 0);
    }
    
    IEnumerator Start()
    {
        brandingTexture.texture = SpilBranding.GetLogo();
        // Centres the logo on its anchor by offsetting the inset by half its width and height.
        brandingTexture.pixelInset = new Rect(-brandingTexture.texture.width / 2,
                                              brandingTexture.texture.height / -2,
                                              brandingTexture.texture.width,
                                              brandingTexture.texture.height);
        
        StartCoroutine(LoadSettings());
        
        StartCoroutine(Fade.use.Alpha(fadeTexture, 0.0f, 1.0f, 0.5f, EaseType.In));
        
        // Each wait matches its fade's 0.5 second length, so the fade texture goes fully in and
        // back out before the logo fades in.
        yield return new WaitForSeconds(0.5f);
        
        StartCoroutine(Fade.use.Alpha(fadeTexture, 1.0f, 0.0f, 0.5f, EaseType.Out));
        
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(Fade.use.Alpha(brandingTexture, 0.0f, 1.0f, 0.5f, EaseType.In));
    
        yield return new WaitForSeconds(1.0f);
        
        brandingDone = true;
        yield return 0;
    }
    
    void Update()
    {
        //show loading text once lang messages are loaded.
        if (!Language.isInitialized) return;
        
        progress = Application.GetStreamProgressForLevel(1);
        
        
        if(brandingDone && loadedSettings && Application.CanStreamedLevelBeLoaded(1) &&
            Time.realtimeSinceStartup >= 1.5f)
            Application.LoadLevel(1);
    }

    IEnumerator LoadSettings()
    {
        while (!APIFunctions.HasLoaded()) 
        {
            yield return 0;
        }
        
        AudioListener.volume = PlayerPrefs.GetFloat("volume", 1.0f);
        // Quality defaults to Fantastic when no setting was saved.
        QualitySettings.currentLevel = (QualityLevel)PlayerPrefs.GetInt("quality", (int)QualityLevel.Fantastic);

        loadedSettings = true;
    }
    
    void OnGUI()
    {
        int bottomSpace = 20;
        // The image travels from x 0 to the right edge minus its width; at progress 0.5 on an
        // 800-pixel screen with a 100-pixel image it sits at x 350.
        float totalWidth = Screen.width - raceCarImage.width;
        
        if (Time.time >= 2.5)
            GUI.Label(new Rect(totalWidth * progress,
                               Screen.height - raceCarImage.height - bottomSpace,
                               raceCarImage.width, raceCarImage.height), raceCarImage);

        //Languages loaded yet?
        if(!Language.isInitialized) return;
        
        string loadingText = Language.Get("PRELOADER_LOADINGTEXT").Replace("${PERCENT}", Mathf.Floor(progress * 100) + "");
        
        SGUI.Label(new Rect(Screen.width / 2 - 150, Screen.height - 22, 300.0f, 20.0f), loadingText, emptyStyle);
    }
}
