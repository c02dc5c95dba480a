/*
 * Plays looping background music and one-shot effects on two audio sources, running at most one
 * music fade at a time. The SoundsOn preference sets a master factor of 0 or 1 and gates the
 * effect methods, while the stored music volume scales the music. Fades multiply a base level
 * (menu or game), the stored volume and the master factor. The Begin and FadeFromTo methods only
 * set shared fade fields; Update applies them each frame and runs the callback when a fade ends.
 */
using UnityEngine;

public class GameSounds : MonoBehaviour {

	public bool ingameMusicEnabled = true;
	/// <summary>
	/// Fade state shared by the fade setup methods and Update: from and to are factors applied to
	/// the composed music volume, the time field holds the fade's start time, and the callback runs
	/// once the fade finishes.
	/// </summary>
	private float crossFadeFrom;
	private float crossFadeTo;
	private bool crossFade;
	private float crossFadeDur;
	private float crossFadeTime;
	private System.Action crossFadeCallback;
	public AudioSource musicSource;
	public AudioSource effectSource;
	public string crossFadeName = string.Empty;
	private bool playingMenu;
	private bool willPlayMenu;
	private bool willPlayRing;
	private bool playingRing;
	public bool justFiddleWithVolumenOfMenuMusicWhenWeClickPlay;
	public AudioClip soundButtonClick;
	public AudioClip backgroundMusic;
	public AudioClip soundRightAnswer;
	public AudioClip soundWrongAnswer;
	public AudioClip soundWhistle;
	public AudioClip soundSambaCheer;
	public AudioListener audioListener;
	private bool init;
	public bool disableSoundInEditorMode = false;
	private float musicVolume = 1f;
	private float musicBaseVolume = 1f;
	public float menuVolume = 1f;
	public float getreadyVolume = 1f;
	public float gameVolume = 1f;
	private float masterVolumen = 1f;
	private bool soundsEnabled = true;

	/// <summary>
	/// Sets the sound enabled.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void SetSoundEnabled(bool enabled) {
		// Without a clip, the music source stays disabled, and Update then leaves its volume
		// untouched; soundsEnabled is not changed here.
		if (backgroundMusic != null) {
			musicSource.enabled = enabled;
		} else {
			musicSource.enabled = false;
		}
		
