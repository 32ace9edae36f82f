/*
 * Pins the main-menu buttons and the two logo pieces to scene objects passed in by callers. Each
 * object's world position is projected through the main camera to screen pixels. That point is
 * divided by the UI canvas scale factor to get canvas units. The result is then copied, along with
 * the object's rotation, onto the matching UI element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MainView : ViewScript {

    public static MainView instance;

    public List<Button> buttons;
    public GameObject logo_dig;
    public GameObject logo_it;
    float scaleFactor;

    public override void Awake() {
        instance = this;
        base.Awake();
    }

	void Start () {
        // Shows the menu as soon as the scene starts.
        Show();
    }
		
    /// <summary>
    /// index selects from buttons, so it must be within the list's range or the lookup throws.
    /// </summary>
    public void UpdateButton(GameObject gameObj, int index) {
        var button = buttons[index];
        var canvas = UIManager.instance.GetComponent<Canvas>();
        float factor = canvas.scaleFactor;

        RectTransform rTrans = button.transform.GetComponent<RectTransform>();
        var proj = gameObj.transform.position;
        // Zeroing z projects the object as if it lay on the world plane z = 0. The Vector2
        // conversion then drops the screen depth.
        proj.z = 0;

        Vector2 buttonPos = Camera.main.WorldToScreenPoint(proj);
        buttonPos.y -= 0;

        // For example, screen point (800, 600) with scaleFactor 2 gives anchoredPosition (400,
        // 300). This lines up with the screen only when the element is anchored at the canvas's
        // lower-left corner.
        rTrans.anchoredPosition = buttonPos / factor;
        rTrans.eulerAngles = gameObj.transform.eulerAngles;
    }

    public Color GetButtonColor(int index) {
        return buttons[index].GetComponent<Image>().color;
    }

    /// <summary>
    /// Uses the same projection and scaling as UpdateButton, applied to logo_dig; UpdateLogoIt does
    /// the same for logo_it.
    /// </summary>
    public void UpdateLogoDig(GameObject gameObj) {
        var canvas = UIManager.instance.GetComponent<Canvas>();
        float factor = canvas.scaleFactor;

        RectTransform rTrans = logo_dig.transform.GetComponent<RectTransform>();

        var proj = gameObj.transform.position;
        proj.z = 0;

        Vector2 buttonPos = Camera.main.WorldToScreenPoint(proj);

        rTrans.anchoredPosition = buttonPos / factor;
        rTrans.eulerAngles = gameObj.transform.eulerAngles;
    }
    public void UpdateLogoIt(GameObject gameObj) {
        var canvas = UIManager.instance.GetComponent<Canvas>();
        float factor = canvas.scaleFactor;

        RectTransform rTrans = logo_it.transform.GetComponent<RectTransform>();
        var proj = gameObj.transform.position;
        proj.z = 0;

        Vector2 buttonPos = Camera.main.WorldToScreenPoint(proj);

        rTrans.anchoredPosition = buttonPos / factor;
        rTrans.eulerAngles = gameObj.transform.eulerAngles;
    }
}
