/*
 * Base class for player components. Each property looks up a component on this object or its
 * children on first use and caches it. isMine reports whether the local client owns this player's
 * PhotonView. Reset sends OnReset to the whole object so every component's override runs.
 * OnDestroy removes the component from all event subscriptions.
 */
using UnityEngine;

public class PlayerBehaviour :Photon.MonoBehaviour, IEventListener {

    private PlayerController mPlayerController;
    private WeaponController mWeaponController;
    private MouseLook mMouseLook;
    private FPSWalkerEnhanced mFpsWalker;
    private Camera mPlayerCamera;
    private PlayerSync mPlayerSync;
    private PlayerInfo mPlayerInfo;
    private Transform mCachedTransform;
    private Animation mCachedAnimation;


    public PlayerController playerController {
        get {
            // Unity's null comparison is also true for a destroyed component, so a lost reference
            // is looked up again on the next access.
            if (mPlayerController == null) {
                mPlayerController = GetComponent<PlayerController>();
            }
            return mPlayerController;
        }
    }
    public WeaponController weaponController {
        get {
            if (mWeaponController == null) {
                mWeaponController = GetComponent<WeaponController>();
            }
            return mWeaponController;
        }
    }
    public MouseLook mouseLook {
        get {
            if (mMouseLook == null) {
                // GetComponentInChildren checks this object first and then its children, and
                // returns the first match.
                mMouseLook = GetComponentInChildren<MouseLook>();
            }
            return mMouseLook;
        }
    }
    public FPSWalkerEnhanced fpsWalker {
        get {
            if (mFpsWalker == null) {
                mFpsWalker = GetComponentInChildren<FPSWalkerEnhanced>();
            }
            return mFpsWalker;
        }
    }
    public Camera playerCamera {
        get {
            if (mPlayerCamera == null) {
                mPlayerCamera = GetComponentInChildren<Camera>();
            }
            return mPlayerCamera;
        }
    }
    public PlayerSync playerSync {
        get {
            if (mPlayerSync == null) {
                mPlayerSync = GetComponent<PlayerSync>();
            }
            return mPlayerSync;
        }
    }
    public PlayerInfo playerInfo {
        get {
            if (mPlayerInfo == null) {
                mPlayerInfo = GetComponent<PlayerInfo>();
            }
            return mPlayerInfo;
        }
    }
    public Transform cachedTransform {
        get {
            if (mCachedTransform == null) {
                mCachedTransform = transform;
            }
            return mCachedTransform;
        }
    }
    public Animation cachedAnimation {
        get {
            if (mCachedAnimation == null) {
                mCachedAnimation = animation;
            }
            return mCachedAnimation;
        }
    }
    public bool isMine {
        get { return photonView.isMine;}
    }

	public virtual void OnEvent(eEvent e) {
	}
	public virtual void OnPlayerJoined(PhotonPlayer player) {}
    public virtual void OnReset(){}
	public virtual void Reset () {
		// SendMessage reaches every component on this object that defines OnReset, so one call
		// resets all player components. It is not sent to child objects.
		gameObject.SendMessage ("OnReset");
	}
    public virtual void OnDestroy() {
        GameFacade.eventController.UnsubscribeAll(this);
	}
}
