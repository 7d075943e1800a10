/*
 * Manages pooled particle effects. CreateEffect fetches an instance from the pool named after the
 * effect type, places it, turns emission on and schedules a stop after 0.1 seconds. Update counts
 * that timeout down and HideEffect stops emission. A coroutine then waits for the last particle to
 * die before releasing the object to its pool. OnReserveInPool clears the particles, deactivates
 * the object and cancels any pending timeout.
 */
using UnityEngine;
using System.Collections;

public class ParticleEffect : MonoBehaviour {
    public bool mUseTimeout;
    public float mTimeout;
    public eParticleEffectType fxType;

    public enum eParticleEffectType {
        EXPLOSION,
        PICKUP_YELLOW,
        SHOOT_SPARKLES,
        BLOOD_SPARKLES,
        BODY_SPLASH,
        NONE
    }
    private bool mIsResumeNeed;

    private void OnReserveInPool() {
        GetComponent<ParticleSystem>().enableEmission = false;
        GetComponent<ParticleSystem>().Clear();
        gameObject.SetActive(false);
        mUseTimeout = false;
        mTimeout = 0;
    }

    private void OnFetchFromPool() {
        ShowEffect();
    }

    public void ShowEffect() {
        GetComponent<ParticleSystem>().enableEmission = true;
    }


    public void HideAfter(float time) {
        mUseTimeout = true;
        mTimeout = time;
    }

    public void Update() {
        if (mUseTimeout) {
            // Example: with 0.016-second frames, a 0.1 timeout falls to zero or below on the
            // seventh frame (0.004 after six frames, -0.012 after seven).
            mTimeout -= Time.deltaTime;
            if (mTimeout <= 0) {
                HideEffect();
                mUseTimeout = false;
            }
        }
    }

    public void HideEffect() {
        ParticleSystem psystem = GetComponent<ParticleSystem>();
        psystem.enableEmission = false;
        StartCoroutine(RemoveWhenEmpty());
    }

    IEnumerator RemoveWhenEmpty() {
        ParticleSystem psystem = GetComponent<ParticleSystem>();
        while (psystem.particleCount > 0){
            yield return null;
        }
        // The pool is chosen by this instance's fxType field, not by the type passed to
        // CreateEffect, so the field must match the pool the object came from.
        GameFacade.poolManager.pools[fxType.ToString()].Release(gameObject);
    }

    public static void CreateEffect(eParticleEffectType fxType, Vector3 pos) {
        GameObject fx = GameFacade.poolManager.pools[fxType.ToString()].Fetch();
        fx.transform.position = pos;
        fx.GetComponent<ParticleEffect>().ShowEffect();
        fx.GetComponent<ParticleEffect>().HideAfter(0.1f);
    }

    public static void CreateEffect(eParticleEffectType fxType, Vector3 pos, Vector3 direction) {
        GameObject fx = GameFacade.poolManager.pools[fxType.ToString()].Fetch();
        fx.transform.rotation = Quaternion.LookRotation(direction);
        fx.transform.position = pos;
        fx.GetComponent<ParticleEffect>().ShowEffect();
        fx.GetComponent<ParticleEffect>().HideAfter(0.1f);
    }
}
