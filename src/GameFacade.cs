/*
 * Acts as a static service locator for the game. Most services are created or found lazily by
 * their getters on first use and cached in static fields. Services parented under
 * rootServicesTransform survive scene loads because that root is marked DontDestroyOnLoad.
 * Scene-bound references are cleared by ResetScene, so the getters find fresh objects in the next
 * scene. The class also holds the map rotation, the room property keys and a few pieces of session
 * state.
 */
using UnityEngine;

class GameFacade{

    /// <summary>
    /// Keys of the Photon room's custom properties; GameLogicManager reads these with casts, so the
    /// stored values must have matching types.
    /// </summary>
    public const string ROOM_PROPERTY_ROUND_TIME = "roundTime";
    public const string ROOM_PROPERTY_MIN_PLAYERS = "minPlayers";
    public const string ROOM_PROPERTY_MAP_NAME = "map";
    public const string ROOM_PROPERTY_GAME_MODE = "gamemode";

    public static string username;
    public static PlayerIOClient.Client pioClient;
    public static PlayerInfo localPlayer;
    public static bool isGuest = false;
    public static int ROUND_LENGTH = 300;

    
    private static PlayerIOManager mPlayerIOManager;    
    private static PoolManager mPoolManager;
    private static SoundPlayer mSoundPlayer;
    private static ConsoleService mConsoleService;
    private static GameController mGameController;
    private static GameLogicManager mGameLogicManager;
    private static EventController mEventController;
    private static Transform mRootServicesTransform;
    private static WindowManager mWindowManager;
    private static DialogManager mDialogManager;
    private static DataStorage mDataStorage;

    public static string more_games_url = "http://moregames.example";
    public static string[] mapList = new string[]{"map_dm2", "map_dm3", "map_dm4"};

    //-------------------------------------
    public static string GetNextMap(string map)
    {
        // An unknown map gives IndexOf -1 and then index 0, so rotation restarts at the first map;
        // "map_dm4" (index 2) wraps to "map_dm2".
        int index = System.Array.IndexOf(mapList, map);
        index ++;
        if (index >= mapList.Length)
        {
            index = 0;
        }
        return mapList[index];
    }

    //--------------------------------------
    public static string GetRandomMap()
    {
        // The int overload of Random.Range excludes the upper bound, so every index in the list
        // can be picked.
        return mapList[Random.Range(0,mapList.Length)];
    }

    //-------------------------------------
    public static string GetNickname()
    {
		return GameFacade.username;
    }

    //------------------------------------
    public static int lastId = 0;
    //----------------------------------
    public static int GetNextId()
    {
        // Pre-increment means the first id handed out is 1.
        return ++lastId;
    }

    //-------------------------------------
    public static void Init()
    {
        // Reading the property creates the console service on first use before enabling it.
        consoleService.enabled = true;
    }
		
    //---------------------------------------
    public static void ResetScene()
    {
        // Objects on the Characters layer stop colliding with each other.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Characters"), LayerMask.NameToLayer("Characters"));

        localPlayer = null;

        // Dropping the controller discards every subscription from the old scene; the next access
        // builds an empty one.
        mEventController = null;

        mGameLogicManager = null;

        // Cleared so the getter runs FindObjectOfType again in the new scene rather than holding a
        // destroyed object.
        mGameController = null;
    }

    //---------------------------------------
    public static void ApplySettings()
    {
        MouseLook.sensitivityValue = dataStorage.GetFloat("mouseSensitivity", 0.5f);
        MouseLook.mouseInverted = dataStorage.GetBool("mouseInverted", false);

        // The setting defaults to windowed when nothing has been stored.
        if (dataStorage.GetBool("fullscreen", false))
        {
            Screen.fullScreen = true;
        }
        else
        {
            Screen.fullScreen = false;
        }
    }

