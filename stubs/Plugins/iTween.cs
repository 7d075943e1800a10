// Stand-in for iTween: Hash, MoveTo and PunchRotation, run over time on the frame loop (see README).
using System;
using System.Collections;
using UnityEngine;

// One running tween; MoveTo/PunchRotation add it to the target and replace a running tween of the same kind there.
public class iTween : MonoBehaviour
{
    bool mPunch, mDone = true;
    float mTime = 1f, mElapsed;
    Vector3 mFrom, mTo, mAmount;
    Quaternion mStartRotation;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        // With an odd count the last argument is dropped and the pairs before it are kept;
        // iTween's Hash instead logs an error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, false);
        t.mFrom = t.mTo = target.transform.position;
        if (args["position"] is Vector3 v) t.mTo = v;
    }

    public static void PunchRotation(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, true);
        t.mStartRotation = target.transform.localRotation;
        if (args["amount"] is Vector3 a) t.mAmount = a;
    }

    static iTween Launch(GameObject target, Hashtable args, bool punch)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.mPunch == punch && !old.mDone) old.Finish();
        iTween t = target.AddComponent<iTween>();
        t.mPunch = punch;
        t.mDone = false;
        if (args.ContainsKey("time")) t.mTime = Convert.ToSingle(args["time"]);
        return t;
    }

    public void Update()
    {
        if (mDone) { Destroy(this); return; }
        mElapsed += Time.deltaTime;
        // Progress here is linear in time, and no easetype key is read; iTween eases MoveTo by
        // default (easeOutExpo) rather than moving linearly.
        float k = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        if (mPunch) transform.localRotation = mStartRotation * Quaternion.Euler(mAmount * (Mathf.Sin(k * Mathf.PI * 6f) * (1f - k)));
        else transform.position = Vector3.Lerp(mFrom, mTo, k);
        if (k >= 1f) Finish();
    }

    void Finish()
    {
        mDone = true;
        Destroy(this);
        if (mPunch) transform.localRotation = mStartRotation;
    }
}
