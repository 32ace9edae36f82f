/*
 * Saves the sound, music and vibration choices in PlayerPrefs and mirrors each one in its icon and
 * localized label, and for sound and music in an audio mixer snapshot. Start loads the saved
 * values through the property setters, so the UI and mixer match before any tap. Buttons then flip
 * a property, and its setter saves and redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using Stores;

  public class SettingsView : ViewScript
  {
    /// <summary>
    /// Set in Awake, so it holds the last SettingsView to wake.
    /// </summary>
    public static SettingsView instance;
		public Image musicIcon, soundIcon, vibrateIcon, restoreIcon;
    public GameObject adminButton;
		public Sprite musicOnSprite, musicOffSprite;
		public Sprite soundOnSprite, soundOffSprite;
		public Sprite vibrateOnSprite, vibrateOffSprite;
		public Text musicLabel, soundLabel, vibrateLabel, restoreLabel, versionLabel;
		public AudioMixerSnapshot allOnSnapshot;
    public AudioMixerSnapshot allOffSnapshot;
    public AudioMixerSnapshot soundOffSnapshot;
    public AudioMixerSnapshot musicOffSnapshot;
    public AudioSource musicSource;
    bool _soundOn;
    bool _musicOn;
    bool _vibrateOn;

    public bool handOverlay = false;

    public override void Awake()
    {
      instance = this;
      base.Awake();
    }

		void Start()
		{
			// A missing key defaults to 1, so a first launch starts with everything on.
			soundOn = PlayerPrefs.GetInt("soundOn", 1) == 1;
			musicOn = PlayerPrefs.GetInt("musicOn", 1) == 1;
			vibrateOn = PlayerPrefs.GetInt("vibrateOn", 1) == 1;

      versionLabel.text = BuildSettings.instance.version;
    }

    public override void Show()
    {
      adminButton.SetActive(DigIt.GameManager.instance.localDB.isAdmin);
      base.Show();
    }

    void UpdateSound()
    {
      // Chooses one of four snapshots from the two flags. For example, music off with sound on
      // picks musicOffSnapshot. A zero transition time switches at once.
      if (_musicOn) {
        (_soundOn ? allOnSnapshot : soundOffSnapshot).TransitionTo(0f);
      } else {
        (_soundOn ? musicOffSnapshot : allOffSnapshot).TransitionTo(0f);
      }
    }

    public bool soundOn {
      get {
        return _soundOn;
      }
      set {
        _soundOn = value;
        PlayerPrefs.SetInt("soundOn", value ? 1 : 0);
        soundIcon.sprite = value ? soundOnSprite : soundOffSprite;
        string baseStr = value ? "SOUND ON" : "SOUND OFF";
        soundLabel.text = LocalizationManager.GetLocalizedValue(baseStr, baseStr);
        UpdateSound();
      }
    }

		public bool musicOn {
      get {
        return _musicOn;
      }
      set {
        _musicOn = value;
        PlayerPrefs.SetInt("musicOn", value ? 1 : 0);
        musicIcon.sprite = value ? musicOnSprite : musicOffSprite;
        string baseStr = value ? "MUSIC ON" : "MUSIC OFF";
        musicLabel.text = LocalizationManager.GetLocalizedValue(baseStr, baseStr);
        UpdateSound();
      }
    }

    public bool vibrateOn {
      get {
        return _vibrateOn;
      }
      set {
        // Vibration has no mixer effect, so UpdateSound is not called here.
        _vibrateOn = value;
        PlayerPrefs.SetInt("vibrateOn", value ? 1 : 0);
        vibrateIcon.sprite = value ? vibrateOnSprite : vibrateOffSprite;
        string baseStr = value ? "VIBRATE ON" : "VIBRATE OFF";
        vibrateLabel.text = LocalizationManager.GetLocalizedValue(baseStr, baseStr);
      }
    }

    public void SoundButtonTapped()
		{
			soundOn = !soundOn;
		}

		public void MusicButtonTapped()
		{
			musicOn = !musicOn;

      // The setter changes only the mixer, so playback is started or stopped here. Loading in
      // Start does not touch musicSource.
      if (musicOn) {
        musicSource.Play();
      } else {
        musicSource.Stop();
      }
		}

		public void VibrateButtonTapped()
		{
			vibrateOn = !vibrateOn;
		}

    public void AdminButtonTapped()
    {
      handOverlay = !handOverlay;
    }
   }
