/*
 * What the scene builders share: objects with components and serialized field values, UI
 * objects, and the managers that every scene of the game holds (audio, preferences, controllers,
 * the event system and a main camera).
 */
using System;
using System.Reflection;
using LorreNex.FinalSpike;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    internal static class Kit
    {
        /// <summary>
        /// Creates the object with its components in one step. With a parent, SetParent with
        /// worldPositionStays false keeps the new object's local values, so a later At places it
        /// relative to that parent. A null parent leaves it at the scene root.
        /// </summary>
        public static GameObject Obj(string name, GameObject parent, params Type[] components)
        {
            var g = new GameObject(name, components);
            if (parent != null) g.transform.SetParent(parent.transform, false);
            return g;
        }

        public static GameObject UI(string name, GameObject parent, params Type[] components)
        {
            // RectTransform is put first in the list, ahead of the caller's components, so the UI
            // object gets it before its Text, Image or other parts.
            var types = new Type[components.Length + 1];
            types[0] = typeof(RectTransform);
            components.CopyTo(types, 1);
            return Obj(name, parent, types);
        }

        public static GameObject At(this GameObject g, float x, float y)
        {
            // Sets the local position with z 0 and returns the same object, so builders can chain
            // calls as in UI(...).At(960, 1000).
            g.transform.localPosition = new Vector3(x, y, 0);
            return g;
        }

        /// Sets serialized fields by name: Set(component, "field", value, "field2", value2, ...).
        public static T Set<T>(T target, params object[] fieldsAndValues)
        {
            // Reads the arguments in pairs. Items 0, 2, 4 and so on are cast to field names, and
            // the item after each is its value. The pairs are applied in order, and the target is
            // returned for chaining.
            for (int i = 0; i < fieldsAndValues.Length; i += 2) Host.Set(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            return target;
        }

        public static Text Label(string name, GameObject parent, string text)
        {
            Text t = UI(name, parent, typeof(Text)).GetComponent<Text>();
            t.text = text;
            return t;
        }

        public static Button Button(string name, GameObject parent, Action onClick)
        {
            // A null onClick leaves the button with no listener. The child label is named Text and
            // shows the button's own name, so show prints a line such as "Text: StartBtn".
            Button b = UI(name, parent, typeof(Button), typeof(Image)).GetComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            Label("Text", b.gameObject, name);
            return b;
        }

        /// The managers of every scene: audio with its mixer, preferences, controllers and their glyphs, the event system, a camera.
        public static AudioManager Managers(bool playMusic, Slider sfxSlider = null, Slider musicSlider = null)
        {
            IntroloopPlayer.Instance.introloopSettings.logInformation = true;
            // Music and SFX sit beneath the Master group. The Normal and Paused snapshots are
            // looked up below for the audio manager's two snapshot fields.
            var mixer = new AudioMixer("Mixer", new[] { "Master", "Master/Music", "Master/SFX" }, new[] { "Normal", "Paused" });
            AudioManager audio = Obj("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>();
            Obj("Music", audio.gameObject, typeof(AudioSource));
            // The looping theme is named after the scene being built, for example "Title Theme".
            // Both sliders stay null unless the caller passes them; of the shown builders, only
            // the title passes them.
            Set(audio, "mixer", mixer, "playMusicOnAwake", playMusic, "fadeMusicOnPlay", true,
                "loopingAudio", new IntroloopAudio { name = Host.ActiveScene + " Theme" },
                "normalSnapshot", mixer.FindSnapshot("Normal"), "pausedSnapshot", mixer.FindSnapshot("Paused"),
                "sfxVolumeSlider", sfxSlider, "musicVolumeSlider", musicSlider);
            Obj("PlayerPrefs", null, typeof(PlayerPrefs_FSpike));
            Obj("ControllerManager", null, typeof(ControllerManager));
            // ControllerEntry is a non-public nested type, so the one-element array and its entry
            // are made by reflection. CreateInstance with nonPublic true allows a non-public
            // constructor. The single entry is named Gamepad and holds a joystick map with its
            // guid set.
            Type entryType = typeof(ControllerButtons).GetNestedType("ControllerEntry", BindingFlags.NonPublic);
            Array entries = Array.CreateInstance(entryType, 1);
            entries.SetValue(Set(Activator.CreateInstance(entryType, true), "name", "Gamepad", "joystick",
                Set(new Rewired.Data.Mapping.HardwareJoystickMap(), "guid", "00000000-0000-0000-0000-000000000001")), 0);
            Set(Obj("ControllerButtons", null, typeof(ControllerButtons)).GetComponent<ControllerButtons>(), "controllers", entries);
            Obj("Rewired Event System", null, typeof(EventSystem), typeof(RewiredStandaloneInputModule));
            // The tag lets Camera.main return this camera. The stage builder reads Camera.main
            // right after calling Managers.
            Camera cam = Obj("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
            cam.tag = "MainCamera";
            return audio;
        }
    }
}
