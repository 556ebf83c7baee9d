/*
 * Runs the garage menu: it tracks which cars are unlocked, which car is previewed and which is
 * selected, draws the garage GUI, and spawns the previewed car model with camera moves. Start
 * sorts the current type's cars, waits for APIFunctions, loads the unlocks and then runs the daily
 * credits check. GUI buttons call SwitchCar, which destroys the showcase model and clears
 * loadedCurrentCar. Update then spawns the new model once AssetBundleLoader has it ready and
 * starts the FOV and rotation coroutines. Buying removes credits, saves the unlock string and
 * selects the car, which is stored in PlayerPrefs for Awake to read.
 */
using UnityEngine;
using System.Collections;

public class Garage : MonoBehaviour
{

	/// <summary>
	/// Car numbers run from 1 to totalCars; unlockedCar, carInfo and carTextures are indexed by car
	/// number, so carInfo and carTextures need at least totalCars + 1 entries.
	/// </summary>
	public int totalCars = 51;
	public Transform carGarageParent;
	/// <summary>
	/// Number of the car being shown in the garage; static, so one value is shared by every Garage
	/// and kept across scene reloads.
	/// </summary>
	public static int currentCarNr;
	/// <summary>
	/// The car the player has chosen and saved; it can differ from currentCarNr while another car
	/// is previewed.
	/// </summary>
	int selectedCar;
	/// <summary>
	/// Set once Update has spawned the model for currentCarNr; SwitchCar ignores requests while it
	/// is false.
	/// </summary>
	bool loadedCurrentCar = false;
	GameObject currentCar;
	/// <summary>
	/// Indexed by car type 0..6 from GetCarType; Update adds 20 on large screens.
	/// </summary>
	public int[] CarFOVList;
	/// <summary>
	/// Target camera X angle per car type while the garage is open; ChangeCameraRotation subtracts
	/// 4 when it is closed.
	/// </summary>
	public int[] CarRotationList;
	Camera mainCamera;
	Transform mainCameraTransform;
	public Texture2D garageBG, bar_empty, bar_filled, lockImage;
	public GUIStyle customButton, customButtonCentered;
	public GUISkin skin;
	int currentCarType = 0;
	public int unlockedCarsAmount;
	public Texture2D[] carTextures; // we're going to do something dirty here..
	// store textures here
	public CarInfo[] carInfo;
	/// <summary>
	/// Each flag lets only one FOV or one rotation coroutine move the camera at a time; later ones
	/// wait until the flag is set back.
	/// </summary>
	bool okToChangeFOV = true, okToChangeRot = true;
	bool garageIsOpen = false;
	
	/// <summary>
	/// Car numbers of the current type, most expensive first and cheapest last, filled by
	/// SortCheapestCar.
	/// </summary>
	int[] sortedCarList;
	public Texture2D greyPixel;

	/// <summary>
	/// Indexed by car number; the counting loops start at 1, so entry 0 is never counted.
	/// </summary>
	bool []unlockedCar;


	void Awake()
	{ 
		unlockedCar = new bool[ totalCars + 1];
		// Defaults to car 48 when no choice is stored; preview and selection start on the same
		// car.
		selectedCar = currentCarNr = PlayerPrefs.GetInt("carInt", 48);
		currentCarType = GetCarType(currentCarNr);
		mainCamera = Camera.main;
		mainCameraTransform = mainCamera.transform;
	}

	IEnumerator Start()
	{
		// Builds sortedCarList before the first wait so ShowGUI can index it even before unlocks
		// load.
		SortCheapestCar();

		while( !APIFunctions.HasLoaded()) // yield until APIFunctions has been loaded
			yield return 0;

		// Unlocks are loaded before the daily check, which may switch to a welcome screen.
		yield return StartCoroutine( LoadUnlockedCars());
		
		// lets check last-played day (credits)
		yield return StartCoroutine( CheckLastPlay());
	}

	public void OpenGarage()
	{
		// Set before the rotation coroutine starts, since ChangeCameraRotation reads it once at
		// its start to choose the open or closed angle.
		garageIsOpen = true;
		StartCoroutine( ChangeCameraRotation( CarRotationList[ currentCarType ]));
	}

