/*
 * Shows modal message, yes/no and text-prompt dialogs. Each static Show method loads a prefab from
 * Resources, attaches this component at runtime, and sets its text and callback. The apply and
 * cancel handlers pass the result to whichever callbacks are set, then destroy the dialog's whole
 * game object. A dialog lives only until one of those handlers or Close runs.
 */
using UnityEngine;

class DialogMessage : MonoBehaviour
{
    private ConfirmDelegate mDelegate;
    private PromptDelegate mPromptDelegate;

    public delegate void ConfirmDelegate(bool result);
    public delegate void PromptDelegate(bool result, string prompt);

    public void SetCallback(ConfirmDelegate del)
    {
        mDelegate = del;
    }

    public void SetPromptCallback(PromptDelegate del)
    {
        mPromptDelegate = del;
    }

    public void SetDefaultInput(string message)
    {
        // The first UIInput found among the children gets the text, so the prefab must contain
        // one.
        GetComponentInChildren<UIInput>().text = message;
    }

    public void SetMessage(string message)
    {
		// This needs a direct child named "Label" that has a UILabel component.
		transform.FindChild("Label").GetComponent<UILabel>().text = message;
    }

    /// <summary>
    /// Both callbacks fire if both are set. ShowConfirm sets only the confirm callback, and
    /// ShowPrompt sets only the prompt callback. They run before Close, while the input field can
    /// still be read.
    /// </summary>
    public void OnApplyButton()
    {
        if (mDelegate != null)
        {
            mDelegate(true);
        }

        if (mPromptDelegate != null)
        {
            mPromptDelegate(true, GetComponentInChildren<UIInput>().text);
        }

		Close();
	}
	
	/// <summary>
	/// Cancelling still hands the prompt callback the current input text, together with false.
	/// </summary>
	public void OnCancelButton()
    {
        if (mDelegate != null)
        {
            mDelegate(false);
        }

        if (mPromptDelegate != null)
        {
            mPromptDelegate(false, GetComponentInChildren<UIInput>().text);
        }
		Close();
	}
	
	public void Close()
	{
        // This destroys the whole game object, so any prefab children go with it.
        Destroy(this.gameObject);
	}

    public static void ShowMessage(string message)
    {
        // The cast with as yields null if the loaded resource is not a GameObject.
        GameObject obj = Instantiate(Resources.Load("UI/Message")) as GameObject;
        DialogMessage diag = obj.AddComponent<DialogMessage>();
        diag.SetMessage(message);
    }

    public static void ShowConfirm(string message, ConfirmDelegate callback)
    {
        GameObject obj = Instantiate(Resources.Load("UI/MessageYesNo")) as GameObject;
        DialogMessage diag = obj.AddComponent<DialogMessage>();
        diag.SetCallback(callback);
        diag.SetMessage(message);
    }

    public static void ShowPrompt(string message, string defaultValue, PromptDelegate callback)
    {
        // The message and default text are set after the callback; both look up child components
        // on the new instance.
        GameObject obj = Instantiate(Resources.Load("UI/InputPrompt")) as GameObject;
        DialogMessage diag = obj.AddComponent<DialogMessage>();
        diag.SetPromptCallback(callback);
        diag.SetMessage(message);
        diag.SetDefaultInput(defaultValue);
    }
}