		effectSource.enabled = enabled;
	}
	
	public static GameSounds instance = null;
	
	void Awake()
	{
		// The static instance is whichever GameSounds ran Awake last, and MasterVolume and Get
		// both read through it.
		instance = this;
		musicVolume = PlayerPrefs.GetFloat("MusicVol", 1f);
	}
	
	public static float MasterVolume
	{
		get { return instance.masterVolumen; }
	}
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static GameSounds Get() {
		return instance;
	}
	
	/// <summary>
	/// Plaies the button click.
	/// </summary>
	public void PlayButtonClick() {
		if (!soundsEnabled) {
			return;
		}
		effectSource.PlayOneShot(soundButtonClick, masterVolumen);
	}
	
	/// <summary>
	/// Plaies the samba cheer.
	/// </summary>
	public void PlaySambaCheer() {
		if (!soundsEnabled) {
			return;
		}
		effectSource.PlayOneShot(soundSambaCheer, masterVolumen);
	}

	//*************************************** GENERAL EFFECTS ***************************************

	public void PlayEffect(AudioClip clip) {
		if (!soundsEnabled) {
			return;
		}
		// Unlike the one-shot methods, this replaces the effect source's clip and sets the source
		// volume to 1 instead of using the master factor.
		effectSource.clip = clip;
		effectSource.volume = 1f;
		effectSource.Play();
	}
	
	/// <summary>
	/// Plaies the answer right.
	/// </summary>
	public void PlayAnswerRight() {
		if (!soundsEnabled) {
			return;
		}
		effectSource.PlayOneShot(soundRightAnswer, masterVolumen * 0.667f);
	}
	
	/// <summary>
	/// Plaies the answer wrong.
	/// </summary>
	public void PlayAnswerWrong() {
		if (!soundsEnabled) {
			return;
		}
		effectSource.PlayOneShot(soundWrongAnswer, masterVolumen * 0.8f);
	}
	
	/// <summary>
	/// Plaies the whistle.
	/// </summary>
	public void PlayWhistle() {
		if (!soundsEnabled) {
			return;
		}
		effectSource.PlayOneShot(soundWhistle, masterVolumen);
	}
	
	// Use this for initialization
	void Start () {
		init = false;
		UpdateSoundsOnOff(); // We want to do that before anything music related.
		// initSounds runs 0.5 seconds later, after the on/off state has been applied.
		WorkerAction.WaitForSeconds( 0.5f, initSounds);
	}

	/// <summary>
	/// Updates the sounds on off.
	/// </summary>
	public void UpdateSoundsOnOff() {
		// Any stored value other than 0 counts as on, and a missing key defaults to on.
		bool soundsOn = !(PlayerPrefs.GetInt("SoundsOn", 1) == 0);
		
		masterVolumen = soundsOn ? 1f : 0f;
		
		// Turning sound off silences the music through volume only; a master factor of 0 also
		// keeps later fades at zero.
		if (!soundsOn) {
			if (backgroundMusic != null) {
				musicSource.volume = 0f;
			}
		} else {
			if (backgroundMusic != null) {
				musicSource.clip = backgroundMusic;
				musicSource.loop = true;
				musicBaseVolume = menuVolume;
				musicSource.volume = musicBaseVolume * musicVolume;
				musicSource.Play();
			}
		}
		
		soundsEnabled = soundsOn;
	}

	/// <summary>
	/// Inits the sounds.
	/// </summary>
	void initSounds() {
		init = true;
		if (backgroundMusic == null) {
			return;
		}
		musicSource.clip = backgroundMusic;
		musicSource.loop = true;
		musicSource.Play ();
		playingMenu = false;
		willPlayMenu = true;
		musicBaseVolume = menuVolume;
		// Fades the composed volume up from factor 0 to 1 over 1 second; playingMenu and
		// willPlayMenu flip only when that fade completes.
		BeginFadein (1f, delegate {
			playingMenu = true;
			willPlayMenu = false;
		}, "Initial Music");
		ingameMusicEnabled = true;
	}
	
	/// <summary>
	/// Handles the play clicked event.
	/// </summary>
	public void OnPlayClicked() {
		// Event From Start Button
		if (backgroundMusic != null) {
			Debug.Log("GameSounds: OnPlayClicked");
			// With this flag set, the volume jumps straight to getreadyVolume, without
			// musicVolume, the master factor or a fade; a fade still running in Update will
			// overwrite it.
			if (justFiddleWithVolumenOfMenuMusicWhenWeClickPlay) {
				Debug.Log ("GameSounds: justFiddleWithVolumenOfMenuMusicWhenWeClickPlay");
				musicSource.volume = getreadyVolume;
				return;
			}
		}

	}

	/// <summary>
	/// Goes to menu.
	/// </summary>
	public void SetMenu() {
		if (backgroundMusic == null) {
			return; // Not needed if no music is set
		}
		// Example: menuVolume 1, MusicVol 0.5 and sound on give a target of 0.5; a current volume
		// of 0.48 differs by only 0.02, which is under the 0.05 threshold, so no fade starts.
		float targetVol = menuVolume * musicVolume * masterVolumen;
		float currVol = musicSource.volume;
		float diff = this.diff (targetVol, currVol);
		if (diff > 0.05f) {
			// The base is set before FadeFromTo so the fade factors are computed against the menu
			// level, making the end factor exactly 1.
			musicBaseVolume = menuVolume;
			FadeFromTo(2f, currVol, targetVol, delegate {
				Debug.Log("Faded music to menu level");
			});
		}
	}

	float diff( float a, float b ) {
		if (a > b) {
			return a - b;
		} else if (b > a) {
			return b - a;
		} else {
			return 0f;
		}
	}

	/// <summary>
	/// Goes to game.
	/// </summary>
	public void SetGame() {
		// Same check as SetMenu, made against the game level and with a quicker 0.42 second fade.
		if (backgroundMusic == null) {
			return;
		}
		float targetVol = gameVolume * musicVolume * masterVolumen;
		float currVol = musicSource.volume;
		float diff = this.diff (targetVol, currVol);
		if (diff > 0.05f) {
			musicBaseVolume = gameVolume;
			FadeFromTo(0.42f, currVol, targetVol, delegate {
			});
		}
	}
	
	/// <summary>
	/// Handles the game started for real event.
	/// </summary>
	public void OnGameStartedForReal() {
		Debug.Log("Music : OnGameStartedForReal");
		if (!ingameMusicEnabled) {
			Debug.LogWarning("Music disabled");
			return;	
		}
	
		if (backgroundMusic == null) {
			return;
		}
		
		// Clearing crossFade stops any running fade without invoking its callback, and the volume
		// is then set directly to the full game level.
		crossFade = false;
		musicSource.clip = backgroundMusic;
		musicSource.loop = true;
		musicBaseVolume = gameVolume;
		musicSource.volume = musicVolume * masterVolumen * gameVolume;
		musicSource.Play ();
	}

	/// <summary>
	/// Handles the scoreboard will show event.
	/// </summary>
	public void OnScoreboardWillShow() {
	}
		
	/// <summary>
	/// Handles the scoreboard shown event.
	/// </summary>
	public void OnScoreboardShown() {
	}

	/*************************************** FADING ***************************************/
	private void FadeFromTo(float tDur, float fromVol, float toVol, System.Action act, bool allowReplaceExisting = true) {
		// If a fade is running and replacing it is allowed, its callback is kept and invoked after
		// the new fade is set up, so it still fires, only early. If replacing is refused, the new
		// callback fires at once and the running fade continues.
		System.Action overrideAct = null;
		if (crossFade) {
			if (!allowReplaceExisting) {
				Debug.LogError("GameSounds: Error crossfading we are allready crossfading (" + crossFadeName + ") when we try to fade out (" + crossFadeName + ")");
				if (act != null) act.Invoke();
				return;
			} else {
				overrideAct = crossFadeCallback;
			}
		}
		this.crossFadeTime = Time.time;
		this.crossFadeDur = tDur;
		this.crossFade = true;
		this.crossFadeCallback = act;
		// Update scales the fade by base, music and master volume, so the absolute volumes are
		// turned into that factor; with no volume at all any factor gives silence.
		float fullVol = musicBaseVolume * musicVolume * masterVolumen;
		// Example: base 1, MusicVol 0.8 and master 1 give a fullVol of 0.8, so a fade from 0.4 to
		// 0.8 becomes factors 0.5 to 1.
		this.crossFadeFrom = fullVol > 0f ? fromVol / fullVol : 0f;
		this.crossFadeTo = fullVol > 0f ? toVol / fullVol : 0f;
		if (overrideAct != null) {
			overrideAct.Invoke();
		}
	}
	
	private void BeginFadeout( float t, float endVol, System.Action act, string fadeName = "", bool allowReplaceExisting = true) {
		System.Action overrideAct = null;
		if (crossFade) {
			if (!allowReplaceExisting) {
				Debug.LogError("GameSounds: Error crossfading we are allready crossfading (" + crossFadeName + ") when we try to fade out (" + crossFadeName + ")");
				if (act != null) act.Invoke();
				return;
			} else {
				overrideAct = crossFadeCallback;
			}
		}
		this.crossFadeTime = Time.time;
		this.crossFadeDur = 1f;
		this.crossFade = true;
		this.crossFadeCallback = act;
		this.crossFadeFrom = 1f;
		this.crossFadeTo = 0f;
		if (overrideAct != null) {
			overrideAct.Invoke();
		}
	}
	
	/// <summary>
	/// Fades the music factor from 0 to 1 over t seconds and records fadeName, which a later
	/// refused fade in this method reports as crossFadeName.
	/// </summary>
	private void BeginFadein( float t, System.Action act, string fadeName, bool allowReplaceExisting = true) {
		System.Action overrideAct = null;
		if (crossFade) {
			if (!allowReplaceExisting) {
				Debug.LogError("GameSounds: Error crossfading we are allready crossfading (" + crossFadeName + ") when we try to fade in (" + fadeName + ")");
				if (act != null) act.Invoke();
				return;
			} else {
				overrideAct = crossFadeCallback;
			}
		}
		this.crossFade = true;
		this.crossFadeTime = Time.time;
		this.crossFadeDur = t;
		this.crossFade = true;
		this.crossFadeCallback = act;
		this.crossFadeFrom = 0f;
		this.crossFadeTo = 1f;
		this.crossFadeName = fadeName;
		if (overrideAct != null) {
			overrideAct.Invoke();
		}
	}
	
	private void BeginFadeout( float t, System.Action act, string fadeName, bool allowReplaceExisting = true) {
		System.Action overrideAct = null;
		if (crossFade) {
			if (!allowReplaceExisting) {
				Debug.LogError("Error crossfadeiubg we are allready crossfading");
				if (act != null) act.Invoke();
				return;
			} else {
				overrideAct = crossFadeCallback;	
			}
		}
		this.crossFade = true;
		this.crossFadeTime = Time.time;
		this.crossFadeDur = t;
		this.crossFade = true;
		this.crossFadeCallback = act;
		this.crossFadeFrom = 1f;
		this.crossFadeTo = 0f;
		this.crossFadeName = fadeName;
		if (overrideAct != null) {
			overrideAct.Invoke();
		}
	}
	
	void Update () {
		if (crossFade) {
			// Progress is elapsed time over duration. With a 2 second fade, 0.5 seconds in gives
			// timeLeft 1.5 and a scale of 0.25; the scale is capped at 1 so the fade lands on its
			// target.
			float timeLeft = crossFadeTime + crossFadeDur - Time.time;
			float scale_ = 1f - timeLeft / crossFadeDur;
			if (scale_ >= 1) {
				scale_ = 1f;
			}
			// SmoothStep eases between the from and to factors, and the result multiplies the
			// composed volume; a disabled source still advances the fade timing but gets no volume
			// change.
			float volScale = Mathf.SmoothStep(crossFadeFrom, crossFadeTo, scale_);
			if (musicSource.enabled) {
				musicSource.volume = musicBaseVolume * musicVolume * masterVolumen * volScale;
			}
			if (scale_ >= 1) {
				// crossFade is cleared before the callback, so a callback that starts a new fade
				// is not treated as replacing this one.
				crossFade = false;
				if (crossFadeCallback != null) {
					crossFadeCallback.Invoke();
				}
			}
		}
	}
}
