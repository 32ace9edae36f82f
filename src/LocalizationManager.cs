/*
 * Picks a two-letter language code from the system language and looks up translated strings in the
 * local database. The first instance to wake becomes the shared instance and asks the server for
 * localization changes since the stored sync version; a reply with changes saves the new version
 * and writes each returned item to the database. Lookups try the chosen language, then English,
 * then a supplied default or the key wrapped in exclamation marks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour {
    public static LocalizationManager instance;

    public string language;

    void Awake() {

       
        // Only the first instance sets its language and syncs; later ones leave the shared
        // instance unchanged.
        if (instance == null)
        {
            instance = this;
            // English is kept for any system language not listed below.
            language = "en";

            switch (Application.systemLanguage) {
                case SystemLanguage.German:
                    language = "de";
                    break;
                case SystemLanguage.English:
                    language = "en";
                    break;
                case SystemLanguage.Spanish:
                    language = "es";
                    break;
                case SystemLanguage.French:
                    language = "fr";
                    break;
                case SystemLanguage.Italian:
                    language = "it";
                    break;
                case SystemLanguage.Japanese:
                    language = "ja";
                    break;
                case SystemLanguage.Korean:
                    language = "ko";
                    break;
                case SystemLanguage.Portuguese:
                    language = "pt";
                    break;
                case SystemLanguage.Russian:
                    language = "ru";
                    break;
                case SystemLanguage.Swedish:
                    language = "sv";
                    break;
                case SystemLanguage.Chinese:
                    language = "zh";
                    break;

            }

            // The game manager and its local database must already exist when this object wakes.
            SyncLocalization(DigIt.GameManager.instance.localDB.GetVersion("localization"));
        }
        
    }

    public void SyncLocalization(string last_sync)
    {
        WWWFormWithChecksum postForm = new WWWFormWithChecksum();
        postForm.AddField("language", language);
        postForm.AddField("last_sync", last_sync);

        RSPostServer.Post(GameGlobals.server_url + "sync_localization.php", postForm, SyncLocalizationSucceeded, null, false);
    }

    /// <summary>
    /// Although static, this reads the shared instance's language, so a manager must have woken
    /// first.
    /// </summary>
    public static string GetLocalizedValue(string key, string defaultEnglish = null) {
        // Only an exact empty string is rejected here; a null key goes on to the database lookup.
        if (key == string.Empty) {
            Debug.Log("LocalizationManager GetLocalizedValue empty key");
            return string.Empty;
        }

        string language = instance.language;
        if (defaultEnglish == null) {

            // With no default given, a missing key shows as the key between exclamation marks,
            // e.g. title becomes !title!.
            defaultEnglish = "!" + key + "!";
        }
        LocalDB.LocalizationLanguage localization = DigIt.GameManager.instance.localDB.GetLocalizationForKey(key, language);
        if (localization != null) {
            return localization.val;
        }


        // English is tried as a second lookup only when the chosen language is not already
        // English.
        if (language != "en") {
            localization = DigIt.GameManager.instance.localDB.GetLocalizationForKey(key, "en");
            if (localization != null) {
                return localization.val;
            }
        }

        return defaultEnglish;
    }

    void SyncLocalizationSucceeded(SimpleJSON.JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;

        if (error == 0)
        {
            int status = json["status"].AsInt;

            // A status of 0 leaves the stored version and the translations unchanged.
            if (status == 0)
            {
               
            }
            else
            {
                // The new sync version is saved before the items are written.
                string last_sync = json["last_sync"];
                DigIt.GameManager.instance.localDB.UpdateVersion("localization",last_sync);

                for (int n = 0; n < json["items"].Count; n++) {
                    SimpleJSON.JSONNode localization_json = json["items"][n];

                    // Each item supplies its own key, language and value, so one reply may update
                    // several languages.
                    DigIt.GameManager.instance.localDB.UpdateLocalization(localization_json["key"], localization_json["language"], localization_json["val"]);

                    
                }
            }
        }
    }

    public void RestartAppWithLanguage(string language)
    {
        // Clears the GDPR flag and stores the code under language_test in player prefs.
        PlayerPrefs.SetInt("GDPR", 0);
        PlayerPrefs.SetString("language_test",language);
      
    }

   
}
