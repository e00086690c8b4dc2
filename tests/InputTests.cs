/*
 * Checks keyboard and gamepad handling through ControllerManager in an empty engine. It covers one
 * player's movement keys and facing, the keyboard coming back when a gamepad is pulled, and button
 * prompts whose glyph follows the current device. Keys and devices are driven with the host's
 * down, up, connect and disconnect commands through Run. Results are read straight off the
 * components.
 */
using System;
using System.Reflection;
using LorreNex.FinalSpike;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class InputTests : GameTest
    {
        [Fact]
        public void RightAndLeftOfOnePlayerGiveItsInputAndFacing()
        {
            Empty();
            new GameObject("ControllerManager", typeof(ControllerManager));
            // Id 0 makes this player 1, whose horizontal keys here are D and A.
            GameObject p1 = GeneratePlayer.MakePlayer("Rosa", 0, "Color1", Vector3.zero, Quaternion.identity);
            PlayerInput input = p1.GetComponent<PlayerInput>();
            RaycastController ray = p1.GetComponent<RaycastController>();

            Run("down D", "wait 1");
            Assert.Equal(new Vector2(1, 0), input.playerInputVector);
            // facingDir follows the last horizontal input: 1 for right, -1 for left.
            Assert.Equal(1, ray.collisionsInfo.facingDir);
            Run("up D", "down A", "wait 1");
            Assert.Equal(new Vector2(-1, 0), input.playerInputVector);
            Assert.Equal(-1, ray.collisionsInfo.facingDir);
            // RightArrow is not one of this player's keys, so the input drops to zero while facing
            // keeps its last value, -1.
            Run("up A", "down RightArrow", "wait 1");
            Assert.Equal(Vector2.zero, input.playerInputVector);
            Assert.Equal(-1, ray.collisionsInfo.facingDir);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PullingTheGamepadGivesItsPlayerTheKeyboardBack()
        {
            Empty();
            new GameObject("ControllerManager", typeof(ControllerManager));
            Run("connect");
            Rewired.Player.ControllerHelper p1 = ControllerManager.player1.controllers;
            Assert.Equal(1, p1.joystickCount);
            // hasKeyboard is cleared by hand, so the check after the disconnect shows that the
            // disconnect itself hands the keyboard back.
            p1.hasKeyboard = false;

            Run("disconnect", "down D");
            Assert.Equal(0, p1.joystickCount);
            Assert.True(p1.hasKeyboard);
            // After the gamepad is pulled, the D press reaches player 1 again.
            Assert.True(ControllerManager.player1.GetButton(20));
        }

        [Fact]
        public void APromptShowsTheBoundKeyThenTheGamepadButton()
        {
            Empty();
            new GameObject("ControllerManager", typeof(ControllerManager));
            // ControllerEntry is a non-public nested type, so it is found and created through
            // reflection; the true argument allows a non-public constructor.
            Type entryType = typeof(ControllerButtons).GetNestedType("ControllerEntry", BindingFlags.NonPublic);
            object entry = Activator.CreateInstance(entryType, true);
            Host.Set(entry, "joystick", new Rewired.Data.Mapping.HardwareJoystickMap { guid = "00000000-0000-0000-0000-000000000001" });
            // The array is made with the nested element type so it matches the field it is written
            // into.
            Array entries = Array.CreateInstance(entryType, 1);
            entries.SetValue(entry, 0);
            var buttons = new GameObject("ControllerButtons");
            // A component added to an inactive object gets its Awake and OnEnable only at
            // SetActive(true), so the controllers field is already set when they run.
            buttons.SetActive(false);
            Host.Set(buttons.AddComponent<ControllerButtons>(), "controllers", entries);
            buttons.SetActive(true);

            var prompt = new GameObject("Prompt", typeof(RectTransform));
            Image glyph = new GameObject("Glyph", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            glyph.transform.SetParent(prompt.transform, false);
            TMP_Text label = new GameObject("Label", typeof(RectTransform), typeof(TMP_Text)).GetComponent<TMP_Text>();
            label.transform.SetParent(prompt.transform, false);
            ButtonPromptScript script = prompt.AddComponent<ButtonPromptScript>();
            script.prompts = new[] { "Spike" };
            script.textColor = Color.white;

            Frames(1);
            // On the keyboard the glyph is the bound key F; connecting a gamepad switches it to X,
            // and disconnecting brings F back.
            Assert.Equal("F", glyph.sprite.name);
            Assert.Equal("Spike", label.text);
            Run("connect");
            Assert.Equal("X", glyph.sprite.name);
            Run("disconnect");
            Assert.Equal("F", glyph.sprite.name);
        }

        [Fact]
        public void ASpritePromptShowsAnAxisKeyKeepsAnUnknownTagAndToggles()
        {
            Empty();
            new GameObject("ControllerManager", typeof(ControllerManager));
            var prompt = new GameObject("Prompt");
            // Same kind of prompt, but the glyph is a SpriteRenderer instead of a UI Image.
            SpriteRenderer glyph = new GameObject("Glyph", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            glyph.transform.SetParent(prompt.transform, false);
            TMP_Text label = new GameObject("Label", typeof(RectTransform), typeof(TMP_Text)).GetComponent<TMP_Text>();
            label.transform.SetParent(prompt.transform, false);
            ButtonPromptScript script = prompt.AddComponent<ButtonPromptScript>();
            script.prompts = new[] { "UIHorizontal" };
            // Only the positive pole of UIHorizontal is shown, which on the keyboard is D;
            // buttonsOnly false is what lets an axis be shown at all.
            script.axisContributionsToCheck = new[] { Rewired.Pole.Positive };
            script.buttonsOnly = false;
            script.customTextKey = "<~Nope~> Move";
            script.textColor = Color.white;

            Frames(1);
            Assert.Equal("D", glyph.sprite.name);
            // Nope names no binding, so the tag is written out as a TextMeshPro sprite tag with
            // the name kept as it is.
            Assert.Equal("<sprite name=\"Nope\"> Move", label.text);

            // ShowPrompt and 30 frames make the prompt fully visible first, so the first toggle
            // hides it (label and glyph alpha 0) and the second brings the label back to 1.
            script.ShowPrompt();
            Frames(30);
            script.TogglePrompt(ButtonPromptScript.PROMPT_DEFAULT_TOGGLE_TIME);
            Frames(30);
            Assert.Equal(0f, label.alpha);
            Assert.Equal(0f, glyph.color.a);
            script.TogglePrompt(ButtonPromptScript.PROMPT_DEFAULT_TOGGLE_TIME);
            Frames(30);
            Assert.Equal(1f, label.alpha);
            Assert.Empty(Host.Exceptions);
        }
    }
}
