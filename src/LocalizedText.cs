/*
 * On start, fills the Text component on the same object with the localized value for its key, with
 * defaultEnglish as the fallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
    public string key;
    public string defaultEnglish;

    void Start () {
        Text textfield = this.gameObject.GetComponent<Text> ();
        textfield.text = LocalizationManager.GetLocalizedValue (key,defaultEnglish);
	}
}
