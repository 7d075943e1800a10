/*
 * Drives a player's weapon. Input handlers set trigger and zoom state, Update turns a held trigger
 * into an RPC_Shoot request once cooldown and ammo allow, and Shoot applies the local effects of a
 * shot. Update also eases out recoil and walking bob, fades the muzzle light and fades the zoom
 * vignette in. The owner uses this object and its shootPoint child, while remote clients use
 * remoteTransform and remoteShootPoint. Start needs weaponController set and a Vignetting
 * component on its playerCamera.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class BaseWeapon : MonoBehaviour, IEventListener
{
	public string weaponType = "Default";
	public Vector3 defaultAngles;

	public string stayAnimation = "StayGun";
	public string runAnimation = "RunGun";

	public string throwPrefab;

	public bool alternateZoom;
	public float alternateZoomValue = 120;
	public bool useCrosshairWithoutZoom = true;
	private bool selected;
	private bool initialized = false;
	public bool chainShoots = false;
	public bool selectable = true;

	public int damage = 100;
	/// <summary>
	/// A value of -1 means unlimited ammo; HasAmmo treats 0 and any other negative value as empty.
	/// </summary>
	public int ammoCount = -1;

	protected float mMaxLightTimeout = 0.3f;
	protected bool isGunTriggerUp = true;

	public Texture2D alternateTexture;

	private Vignetting vCamera;
	private float vIntensity;
	private float vChromaticAberration;
	private float vAxialAberration;
	private float vBlur;
	private float vBlurSpread;

	public float shootInterval = 0.5f;

	public float mouseSensitivityMultiply = 1.0f;
	private float originalSensitivity = 15.0f;

	public Transform remoteShootPoint;
	public Transform remoteTransform;
	
	private Transform mShootPointTransform;
	private ParticleSystem mFirePSystem;
	private Light mFireLight;
	
	public Transform shootPointTransform
	{
		get
		{
			// Resolved once and cached: the owner's copy looks for a child named shootPoint, and
			// remote copies use remoteShootPoint. A null result is looked up again on the next
			// read.
			if (mShootPointTransform == null)
			{
				if (weaponController.isMine)
				{
					mShootPointTransform = transform.FindChild("shootPoint");	
				}
				else
				{
					mShootPointTransform = remoteShootPoint;
				}
			}
			
			return mShootPointTransform;
		}
	}

	public Vector3 shootPoint
	{
		get
		{
			return shootPointTransform.position;
		}
	}

	public ParticleSystem firepSystem
	{
		get
		{
			if (mFirePSystem == null)
			{
				mFirePSystem = shootPointTransform.GetComponentInChildren<ParticleSystem>();
			}
			
			return mFirePSystem;
		}
	}

	public Light fireLight
	{
		get
		{
			if (mFireLight == null)
			{
				mFireLight = shootPointTransform.GetComponentInChildren<Light>();
			}
			
			return mFireLight;
		}
	}

	protected float mLightTimeout = 0;

	public WeaponController weaponController;

	protected bool useZoom;
	protected float originalZoomValue;
	protected SoundObject soundObject;
	public string soundName;

	public int weaponId
	{
		get
		{
			// Position of this weapon in the controller's possibleWeapons array, which identifies
			// it in shot RPCs; -1 if it is not in the array.
			return Array.IndexOf(weaponController.possibleWeapons, this);
		}
	}

	// Bobling
	protected Vector3 originalLocalPosition;
	Vector3 bobblingVec = Vector3.zero;
	Vector3 oldPos;
	float distance = 0;

	public float jetpackKickBack = 3.0f;

	protected List<Renderer> mRenderers;
	protected List<Material> mMaterials;
	protected bool gunTrigger;

	protected float mShootInterval;

	public virtual void Awake()
	{
		originalLocalPosition = transform.localPosition;
		defaultAngles = transform.localEulerAngles;
	}

	public virtual void Start()
	{
		if (fireLight != null)
		{
			fireLight.intensity = 0;
		}

		originalLocalPosition = transform.localPosition;
		initialized = true;
		// Saves the vignette's configured strength so LerpV can fade back to it after a zoom
		// resets it to zero.
		vCamera = weaponController.playerCamera.GetComponent<Vignetting>();
		vIntensity = vCamera.intensity;
		vChromaticAberration = vCamera.chromaticAberration;
		vAxialAberration = vCamera.axialAberration;
		vBlur = vCamera.blur;
		vBlurSpread = vCamera.blurSpread;
	}

	public void ResetV()
	{
		if (vCamera != null)
		{
			vCamera.intensity = 0;
			vCamera.chromaticAberration = 0;
			vCamera.axialAberration = 0;
			vCamera.blur = 0;
			vCamera.blurSpread = 0;
		}
	}

	public void LerpV()
	{
		// At 60 fps t is about 0.05, so each frame closes about 5% of the remaining gap to the
		// saved values.
		float t = Time.deltaTime * 3;
		vCamera.intensity = Mathf.Lerp(vCamera.intensity, vIntensity, t);
		vCamera.chromaticAberration = Mathf.Lerp(vCamera.chromaticAberration, vChromaticAberration, t);
		vCamera.axialAberration = Mathf.Lerp(vCamera.axialAberration, vAxialAberration, t);
		vCamera.blur = Mathf.Lerp(vCamera.blur, vBlur, t);
		vCamera.blurSpread = Mathf.Lerp(vCamera.blurSpread, vBlurSpread, t);

	}

	public void LerpVZero()
	{
		float t = Time.deltaTime * 3;
		vCamera.intensity = Mathf.Lerp(vCamera.intensity, 0, t);
		vCamera.chromaticAberration = Mathf.Lerp(vCamera.chromaticAberration, 0, t);
		vCamera.axialAberration = Mathf.Lerp(vCamera.axialAberration, 0, t);
		vCamera.blur = Mathf.Lerp(vCamera.blur, 0, t);
		vCamera.blurSpread = Mathf.Lerp(vCamera.blurSpread, 0, t);
	}

	public virtual void OnSelect()
	{
		selected = true;
		if (!(weaponController.isMine))
		{
			remoteTransform.gameObject.SetActive(true);
		}else{
			if(!useCrosshairWithoutZoom)GameGUI.instance.crossHairEnabled = false;
			gameObject.SetActive(true);
		}
		if (firepSystem != null && fireLight != null)
		{
			firepSystem.Clear();
			fireLight.intensity = 0;
		}
	}
	
	public virtual void OnDeselect(bool instant = false)
	{
		// Releasing trigger and zoom first stops a looping shot sound and restores field of view,
		// sensitivity and crosshair before the weapon is hidden.
		OnMouseUp();
		OnAlternateMouseUp();
		remoteTransform.gameObject.SetActive(false);
		OnDeselectComplete();
		if(weaponController.isMine) {
			if(GameGUI.instance)GameGUI.instance.crossHairEnabled = true;
		}
		selected = false;
	}

	public virtual void OnDeselectComplete()
	{
		gameObject.SetActive(false);
	}

	public virtual bool HasAmmo()
	{
		return ammoCount > 0 || ammoCount == -1;
	}

	public virtual bool IsReadyForShoot()
	{
		return mShootInterval <= 0 && HasAmmo();
	}

	public virtual void Shoot(WeaponController player, string shootId)
	{
		if(weaponController.fpsWalker.IsJetpackActivated()){
			weaponController.fpsWalker.AddExternalVelocity(weaponController.transform.forward * -jetpackKickBack);
		}

		if(!chainShoots && !string.IsNullOrEmpty(soundName)) {
			soundObject = GameFacade.soundPlayer.GetSoundObject(soundName);
            if (soundObject != null) {
                soundObject.SetTransform(transform);
				soundObject.Start();
            }
		}
		// Recoil jumps 0.1 back and 0.1 down, and Update lerps the position back 25% per frame.
		transform.localPosition = transform.localPosition - 0.1f * Vector3.forward - 0.1f * Vector3.up;

		// Light intensity in Update is mLightTimeout / mMaxLightTimeout, so the flash falls from 1
		// to 0 over 0.3 seconds.
		mLightTimeout = 0.3f;
		mMaxLightTimeout = mLightTimeout;
		if (firepSystem != null)
		{
			firepSystem.Emit(1);
		}

		mShootInterval = shootInterval;

		// A count of -1 stays unlimited; any other count is decremented, so IsReadyForShoot fails
		// once it reaches 0.
		if (ammoCount != -1) ammoCount--;
	}

	public virtual void Update()
	{
		if(selected){
			if(vCamera.enabled){
				LerpV();
			}
			transform.localPosition = Vector3.Lerp(transform.localPosition, originalLocalPosition + bobblingVec, 0.25f);
		}

		if (fireLight != null && mLightTimeout > 0)
		{
			mLightTimeout -= Time.deltaTime;
			if (mLightTimeout < 0)
			{
				mLightTimeout = 0;
			}
			fireLight.intensity = mLightTimeout / mMaxLightTimeout;
		}

		if (mShootInterval > 0)
		{
			mShootInterval -= Time.deltaTime;
		}
		
		if (gunTrigger && IsReadyForShoot())
		{
			// Chain weapons fire each time the cooldown ends while held; others clear
			// isGunTriggerUp and wait for OnMouseUp, giving one shot per press.
			if (chainShoots || isGunTriggerUp == true) {
                isGunTriggerUp = false;
				// Shoot is not called here; the request goes to all clients through the
				// controller's RPC_Shoot, with this weapon's index and a fresh shot id.
				weaponController.photonView.RPC("RPC_Shoot", PhotonTargets.All, new object[]{weaponId, weaponController.GetNewShootId()});
			}
		}

		Bobbling();
	}
	
	public virtual RaycastHit RayCastShoot(Vector3 position, Vector3 direction)
	{
		RaycastHit result = new RaycastHit();
		
		// Ignores the Triggers layer and has no distance limit; on a miss the returned hit is
		// default, so its transform and collider are null.
		var triggersMask = 1 << LayerMask.NameToLayer("Triggers");
		Physics.Raycast(position, direction, out result, Mathf.Infinity, ~triggersMask);
		
		return result;
	}
	
	public virtual void OnEvent(eEvent e)
	{

	}

	public virtual void OnAlternateMouseDown()
	{
		if (alternateZoom)
		{
			GameGUI.instance.crossHairEnabled = true;
			originalZoomValue = weaponController.playerCamera.camera.fov;
			weaponController.playerCamera.camera.fov = alternateZoomValue;
			// The vignette is enabled at zero strength, and Update's LerpV fades it up to the
			// saved values while zoomed.
			vCamera.enabled = true;
			ResetV();
			// useZoom guards OnAlternateMouseUp so the restore only happens after a real zoom-in;
			// RaycastWeapon also reads it to pick its accuracy.
			useZoom = true;
			GameGUI.instance.alternateTexture = alternateTexture;

			//Sensitivity
			if(mouseSensitivityMultiply != 1.0f){
				originalSensitivity = MouseLook.sensitivityValue;
				MouseLook.sensitivityValue = originalSensitivity * mouseSensitivityMultiply;
			}
		}
	}

	public virtual void OnAlternateMouseUp()
	{
		if (alternateZoom && useZoom)
		{
			if(!useCrosshairWithoutZoom) GameGUI.instance.crossHairEnabled = false;
			weaponController.playerCamera.camera.fov = originalZoomValue;
			vCamera.enabled = false;
			GameGUI.instance.alternateTexture = null;

			//Sensitivity
			if(mouseSensitivityMultiply != 1.0f){
				MouseLook.sensitivityValue = originalSensitivity;
			}
			useZoom = false;
		}
	}

	public virtual void OnMouseDown()
	{
		if (!string.IsNullOrEmpty(soundName) && chainShoots == true) {
			soundObject = GameFacade.soundPlayer.GetSoundObject(soundName);
			if (soundObject != null) {
				soundObject.SetTransform(transform);
				soundObject.StartLoop();
			}
		}

		gunTrigger = true;
	}

	public virtual void OnMouseUp()
	{
		if (soundObject != null && chainShoots == true) {
			soundObject.Stop();
			soundObject = null;
		}

		gunTrigger = false;
		isGunTriggerUp = true;
	}

	public List<Renderer> GetRenderers()
	{
		if (mRenderers == null)
		{
			// Includes inactive children; mMaterials is filled index-aligned with mRenderers so
			// ResetMaterial can restore each renderer's own material.
			mRenderers = new List<Renderer>(GetComponentsInChildren<Renderer>(true));
			mMaterials = new List<Material>();

			for (int i = 0; i < mRenderers.Count; i++)
			{
				mMaterials.Add(mRenderers[i].material);
			}
		}

		return mRenderers;
	}

	public void SetMaterial(Material material)
	{
		if (mRenderers == null)
		{
			mRenderers = new List<Renderer>(GetComponentsInChildren<Renderer>(true));
			mMaterials = new List<Material>();
			
			for (int i = 0; i < mRenderers.Count; i++)
			{
				mMaterials.Add(mRenderers[i].material);
			}
		}

		for (int i = 0; i < mRenderers.Count; i++)
		{
			if (mRenderers[i].particleSystem == null)
			{
				mRenderers[i].material = material;
			}
		}
	}

	public void ResetMaterial()
	{
		if (mRenderers != null)
		{
			for (int i = 0; i < mRenderers.Count; i++)
			{
				if (mRenderers[i].particleSystem == null)
				{
					mRenderers[i].material = mMaterials[i];
				}
			}
		}
	}

	public void OnUpdateSkin(Material skin)
	{
		Transform bodyModel = transform.FindChild("Body_01");
		if(bodyModel != null)
		{
			bodyModel.renderer.material = skin;
		}
	}

	public void Bobbling(){
		if(weaponController.fpsWalker.IsGrounded()){
			// A zero oldPos is taken as unset, so the first grounded frame adds no distance.
			if(oldPos == Vector3.zero){
				oldPos = transform.position;
			}
			distance += (transform.position - oldPos).magnitude;
			// Bob height is 0.01 * cos(distance / 3), giving one full up-down cycle per about
			// 18.85 units walked (6π).
			bobblingVec = Vector3.up*Mathf.Cos(distance/3)*0.01f;
			oldPos = transform.position;
		}
	}
}
