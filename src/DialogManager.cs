/*
 * Creates and drives modal dialogs loaded from prefabs under Resources/UI. The long-lived instance
 * only spawns dialogs: each Show method instantiates a prefab, adds a fresh DialogManager to it,
 * and gives that copy its message and callback. The copy's Awake plays a punch-rotation tween. Its
 * apply and cancel buttons report the result to whichever callbacks are set, then destroy it. One
 * status window is tracked separately, so a new status replaces the old one.
 */
using UnityEngine;

class DialogManager : MonoBehaviour {

	public delegate void ConfirmDelegate(bool result);
	public delegate void PrivateRoomCallback(bool result, bool isVisible, string roomName);
    public delegate void PromptDelegate(bool result, string prompt);

	/// <summary>
	/// These are per-dialog callbacks. Each Show method sets at most one, and the button handlers
	/// skip any that are null.
	/// </summary>
	ConfirmDelegate mDelegate = null;
    PromptDelegate mPromptDelegate = null;
	PrivateRoomCallback mPrivateRoomCallback = null;

	public void Awake() {
		iTween.PunchRotation(gameObject, iTween.Hash("time", 1f, "amount", Vector3.one));
	}

	public void SetCallback(ConfirmDelegate del) {
		mDelegate = del;
	}

    public void SetPromptCallback(PromptDelegate del) {
        mPromptDelegate = del;
    }

	public void SetPrivateRoomCallback(PrivateRoomCallback del) {
		mPrivateRoomCallback = del;
	}

    public void SetDefaultInput(string message) {
        GetComponentInChildren<UIInput>().text = message;
    }

	public void SetMessage(string message) {		
		transform.FindChild("Label").GetComponent<UILabel>().text = message;
	}

	/// <summary>
	/// Callbacks run before Close, while the dialog's input field and checkbox can still be read.
	/// </summary>
	public void OnApplyButton() {
		if (mDelegate != null) {
			mDelegate(true);
		}

        if (mPromptDelegate != null) {
            mPromptDelegate(true, GetComponentInChildren<UIInput>().text);
        }

		if (mPrivateRoomCallback != null) {
			mPrivateRoomCallback(true, GetComponentInChildren<UICheckbox>().isChecked, roomName);
		}

		Close();		
	}

	/// <summary>
	/// Mirrors OnApplyButton with false, still passing the input text and checkbox state.
	/// </summary>
	public void OnCancelButton() {
		if (mDelegate != null) {
			mDelegate(false);
		}

        if (mPromptDelegate != null) {
            mPromptDelegate(false, GetComponentInChildren<UIInput>().text);
        }

		if (mPrivateRoomCallback != null) {
			mPrivateRoomCallback(false, GetComponentInChildren<UICheckbox>().isChecked, roomName);
		}

		Close();		
	}

	public void Close() {
		Destroy(gameObject);
	}

	public void ShowMessage(string message) {
		GameObject go = Instantiate(Resources.Load("UI/Message")) as GameObject;
		DialogManager dialog = go.AddComponent<DialogManager>();		
		dialog.SetMessage(message);
	}

    public void ShowMessageReconnect(string message, ConfirmDelegate callback) {
        GameObject go = Instantiate(Resources.Load("UI/MessageReconnect")) as GameObject;
        DialogManager dialog = go.AddComponent<DialogManager>();
        dialog.SetCallback(callback);
        dialog.SetMessage(message);
    }

	public void ShowConfirm(string message, ConfirmDelegate callback) {
		GameObject go = Instantiate(Resources.Load("UI/MessageYesNo")) as GameObject;
		DialogManager dialog = go.AddComponent<DialogManager>();
		dialog.SetCallback(callback);
		dialog.SetMessage(message);
	}

    GameObject currentStatus;
    /// <summary>
    /// Destroys the previous status window first, so at most one created here is on screen.
    /// </summary>
    public void ShowStatus(string message) {
        HideStatus();

        GameObject go = Instantiate(Resources.Load("UI/UIStatusWindow")) as GameObject;
        UIStatusWindow status = go.GetComponent<UIStatusWindow>();
        status.message = message;

        currentStatus = go;
    }
    public void HideStatus() {
        if (currentStatus != null) {
            GameObject.Destroy(currentStatus);
        }
    }

    public void ShowPrompt(string message, string defaultValue, PromptDelegate callback) {
        GameObject go = Instantiate(Resources.Load("UI/InputPrompt")) as GameObject;
        DialogManager dialog = go.AddComponent<DialogManager>();
        dialog.SetPromptCallback(callback);
        dialog.SetMessage(message);
        dialog.SetDefaultInput(defaultValue);
    }

	public string roomName;
	/// <summary>
	/// The room code comes from Random.Range(1000, 9999), giving 1000 to 9998. It is stored on the
	/// new dialog and handed back as roomName by either button.
	/// </summary>
	public void ShowPrivateRoomDialog(PrivateRoomCallback callback) {
		GameObject go = Instantiate(Resources.Load("UI/PrivateRoom")) as GameObject;		
		DialogManager dialog = go.AddComponent<DialogManager>();
		dialog.SetPrivateRoomCallback(callback);
		dialog.roomName = Random.Range(1000, 9999).ToString();
		dialog.SetMessage("Room code: " + dialog.roomName);
	}

}
