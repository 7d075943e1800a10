/*
 * Each frame, picks the local player's body animation from movement state and the current weapon.
 * It broadcasts the choice to every client by RPC only when the clip or speed differs from what is
 * playing. The RPC plays the clip and records it on each client. Players who join later are sent
 * the current clip and speed.
 */
using UnityEngine;

internal class PlayerAnimation : PlayerBehaviour {

    public string currentAnimation;
    public float currentAnimationSpeed;

	[RPC] 
    void RPC_SetAnimation(string clipName, float speed) {
        if (!IsPlayingAnimation(clipName, speed)) {
            animation[clipName].speed = speed;
            animation.Play(clipName);
            currentAnimationSpeed = speed;
            currentAnimation = clipName;
        }
    }

    public bool IsPlayingAnimation(string clipName, float speed) {
        // The speed must match too, so switching between running forward and backward counts as a
        // change.
        return currentAnimation == clipName && currentAnimationSpeed == speed;
    }

    public void Update() {
        if (!isMine)
            return;
        string clip = "StayGun";
        float speed = 1f;
        if (fpsWalker.IsGrounded()) {
            if (fpsWalker.IsMoving()) {
                if (fpsWalker.IsMovingForward()) {
                    clip = weaponController.currentWeapon.runAnimation;
                    speed = 1f;
                }
                else if (fpsWalker.IsMovingBackward()) {
                    clip = weaponController.currentWeapon.runAnimation;
                    // Backward movement reuses the run clip, played in reverse at speed -1.
                    speed = -1f;
                }
                else if (fpsWalker.IsMoving()) {
                    clip = weaponController.currentWeapon.runAnimation;
                    speed = 1f;
                }
            }
            else {
                clip = weaponController.currentWeapon.stayAnimation;
                speed = 1f;
            }
        }
        else {
            clip = "Jump";
            speed = 1f;
        }

        if (!IsPlayingAnimation(clip, speed)) {
            photonView.RPC("RPC_SetAnimation", PhotonTargets.All, clip, speed);
        }

    }

    public override void OnPlayerJoined(PhotonPlayer player) {
        photonView.RPC("RPC_SetAnimation", player, currentAnimation, currentAnimationSpeed);
    }

    public override void OnReset() {
        base.OnReset();
    }
}
