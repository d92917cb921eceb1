/*
 * Drives a single reusable message dialog. Callers open it through the Instance accessor with a
 * text, an OK or Yes/No button set and a result handler. A button click hides the dialog and
 * passes the clicked object's name to that handler. The instance comes from Awake or, if Awake has
 * not run yet, from a search under the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxBehaviour : MonoBehaviour {

	public GameObject MessageBox;

	public enum MessageBoxType {OK, YESNO};
    public delegate void MessageBoxHandler(string result);


    private static MessageBoxBehaviour _instance;

    private MessageBoxHandler handler;

    /// <summary>
    /// Falls back to "Canvas" when "mainCanvas" is absent; the search includes inactive children,
    /// so a dialog that has not yet woken is still found.
    /// </summary>
    public static MessageBoxBehaviour Instance
    {
        get
        {
             if(_instance == null)
            {
                GameObject go = GameObject.Find("mainCanvas");
                if (go == null)
                {
                    go = GameObject.Find("Canvas");
                }
                _instance = go.GetComponentInChildren<MessageBoxBehaviour>(true);
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

	public void OpenMessageBox(string message, MessageBoxType type, MessageBoxHandler handler) {
		MessageBox.transform.FindChild ("background").FindChild ("Text").GetComponent<Text> ().text = message;
        MessageBox.transform.FindChild("background").FindChild("Text").GetComponent<Text>().fontSize = OptionsDialog.fontSize;
		// Each case sets all four buttons, so nothing from the previous type stays visible; the
		// cancel button is hidden in both.
		switch (type) {
            case MessageBoxType.OK:
                MessageBox.transform.FindChild("background").FindChild("yes").gameObject.SetActive(false);
                MessageBox.transform.FindChild("background").FindChild("no").gameObject.SetActive(false);
                MessageBox.transform.FindChild("background").FindChild("ok").gameObject.SetActive(true);
                MessageBox.transform.FindChild("background").FindChild("cancel").gameObject.SetActive(false);
                break;
            case MessageBoxType.YESNO:
                MessageBox.transform.FindChild("background").FindChild("yes").gameObject.SetActive(true);
                MessageBox.transform.FindChild("background").FindChild("no").gameObject.SetActive(true);
                MessageBox.transform.FindChild("background").FindChild("ok").gameObject.SetActive(false);
                MessageBox.transform.FindChild("background").FindChild("cancel").gameObject.SetActive(false);
                break;
		}
        MessageBox.SetActive(true);
        // A null handler keeps the one from the previous call, so a later click reports to that
        // earlier caller.
        if (handler != null)
        {
            this.handler = handler;
        }
	}

    public bool IsOpened()
    {
        return MessageBox.activeInHierarchy;
    }

	public void HideMessageBox() {
		MessageBox.SetActive (false);
	}

    public void OnClick(GameObject sender)
    {
        MessageBox.SetActive(false);
        // The result is the clicked object's name, so the button objects' names are the values
        // handlers compare against.
        handler(sender.name);
    }

}