	public void CloseGarage()
	{
		garageIsOpen = false;
		StartCoroutine( ChangeCameraRotation( CarRotationList[ currentCarType ]));
	}

	public IEnumerator CheckLastPlay()
	{
		// Day number is the count of whole days since the Unix epoch, e.g. a timestamp of 172800
		// seconds gives day 2.
		System.TimeSpan t = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1));
		int timestamp = (int)t.TotalSeconds;
		
		int currentDay = timestamp / 86400; // seconds in a day

		while(!APIFunctions.HasLoaded()) // yield until APIFunctions has been loaded
			yield return 0;

		// The previous day is read before the current one is stored and posted, so the branches
		// below compare against the old value.
		int lastDay = APIFunctions.SP.GetLastPlayedDay();
		APIFunctions.SP.SetLastPlayedDay(currentDay);
		yield return StartCoroutine(APIFunctions.SP.PostAppData("lastday", "" + currentDay));
		// -1 is handled as a first play: a new player with a nonzero balance gets flagged,
		// otherwise receives 100 credits and the welcome screen.
		if( lastDay == -1 )
		{
			if(APIFunctions.SP.GetCredits() != 0){
				Debug.LogError("Impossible!");
				StartCoroutine(APIFunctions.SP.PostAppData("isCheater","creditsButNewPlayer"));
			}
			else{
				StartCoroutine(APIFunctions.SP.ReceiveCredits(100)); // first time
				MainMenuGUI.SP.SwitchMenu("welcomescreen");

			}
		}
		else if( lastDay > currentDay )
		{
			// A stored day later than today posts a flag, removes the whole balance, clears the
			// saved unlock list and reloads the scene so everything is read again.
			Debug.LogError("CHEATER");	
			yield return StartCoroutine(APIFunctions.SP.PostAppData("isCheater","timeWarped"));
			yield return StartCoroutine(APIFunctions.SP.RemoveCredits(APIFunctions.SP.GetCredits())); // CHEATER
			yield return StartCoroutine(APIFunctions.SP.PostAppData("unlockedcars",""));

			Application.LoadLevel(Application.loadedLevel); // reset game!
		}
		else if( lastDay == currentDay )
		{
			// we access the game multiple times a day..
		}
		else // new day
		{
			// Any earlier stored day grants 50 credits once per day, since a second visit on the
			// same day takes the empty branch.
			StartCoroutine( APIFunctions.SP.ReceiveCredits(50)); // 50 credits per day of playing
			MainMenuGUI.SP.SwitchMenu("welcomeback");
		}
	}

	public IEnumerator LoadUnlockedCars()
	{
		string unlockedCars = "";
		while( !APIFunctions.HasLoaded()) // yield until APIFunctions has been loaded
			yield return 0;
		
		// E.g. "0#2#5" as written by SaveUnlockedCars; splitting on '#' gives "0", "2" and "5",
		// and every non-empty piece is parsed and marked.
		unlockedCars = APIFunctions.SP.GetUnlockedCars();
	    
		// convert stored string into unlocked car numbers
		string[] unlocks = unlockedCars.Split( "#"[ 0]);
		foreach (string unlocked in unlocks)
			if (unlocked.Length >= 1) // when length = 0, there was nothing split
		    { 
		        // Parsed numbers must lie in 0..totalCars to index unlockedCar.
		        int nr = int.Parse(unlocked + " ");
		        unlockedCar[nr] = true;
		    }
		
		// Recounts from scratch; a car costing zero or less counts as unlocked even when it is
		// missing from the saved string.
		unlockedCarsAmount = 0;
		for( int i = 1; i <= totalCars; i++ )
			if (carInfo[i].creditsCost <= 0 // then it's free
				|| unlockedCar[ i ])
			{
				unlockedCar[ i ] = true;
				unlockedCarsAmount++;
			}
		
		// not unlocked current car? select free car
		if( !unlockedCar[ currentCarNr ]) // onone owns it!
		{
			// Falls back to car 48, re-sorts for its type, switches the preview and selects it.
			currentCarNr = 48;
			SwitchCarType( GetCarType( currentCarNr));
			StartCoroutine( SwitchCar( currentCarNr));
			SelectCar( currentCarNr );
		}
		
		
		// Restores full colour on the showcase model in case Update darkened it before the unlocks
		// were known.
		SetMaterialsColor(1);

	}

	public IEnumerator SaveUnlockedCars()
	{
		// Starts with a "0" piece that the loader marks at the unused index 0; e.g. cars 2 and 5
		// unlocked give "0#2#5". Free cars are written too, since the loader marks them.
		string unlockedCars = "0";

		for( int i = 1; i <= totalCars; i++ )
			if( unlockedCar[ i ]) // add
				unlockedCars += "#" + i;

		yield return StartCoroutine( APIFunctions.SP.PostAppData("unlockedcars", unlockedCars));
	}

	public void SortCheapestCar()
	{
		// begin is the type's first car number: type 2 gives begin 11, end 21 and ten entries for
		// cars 11..20.
		int begin = GetCarTypeBegin( currentCarType) + 1;
		int end = begin + GetCarTypeCarCount( currentCarType);

		sortedCarList = new int[ end - begin ];
		
		ArrayList carList = new ArrayList();
	    for (int i = begin; i < end; i++)
	        carList.Add(i);

	    // Fills from the last index down, taking the cheapest remaining car each pass, so index 0
	    // ends up holding the most expensive car.
	    int j = end - begin - 1;
	    while (carList.Count > 0)
	    {
	        int lowest = GetCheapestCarNumber(carList);

	        carList.Remove(lowest);
	        sortedCarList[j] = lowest;

	        j--;
	    }    

	}
	
	
	public int GetCheapestCarNumber( ArrayList cars)
	{
		// Returns the first car in list order with the lowest cost; ties keep the earlier car
		// because the comparison is strict.
		int lowest = 0;
		int lowstCost = 99999;
		foreach( int nr in cars)
			if( carInfo[ nr ].creditsCost < lowstCost )
		{
			lowest = nr;
			lowstCost = carInfo[ nr ].creditsCost;
		}
		return lowest;
	}
	
	public int GetCarType( int car)
	{
        // Maps car numbers to types in blocks: 1..5 to 0, 6..10 to 1, 11..20 to 2, 21..30 to 3,
        // 31..40 to 4, 41..50 to 5 and anything above to 6.
        if (car <= 5)
            return 0;   // small cars
        if (car <= 10)
            return 1;   // small cars
        if (car <= 20)
			return 2;	// sports
		if (car <= 30)
			return 3;	// sports cars
		if (car <= 40)
			return 4;	// dangerous mfs
		if (car <= 50)
			return 5;	// supercars
			
		return 6;
	}

    public int GetCarTypeBegin(int type)
    {
        // Returns the number just before the type's first car, and SortCheapestCar adds 1. Any
        // type outside 0..6 is handled like type 6.
        if (type == 0)
            return 0;   // start at 1 because there  is no 0
        if (type == 1)
            return 5;
        if (type == 2)
            return 10;
        if (type == 3)
            return 20;
        if (type == 4)
            return 30;
        if (type == 5)
            return 40;
        if (type == 6)
            return 50;

        return 50;
    }

    public int GetCarTypeCarCount(int type)
    {
        // Counts must match GetCarType's blocks; ShowGUI draws one slot for a count of 1, five for
        // counts 2..5 and ten for 6 or more, reading sortedCarList up to index 9.
        if (type == 0)
            return 5;   // small cars 1..5
        if (type == 1)
            return 5;   
        if (type == 2)
            return 10;  
        if (type == 3)
            return 10;  // sports cars  21..30
        if (type == 4)
            return 10;
        if (type == 5)
            return 10;
        if (type == 6) 
            return 1;

        return 1;
    }

    public void SwitchCarType(int to)
    {
        // Re-sorting is needed because ShowGUI draws slots from sortedCarList, which only holds
        // the current type's cars.
        currentCarType = to;

        SortCheapestCar();
    }

    /// <summary>
    /// The Back button calls this so leaving the garage puts the saved car back on show.
    /// </summary>
    public void CheckValidCar()
    {
        // showcase wrong car? switch back to the selected car
        if (currentCarNr != selectedCar)
            StartCoroutine(SwitchCar(selectedCar));
    }

    public static float GetGUIScale()
    {
        // Small screens use the 480x320 background instead of 640x420 and scale positions and
        // sizes by this factor.
        return MainMenuGUI.IsSmallScreen() ? 0.7619f : 1.0f;
    }

    public void ShowGUI()
    {
        // On large screens the 640x420 panel is centred. Four grey strips cover the margins, and
        // the group makes later rects relative to the panel's corner until EndGroup at the end.
        if (!MainMenuGUI.IsSmallScreen())
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width / 2 - 320, Screen.height), greyPixel, ScaleMode.StretchToFill);
            GUI.DrawTexture(new Rect(Screen.width - (Screen.width / 2 - 320) - 2, 0, Screen.width / 2 - 320 + 50, Screen.height), greyPixel, ScaleMode.StretchToFill);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height / 2 - 210), greyPixel, ScaleMode.StretchToFill);
            GUI.DrawTexture(new Rect(0, Screen.height - (Screen.height / 2 - 210), Screen.width, Screen.height / 2 - 210), greyPixel, ScaleMode.StretchToFill);

            GUI.BeginGroup(new Rect(Screen.width / 2 - 320, Screen.height / 2 - 210, 640, 420));
        }
        GUI.skin = skin;
        GUI.DrawTexture( new Rect( 0, 0, MainMenuGUI.IsSmallScreen() ? 480 : 640, MainMenuGUI.IsSmallScreen() ? 320 : 420), garageBG);
        
        if( SGUI.Button( new Rect( 4 * GetGUIScale() + 3, -3, 120 * GetGUIScale(), 33 * GetGUIScale()), Language.Get( "MAINMENU_BACK_BUTTON"), skin.button))
        {
            CheckValidCar();
            MainMenuGUI.SP.SwitchMenu( "" );
        }
        
        // Fills the ${X} and ${TOTAL} placeholders of the localized text with the unlocked count
        // and totalCars.
        string unlockedString = Language.Get( "GARAGE_UNLOCKED").Replace( "${X}", "" + unlockedCarsAmount);
        unlockedString = unlockedString.Replace( "${TOTAL}", totalCars + "");
        SGUI.Label( new Rect( 240 * GetGUIScale(), 322 * GetGUIScale(), 200 * GetGUIScale(), 20 * GetGUIScale()), unlockedString, customButton);

        SGUI.Label( new Rect( 177 * GetGUIScale(), 8 * GetGUIScale(), 81 * GetGUIScale(), 24 * GetGUIScale()), Language.Get( "GARAGE_CARTYPE"), customButton);
        // The type buttons are not laid out in type order on screen; each one passes its own type
        // number.
        if( SGUI.Button( new Rect( 251 * GetGUIScale(), -3, 113 * GetGUIScale(), 33), Language.Get( "GARAGE_CARTYPE0"), skin.button ))
            SwitchCarType( 0 );
        if( SGUI.Button( new Rect( 385 * GetGUIScale(), -3, 113 * GetGUIScale(), 33), Language.Get( "GARAGE_CARTYPE1"), skin.button ))
            SwitchCarType( 1 );
        if( SGUI.Button( new Rect( 514 * GetGUIScale(), -3, 113 * GetGUIScale(), 33), Language.Get( "GARAGE_CARTYPE2"), skin.button ))
            SwitchCarType( 2 );
        if (SGUI.Button(new Rect(117 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33), Language.Get("GARAGE_CARTYPE6"), skin.button))
            SwitchCarType(6);
        if( SGUI.Button( new Rect( 251 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33), Language.Get( "GARAGE_CARTYPE4"), skin.button ))
            SwitchCarType( 4 );
        if( SGUI.Button( new Rect( 385 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33), Language.Get( "GARAGE_CARTYPE5"), skin.button ))
            SwitchCarType( 5 );
        if( SGUI.Button( new Rect( 514 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33), Language.Get( "GARAGE_CARTYPE3"), skin.button ))
            SwitchCarType( 3 );

        SGUI.Label( new Rect( 19 * GetGUIScale(), 90 * GetGUIScale(), 190 * GetGUIScale(), 29 * GetGUIScale()), Language.Get( "GARAGE_CARTYPE" + currentCarType), customButton);
        
        // Slots form two columns 110 scaled units apart with rows 58 apart; in the second group
        // the indices do not run in screen order.
        CarGUISlot( sortedCarList[ 0 ], 0, 126 * GetGUIScale());
        if( GetCarTypeCarCount( currentCarType ) >= 2)
        {
            CarGUISlot( sortedCarList[ 1 ], 110 * GetGUIScale(), 126 * GetGUIScale() );
            CarGUISlot( sortedCarList[ 2 ], 0, 184 * GetGUIScale() );
            CarGUISlot( sortedCarList[ 3 ], 110 * GetGUIScale(), 184* GetGUIScale() );
            CarGUISlot( sortedCarList[ 4 ], 0, 242 * GetGUIScale() );
            if( GetCarTypeCarCount( currentCarType ) >= 6)
            {
                CarGUISlot( sortedCarList[ 6 ], 0, 300 * GetGUIScale() );
                CarGUISlot( sortedCarList[ 8 ], 0, 358 * GetGUIScale() );
                CarGUISlot( sortedCarList[ 5 ], 110 * GetGUIScale(), 242 * GetGUIScale() );
                CarGUISlot( sortedCarList[ 7 ], 110 * GetGUIScale(), 300 * GetGUIScale() );
                CarGUISlot( sortedCarList[ 9 ], 110 * GetGUIScale(), 358 * GetGUIScale() );
            }
        }
        
        SGUI.Label( new Rect( 304 * GetGUIScale(), 95 * GetGUIScale(), 273 * GetGUIScale(), 40 ), Language.Get( "CARNAME_" + currentCarNr), customButtonCentered); // centered
        
        // props
        SGUI.Label( new Rect( 240 * GetGUIScale(), 347 * GetGUIScale(), 140 * GetGUIScale(), 20 * GetGUIScale()), Language.Get( "GARAGE_SPEED_PROPERTY"), customButton);
        SGUI.Label( new Rect( 240 * GetGUIScale(), 384 * GetGUIScale(), 140 * GetGUIScale(), 20 * GetGUIScale()), Language.Get( "GARAGE_ACCELERATION_PROPERTY"), customButton);
        SGUI.Label( new Rect( 447 * GetGUIScale(), 384 * GetGUIScale(), 140 * GetGUIScale(), 20 * GetGUIScale()), Language.Get( "GARAGE_BOOST_PROPERTY"), customButton);
        
        GUI.Label( new Rect( 237 * GetGUIScale(), 364 * GetGUIScale(), 184 * GetGUIScale(), 20 * GetGUIScale()), bar_empty, customButton);
        GUI.Label( new Rect( 237 * GetGUIScale(), 400 * GetGUIScale(), 184 * GetGUIScale(), 20 * GetGUIScale()), bar_empty, customButton);
        GUI.Label( new Rect( 444 * GetGUIScale(), 400 * GetGUIScale(), 184 * GetGUIScale(), 20 * GetGUIScale()), bar_empty, customButton);
        // Stats come from the previewed car, not the selected one.
        ShowBars( 242 * GetGUIScale(), 369 * GetGUIScale(), carInfo[ currentCarNr ].speedStars);
        ShowBars( 242 * GetGUIScale(), 405 * GetGUIScale(), carInfo[ currentCarNr ].accelStars);
        ShowBars( 449 * GetGUIScale(), 405 * GetGUIScale(), carInfo[ currentCarNr ].boostStars);
        
        // The button area shows Buy for a locked preview, a label when the preview is the selected
        // car, and otherwise a Select button.
        if( !unlockedCar[ currentCarNr ])
        {
            GUI.Label( new Rect( 390 * GetGUIScale(), 160 * GetGUIScale(), lockImage.width, lockImage.height), lockImage, customButton);

            
            if( SGUI.Button( new Rect( 453 * GetGUIScale(), 335 * GetGUIScale(), 166 * GetGUIScale(), 40 ), Language.Get( "GARAGE_BUY_CAR").Replace( "${CREDITS}", "" + carInfo[ currentCarNr ].creditsCost), skin.button ))
            {
                // BuyCar checks the credits itself, so the button only starts the attempt.
                StartCoroutine( BuyCar( currentCarNr));
            }
        }
        else if( selectedCar == currentCarNr )
        {
            SGUI.Label( new Rect( 453 * GetGUIScale(), 345 * GetGUIScale(), 166 * GetGUIScale(), 40 ), Language.Get( "GARAGE_SELECTED_CAR"), skin.label);
        }
        else if( SGUI.Button( new Rect( 453 * GetGUIScale(), 345 * GetGUIScale(), 166 * GetGUIScale(), 40 ), Language.Get( "GARAGE_SELECT_CAR"), skin.button ))
        {
            SelectCar( currentCarNr);
        }

        if (!MainMenuGUI.IsSmallScreen())
        {
            GUI.EndGroup();
        }
    }
    
    public IEnumerator BuyCar( int buyCarNr )
    {
        // Refreshes app data first so the credit comparison uses the balance just received.
        yield return StartCoroutine(APIFunctions.SP.RequestAppData());
        
        if(carInfo[buyCarNr].creditsCost > APIFunctions.SP.GetCredits()) 
        {
            MainMenuGUI.SP.SwitchMenu( "notenoughcredits");
            yield break;
        }
        
        // Waits for the credits to be removed before the unlock is recorded; BoughtCar is started
        // without waiting.
        yield return StartCoroutine(APIFunctions.SP.RemoveCredits(carInfo[buyCarNr].creditsCost));
        
        StartCoroutine( BoughtCar( buyCarNr));
    }

    public IEnumerator BoughtCar( int buyCarNr )
    {
        // The count is incremented here instead of recounted, and saving writes the whole unlocked
        // array.
        unlockedCar[ buyCarNr ] = true;
        unlockedCarsAmount++;
        yield return StartCoroutine( SaveUnlockedCars());
        // Lifts the 0.15 dimming that Update applies to locked cars.
        SetMaterialsColor(1);
        
        audio.Play();
        
        SelectCar( buyCarNr);
    }
    
    public void SelectCar( int to)
    {
        // Locked cars are refused with a log, and nothing is saved.
        if( !unlockedCar[ to ] ) // car is NOT unlocked!
        {
            Debug.LogError( "Trying to switch to invalid car" + to);
            return;
        }

        // Stored under "carInt", the key Awake reads; then the menu closes.
        PlayerPrefs.SetInt( "carInt", to);
        selectedCar = to;
        MainMenuGUI.SP.SwitchMenu( "" );
    }
    
    public void ShowBars( float begX, float begY, int stars)
    {
        // Draws one filled segment per star, up to five, 35 scaled units apart and 34 wide. E.g. 3
        // stars fill segments at begX, begX+35 and begX+70 at full scale, and values above 5 still
        // show five.
        if( stars >= 1)
            GUI.Label( new Rect( begX, begY, 34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
        if( stars >= 2)
            GUI.Label( new Rect( begX + 35 * GetGUIScale(), begY, 34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
        if( stars >= 3)
            GUI.Label( new Rect( begX + 35 * GetGUIScale() * 2, begY, 34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
        if( stars >= 4)
            GUI.Label( new Rect( begX + 35 * GetGUIScale() * 3, begY, 34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
        if( stars >= 5)
            GUI.Label( new Rect( begX + 35 * GetGUIScale() * 4, begY, 34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
    }

	public void CarGUISlot( int carNr, float x, float y )
	{
		// Clicking the slot previews the car even when it is locked; locked slots get a lock image
		// and their price drawn on top.
		if (GUI.Button(new Rect(x, y, 107 * GetGUIScale(), 58 * GetGUIScale()), carTextures[carNr], customButton))
		    StartCoroutine(SwitchCar(carNr));
		
		if( !unlockedCar[ carNr ])
		{
            GUI.Label(new Rect(x, y, 107 * GetGUIScale(), 58 * GetGUIScale()), lockImage, customButton);
		    SGUI.Label(new Rect(x + 50 * GetGUIScale(), y + 30 * GetGUIScale(), 60 * GetGUIScale(), 40 * GetGUIScale()), "" + carInfo[carNr].creditsCost, customButton);
		}
	}
	
	void Update()
	{
		// Spawns once per switch: SwitchCar clears loadedCurrentCar after destroying the old
		// model, and this waits until the asset loader reports the car ready.
		if( !loadedCurrentCar && AssetBundleLoader.IsCarReady( currentCarNr ) )
		{
			loadedCurrentCar = true;

			currentCar = (GameObject)Instantiate( AssetBundleLoader.GetCar( currentCarNr ), 
				carGarageParent.position, Quaternion.identity );
			
			currentCar.transform.parent = carGarageParent;
			// Zeroed local position and angles align the model with carGarageParent.
			currentCar.transform.localPosition = new Vector3( 0, 0, 0);
			currentCar.transform.localEulerAngles = new Vector3( 0, 0, 0);
			
			// Locked cars are shown darkened to 0.15 grey until SetMaterialsColor(1) restores
			// them.
			if( !unlockedCar[ currentCarNr ] )
				SetMaterialsColor(0.15f);
			
			currentCarType = GetCarType( currentCarNr );
			
			// Large screens get a field of view 20 wider than the list value.
			int targetFOV = CarFOVList[ currentCarType];
			if (!MainMenuGUI.IsSmallScreen())
			    targetFOV += 20;

			StartCoroutine( ChangeFOV( targetFOV) );
			StartCoroutine( ChangeCameraRotation( CarRotationList[ currentCarType] ) );
		}
	}
	
	/// <summary>
	/// Tints every material of the showcase car by the value; 1 shows it as it is.
	/// </summary>
	public void SetMaterialsColor( float value)
	{
		// Does nothing before a model has been spawned.
		if( !currentCar )
			return;
		// Sets RGB to value with alpha 1 on every material of every renderer under the model.
		foreach( Renderer carRenderer in currentCar.GetComponentsInChildren<Renderer>())
			foreach( Material material in carRenderer.materials)
				material.color = new Color( value, value, value, 1);
	}

	public IEnumerator ChangeFOV( int to ) // autocalled in Update ofcourse
	{
		// Waits for any running FOV change to finish.
		while(!okToChangeFOV)
			yield return 0;
		
		okToChangeFOV = false;
		
		// Moves 20 degrees per second toward the target until within 1, then snaps. E.g. from 60
		// to 80, diff is -20 and dir -1, so each frame adds 20*deltaTime and the change takes
		// about one second.
		float diff = mainCamera.fieldOfView - to;
		int dir = 1;
		if( diff < 0 )
			dir = -1;
		
		while( diff * dir > 1 ) // ugly automatical gradient thingy ; no worries
		{
			float change = dir * Time.deltaTime * 20.0f;
			diff -= change;
			mainCamera.fieldOfView -= change;
			 yield return 0;
		}
		mainCamera.fieldOfView = to;
		
		okToChangeFOV = true;

	}

	public IEnumerator ChangeCameraRotation( int to ) // when switching garagetype
	{
		// When the garage is closed, the target X angle is 4 less than the list value.
		if( !garageIsOpen )
			to -= 4;

		while(!okToChangeRot)
			yield return 0;
		
		okToChangeRot = false;
		
		// Same stepping as ChangeFOV at 10 degrees per second, stopping within 0.5; the final snap
		// sets only X and keeps Y and Z.
		float diff = mainCameraTransform.localEulerAngles.x - to;
		int dir = 1;
		if( diff < 0 )
			dir = -1;
		
		while( diff * dir > 0.5f ) // ugly automatical gradient thingy ; no worries
		{
			float change = dir * Time.deltaTime * 10.0f;
			diff -= change;
			mainCameraTransform.localEulerAngles -= new Vector3( change, 0, 0);
			yield return 0;
		}
		mainCameraTransform.localEulerAngles = new Vector3( to, 
		                                                   mainCameraTransform.localEulerAngles.y, mainCameraTransform.localEulerAngles.z );
		
		okToChangeRot = true;
		
	}

	public IEnumerator SwitchCar( int newInt )
	{
		// Ignored while an earlier switch is still waiting for its model, so only one model is
		// spawned at a time.
		if( !loadedCurrentCar  )
		    yield break;

		currentCarNr = newInt;

		currentCarType = GetCarType( currentCarNr);
		// SwitchCarType also re-sorts sortedCarList for the new type.
		SwitchCarType( currentCarType );
		
		// when switching, auto-destroy old clone
		Destroy( currentCar);

		// also `Destroy()` all others in their showcase models
		foreach( GameObject carGO in GameObject.FindGameObjectsWithTag( "Bot"))
			Destroy ( carGO);
			
		// The flag is cleared a frame after the Destroy calls, so Update spawns the new model in a
		// later frame than the one that removes the old models.
		yield return 0;
		
		loadedCurrentCar = false;
	}
}
