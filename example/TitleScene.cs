/*
 * The Title scene: TitleScreenManager with its menus (main, game type, options, match settings,
 * sound settings, controls with the control mapper, credits), the title art, the prompts of both
 * players, and the buttons, dropdowns, toggles and sliders wired as the inspector would.
 */
using System;
using System.Collections.Generic;
using LorreNex.FinalSpike;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    internal static partial class Scenes
    {
        private static void Title()
        {
            // The manager is created first, but its menu fields are set only at the end, once
            // every menu, control and the audio manager exist.
            TitleScreenManager title = Kit.Obj("TitleScreenManager", null, typeof(TitleScreenManager)).GetComponent<TitleScreenManager>();
            GameObject canvas = Kit.UI("Canvas", null, typeof(Canvas));

            GameObject container = Kit.UI("TitleContainer", canvas);
            Image titleImage = Kit.UI("TitleImage", container, typeof(Image)).GetComponent<Image>();
            // An empty marker at (0, 350) with no components of its own.
            Kit.UI("TitlePos", canvas).At(0, 350);
            // The group starts at alpha 0, so show does not print "PRESS START" until the alpha is
            // raised. VersionInfo below is fully visible but has no text yet.
            Group("Instruction Text", canvas, 0f).AddComponent<Text>().text = "PRESS START";
            GameObject version = Group("VersionInfo", canvas, 1f);
            version.AddComponent<Text>();

            // Every menu starts as a CanvasGroup at alpha 0. The controls menu is the exception:
            // it is an inactive ControlMapper instead.
            GameObject main = Group("Main Menu", canvas, 0f);
            GameObject gameType = Group("Game Type Menu", canvas, 0f);
            GameObject options = Group("Options Menu", canvas, 0f);
            GameObject matchSet = Group("Match Settings Menu", canvas, 0f);
            GameObject sound = Group("Sound Settings Menu", canvas, 0f);
            GameObject credits = Group("Credits Menu", canvas, 0f);
            GameObject controls = Kit.UI("Controls Menu", canvas, typeof(ControlMapper));
            controls.SetActive(false);

            // The main buttons stand 100 apart, from y 100 down to -200.
            Btn("StartBtn", main, 100, () => title.MenuSwitch(gameType));
            Btn("OptionsBtn", main, 0, () => title.MenuSwitch(options));
            Btn("CreditsBtn", main, -100, () => title.MenuSwitch(credits));
            Btn("QuitBtn", main, -200, title.QuitGame);

            // The game type is set before the select screen is loaded, in that order.
            Btn("LocalVsBtn", gameType, 50, () => { title.SetGameType("VS_SINGLES"); title.LoadSelectScreen(); });
            Btn("PracticeBtn", gameType, -50, () => { title.SetGameType("PRACTICE"); title.LoadSelectScreen(); });

            Btn("MatchSettingsBtn", options, 100, () => title.MenuSwitch(matchSet));
            Btn("ControlsBtn", options, 0, () => title.MenuSwitch(controls));
            Btn("SoundSettingsBtn", options, -100, () => title.MenuSwitch(sound));

            // The options are appended in order, so index 0 is the first. "click
            // MatchPointDropdown 2" sets value 2, which picks "15".
            Dropdown points = Choice("MatchPointDropdown", "ScoreLimit", matchSet, 200, "7", "11", "15", "21");
            Dropdown timer = Choice("MatchTimerDropdown", "TimeLimit", matchSet, 100, "60", "180", "300", "No Limit");
            // The three toggles sit 50 apart, at y 0, -50 and -100.
            Toggle camShake = Sel(Kit.UI("CamShakeToggle", matchSet, typeof(Toggle)).At(0, 0)).GetComponent<Toggle>();
            Toggle twoPoints = Sel(Kit.UI("TwoPointsToggle", matchSet, typeof(Toggle)).At(0, -50)).GetComponent<Toggle>();
            Toggle ballSwitch = Sel(Kit.UI("BallSwitchToggle", matchSet, typeof(Toggle)).At(0, -100)).GetComponent<Toggle>();
            Btn("MatchSaveBtn", matchSet, -200, title.SaveMatchSettings);
            Btn("MatchDefaultBtn", matchSet, -250, title.ResetOptionsToDefault);
            Notice("MatchSettingSaveNotif", matchSet);

            Slider music = Volume("MusicSlider", sound, 100);
            Slider sfx = Volume("SFXSlider", sound, 0);
            // Saves the audio preferences first, then runs the save notice.
            Btn("SoundSaveBtn", sound, -100, () => { PlayerPrefs_FSpike.instance.SaveAudioPrefs(); title.RunSoundSaveNotif(); });
            Btn("SoundDefaultBtn", sound, -150, () => PlayerPrefs_FSpike.instance.DefaultAudioPrefs());
            Notice("SoundSettingSaveNotif", sound);

            // The credits start far below, at y -600, under their scroll script.
            GameObject scroll = Kit.UI("Credits", credits, typeof(CreditsPageScroll)).At(0, -600);
            Kit.Label("CreditsText", scroll, "CREDITS\nProgramming, art and music by the team\nThanks for playing!");

            ControlMapper mapper = controls.GetComponent<ControlMapper>();
            // Closing the mapper, for example through DoneBtn's Close(true), switches back to the
            // options menu.
            mapper.ScreenClosed = () => title.MenuSwitch(options);
            Btn("DoneBtn", controls, -300, () => mapper.Close(true));

            // Hidden at first and placed at y -450. P1's container stays at x 0 and P2's is moved
            // to x 600.
            GameObject prompts = Group("TitlePrompts", canvas, 0f).At(0, -450);
            var containers = new List<GameObject> { Prompts(prompts, 0, "UISubmit", "UICancel"), Prompts(prompts, 1, "UISubmit", "UICancel") };
            containers[1].At(600, 0);

            Image fader = Kit.UI("Fader", canvas, typeof(Image)).GetComponent<Image>();
            // The fader is black with alpha 0, so it starts clear.
            fader.color = new Color(0, 0, 0, 0);

            // Called after the sliders are built so they can be passed in. Passing true plays the
            // music on awake.
            AudioManager audio = Kit.Managers(true, sfx, music);
            // Slider changes go straight to the audio manager's tuning methods.
            music.onValueChanged.AddListener(audio.TuneMusic);
            sfx.onValueChanged.AddListener(audio.TuneSFX);

            // The last element of the list is P2's container and the first is P1's.
            Kit.Set(title, "mainMenu", main, "gameTypeMenu", gameType, "optionsMenu", options, "matchSetMenu", matchSet,
                "controlsMenu", controls, "soundMenu", sound, "creditsMenu", credits, "versionInfo", version,
                "titleImage", titleImage, "fader", fader, "matchPointDropdownMenu", points, "matchTimerDropdownMenu", timer,
                "camShakeToggle", camShake, "twoPointsToggle", twoPoints, "ballSwitchToggle", ballSwitch,
                "controlPromptContainer", containers);
        }

        private static GameObject Group(string name, GameObject parent, float alpha)
        {
            // Every menu built this way is a CanvasGroup whose starting alpha comes from the
            // caller.
            GameObject g = Kit.UI(name, parent, typeof(CanvasGroup));
            g.GetComponent<CanvasGroup>().alpha = alpha;
            return g;
        }

        private static GameObject Sel(GameObject g)
        {
            // Adds UIButtonSoundEvent and returns the same object, so it can wrap a builder call.
            g.AddComponent<UIButtonSoundEvent>();
            return g;
        }

        private static void Btn(string name, GameObject menu, float y, Action onClick)
        {
            Sel(Kit.Button(name, menu, onClick).gameObject.At(0, y));
        }

        private static Dropdown Choice(string name, string caption, GameObject menu, float y, params string[] options)
        {
            Dropdown d = Sel(Kit.UI(name, menu, typeof(Dropdown)).At(0, y)).GetComponent<Dropdown>();
            foreach (string o in options) d.options.Add(new Dropdown.OptionData(o));
            // The caption label is a child of the dropdown, named by the caption argument, for
            // example "ScoreLimit".
            d.captionText = Kit.Label(caption, d.gameObject, "");
            return d;
        }

        // Mixer volumes in decibels, over the mixer's fader range.
        private static Slider Volume(string name, GameObject menu, float y)
        {
            Slider s = Sel(Kit.UI(name, menu, typeof(Slider)).At(0, y)).GetComponent<Slider>();
            // The value covers -80 to 20, a span of 100. A click at 0.5 sets -80 + 0.5 × 100 =
            // -30.
            s.minValue = -80f;
            s.maxValue = 20f;
            return s;
        }

        private static void Notice(string name, GameObject menu)
        {
            // The notice sits at y -350 with alpha 0. Show drops TMP text whose colour alpha is 0,
            // so it is not printed while hidden.
            TMP_Text t = Kit.UI(name, menu, typeof(TMP_Text)).At(0, -350).GetComponent<TMP_Text>();
            t.text = "Settings saved!";
            t.alpha = 0f;
        }

        // A player's prompts: a glyph Image and a Label each; the second-to-last is the one the title relabels.
        private static GameObject Prompts(GameObject parent, int player, params string[] actions)
        {
            // The container is named from player + 1, for example "P1 Prompts". Each action gets a
            // prompt object named like "UISubmit Prompt".
            GameObject container = Kit.UI("P" + (player + 1) + " Prompts", parent);
            foreach (string action in actions)
            {
                GameObject p = Kit.UI(action + " Prompt", container, typeof(ButtonPromptScript));
                // A cancel prompt gets the text "<~UICancel~> Back" and every other action gets
                // "Select".
                Kit.Set(p.GetComponent<ButtonPromptScript>(), "playerID", player, "prompts", new[] { action }, "textColor", Color.white,
                    "customTextKey", action == "UICancel" ? "<~UICancel~> Back" : "Select");
                Kit.UI("Glyph", p, typeof(Image));
                Kit.UI("Label", p, typeof(TMP_Text));
            }
            return container;
        }
    }
}
