/*
 * Acts as the central sound service. At Awake it loads every clip under Resources Audio/Music and
 * Audio/SFX into dictionaries keyed by name, and it reads the saved music and effect volumes from
 * a JSON preferences file. Start writes those values into the mixer's exposed MusicVolume and
 * SFXVolume parameters and can start the Introloop track. Effects and one-shot music play by
 * spawning a prefab whose AudioSource is routed to the mixer group of that name, while looping
 * music goes through the Introloop player. The statics are shared, so the last manager to wake
 * replaces the instance, the dictionaries and the saved volumes.
 */
using UnityEngine;
using UnityEngine.UI;  // requires access to the UI namespace
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections.Generic;
using DG.Tweening;

public class AudioManager : MonoBehaviour {
    public static AudioManager instance;

    [Header("Config")]
    public bool playMusicOnAwake;
    public bool fadeMusicOnPlay;

    public static bool fadeMusic = false;
    static bool loopingTrack;
    static float currentMusicVolume;

    static float savedSfxVolume;
    static float savedMusicVolume;

    private static AudioSource musicAuSource;
    private static AudioSource soundAuSource;

    public AudioMixer mixer;

    private static SimpleJSON.JSONNode prefs;
    private static Dictionary<string, AudioClip> music;
    private static Dictionary<string, AudioClip> sounds;

    public IntroloopAudio loopingAudio;

    public AudioMixerSnapshot normalSnapshot;
    public AudioMixerSnapshot pausedSnapshot;

    private GameObject oneShotAudio;

    [SerializeField] Slider sfxVolumeSlider;
    [SerializeField] Slider musicVolumeSlider;

    public static float SavedSfxVolume { get => savedSfxVolume;}
    public static float SavedMusicVolume { get => savedMusicVolume;}
    public Slider SfxVolumeSlider { get => sfxVolumeSlider;}
    public Slider MusicVolumeSlider { get => musicVolumeSlider;}

    void Awake () {

	    oneShotAudio = Resources.Load("Prefabs/OneShotAudio") as GameObject;
        DOTween.Init();
        instance = this;
        musicAuSource = gameObject.AddComponent<AudioSource>();
        soundAuSource = gameObject.AddComponent<AudioSource>();
		music = new Dictionary<string, AudioClip>();
		AudioClip[] clips = Resources.LoadAll<AudioClip>( "Audio/Music" );
		foreach( AudioClip clip in clips )
		{
			// Dictionary.Add throws on a repeated key, so two music clips with the same name stop
			// Awake at that point; the same rule applies to SFX below.
			music.Add( clip.name, clip );
		}

		sounds = new Dictionary<string, AudioClip>();
        clips = Resources.LoadAll<AudioClip>("Audio/SFX");
        foreach (AudioClip clip in clips)
		{
			sounds.Add( clip.name, clip );
		}

        prefs = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/Preferences.json");
        // These values go into the mixer parameters in Start without any conversion.
        savedMusicVolume = prefs["MusicVolume"].AsFloat;
        savedSfxVolume = prefs["SFXVolume"].AsFloat;
    }	

    void Start()
    {
        if (musicVolumeSlider != null && sfxVolumeSlider != null)
        {
            // The sliders are filled only when both of them are assigned.
            PlayerPrefs_FSpike.instance.LoadAudioPrefsToSliders();
        }
        TuneMusic(savedMusicVolume);
        TuneSFX(savedSfxVolume);

        if (playMusicOnAwake)
        {
            // loop is always true here, so playback at start uses the Introloop asset, and
            // fadeMusicOnPlay decides whether to use a one-second fade.
            PlayMusic(true, fadeMusicOnPlay, 1);
        }
        else
        {

        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void TuneMusic(float newValue)
    {
        mixer.SetFloat("MusicVolume", newValue);
    }

    public void TuneSFX(float newValue)
    {
        mixer.SetFloat("SFXVolume", newValue);
    }

    public static void PlayMusic(bool loop, bool fadeIn, float fadeDuration)
    {
        // loopingTrack records which route later stop and fade calls take. When loop is false,
        // nothing is played.
        loopingTrack = loop;
        if (loop)
        {
            if (fadeIn)
            {
                IntroloopPlayer.Instance.PlayFade(instance.loopingAudio, fadeDuration);
            }
            else
            {
                IntroloopPlayer.Instance.Play(instance.loopingAudio);
            }
        }
    }

    public void PlayMusicOneShot(string key)
    {
        // When the prefab failed to load, a new GameObject with an AudioSource is used as the
        // template instead.
        GameObject tmpSound = (Instantiate(oneShotAudio == null ? new GameObject("OSAudio", typeof(AudioSource)) : oneShotAudio, transform.position, transform.rotation));
        tmpSound.transform.parent = transform.Find("Music");
        // The clip is parented under a child named Music, and music[key] throws for a name that
        // was not loaded.
        tmpSound.GetComponent<AudioSource>().clip = music[key];
        // FindMatchingGroups searches by group path, and index 0 takes the first match.
        tmpSound.GetComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];
        tmpSound.GetComponent<AudioSource>().Play();
    }

    public static void PauseMusic()
    {
        IntroloopPlayer.Instance.PauseFade(1f);
    }
    public static void UnpauseMusic()
    {
        IntroloopPlayer.Instance.ResumeFade(1f);
    }

    public static void FadeMusicOut(float duration)
    {
        // Chooses the route by the loop flag from the most recent PlayMusic call.
        if (!loopingTrack)
        {
            musicAuSource.DOFade(0, duration);
        }
        else
        {
            IntroloopPlayer.Instance.StopFade(duration);
        }
    }


    public static void StopMusic()
    {
        if (!loopingTrack)
        {
            musicAuSource.Stop();
        }
        else
        {
            IntroloopPlayer.Instance.Stop();
        }
    }

    public void PlaySFX(string key, float volume)
    {
        if (oneShotAudio == null)
            oneShotAudio = Resources.Load("Prefabs/OneShotAudio") as GameObject;
        GameObject tmpSound = (Instantiate(oneShotAudio, transform.position, transform.rotation));
        tmpSound.GetComponent<AudioSource>().volume = volume;
        // sounds[key] throws when no effect clip has that name.
        tmpSound.GetComponent<AudioSource>().clip = sounds[key];
        tmpSound.GetComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
        tmpSound.GetComponent<AudioSource>().Play();
        // Each one-shot object is destroyed after three seconds, so playback of any clip ends by
        // then.
        Destroy(tmpSound, 3f);
    }

    /// <summary>
    /// Works like the overload above but keeps the prefab's own AudioSource volume.
    /// </summary>
    public void PlaySFX(string key)
    {
        if (oneShotAudio == null)
            oneShotAudio = Resources.Load("Prefabs/OneShotAudio") as GameObject;
        GameObject tmpSound = (Instantiate(oneShotAudio, transform.position, transform.rotation));
        tmpSound.GetComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
        tmpSound.GetComponent<AudioSource>().clip = sounds[key];
        tmpSound.GetComponent<AudioSource>().Play();
        Destroy(tmpSound, 3f);
    }


    public void FXVolumeTest()
    {
        soundAuSource.clip = sounds["Select"];
        soundAuSource.outputAudioMixerGroup = mixer.FindMatchingGroups("SFX")[0];
        soundAuSource.Play();
    }


    public void ApplyPauseSnapshot()
    {
        // TransitionTo with a time of 0 switches snapshots at once, with no blend.
        pausedSnapshot.TransitionTo(0);
    }

    public void ApplyNormalSnapshot()
    {
        normalSnapshot.TransitionTo(0);
    }
}
