/*
 * Timed damage boost pickup. Enable multiplies the holder's damage by 5 and adds a highlight
 * material to the body and to each weapon renderer; Disable undoes both. mActionTimeout counts
 * down in Update and doubles as the active flag. The boost ends after actionTimeout seconds, on
 * round start, or when the holder dies, whichever comes first. Weapon renderers that carry a
 * CustomMegaDamage component apply the material through that component instead.
 */
using UnityEngine;
using System.Collections.Generic;

class MegaDamage : Pickup
{
    public PlayerController ownerPlayer;
    public Material megaDamageMaterial;
    public float actionTimeout = 30.0f;
    /// <summary>
    /// Seconds left of the active boost; zero means inactive.
    /// </summary>
    float mActionTimeout;

    public override void Awake()
    {
        base.Awake();

        // These subscriptions route the events to OnEvent, which acts on them only while the boost
        // is active.
        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_START, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_USER_DEATH, this);

    }

    public override void Update()
    {
        base.Update();
        // Disable sets mActionTimeout to 0, so the expiry branch fires once, on the frame the
        // countdown crosses zero.
        if (mActionTimeout > 0.0f)
        {
            mActionTimeout -= Time.deltaTime;
            if (mActionTimeout <= 0.0f)
            {
                Disable(ownerPlayer);
            }
        }
    }

    public void AddMaterial(Renderer renderer, Material material)
    {
        List<Material> materials = new List<Material>(renderer.sharedMaterials);
        // Adding only when absent keeps repeated Enable calls from stacking copies of the
        // material.
        if (materials.IndexOf(material) < 0)
        {
            materials.Add(material);
            renderer.sharedMaterials = materials.ToArray();
        }
    }

    public void RemoveMaterial(Renderer renderer, Material material)
    {
        List<Material> materials = new List<Material>(renderer.sharedMaterials);
        // List.Remove drops only the first match; if the material is absent, the same set is
        // reassigned.
        materials.Remove(material);
        renderer.sharedMaterials = materials.ToArray();
    }


    public void Disable(PlayerController player)
    {
        mActionTimeout = 0.0f;
        RemoveMaterial(ownerPlayer.body.renderer, megaDamageMaterial);
        player.playerInfo.damageMultiply = 1;

        // Every weapon the player owns is handled, not only the selected one.
        foreach (BaseWeapon weapon in player.weaponController.possibleWeapons)
        {
            List<Renderer> renderers = weapon.GetRenderers();
            foreach (Renderer renderer in renderers)
            {
                // Renderers that have a particle system on their object are left untouched.
                if (renderer.particleSystem == null)
                {
                    if (renderer.GetComponent<CustomMegaDamage>() != null)
                    {
                        renderer.GetComponent<CustomMegaDamage>().OnMegaDamageDisabled(megaDamageMaterial);
                    }
                    else
                    {
                        RemoveMaterial(renderer, megaDamageMaterial);
                    }
                }
            }
        }
    }

    public void Enable(PlayerController player)
    {
        AddMaterial(player.body.renderer, megaDamageMaterial);
        mActionTimeout = actionTimeout;
        // Multiplier 5 while active; Disable resets it to 1.
        player.playerInfo.damageMultiply = 5;

        foreach (BaseWeapon weapon in player.weaponController.possibleWeapons)
        {
            List<Renderer> renderers = weapon.GetRenderers();
            foreach (Renderer renderer in renderers)
            {
                if (renderer.particleSystem == null)
                {
                    if (renderer.GetComponent<CustomMegaDamage>() != null)
                    {
                        renderer.GetComponent<CustomMegaDamage>().OnMegaDamageEnabled(megaDamageMaterial);
                    }
                    else
                    {
                        AddMaterial(renderer, megaDamageMaterial);
                    }
                }
            }
        }
    }

    public override void OnPickup(PlayerController player)
    {
        base.OnPickup(player);

        if (player.photonView.isMine)
        {
            MagicChat.SP.SendService(PhotonTargets.AllBuffered, player.photonView.owner.name + " pickup mega damage bonus");
        }

        ownerPlayer = player;
        Enable(player);
    }

    public override void OnEvent(eEvent e)
    {
        base.OnEvent(e);
        // Events are ignored once the boost has expired, so a death or round start after expiry
        // does nothing.
        if (mActionTimeout > 0)
        {
            bool needDisable = false;
            if (e.mType == eEventType.EVENT_ROUND_START)
            {
                needDisable = true;
            }
            // A death disables the boost only when mData1 matches the holder's view ID.
            if (e.mType == eEventType.EVENT_USER_DEATH && (int)e.mData1 == ownerPlayer.photonView.viewID)
            {
                needDisable = true;
            }
            if (needDisable)
            {
                Disable(ownerPlayer);
            }
        }
    }
    
}
