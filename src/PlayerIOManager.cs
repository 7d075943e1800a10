/*
 * Wraps the PlayerIO client for guest login, account login, registration and loading leaderboard
 * data. Awake must run before any call so PlayerIO is initialised with this component. Each call
 * passes success and error callbacks straight through; GetStatistic needs GameFacade.pioClient to
 * hold the client a successful login returned.
 */
using UnityEngine;
using PlayerIOClient;

class PlayerIOManager : MonoBehaviour
{
    public string gameId = "YOUR_PLAYERIO_GAME_ID";
    /// <summary>
    /// Item names compared with purchases; HasItem does not use them and always returns false.
    /// </summary>
    public const string INAPP_MODEL_GIRL = "GirlModel1";

	public const string INAPP_GRENADE_PACK = "GrenadePack";

    //------------------------------------------------
    public void Awake()
    {
        PlayerIO.UnityInit(this);
    }

    //------------------------------------------------
    public void LoginGuest(Callback<Client> onSuccess, Callback<PlayerIOError> onError)
    {
        // A guest connects to the "public" connection using a generated name as user id.
        PlayerIO.Connect(gameId, "public", Utils.GenerateSurname(),null,null, onSuccess, onError);
    }

    //----------------------------------------------
    public void Login(string username, string password, Callback<Client> onSuccess, Callback<PlayerIOError> onError)
    {
        PlayerIO.QuickConnect.SimpleConnect(gameId, username, password, onSuccess, onError);
    }

    //---------------------------------------------
    public void Register(string username, string password, string email, Callback<Client> onSuccess, Callback<PlayerIORegistrationError> onError)
    {
        PlayerIO.QuickConnect.SimpleRegister(gameId, username, password, email, string.Empty, string.Empty, null, null, onSuccess, onError);
    }

    //--------------------------------------------
    public bool HasItem(string item)
    {
        return false;
    }

    //-------------------------------------
    public void GetStatistic(Callback<DatabaseObject[]> onSuccess, Callback<PlayerIOError> onError)
    {
        // Loads at most 10 objects from the PlayerObjects table through its "top" index, with no
        // range bounds.
        GameFacade.pioClient.BigDB.LoadRange("PlayerObjects", "top", null, null,null,10, onSuccess, onError);
    }
}
