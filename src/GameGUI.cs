/*
 * Drives the in-game HUD from event-controller notifications. OnEvent stores timers, texts and
 * fill amounts; Update counts those timers down and handles Tab, Escape and respawn clicks; OnGUI
 * draws the crosshair, the shrinking reload crosshair, the damage overlay and the hit marker from
 * the same timers. The state field switches between play and menu, which locks or frees the cursor
 * every frame and sends menu enter and exit events. Once a round-results window exists, Escape
 * cannot leave the menu until a round start or warmup destroys that window.
 */
using UnityEngine;

class GameGUI : MonoBehaviour, IEventListener
{
    public enum eState { normal, menu };

    public UILabel stateLabel, pingLabel, roundLabel, killLabel, healthLabel, ammoLabel, deathLabel,grenadeLabel;
    public GameObject A10Logo;
    public UISprite armorSprite, ammoSprite, healthSprite;
    public UITexture damageIndicator;
    public Texture2D damageTexture;
    public Texture2D hitTexture;
    public GameObject roundResults;
    public GameObject statisticWindow;

    /// <summary>
    /// Set in Awake, so it holds whichever GameGUI awoke last.
    /// </summary>
    public static GameGUI instance;
    public eState state = eState.normal;
    /// <summary>
    /// Label pattern whose "%1" is replaced with the whole seconds left in mCountdownTimeout.
    /// </summary>
    public string countdown;
    /// <summary>
    /// Seconds left for the state label; when it drops below zero, Update hides the label.
    /// </summary>
    public float mCountdownTimeout;
    public float mKillLabelTimeout;
    /// <summary>
    /// Seconds until respawn is allowed; dropping below zero switches the label to the click prompt
    /// and sets mRestartOnClick.
    /// </summary>
    public float mDeathTimeout;
    /// <summary>
    /// The "%" is replaced with the truncated seconds left, so 2.6 shows "Respawn at 2 seconds".
    /// </summary>
    public string mDeathLabelPattern = "Respawn at % seconds";
    public bool mRestartOnClick;
    /// <summary>
    /// Remaining reload time; OnGUI draws the reload crosshair at (mShootTimeout /
    /// mMaxShootTimeout) * 2 times its texture size.
    /// </summary>
    public float mShootTimeout;
    public float mMaxShootTimeout;
    /// <summary>
    /// The damage overlay and hit marker use timer divided by max as alpha, so 0.25 seconds left of
    /// 0.5 gives alpha 0.5.
    /// </summary>
    public float mDamageTimeout;
    public float mMaxDamageTimeout = 0.5f;
    public float mHitTimeout;
    public float mMaxHitTimeout = 0.4f;

    /// <summary>
    /// When set, this texture covers the whole screen in place of the centered crosshair.
    /// </summary>
    public Texture2D alternateTexture;
    public Texture2D crossHairTexture;
    public Texture2D crossHairTextureReload;
    public bool crossHairEnabled = true;

