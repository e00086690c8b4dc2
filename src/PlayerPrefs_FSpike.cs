/*
 * Stores the music and SFX volume sliders in a JSON file in the streaming assets folder. Awake
 * registers the single instance and makes sure the file exists, writing both volumes as 1 if it is
 * missing. Save writes the current slider values, Load copies the file's values back into the
 * sliders, and Default sets both sliders to fixed values. All slider access goes through
 * AudioManager.instance.
 */
using System.IO;
using UnityEngine;
using LorreNex.FinalSpike;

public class PlayerPrefs_FSpike : MonoBehaviour
{
    public const string FILENAME = "Preferences.json";
    public const string JSONKEY_MASTERVOLUME = "MasterVolume";
    public const string JSONKEY_SFXVOLUME = "SFXVolume";
    public const string JSONKEY_MUSICVOLUME = "MusicVolume";


    public static PlayerPrefs_FSpike instance;

    /// <summary>
    /// Set in Awake. Every read and write below depends on it, so Awake must run before Save or
    /// Load.
    /// </summary>
    public static string PATH;

    private SimpleJSON.JSONNode prefs = new SimpleJSON.JSONNode();

    // Use this for initialization
    void Awake()
    {
        /* For preference saving and loading */
        instance = this;
        PATH = Application.streamingAssetsPath + "/";
        FileCheck(PATH + FILENAME);
    }

    private void FileCheck(string fileToCheck)
    {
        //Check if file doesnt exist and then creates a file if it doesnt
        if (File.Exists(fileToCheck))
        {
        }
        else
        {
            SimpleJSON.JSONClass jDefault = new SimpleJSON.JSONClass();

            jDefault[JSONKEY_MUSICVOLUME].AsFloat = 1f;
            jDefault[JSONKEY_SFXVOLUME].AsFloat = 1f;

            FileIOUtil.WriteJsonToFile(PATH + FILENAME, jDefault);
        }
    }

    public void SaveAudioPrefs()
    {
        // A new object is written each time, so the saved file holds only these two keys.
        SimpleJSON.JSONClass jAudioPrefs = new SimpleJSON.JSONClass();
        jAudioPrefs[JSONKEY_MUSICVOLUME].AsFloat = AudioManager.instance.MusicVolumeSlider.value;
        jAudioPrefs[JSONKEY_SFXVOLUME].AsFloat = AudioManager.instance.SfxVolumeSlider.value;

        FileIOUtil.WriteJsonToFile(PATH + FILENAME, jAudioPrefs);
    }

    public void LoadAudioPrefsToSliders()
    {
        // The parsed file is kept in prefs. Each value is read with AsFloat, so a key missing from
        // the file is not written back as a stored value.
        prefs = FileIOUtil.ReadJsonFromFile(PATH + FILENAME);
        AudioManager.instance.MusicVolumeSlider.value = prefs[JSONKEY_MUSICVOLUME].AsFloat;
        AudioManager.instance.SfxVolumeSlider.value = prefs[JSONKEY_SFXVOLUME].AsFloat;
    }

    public void DefaultAudioPrefs()
    {
        AudioManager.instance.MusicVolumeSlider.value = -15f;
        AudioManager.instance.SfxVolumeSlider.value = -9f;
    }
}
