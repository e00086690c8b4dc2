/*
 * Checks that setting up the preferences object on an empty scene writes Preferences.json with
 * music and SFX volumes of 1, and that an audio manager created next holds those same two volumes
 * as its saved values.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PreferencesTests : GameTest
    {
        [Fact]
        public void MissingPreferencesAreWrittenWithDefaultVolumesAndReadByTheAudioManager()
        {
            Empty();
            new GameObject("Prefs", typeof(PlayerPrefs_FSpike));
            new GameObject("Audio", typeof(AudioManager)).GetComponent<AudioManager>().mixer = new UnityEngine.Audio.AudioMixer("Mixer", new[] { "Master" }, new[] { "Normal" });

            // The file is read straight from the streaming assets folder, so the first two checks
            // cover what was written to disk and the last two cover what the audio manager read.
            SimpleJSON.JSONNode written = FileIOUtil.ReadJsonFromFile(Path.Combine(Application.streamingAssetsPath, "Preferences.json"));
            Assert.Equal(1f, written["MusicVolume"].AsFloat);
            Assert.Equal(1f, written["SFXVolume"].AsFloat);
            Assert.Equal(1f, AudioManager.SavedMusicVolume);
            Assert.Equal(1f, AudioManager.SavedSfxVolume);
        }
    }
}
