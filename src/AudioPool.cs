/*
 * Runs one audio manager that lasts across scenes. One-shot effects go through a fixed round-robin
 * pool of AudioSources added to _effectObject, while dedicated sources carry the music, a
 * secondary track, the growing line loop and the totem and lever sounds. Volume and mute settings
 * are kept in PlayerPrefs and read through the MusicVolume and EffectsVolume getters, which return
 * 0 while muted, so every fade and level change obeys mute. Crossfades and delayed sounds run as
 * coroutines on this component, so deactivating or destroying its GameObject ends them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioPool : MonoBehaviour
{
	#region Properties

  private static AudioPool _instance = null;
  /// <summary>
  /// The first lookup finds the scene's AudioPool with FindObjectOfType and caches it; if none
  /// exists this returns null, so callers must check for it.
  /// </summary>
  public static AudioPool Instance
  {
    get
    {
      if (_instance != null)
      {
        return _instance;
      }

      _instance = FindObjectOfType(typeof(AudioPool)) as AudioPool;
      return _instance;
    }
  }

	#endregion // Properties

	#region Constants

	/// <summary>
	/// These PlayerPrefs keys store the saved settings; changing a key string makes existing
	/// players fall back to the defaults in LoadPrefs.
	/// </summary>
	private const string _PREF_MUSIC_VOLUME = "cfg_MusicVolume";
	private const string _PREF_EFFECTS_VOLUME = "cfg_EffectsVolume";
	private const string _PREF_MUSIC_MUTED = "cfg_MusicMuted";
	private const string _PREF_EFFECTS_MUTED = "cfg_EffectsMuted";
	private const float _fadeTime = 1f;

	#endregion // Constants

	#region Inspector Exposed Properties

  public AudioClips Clips;

	/// <summary>
	/// All pooled sources are added as components to this GameObject, so it must be assigned before
	/// Start runs.
	/// </summary>
	[SerializeField]
	private GameObject _effectObject;

	#endregion // Inspector Exposed Properties

	#region Private Properties

	private List<AudioSource> effectSources = new List<AudioSource>();
  private List<AudioClip> _lineEffects;
	/// <summary>
	/// Start builds exactly this many pooled sources, and PlaySound wraps _poolIndex at this value.
	/// </summary>
	private int _poolSize = 5;
  public AudioSource lineEffect;
	public AudioSource music;
  public AudioSource secondaryMusic;
  /// <summary>
  /// Shared by FadeAudioIn and FadeAudioOut so that a fade-in started later cancels a fade-out that
  /// is still running.
  /// </summary>
  private bool _loopPlaying = false;
	/// <summary>
	/// Next pool slot to hand out; it runs from 0 up to _poolSize and wraps back to 0.
	/// </summary>
	private int _poolIndex;
  /// <summary>
  /// Coroutine handles are kept so StopAllSounds can cancel a running fade on lineEffect.
  /// </summary>
  private Coroutine _fadeIn;
  private Coroutine _fadeOut;
	public AudioSource totemSource;
  public AudioSource leverPull;

	private float _musicVolume;
	private float _effectsVolume;
	private bool _musicMuted;
	private bool _effectsMuted;

	public delegate void VolumeUpdate(float volume);
	public event VolumeUpdate VolumeUpdateEvent;

	#endregion // Private Properties

  void Start() 
  {
    // The pool and music sources survive scene loads, so music keeps playing across scene changes.
    DontDestroyOnLoad(gameObject);
    // The pool must exist before LoadPrefs, because the EffectsVolume setter applies the loaded
    // level to every source already in effectSources.
    CreateSoundPool(_poolSize);
		LoadPrefs();
  }

	/// <summary>
	/// Load local pref settings for audio controls
	/// </summary>
	private void LoadPrefs()
	{
		// Set volume and mute properties
		MusicVolume = PlayerPrefs.GetFloat(_PREF_MUSIC_VOLUME, 0.5f);
		// Defaults are 0.5 for music and 1 for effects; each assignment goes through its property
		// setter, which writes the value back to PlayerPrefs and applies it to the sources.
		EffectsVolume = PlayerPrefs.GetFloat(_PREF_EFFECTS_VOLUME, 1f);
		// Any stored value other than 0 counts as muted.
		MusicMuted = PlayerPrefs.GetInt(_PREF_MUSIC_MUTED, 0) == 0 ? false : true;
		EffectsMuted = PlayerPrefs.GetInt(_PREF_EFFECTS_MUTED, 0) == 0 ? false : true;
	}

  public void CreateSoundPool(int num)
  {
    for (int i = 0; i < num; i++)
    {
      effectSources.Add(AddSource());
    }
  }

	/// <summary>
	/// Adds an empty audio source to list
	/// </summary>
  private AudioSource AddSource()
	{
    // Stacking the sources on one GameObject gives every pooled effect the same position.
    AudioSource source = _effectObject.AddComponent<AudioSource>();
    source.playOnAwake = false;
		return source;
  }

  /// <summary>
  /// Plays the clip.
  /// </summary>
  public AudioSource PlaySound(AudioClip clip)
  {
    // Round robin with a pool of 5: the sixth call comes back to slot 0 and stops whatever that
    // source was still playing, so the oldest sound is the one cut off.
    if(_poolIndex == _poolSize)
    {
      _poolIndex = 0;
    }

    AudioSource src = effectSources[_poolIndex];
    src.Stop();
		// Pitch is reset because a slot may still carry a custom pitch from the other overload.
		src.pitch = 1f;
    src.clip = clip;
    src.Play();
    _poolIndex++;
    return src;
  }

	/// <summary>
	/// Plays the clip.
	/// </summary>
	public AudioSource PlaySound(AudioClip clip, float pitch)
	{
		if(_poolIndex == _poolSize)
		{
			_poolIndex = 0;
		}

		// The pitch set here stays on this slot until the slot is reused, and the one-argument
		// overload then resets it to 1.
		AudioSource src = effectSources[_poolIndex];
		src.Stop();
		src.pitch = pitch;
		src.clip = clip;
		src.Play();
		_poolIndex++;
		return src;
	}

	public void PlayNewMusic(AudioClip clip, AudioClip secondClip, float fadeTime)
	{
		// Calling again with music already playing does nothing, so the track is not restarted; a
		// match on either the main or the secondary clip is enough to skip.
		if ((music.clip == clip && music.isPlaying) ||
				(secondaryMusic.clip == secondClip && secondaryMusic.isPlaying))
		{
			return;
		}
	  StartCoroutine(FadeMainTrack(clip, fadeTime, secondClip, 0f));
	}

  /// <summary>
  /// Force a transition to a new track
  /// </summary>
  public void ForceNewMusicTrack(AudioClip clip, AudioClip secondClip, float fadeTime, float delay = 0)
  {
    // No check is made, so even the clip already playing fades out and starts again from the
    // beginning.
    StartCoroutine(FadeMainTrack(clip, fadeTime, secondClip, delay));
  }

	public void PlayeNewMusic(AudioClip clip, AudioClip secondClip, float fadeTime, float delay)
	{
		// Only the main track is compared, and unlike PlayNewMusic a delay before the fade can be
		// given.
		if ((music.clip == clip && music.isPlaying))
		{
			return;
		}
	  StartCoroutine(FadeMainTrack(clip, fadeTime, secondClip, delay));
	}

	/// <summary>
	/// Checks if single clip is playing then plays sound
	/// </summary>
	public void PlaySingleSound(AudioClip clip)
  {
    bool playSound = true;

		// Every slot is checked, so one copy of the clip still playing anywhere in the pool blocks
		// a second one.
		for (int i = 0; i < effectSources.Count; i++)
    {
      if (effectSources[i].clip == clip && effectSources[i].isPlaying)
      {
        playSound = false;
      }
    }

    if (playSound)
    {
      PlaySound(clip);
    }
  }

  /// <summary>
  /// Creates the effect list to control pitch growth on loops
  /// </summary>
  public void CreateEffectList(List<int> ids)
  {
    _lineEffects = new List<AudioClip>();
    for(int i = 0; i < ids.Count; i++)
    {
      // Positions in _lineEffects follow the order of ids, so PlayGrowLoop must be given a
      // position in that list and not an id value.
      AudioClip clip = GridSprites.Instance.GetPathSound(ids[i]);
      _lineEffects.Add(clip);
    }
  }

  /// <summary>
  /// Plays the grow loop.
  /// </summary>
  public void PlayGrowLoop(int id)
  {
    // CreateEffectList must have run first so that _lineEffects exists; after ClearLineEffects the
    // list is empty and this returns early.
    if(_lineEffects.Count == 0)
    {
      return;
    }
    AudioClip clip = _lineEffects[id];
    lineEffect.clip = clip;
    // The loop fades up to the current effects level over 0.4 seconds, which is 0 while effects
    // are muted.
    _fadeIn = StartCoroutine(FadeAudioIn(lineEffect, EffectsVolume, 0.4f));
  }

  /// <summary>
  /// Stops the grow loop.
  /// </summary>
  public void StopGrowLoop()
  {
    _fadeOut = StartCoroutine(FadeAudioOut(lineEffect));
  }

  /// <summary>
  /// Clears the line effects.
  /// </summary>
  public void ClearLineEffects()
  {
    if(_lineEffects.Count == 0)
    {
      return;
    }
    // A fresh empty list makes PlayGrowLoop ignore calls until CreateEffectList builds the list
    // again.
    _lineEffects = new List<AudioClip>();
  }

  /// <summary>
  /// Stops all sounds.
  /// </summary>
  public void StopAllSounds()
  {
    // Both fades are cancelled first so that a running coroutine cannot go on changing
    // lineEffect's volume after it stops; the music sources are left alone.
    if(_fadeIn != null)
    {
      StopCoroutine(_fadeIn);
    }
    if(_fadeOut != null)
    {
      StopCoroutine(_fadeOut);
    }
    lineEffect.Stop();
    for(int i = 0; i < effectSources.Count; i++)
    {
      AudioSource src = effectSources[i];
      src.Stop();
    }
  }

  #region Audio Fade Functions

  /// <summary>
  /// Fades the audio in over a set amount of time
  /// </summary>
  public IEnumerator FadeAudioIn(AudioSource source, float volume, float fadeTime=1)
  {
    float index = 0;
    // The rate is the share of the fade done per second: with fadeTime 2, index gains deltaTime/2
    // each frame and reaches 1 after about 2 seconds.
    float rate = 1f / fadeTime;
    source.volume = 0;
    source.Play();
    // Setting the shared flag makes any FadeAudioOut still running stop its loop and skip its
    // final Stop.
    _loopPlaying = true;
    while(index < 1)
    {
      // Lerp clamps its t value, so the last frame lands exactly on the target volume even when
      // index passes 1.
      index += Time.deltaTime * rate;
      source.volume = Mathf.Lerp(0f, volume, index);
      yield return null;
    }
  }

  /// <summary>
  /// Fades the audio out over set amount of time
  /// </summary>
  public IEnumerator FadeAudioOut(AudioSource source, float fadeTime=1)
  {
    float startVolume = source.volume;
    float index = 0;
    float rate = 1f / fadeTime;
    source.volume = 0;
    _loopPlaying = false;
    // The loop also ends as soon as any FadeAudioIn sets _loopPlaying, and the source is then left
    // to that fade-in.
    while(index < 1 && !_loopPlaying)
    {
      index += Time.deltaTime * rate;
      source.volume = Mathf.Lerp(startVolume, 0, index);
      yield return null;
    }
    if(!_loopPlaying)
    {
      source.Stop();
    }
  }

  /// <summary>
  /// Fades the main track from one song to the next
  /// </summary>
  public IEnumerator FadeMainTrack(AudioClip targetClip, float fadeTime, AudioClip secondMusic, float delay)
  {
    // The whole crossfade, fade-out included, waits for the delay first, so the current track
    // plays on at full volume during it.
    if (delay > 0)
    {
      yield return new WaitForSeconds(delay);
    }
		// Fade out
    float startVolume = music.volume;
    float index = 0;
    float rate = 1f / fadeTime;
    while(index < 1)
    {
      index += Time.deltaTime * rate;
      music.volume = Mathf.Lerp(startVolume, 0, index);

			if (secondMusic != null)
      {
        // The secondary track fades down from the effects level rather than from its current
        // volume.
        secondaryMusic.volume = Mathf.Lerp(EffectsVolume, 0, index);
      }
      yield return null;
    }
		// Switch music
    if(secondMusic != null)
    {
      // The clips are swapped while both tracks are silent; a null second clip stops the secondary
      // track and a null target stops the main music.
      secondaryMusic.clip = secondMusic;
      secondaryMusic.Play();
    }
    else
    {
      secondaryMusic.Stop();
    }

    if(targetClip != null)
    {
      music.clip = targetClip;
      music.Play();
    }
    else
    {
      music.Stop();
    }

    // Fade in
		index = 0;
    while(index < 1)
    {
      index += Time.deltaTime * rate;
      // MusicVolume is 0 while muted, so fading in under mute leaves the track silent but still
      // playing, ready for unmuting.
      music.volume = Mathf.Lerp(0, MusicVolume, index);
      if(secondMusic != null)
      {
        secondaryMusic.volume = Mathf.Lerp(0, EffectsVolume, index);
      }
      yield return null;

    }
  }

	#endregion // Fade Functions

	#region Volume Controls
  
  /// <summary>
  /// Updates the volume of the music track
  /// </summary>
  public void UpdateMusic()
  {
		// Set volume
		music.volume = MusicVolume;
  }
  
  /// <summary>
  /// Updates the volume of the audio
  /// </summary>
  public void UpdateEffects()
  {
		// Set volume on all sources
		secondaryMusic.volume = EffectsVolume;
		// The secondary track, the line loop and every pooled source all follow the effects level.
		lineEffect.volume = EffectsVolume;
		for(int i = 0; i < effectSources.Count; i++)
    {
			effectSources[i].volume = EffectsVolume;
		}
		// Signal components
		if (VolumeUpdateEvent != null)
		{
			// Listeners get the effective level, which is 0 while effects are muted.
			VolumeUpdateEvent(EffectsVolume);
		}
  }

	/// <summary>
	/// Get/Set MusicVolume property
	/// </summary>
	public float MusicVolume
  {
    get 
    {
			// The stored volume is kept while muted, so unmuting brings back the player's earlier
			// level.
			if (_musicMuted)
			{
				return 0f;
			}
      return _musicVolume;
    }
    set
    {
			// Each set is saved at once and pushed to the music source.
			_musicVolume = value;
			PlayerPrefs.SetFloat(_PREF_MUSIC_VOLUME, value);
			UpdateMusic();
    }
  }

	/// <summary>
	/// Get/Set EffectsVolume property
	/// </summary>
	public float EffectsVolume
  {
    get 
    {
			if (_effectsMuted)
			{
				return 0f;
			}
      return _effectsVolume;
    }
    set
    {
			_effectsVolume = value;
			PlayerPrefs.SetFloat(_PREF_EFFECTS_VOLUME, value);
			UpdateEffects();
    }
  }

	/// <summary>
	/// Get/Set MusicMuted property
	/// </summary>
	public bool MusicMuted
	{
		get 
		{
			return _musicMuted;
		}
		set
		{
			// Setting the value it already has does nothing, which skips a redundant PlayerPrefs
			// write and volume update.
			if (_musicMuted == value)
			{
				return;
			}
			_musicMuted = value;
			PlayerPrefs.SetInt(_PREF_MUSIC_MUTED, value ? 1 : 0);
			UpdateMusic();
		}
	}

	/// <summary>
	/// Get/Set EffectsMuted property
	/// </summary>
	public bool EffectsMuted
	{
		get 
		{
			return _effectsMuted;
		}
		set
		{
			if (_effectsMuted == value)
			{
				return;
			}
			_effectsMuted = value;
			PlayerPrefs.SetInt(_PREF_EFFECTS_MUTED, value ? 1 : 0);
			UpdateEffects();
		}
	}

	#endregion
	
	#region Totem Audio Functions

	
	public void StartTotemSpin(float duration, float top, float mid, float low)
	{
		StartCoroutine(TotemSpin(duration, top, mid, low));
	}

	/// <summary>
	/// Sets up the totem music fading up then off and the looping totem sound for vocals
	/// </summary>
	private IEnumerator TotemSpin(float duration, float topT, float midT, float lowT)
	{
		// Worked example with EffectsVolume 1: the target is 0.5 and the step is about 0.167, so
		// the three part stops bring the spin loop from 1 down to 0.5.
		float startVolume = EffectsVolume;
		float targetVolume = EffectsVolume * 0.5f;
		float volumeStep = (startVolume - targetVolume)/3;
		float startPitch = 1f;
		// Pitch rises in a straight line from 1 to 2.5 over the duration, so the spin sounds
		// faster as it goes.
		float targetPitch = 2.5f;
		bool top = false;
		bool mid = false;
		bool low = false;
		totemSource.loop = true;
		totemSource.clip = Clips.totemSpin;
		totemSource.pitch = startPitch;
		// The loop starts silent and is raised to the full start volume once 0.5 seconds have
		// passed.
		totemSource.volume = 0f;
		totemSource.Play();
		float degradeRate = 1f / duration;
		float index = 0;
		index = 0f;
		float currentTime = 0f;
		bool volDelay = false;
    float stopSoundDelay = 0.2f;
		while(index < 1f)
		{
			index += degradeRate * Time.deltaTime;
			// Since index grows by deltaTime/duration, currentTime tracks the seconds elapsed
			// since the spin began.
			currentTime = Mathf.Lerp(0, duration, index);
			totemSource.pitch = Mathf.Lerp(startPitch, targetPitch, index);
			if(!volDelay && currentTime >= 0.5f)
			{
        totemSource.volume = startVolume;
				volDelay = true;
			}
			// Each part fires its stop sound and volume drop 0.2 seconds before its given time;
			// with topT 3 that happens at 2.8 seconds, and the flag makes it fire only once.
			if(topT - stopSoundDelay <= currentTime && !top)
			{
				top = true;
				totemSource.volume -= volumeStep;
        PlaySound(Clips.totemPartStop);
			}
			if(midT - stopSoundDelay <= currentTime && !mid)
			{
				mid = true;
				totemSource.volume -= volumeStep;
        PlaySound(Clips.totemPartStop);
			}
			if(lowT - stopSoundDelay <= currentTime && !low)
			{
				low = true;
				totemSource.volume -= volumeStep;
        PlaySound(Clips.totemPartStop);
			}
			yield return null;
		}
    totemSource.clip = null;
	}

  /// <summary>
  /// Starts the lever pull loop.
  /// </summary>
  public void LeverPull(bool on)
  {
    // While the lever is held, repeated calls are ignored so the loop is not restarted each time.
    if(on && !leverPull.isPlaying)
    {
      leverPull.clip = Clips.leverPullLoop;
      leverPull.volume = EffectsVolume;
      leverPull.loop = true;
      leverPull.Play();
    }
    else if(!on)
    {
      leverPull.Stop();
      leverPull.clip = null;
    }
  }

	#endregion Totem Audio Functions

	#region Goblin Audio Functions

	/// <summary>
	/// Plays a random goblin laugh.
	/// </summary>
	public void PlayGoblinLaughSound()
	{
    // The int overload of Random.Range excludes its upper bound, so any index from 0 to Length-1
    // can be picked.
    PlaySound(Clips.goblinLaughs[Random.Range(0, Clips.goblinLaughs.Length)]);
	}

	/// <summary>
	/// Plays a random goblin pain sound.
	/// </summary>
	public void PlayGoblinPainSound()
	{
    PlaySound(Clips.goblinPain[Random.Range(0, Clips.goblinPain.Length)]);
	}

	public void PlayGoblinDefeatSound()
	{
    StartCoroutine(GoblinDefeat());
	}

	private IEnumerator GoblinDefeat()
	{
    // The win sound waits one second before it plays.
    yield return new WaitForSeconds(1f);
    PlaySound(Clips.beatGoblin);
	}

  /// <summary>
  /// Plays audio then unmutes the music after its length
  /// </summary>
  private IEnumerator BestiaryUnlock(bool wasMuted)
  {
    PlaySound(Clips.animalAdded);
    // Waiting one second less than the clip's length brings the music back just before the unlock
    // sound ends.
    yield return new WaitForSeconds(Clips.animalAdded.length - 1f);
    if(!wasMuted)
    {
      MusicMuted = false;
    }
  }

  public void PlayBestiaryUnlockSound()
  {
    // The player's own mute setting is remembered, and the music is unmuted afterwards only if it
    // was playing before; the temporary mute is still written to PlayerPrefs through the
    // MusicMuted setter.
    bool wasMuted = MusicMuted;
    if(!MusicMuted)
    {
      MusicMuted = true;
    }
    StartCoroutine(BestiaryUnlock(wasMuted));
  }

	#endregion // Goblin Audio
}
