/*
 * Fills the alert with caller text and callbacks and shows it; a button tap runs the stored
 * callback, then hides the alert.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertView : ViewScript {
    /// <summary>
    /// Set in Awake, so it points at whichever alert woke last.
    /// </summary>
    public static AlertView instance;
    public Text title;
    public Text body;
    public Button okButton;
    public Button cancelButton;
    public Text okButtonText;
    public Text cancelButtonText;

    private System.Action okAction;
    private System.Action cancelAction;

	public override void Awake() {
        instance = this;

        base.Awake();
	}

    public void Setup(string titleText, string bodyText, string okText, string cancelText, System.Action okAction, System.Action cancelAction = null) {
        title.text = titleText;
        body.text = bodyText;

        okButtonText.text = okText;
        this.okAction = okAction;

        // A null cancelText hides the cancel button and leaves any earlier cancelAction stored.
        if(cancelText != null) {
            cancelButtonText.text = cancelText;
            this.cancelAction = cancelAction;
            cancelButton.gameObject.SetActive(true);
        } else {
            cancelButton.gameObject.SetActive(false);
        }

        Show();
    }

	public void OKButtonTapped() {
        // A null action is skipped; the alert hides either way.
        if(okAction != null) okAction();
        Hide();
	}

    public void CancelButtonTapped() {
        if(cancelAction != null) cancelAction();
        Hide();
    }
}
