/*
 * Plays all of the game's audio through one persistent manager that Awake registers, or that
 * GetInstance creates on demand, and whose volume levels are read from and saved to KeychainPrefs.
 * Pooled sources are AudioSource components added to the manager's own GameObject, and they move
 * between lists: idle sources in soundPool, one-shots in playingSoundsPool (moved back to idle by
 * ReturnToPool after the clip's length), music in musicPool, and sources the caller keeps in
 * loopingPool. Volume setters walk these lists to update live sources. Music is tracked through
 * currentMusicSource and currentMusicClip, and StartMusic records the loop clip that
 * SkipToMusicLoop later starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class SoundManager : MonoBehaviour
{

    /// <summary>
    /// These KeychainPrefs keys are static and not readonly, so reassigning either one changes
    /// where the volume is loaded and saved.
    /// </summary>
    public static string MUSIC_PARAM = "MusicVolume";
    public static string SOUND_PARAM = "SoundVolume";

	public AudioClip buySound;
	public AudioClip activateSound;

	public AudioSource[] ringAudioSources;
	/// <summary>
	/// PlayRingSound advances this counter on every call and takes it modulo the array length, so
	/// with 3 sources the calls use 0, 1, 2, 0 in turn.
	/// </summary>
	int ringSourceToPlay = 0;

	public enum SoundType
	{
		Music,
		VO,
		Environment,
		GameSounds,
		GUISounds
	}
	private bool musicOn = true;
	private bool soundsOn = true;
	
	/// <summary>
	/// Assigned in Awake and read through GetInstance.
	/// </summary>
	private static SoundManager Instance;
	public AudioSource currentMusicSource;
	private AudioClip currentMusicClip;	
	private Transform myTransform;
	
	private List<AudioSource> soundPool;
	private List<AudioSource> playingSoundsPool;
	private List<AudioSource> musicPool;
	private List<AudioSource> loopingPool;

	public float voVolume;
	public float environmentVolume;
	public float gameVolume;
	public float guiVolume;
	public float musicSoundVolume;
	public float volumeScalingFactor;

    // General volume
	private float guiSoundVolume = 1f;
	/// <summary>
	/// soundVolume scales game sounds and can be zeroed by MuteGameSound, while guiSoundVolume
	/// keeps the user's level so that UnmuteGameSound can restore it.
	/// </summary>
	private float soundVolume = 1f;
	private float musicVolume = 0.3f;

	public string GetRandomVoiceSoundPath()
	{
		string[] optionArray = new string[3];
		optionArray[0] = GameConstants.mainMenuSoundPath;
		optionArray[1] = GameConstants.oohSoundPath;
		optionArray[2] = GameConstants.matchStartSoundPath;

		// The integer Range excludes its maximum, so the index is 0, 1 or 2.
		int chosenIndex = UnityEngine.Random.Range(0, 3);
		return optionArray[chosenIndex];
	}
	
	/// <summary>
	/// AddComponent runs Awake at once, so the new unnamed manager has its Instance set, its
	/// volumes loaded and its pools created before it is returned.
	/// </summary>
	public static SoundManager GetInstance
	{
		get
		{
			if (Instance == null)
			{
				GameObject soundManagerGameObject = new GameObject(string.Empty);
				Instance = soundManagerGameObject.AddComponent<SoundManager>();
			}
			return Instance;
		}
	}
	
	void Awake()
	{
		Instance = this;
		myTransform = Instance.transform;

        // Defaults come from the inspector fields, e.g. gameVolume 0.5 and volumeScalingFactor 0.8
        // give soundVolume 0.4 and guiSoundVolume 0.8, and any saved value then replaces them.
        guiSoundVolume = volumeScalingFactor;
        soundVolume = gameVolume * volumeScalingFactor;
        musicVolume = musicSoundVolume * volumeScalingFactor;

        // On a first run the derived default is saved, so later runs read the same value back.
        if (KeychainPrefs.HasKey(MUSIC_PARAM))
		{
            musicVolume = KeychainPrefs.GetFloat(MUSIC_PARAM);
        }
		else
		{
            KeychainPrefs.SetFloat(MUSIC_PARAM, musicVolume);
        }

		// Game and GUI volume share one key because SetSoundVol saves a single value.
		if (KeychainPrefs.HasKey(SOUND_PARAM))
		{
            soundVolume = KeychainPrefs.GetFloat(SOUND_PARAM);
            guiSoundVolume = KeychainPrefs.GetFloat(SOUND_PARAM);
        }
		else
		{
            KeychainPrefs.SetFloat(SOUND_PARAM, soundVolume);
        }

		soundPool = new List<AudioSource>();
		musicPool = new List<AudioSource>();
		loopingPool = new List<AudioSource>();
		playingSoundsPool = new List<AudioSource>();
		// The manager survives scene loads, so its sources, pools and running coroutines persist.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Forgets the current music without stopping it, so StopMusic, PauseMusic and RestartMusic do
	/// nothing until a new source is recorded.
	/// </summary>
	public void ClearCache()
	{
		currentMusicSource = null;
		currentMusicClip = null;
	}
	
	public AudioSource CreateNewAudioSource()
	{
		AudioSource newSource = GetInstance.gameObject.AddComponent<AudioSource>();
		newSource.playOnAwake = false;
		// The caller keeps it: it follows the sound volume like the looping sources, but is not lent out for other sounds
		loopingPool.Add(newSource);
		newSource.volume = soundVolume;
		return newSource;
	}
	
	/// <summary>
	/// The source goes on the caller's object but joins loopingPool, so it follows sound volume
	/// changes and is destroyed by CleanAllSources; a null object yields null and registers
	/// nothing.
	/// </summary>
	public AudioSource CreateNewAudioSource(GameObject source)
	{
		if (source != null)
		{
			AudioSource toReturn = source.AddComponent<AudioSource>();
			toReturn.playOnAwake = false;
			loopingPool.Add(toReturn);
			toReturn.volume = soundVolume;
			return toReturn;
		}
		return null;
	}
	
	public float GetMusicVol()
	{
		return musicVolume;
	}
	
	public float GetSoundVol()
	{
		return soundVolume;
	}
	
	public float GetGuiSoundVol()
	{
		return guiSoundVolume;
	}
	
	/// <summary>
	/// The volume is saved and applied only to musicPool entries, so currentMusicSource gets it
	/// only if it is in that list.
	/// </summary>
	public void SetMusicVol(float newVal)
	{
		musicVolume = newVal;
        KeychainPrefs.SetFloat(MUSIC_PARAM, musicVolume);
		
		//All music sources become the new volume
		for(int i = 0; i < musicPool.Count; i++)
		{
			musicPool[i].volume = musicVolume;
		}
	}
	
	public void MuteGameSound()
	{
		soundVolume = 0.0f;
		UpdateExistingSounds(0.0f);
	}
	
	public void UnmuteGameSound()
	{
		soundVolume = guiSoundVolume;
		UpdateExistingSounds(soundVolume);
	}

	/// <summary>
	/// The GUI level and the saved pref always change, but soundVolume and live sources change only
	/// while Time.timeScale is 0; otherwise the new level reaches game sounds when UnmuteGameSound
	/// copies it over.
	/// </summary>
	public void SetSoundVol(float newVal)
	{
		guiSoundVolume = newVal;
        KeychainPrefs.SetFloat(SOUND_PARAM, newVal);

		//Check the timescale, just to ensure we only update game sounds when necessary
		if (Time.timeScale == 0)
		{
			soundVolume = newVal;
			UpdateExistingSounds(soundVolume);
		} 
	}

	//Non-music sources become the new volume
	void UpdateExistingSounds(float vol)
	{
		// All currently playing sounds (excluding those that have 'GUI' in them)
		for(int i = 0; i < playingSoundsPool.Count; i++)
		{
			// Clips whose names contain "GUI" keep their volume; other playing sounds lose any
			// per-call or per-type factor and take the flat soundVolume.
			if(!playingSoundsPool[i].clip.name.Contains("GUI")) {
				playingSoundsPool[i].volume = soundVolume;
			}
		}
		// Empty sources
		for(int i = 0; i < soundPool.Count; i++)
		{
			soundPool[i].volume = soundVolume;
		}
		// Looping sources
		for(int i = 0; i < loopingPool.Count; i++)
		{
			loopingPool[i].volume = soundVolume;
		}
    }
	
	public void CleanAllSources()
	{
		// Stopping coroutines first prevents pending ReturnToPool calls from adding destroyed
		// sources to the new soundPool; it also cancels music intros and delayed sounds.
		StopAllCoroutines();

		for(int i = 0; i < soundPool.Count; i++)
		{
			Destroy(soundPool[i]);
		}
		for(int i = 0; i < playingSoundsPool.Count; i++)
		{
			Destroy(playingSoundsPool[i]);
		}
		for(int i = 0; i < musicPool.Count; i++)
		{
			Destroy(musicPool[i]);
		}
		for(int i = 0; i < loopingPool.Count; i++)
		{
			Destroy(loopingPool[i]);
		}

		soundPool = new List<AudioSource>();
		musicPool = new List<AudioSource>();
		playingSoundsPool = new List<AudioSource>();
		loopingPool = new List<AudioSource>();
	}
	
	public void RemoveAndDestroyLoopingSound(AudioSource toDestroy)
	{
		loopingPool.Remove(toDestroy);
		Destroy(toDestroy);
	}
	
	/// <summary>
	/// This flag is checked only when music starts; it does not stop music that is already playing.
	/// </summary>
	public void SetMusicOn(bool on)
	{
		musicOn = on;
	}

	/// <summary>
	/// Sets the global listener volume, so music is silenced as well; PlaySound also checks the
	/// flag.
	/// </summary>
	public void SetSoundOn(bool on)
	{
		soundsOn = on;
		if(on)
		{
			AudioListener.volume = 1.0f;
		}
		else
		{
			AudioListener.volume = 0.0f;
		}
	}

	public bool GetMusicOn()
	{
		return musicOn;
	}
	
	public bool GetSoundOn()
	{
		return soundsOn;
	}
    
	/// <summary>
	/// A source created here is not in any list until the caller adds it.
	/// </summary>
	private AudioSource GetAvailableAudioSource()
	{
		if(soundPool.Count > 0)
		{
			AudioSource currentSource = soundPool[0];
			soundPool.Remove(currentSource);
			return currentSource;
		}
		else
		{
			AudioSource newSource = GetInstance.gameObject.AddComponent<AudioSource>();
			newSource.playOnAwake = false;
			return newSource;
		}
	}
	
	/// <summary>
	/// The wait uses scaled time, and afterwards the source moves from the playing list back to the
	/// idle list for reuse.
	/// </summary>
	IEnumerator ReturnToPool(AudioSource source, float wait)
	{
		yield return new WaitForSeconds(wait);
		playingSoundsPool.Remove(source);
		soundPool.Add(source);
	}
	
	void AddSoundToPool(AudioSource toAdd, SoundType type)
	{
		if(type == SoundType.Music)
		{
			musicPool.Add(toAdd);
		}
		else
		{
			playingSoundsPool.Add(toAdd);
		}
	}
	
	/// <summary>
	/// Final volume is volume times the type factor, e.g. 0.4 × gameVolume 0.5 = 0.2. A VO clip
	/// returns null while a long VO clip is still playing.
	/// </summary>
	public AudioSource PlaySoundNoSource(AudioClip sound, float volume, SoundType soundType, float pitch = 1.0f, float pan = 0.0f)
	{
		if (soundType == SoundType.VO && AlreadyPlayingVO())
		{
			return null;
		}
		if (sound == null)
			Debug.LogError("Oh oh, some sound was null!");

		AudioSource tmpAudioSource = GetAvailableAudioSource();
		tmpAudioSource.pitch = pitch;
		tmpAudioSource.volume = volume * GetVolumeByType(soundType);
		tmpAudioSource.loop = false;
		tmpAudioSource.clip = sound;
		tmpAudioSource.panStereo = pan;
		tmpAudioSource.Play();
		
		tmpAudioSource.transform.parent = myTransform;
		AddSoundToPool(tmpAudioSource, soundType);
		// Scaling by timeScale in a scaled wait matches real clip time: a 2 s clip at timeScale
		// 0.5 waits 1 scaled second, which takes 2 real seconds.
		GetInstance.StartCoroutine(ReturnToPool(tmpAudioSource, sound.length*(Time.timeScale)));
		
		return tmpAudioSource;
    }

	public void PlayRingSound(float pitch)
	{
		AudioSource source = ringAudioSources[ringSourceToPlay++ % ringAudioSources.Length];
		// Uses soundVolume times gameVolume, e.g. 0.4 × 0.5 = 0.2.
		source.volume = GetSoundVol() * GetVolumeByType(SoundType.GameSounds);
		source.pitch = pitch;
		source.Play();
	}
	
	public AudioSource PlaySoundLoopingNoSource(AudioClip sound, SoundType soundType, bool music = false)
	{
		// Uses soundVolume as the base volume.
		return PlaySoundLoopingNoSource(sound, soundVolume, soundType, (music));
	}
	
	/// <summary>
	/// Music sources take musicVolume alone and ignore volume and type; other sources take volume
	/// times the type factor. Either way the source is never returned to soundPool.
	/// </summary>
	public AudioSource PlaySoundLoopingNoSource(AudioClip sound, float volume, SoundType soundType, bool music)
	{
		AudioSource newAudioSource = GetInstance.gameObject.AddComponent<AudioSource>();
		newAudioSource.loop = true;
		newAudioSource.clip = sound;
		newAudioSource.Play();

		if(music)
		{
			soundPool.Remove(newAudioSource);
			musicPool.Add(newAudioSource);
			newAudioSource.volume = musicVolume;
		}
		else
		{
			loopingPool.Add(newAudioSource);
			newAudioSource.volume = volume * GetVolumeByType(soundType);
		}
		return newAudioSource;
    }
	
	/// <summary>
	/// Unlike PlaySound, this does nothing if the source is busy, and it ignores soundsOn.
	/// </summary>
	public void PlaySoundNoPool(AudioSource audioSource, AudioClip clip)
	{
		if(!audioSource.isPlaying)
		{
			audioSource.clip = clip;
			audioSource.volume = soundVolume;
			audioSource.Play();
		}
	}
	
	public void PlaySound(AudioSource audioSource, AudioClip clip)
	{
		PlaySound(audioSource, clip, soundVolume);
	}
	
	/// <summary>
	/// No type factor is applied here; a null or busy source falls back to a pooled one, and a
	/// disabled source gets its clip and volume but does not play.
	/// </summary>
	public void PlaySound(AudioSource audioSource, AudioClip clip, float volume)
	{
		if(soundsOn)
		{
			//If any of these is true, we need to use a temporary source
			if (audioSource == null || audioSource.isPlaying)
			{
				PlayWithTmpAudioSource(clip, volume);
			}
			else
			{
			    audioSource.volume = volume;
				audioSource.clip = clip;
            
			    if(audioSource.enabled)
                    audioSource.Play();
			}
		}
    }
	
	/// <summary>
	/// The source is not added to playingSoundsPool, so volume updates and IsPlaying miss it until
	/// it returns idle; the wait is the unscaled clip length.
	/// </summary>
	private void PlayWithTmpAudioSource(AudioClip clip, float volume)
	{
		AudioSource source = GetAvailableAudioSource();
		source.volume = volume;
		source.clip = clip;
		source.Play();
		GetInstance.StartCoroutine(ReturnToPool(source, source.clip.length));
	}
	
	//Plays the looping music, not the start
	public void PlayMusic(AudioSource audioSource, AudioClip clip, bool loop)
	{
		// The source and clip are recorded even while music is off, so later RestartMusic or
		// PlayMusicLoop calls and IsPlaying can still use them.
		currentMusicSource = audioSource;
		currentMusicClip = clip;

		if(musicOn)
		{
			audioSource.clip = clip;
			audioSource.loop = loop;
			audioSource.volume = musicVolume;
			audioSource.Play();
		}
	}
    
	/// <summary>
	/// A non-looping current source is taken to be an intro: every music source is stopped and
	/// musicLoopClip, set by StartMusic, starts looping unless it is already playing. A looping
	/// source that has stopped is resumed.
	/// </summary>
	public void SkipToMusicLoop()
	{
		if(currentMusicSource == null)
		{
			return;
		}
		
		if(!currentMusicSource.loop)
		{
			foreach(AudioSource source in musicPool)
			{
				source.Stop();	
			}
			musicPool.Clear();
			musicPool = new List<AudioSource>();
			if (!IsPlaying(musicLoopClip))
			{
				currentMusicSource = PlaySoundLoopingNoSource(musicLoopClip, SoundType.Music, true);
			}
		}
		else if(!currentMusicSource.isPlaying)
		{
			currentMusicSource.Play();
		}
	}

    // Plays music including intro
	public IEnumerator StartMusic(AudioClip intro, AudioClip loop)
	{
		AudioSource returnedSourced = null;
		// Always play the music if none of the songs are playing
		if (!IsPlaying(intro) && !IsPlaying(loop))
		{
			// Played as Music through PlaySoundNoSource, the intro volume is musicVolume times
			// musicSoundVolume, e.g. 0.4 × 0.5 = 0.2.
			returnedSourced = currentMusicSource = PlaySoundNoSource(intro, musicVolume, SoundType.Music);
		}
		//To control music, we reuse the list that stores music sounds, as there wont be more than 2 music clips ever playing
		if (returnedSourced != null)
			musicPool.Add(returnedSourced);
		// This is set even when the intro was not started.
		musicLoopClip = loop;
		
		// A 10 s intro at timeScale 1 waits 9.8 s. Nothing runs after the wait, so switching to
		// the loop needs a separate SkipToMusicLoop call.
		yield return new WaitForSeconds(intro.length*(Time.timeScale)*0.98f);
	}
	
	/// <summary>
	/// The coroutine runs on the instance and only while music is on.
	/// </summary>
	public void PlayMusic(AudioClip intro, AudioClip loop)
	{
		StopMusic();
		
		if(GetMusicOn())
		{
			GetInstance.StartCoroutine(StartMusic(intro, loop));
		}
	}
		
	/// <summary>
	/// Only the current source is stopped; other musicPool sources keep playing.
	/// </summary>
	public void StopMusic()
	{
		if(currentMusicSource != null)
		{
			currentMusicSource.Stop();
		}
	}
	
	public void PauseMusic()
	{
		if(currentMusicSource != null)
		{
			currentMusicSource.Pause();
		}
	}
	
	/// <summary>
	/// The reused source keeps its own loop setting; a new source is created looping.
	/// </summary>
	public void PlayMusicLoop(AudioClip loop)
	{
		if(currentMusicSource != null)
		{
			currentMusicSource.clip = loop;
			currentMusicSource.volume = GetMusicVol();
			currentMusicSource.Play();
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(loop, SoundType.Music, true);
		}
	}

	/// <summary>
	/// The clip is loaded on every call, and the current source restarts only if its clip differs
	/// or forceStart is set. The defeat and in-game variants below follow the same pattern without
	/// forceStart.
	/// </summary>
	public void PlayMenuMusic(bool forceStart = false)
	{
		var song = Resources.Load(GameConstants.mainMenuMusicPath, typeof(AudioClip)) as AudioClip;
		if(currentMusicSource != null)
		{
			if(currentMusicSource.clip != song || forceStart)
			{
				currentMusicSource.clip = song;
				currentMusicSource.volume = GetMusicVol();
				currentMusicSource.Play();
			}
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(song, SoundType.Music, true);
		}
	}
	public void PlayDefeatMusic()
	{
		var song = Resources.Load(GameConstants.defeatMusicPath, typeof(AudioClip)) as AudioClip;
		if(currentMusicSource != null)
		{
			if(currentMusicSource.clip != song)
			{
				currentMusicSource.clip = song;
				currentMusicSource.volume = GetMusicVol();
				currentMusicSource.Play();
			}
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(song, SoundType.Music, true);
		}
	}
	public void PlayInGameMusic()
	{
		var song = Resources.Load(GameConstants.inGameMusicPath, typeof(AudioClip)) as AudioClip;
		if(currentMusicSource != null)
		{
			if(currentMusicSource.clip != song)
			{
				currentMusicSource.clip = song;
				currentMusicSource.volume = GetMusicVol();
				currentMusicSource.Play();
			}
		}
		else
		{
			currentMusicSource = PlaySoundLoopingNoSource(song, SoundType.Music, true);
		}
	}
	
	public void RestartMusic()
	{
		if(currentMusicSource != null)
		{
			currentMusicSource.Play();
		}
	}
	
	/// <summary>
	/// Clips are matched by name, not by reference. musicPool keeps stopped sources, so they still
	/// count, and currentMusicClip is set only by PlayMusic with an explicit source.
	/// </summary>
	public bool IsPlaying(AudioClip target)
	{
		foreach(AudioSource source in playingSoundsPool)
		{
			if(source != null && source.clip.name == target.name)
			{
				return true;
			}
		}

		foreach(AudioSource source in musicPool)
		{
			if(source != null && source.clip.name == target.name)
			{
				return true;
			}
		}
		if(currentMusicClip && currentMusicClip.name == target.name)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Each enum member maps to its inspector factor, so only a value outside the enum returns 1.
	/// </summary>
	public float GetVolumeByType(SoundType soundType)
	{
		if(soundType == SoundType.VO)
		{
			return voVolume;
		}
		if(soundType == SoundType.Environment)
		{
			return environmentVolume;
		}
		if(soundType == SoundType.GameSounds)
		{
			return gameVolume;
		}
		if(soundType == SoundType.GUISounds)
		{
			return guiVolume;
		}
		if(soundType == SoundType.Music)
		{
			return musicSoundVolume;
		}
		return 1.0f;
	}

	/// <summary>
	/// StartMusic writes this and SkipToMusicLoop reads it.
	/// </summary>
	AudioClip musicLoopClip;

	/// <summary>
	/// Only a clip whose name contains "SndVO" and that is longer than 1 s blocks new VO; shorter
	/// VO clips never block.
	/// </summary>
	bool AlreadyPlayingVO()
	{
		foreach(AudioSource source in playingSoundsPool)
		{
			//Check if its a VO sound AND longer than 1 sec.
			if (source != null && source.clip.name.Contains("SndVO") && source.clip.length > 1.0f)
			{
				return true;
			}
		}
		return false;
	}
	
	public float PlaySoundFromResources(string path, SoundType type, float volumeFactor = 1f, float pitch = 1f)
	{
		AudioSource source;
		return PlaySoundFromResources(path, type, out source, volumeFactor, pitch);
	}
	
	public float PlaySoundFromResources(string path, SoundType type, out AudioSource sourceUsed, float volumeFactor = 1f, float pitch = 1f)
	{
		var sound = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (sound == null)
		{
			Debug.LogError("Could not find sound at path " + path);
			sourceUsed = null;
			return 0.0f;
		}
		// GUI sounds start from guiSoundVolume and the rest from soundVolume; e.g. 0.8 ×
		// volumeFactor 1 × guiVolume 0.5 = 0.4. The clip length is returned even when blocked VO
		// leaves sourceUsed null.
		if(type == SoundType.GUISounds)
		{
			sourceUsed = PlaySoundNoSource(sound, GetGuiSoundVol() * volumeFactor, type, pitch);
		}
		else
		{
			sourceUsed = PlaySoundNoSource(sound, GetSoundVol() * volumeFactor, type, pitch);
		}
		if(sound)
		{
			return sound.length;
		}
		return 0.0f;
	}

	public AudioSource PlayLoopingSoundFromResources(string path, SoundType type)
	{
		var sound = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if(type == SoundType.GUISounds)
		{
			// Both branches make the same call, so the type changes only the factor, with
			// soundVolume as the base.
			return PlaySoundLoopingNoSource(sound, type);
		}
		return PlaySoundLoopingNoSource(sound, type);
	}
    
	/// <summary>
	/// The delay runs in scaled time, and CleanAllSources cancels pending delays.
	/// </summary>
	public void PlaySoundWithDelay(string path, SoundType type, float delay)
    {
		StartCoroutine(delaySound(path, type, delay));
    }

	IEnumerator delaySound(string path, SoundType type, float delay)
	{
		yield return new WaitForSeconds(delay);
		PlaySoundFromResources(path, type);
	}
} 
