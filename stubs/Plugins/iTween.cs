// Stand-in for iTween: Hash, MoveTo and PunchRotation, run over time on the frame loop (see README).
using System;
using System.Collections;
using UnityEngine;

// One running tween; MoveTo/PunchRotation add it to the target and replace a running tween of the same kind there.
public class iTween : MonoBehaviour
{
    bool mPunch, mLocal, mDone = true;
    float mTime = 1f, mElapsed;
    Vector3 mFrom, mTo, mAmount;
    Quaternion mStartRotation;
    string mOnComplete;
    GameObject mOnCompleteTarget;
    object mOnCompleteParams;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, false);
        t.mLocal = args["islocal"] is bool b && b;
        t.mFrom = t.mLocal ? target.transform.localPosition : target.transform.position;
        Vector3 to = t.mFrom;
        if (args["position"] is Vector3 v) to = v;
        else if (args["position"] is Transform tr) to = t.mLocal ? tr.localPosition : tr.position;
        if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) to.z = Convert.ToSingle(args["z"]);
        t.mTo = to;
    }

    public static void PunchRotation(GameObject target, Hashtable args)
    {
        iTween t = Launch(target, args, true);
        t.mStartRotation = target.transform.localRotation;
        if (args["amount"] is Vector3 a) t.mAmount = a;
        if (args.ContainsKey("x")) t.mAmount.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) t.mAmount.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) t.mAmount.z = Convert.ToSingle(args["z"]);
    }

    static iTween Launch(GameObject target, Hashtable args, bool punch)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.mPunch == punch && !old.mDone) old.Finish(false);
        iTween t = target.AddComponent<iTween>();
        t.mPunch = punch;
        t.mDone = false;
        if (args.ContainsKey("time")) t.mTime = Convert.ToSingle(args["time"]);
        t.mOnComplete = args["oncomplete"] as string;
        t.mOnCompleteTarget = args["oncompletetarget"] as GameObject;
        t.mOnCompleteParams = args["oncompleteparams"];
        return t;
    }

    public void Update()
    {
        if (mDone) { Destroy(this); return; }
        mElapsed += Time.deltaTime;
        float k = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        if (mPunch) transform.localRotation = mStartRotation * Quaternion.Euler(mAmount * (Mathf.Sin(k * Mathf.PI * 6f) * (1f - k)));
        else
        {
            Vector3 p = Vector3.Lerp(mFrom, mTo, k);
            if (mLocal) transform.localPosition = p; else transform.position = p;
        }
        if (k >= 1f) Finish(true);
    }

    void Finish(bool complete)
    {
        mDone = true;
        Destroy(this);
        if (mPunch) transform.localRotation = mStartRotation;
        if (!complete || string.IsNullOrEmpty(mOnComplete)) return;
        GameObject receiver = mOnCompleteTarget != null ? mOnCompleteTarget : gameObject;
        if (mOnCompleteParams != null) receiver.SendMessage(mOnComplete, mOnCompleteParams, SendMessageOptions.DontRequireReceiver);
        else receiver.SendMessage(mOnComplete, SendMessageOptions.DontRequireReceiver);
    }
}