    //-------------------------------------------------
    public static PlayerIOManager playerIOManager
    {
        get
        {
            if (mPlayerIOManager == null)
            {
                // Parented under the persistent root, so it survives scene loads and the getter
                // creates it once.
                mPlayerIOManager = new GameObject("PlayerIO").AddComponent<PlayerIOManager>();
                mPlayerIOManager.transform.parent = rootServicesTransform;
            }
            return mPlayerIOManager;
        }
    }

    //------------------------------------------------
    public static PoolManager poolManager
    {
        get
        {
            if (mPoolManager == null)
            {
                // Not parented under the services root, so scene loads can destroy it; Unity's
                // null check then makes the getter build a new one.
                GameObject go = new GameObject("PoolManager");
                mPoolManager = go.AddComponent<PoolManager>();
            }
            return mPoolManager;
        }
    }

    //---------------------------------------------------
    public static SoundPlayer soundPlayer
    {
        get
        {
            if (mSoundPlayer == null)
            {
                // Instantiated from the Managers/SoundPlayer resource, which must carry a
                // SoundPlayer component.
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Managers/SoundPlayer"));
                mSoundPlayer = go.GetComponent<SoundPlayer>();
            }
            return mSoundPlayer;
        }
    }

    //--------------------------------------------------
    public static ConsoleService consoleService
    {
        get
        {
            if (mConsoleService == null)
            {
                mConsoleService = new GameObject("Console").AddComponent<ConsoleService>();
                mConsoleService.transform.parent = rootServicesTransform;
            }
            return mConsoleService;
        }
    }

    //------------------------------------------------------
    public static GameController gameController
    {
        get
        {
            if (mGameController == null)
            {
                // Returns null if the current scene contains no GameController, and the search is
                // repeated on each access until one is found.
                mGameController = GameObject.FindObjectOfType(typeof(GameController)) as GameController;
            }
            return mGameController;
        }
    }

    //-----------------------------------------------------
    public static GameLogicManager gameLogicManager
    {
        get
        {
            if (mGameLogicManager == null)
            {
                mGameLogicManager = GameObject.FindObjectOfType(typeof(GameLogicManager)) as GameLogicManager;
            }
            return mGameLogicManager;
        }
    }

    //----------------------------------------------------------
    public static EventController eventController
    {
        get
        {
            if (mEventController == null)
            {
                mEventController = new EventController();
            }
            return mEventController;
        }
    }

    //------------------------------------------------------------
    public static Transform rootServicesTransform
    {
        get
        {
            if (mRootServicesTransform == null)
            {
                mRootServicesTransform = new GameObject("_Services").transform;
                // DontDestroyOnLoad on the root keeps all its children, the services, across scene
                // changes.
                GameObject.DontDestroyOnLoad(mRootServicesTransform.gameObject);
            }
            return mRootServicesTransform;
        }
    }

    //------------------------------------------------
    public static WindowManager windowManager
    {
        get
        {
            if (mWindowManager == null)
            {
                mWindowManager = new GameObject("WindowManager").AddComponent<WindowManager>();
                mWindowManager.transform.parent = rootServicesTransform;
            }
            return mWindowManager;
        }
    }

    //------------------------------------------
    public static DialogManager dialogManager
    {
        get
        {
            if (mDialogManager == null)
            {
                mDialogManager = new GameObject("DialogManager").AddComponent<DialogManager>();
                mDialogManager.transform.parent = rootServicesTransform;
            }
            return mDialogManager;
        }
    }

    //-------------------------------------------
    public static DataStorage dataStorage
    {
        get
        {
            if (mDataStorage == null)
            {
                // A plain object rather than a component, so no scene load clears it.
                mDataStorage = new DataStorage();
            }
            return mDataStorage;
        }
    }

    //--------------------------------------------
    public static void LoadScene(string scene)
    {
        // Clears cached scene references first, then removes this client's networked objects, then
        // asks Photon to load the level.
        ResetScene();
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
        PhotonNetwork.LoadLevel(scene);
    }
}