    public void Awake()
    {
        A10Logo.SetActive(false);
        instance = this;
        // Every listed event is routed to OnEvent; the three labels below stay hidden until their
        // events arrive.
        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_FINISH, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_PREPAREFINISH, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_PREPARESTART, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_START, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_WARMUP, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_SHOOT_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_KILL_PLAYER_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_KILLED_BY_PLAYER_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_UPDATE_ARMOR_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_UPDATE_HEALTH_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_UPDATE_AMMO_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_UPDATE_GRENADE_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_DEATH_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_GET_DAMAGE_GUI, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_HIT_GUI, this);
        roundLabel.gameObject.SetActive(false);
        killLabel.gameObject.SetActive(false);
        deathLabel.gameObject.SetActive(false);
    }


    public void Update()
    {
        pingLabel.text = PhotonNetwork.GetPing().ToString() + "ms";

        // Tab opens the statistics window for the current mode, but only outside the menu and
        // during a round or warmup. Releasing Tab destroys whatever window is referenced.
        if (Input.GetKeyDown(KeyCode.Tab) && state != eState.menu)
        {
            if (GameFacade.gameLogicManager.IsRoundActive() || GameFacade.gameLogicManager.state == GameLogicManager.eState.warmup)
            {
                if (GameFacade.gameLogicManager.gameMode == GameLogicManager.eGameMode.deathmatch)
                {
                    statisticWindow = Instantiate(Resources.Load("UI/UIStatistic")) as GameObject;
                }
                else
                {
                    statisticWindow = Instantiate(Resources.Load("UI/UIStatisticTeam")) as GameObject;
                }
                statisticWindow.GetComponent<UIWindow>().OnWindowShow();
            }
        }
        if(Input.GetKeyUp(KeyCode.Tab))
        {
            Destroy(statisticWindow);
        }

        // These two timers are only counted down here; OnGUI reads them to fade the hit marker and
        // the damage overlay.
        if (mHitTimeout > 0)
        {
            mHitTimeout -= Time.deltaTime;
        }

        if (mDamageTimeout > 0)
        {
            mDamageTimeout -= Time.deltaTime;
        }

        if (GameFacade.gameLogicManager.state == GameLogicManager.eState.round)
        {
            // Formats the remaining time as m:ss. For example, 125.7 gives 2 minutes and seconds
            // "5", which is padded to "2:05".
            double time = GameFacade.gameLogicManager.estimatedTime;
            int minutes = (int)(time / 60);
            string seconds = ((int)(time % 60)).ToString();
            string minutesString = minutes.ToString();
            while (seconds.Length < 2)
            {
                seconds = "0" + seconds;
            }
            roundLabel.text = minutesString + ":" + seconds;
        }

        // The label shows whole seconds left. Once the timer goes negative, the next mouse click
        // handled below dispatches the respawn event.
        if (mDeathTimeout > 0)
        {
            mDeathTimeout -= Time.deltaTime;
            deathLabel.text = mDeathLabelPattern.Replace("%", ((int)mDeathTimeout).ToString());
            if (mDeathTimeout < 0)
            {
                deathLabel.text = "Click to respawn";
                mRestartOnClick = true;
            }
        }

        if (mShootTimeout > 0)
        {
            mShootTimeout -= Time.deltaTime;
            // Clamped to zero; OnGUI draws the reload crosshair only while the value is above
            // zero.
            if (mShootTimeout < 0)
            {
                mShootTimeout = 0;
            }
        }

        if (mKillLabelTimeout > 0)
        {
            mKillLabelTimeout -= Time.deltaTime;
            if (mKillLabelTimeout <= 0)
            {
                killLabel.gameObject.SetActive(false);
            }
        }

        // The label text is refreshed every frame and hidden once time runs out; 2.4 seconds of
        // "Prepare: %1" shows "Prepare: 2".
        if (mCountdownTimeout > 0)
        {
            mCountdownTimeout -= Time.deltaTime;
            if (mCountdownTimeout < 0)
            {
                stateLabel.gameObject.SetActive(false);
            }
            else
            {
                UpdateLabelByCountdown();
            }
        }

        // Reapplied every frame, so the cursor stays locked in play and free in the menu whatever
        // else changes it.
        if (state == eState.normal)
        {
            Screen.lockCursor = true;
            Screen.showCursor = false;
        }
        else
        {
            Screen.lockCursor = false;
            Screen.showCursor = true;
        }

        // Entering the menu hides any round-results window, sends the menu-enter event and opens
        // the menu window for the current game mode.
        if (Input.GetKeyDown(KeyCode.Escape) && state == eState.normal)
        {
            if (roundResults != null)
            {
                roundResults.SetActive(false);
            }
            state = eState.menu;
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_MENU_ENTER));
            A10Logo.SetActive(true);
            if (GameFacade.gameLogicManager.gameMode == GameLogicManager.eGameMode.deathmatch)
            {
                GameFacade.windowManager.ShowWindow("UI/UIGameMenu", true);
            }
            else
            {
                GameFacade.windowManager.ShowWindow("UI/UIGameMenuTeam", true);
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && state == eState.menu)
        {
            // If round results exist, they are shown again and the state stays menu; play resumes
            // only when no results window exists. The current window closes either way.
            if(roundResults!=null)
            {
                roundResults.SetActive(true);
            }
            else
            {
                state = eState.normal;
                GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_MENU_EXIT));
            }
            A10Logo.SetActive(false);
            GameFacade.windowManager.CloseCurrentWindow(true);
        }

        // The flag is cleared first, so one click dispatches exactly one respawn event.
        if (Input.GetMouseButtonDown(0) && mRestartOnClick)
        {
            mRestartOnClick = false;
            deathLabel.gameObject.SetActive(false);
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_RESPAWN_GUI));
        }
    }

    /// <summary>
    /// Returns to play and sends the menu-exit event without closing any window or touching the
    /// logo.
    /// </summary>
    public void ExitMenu()
    {
        state = eState.normal;
        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_MENU_EXIT));
    }

    /// <summary>
    /// Strings without "%1", such as "Round started", pass through unchanged.
    /// </summary>
    public void UpdateLabelByCountdown()
    {
        stateLabel.text = countdown.Replace("%1", ((int)Mathf.Floor(mCountdownTimeout)).ToString());
    }

    public void OnEvent(eEvent e)
    {
        // The whole switch is skipped when stateLabel is null; under Unity's equality this also
        // covers a destroyed label.
        if (stateLabel != null)
        {
            switch (e.mType)
            {
                case eEventType.EVENT_ROUND_FINISH:
                    A10Logo.SetActive(true);
                    stateLabel.gameObject.SetActive(true);
                    stateLabel.text = "Round finished";
                    roundLabel.gameObject.SetActive(false);

                    // Any earlier results window is replaced. If the menu is already open, the new
                    // window starts hidden and Escape shows it later.
                    if (roundResults!=null)
                    {
                        Destroy(roundResults);
                    }
                    if (GameFacade.gameLogicManager.gameMode == GameLogicManager.eGameMode.deathmatch)
                    {
                        roundResults = Instantiate(Resources.Load("UI/UIRoundResults")) as GameObject;
                    }
                    else
                    {
                        roundResults = Instantiate(Resources.Load("UI/UIRoundResultsTeam")) as GameObject;
                    }
                    roundResults.GetComponent<UIWindow>().OnWindowShow();

                    if (state == eState.menu)
                    {
                        roundResults.gameObject.SetActive(false);
                    }
                    state = eState.menu;
                    GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_MENU_ENTER));
                    break;
                // Both prepare phases count down from GameLogicManager.wait_between_states.
                case eEventType.EVENT_ROUND_PREPAREFINISH:
                    stateLabel.gameObject.SetActive(true);
                    countdown = "Finish: %1";
                    mCountdownTimeout = GameLogicManager.wait_between_states;
                    UpdateLabelByCountdown();
                    break;
                case eEventType.EVENT_ROUND_PREPARESTART:
                    stateLabel.gameObject.SetActive(true);
                    countdown = "Prepare: %1";
                    mCountdownTimeout = GameLogicManager.wait_between_states;
                    UpdateLabelByCountdown();
                    break;
                case eEventType.EVENT_ROUND_START:
                    A10Logo.SetActive(false);
                    // Play resumes only when the window manager shows no window, so an open menu
                    // stays open.
                    if (!GameFacade.windowManager.IsWindowShowed())
                    {
                        state = eState.normal;
                        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_MENU_EXIT));
                    }
                    // Clears any pending death countdown or click prompt so they do not carry into
                    // the new round. "Round started" shows for two seconds.
                    Destroy(roundResults);
                    roundResults = null;
                    mRestartOnClick = false;
                    mDeathTimeout = 0;
                    deathLabel.gameObject.SetActive(false);
                    stateLabel.gameObject.SetActive(true);
                    countdown = "Round started";
                    mCountdownTimeout = 2;
                    UpdateLabelByCountdown();
                    roundLabel.gameObject.SetActive(true);
                    break;
                case eEventType.EVENT_ROUND_WARMUP:
                    A10Logo.SetActive(false);
                    Destroy(roundResults);
                    roundResults = null;
                    if (!GameFacade.windowManager.IsWindowShowed())
                    {
                        state = eState.normal;
                        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_MENU_EXIT));
                    }
                    stateLabel.gameObject.SetActive(true);
                    stateLabel.text = "Warmup... Waiting for other players";
                    break;
                case eEventType.EVENT_USER_SHOOT_GUI:
                    // mData1 is the reload length in seconds. Storing it as both max and current
                    // restarts the reload crosshair at double size.
                    mMaxShootTimeout = (float)e.mData1;
                    mShootTimeout = mMaxShootTimeout;
                    break;
                case eEventType.EVENT_USER_KILL_PLAYER_GUI:
                    killLabel.text = "YOU KILL " + (string)e.mData1;
                    killLabel.gameObject.SetActive(true);
                    mKillLabelTimeout = 2;
                    break;
                case eEventType.EVENT_USER_KILLED_BY_PLAYER_GUI:
                    killLabel.text = "YOU KILLED BY " + (string)e.mData1;
                    killLabel.gameObject.SetActive(true);
                    mKillLabelTimeout = 2;
                    break;
                case eEventType.EVENT_UPDATE_HEALTH_GUI:
                    // Health and armor are out of 100 and clamped, so 75 fills 0.75 and 150 fills
                    // 1.
                    healthSprite.fillAmount = Mathf.Clamp01((float)(int)e.mData1 / 100);
                    healthLabel.text = ((int)e.mData1).ToString();
                    break;
                case eEventType.EVENT_UPDATE_ARMOR_GUI:
                    armorSprite.fillAmount = Mathf.Clamp01((float)(int)e.mData1 / 100);
                    break;
                case eEventType.EVENT_UPDATE_AMMO_GUI:
                    // Negative ammo means unlimited and shows a full bar with "inf". Otherwise the
                    // bar fills over 20 rounds, so 10 fills 0.5.
                    int value = (int)e.mData1;
                    if (value >= 0)
                        ammoSprite.fillAmount = Mathf.Clamp01((float)value / 20);
                    else
                        ammoSprite.fillAmount = 1;
                    if (value >= 0)
                    {
                        ammoLabel.text = value.ToString();
                    }
                    else
                    {
                        ammoLabel.text = "inf";
                    }
                    break;
                case eEventType.EVENT_UPDATE_GRENADE_GUI:
                    int grenade = (int)e.mData1;
                    grenadeLabel.text = grenade.ToString();
                    break;

                case eEventType.EVENT_USER_DEATH_GUI:
                    // The respawn countdown starts at three seconds and runs in Update.
                    mDeathTimeout = 3;
                    deathLabel.gameObject.SetActive(true);
                    deathLabel.text = mDeathLabelPattern.Replace("%", ((int)mDeathTimeout).ToString());
                    break;
                case eEventType.EVENT_USER_GET_DAMAGE_GUI:
                    // mData2 gives the angle that rotates the damage indicator around Z. The
                    // overlay then fades over mMaxDamageTimeout.
                    int angle = (int)e.mData2;
                    damageIndicator.transform.eulerAngles = new Vector3(0, 0, angle);
                    mDamageTimeout = mMaxDamageTimeout;
                    break;
                case eEventType.EVENT_USER_HIT_GUI:
                    // Restarts the hit-marker fade.
                    mHitTimeout = mMaxHitTimeout;
                    break;
            }
        }
    }

    void OnGUI()
    {
        if(crossHairEnabled)
        {
            if (alternateTexture == null)
            {
                Rect crossHairPosition = new Rect((Screen.width - crossHairTexture.width) / 2, (Screen.height - crossHairTexture.height) / 2, crossHairTexture.width, crossHairTexture.height);
                GUI.DrawTexture(crossHairPosition, crossHairTexture);
            }
            else
            {
                Rect crossHairPosition = new Rect(0, 0, Screen.width, Screen.height);
                GUI.DrawTexture(crossHairPosition, alternateTexture);
            }
        }
        
        if (mShootTimeout > 0)
        {
            // The scale falls from 2 to 0 as the reload runs out; with half the reload left, the
            // texture is drawn centered at normal size.
            float reloadScale = (mShootTimeout / mMaxShootTimeout)*2f;
            Rect crosshairReloadPosition = new Rect((Screen.width - (crossHairTextureReload.width * reloadScale)) / 2, (Screen.height - (crossHairTextureReload.height * reloadScale)) / 2, crossHairTextureReload.width * reloadScale, crossHairTextureReload.height * reloadScale);
            GUI.DrawTexture(crosshairReloadPosition, crossHairTextureReload);
        }

        if (mDamageTimeout > 0)
        {
            Rect damagePosition = new Rect(0, 0, Screen.width, Screen.height);
            // GUI.color is saved and restored so the tint affects only this draw.
            Color tmp = GUI.color;
            GUI.color = new Color(1, 1, 1, mDamageTimeout / mMaxDamageTimeout);
            GUI.DrawTexture(damagePosition, damageTexture);
            GUI.color = tmp;
            // The UITexture indicator fades by the same ratio and is held at zero while no damage
            // timer runs.
            damageIndicator.alpha = mDamageTimeout / mMaxDamageTimeout;
        }
        else
        {
            damageIndicator.alpha = 0;
        }

        if (mHitTimeout > 0)
        {
            Rect hitMarkerPosition = new Rect((Screen.width - hitTexture.width) / 2, (Screen.height - hitTexture.height) / 2, hitTexture.width, hitTexture.height);
            Color tmp = GUI.color;
            GUI.color = new Color(1, 1, 1, mHitTimeout / mMaxHitTimeout);
            GUI.DrawTexture(hitMarkerPosition, hitTexture);
            GUI.color = tmp;
        }
    }
}
