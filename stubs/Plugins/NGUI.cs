// Stand-in for the NGUI widgets the scripts use (UILabel, UIInput, UICheckbox, UISlider, ...; see README).
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UITexture : MonoBehaviour
{
    public float alpha = 1f;
}

// target and functionName name the handler a click reaches (the host's screen shows them; `send` makes the click).
public class UIButton : MonoBehaviour
{
    public GameObject target;
    public string functionName;
}

// Submit (the Return key in NGUI) sends functionName with the text to eventReceiver (this object when none).
public class UIInput : MonoBehaviour
{
    public string text = "";
    public GameObject eventReceiver;
    public string functionName = "OnSubmit";

    public void Submit()
    {
        GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
        receiver.SendMessage(functionName, text, SendMessageOptions.DontRequireReceiver);
    }
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked = true;
}

// A change of sliderValue sends functionName with the new value to eventReceiver (this object when none), on the next frame.
public class UISlider : MonoBehaviour
{
    public float sliderValue = 1f;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    bool mSeen;
    float mLast;

    public void Update()
    {
        sliderValue = Mathf.Clamp01(sliderValue);
        if (mSeen && mLast != sliderValue)
            (eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, sliderValue, SendMessageOptions.DontRequireReceiver);
        mSeen = true;
        mLast = sliderValue;
    }
}

// Reposition: active children sorted by name, stacked top-down rowHeight apart (x and z kept).
public class UITable : MonoBehaviour
{
    public float rowHeight = 30f;

    public void Reposition()
    {
        List<Transform> rows = new List<Transform>();
        foreach (Transform t in transform)
            if (t.gameObject.activeSelf) rows.Add(t);
        rows.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < rows.Count; i++)
        {
            Vector3 p = rows[i].localPosition;
            rows[i].localPosition = new Vector3(p.x, -i * rowHeight, p.z);
        }
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}
