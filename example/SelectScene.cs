/*
 * The select screen: both players' portraits with stat bars, the character grid that
 * SelectScreenManager builds from CharaSelect.json, the stage select panel, the return-to-title
 * prompt (YesBtn loads the title as its wiring in the game does) and the control mapper, whose
 * DoneBtn closes it (ScreenClosed calls SelectScreenManager.CloseRemapMenu).
 */
using LorreNex.FinalSpike;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    internal static partial class Scenes
    {
        /// <summary>
        /// There are seven stat names, and each portrait gets one row per name. Inside each row's
        /// Bar, the image carrying StatBarScript is named after the stat itself, for example
        /// "Mass".
        /// </summary>
        private static readonly string[] Stats = { "Mass", "MoveSpeed", "JumpHeight", "SlideSpeed", "StaminaRegen", "StunReduction", "SpikePower" };

        private static void SelectScreen()
        {
            // No music on awake and no volume sliders on this screen. This call also creates the
            // "Main Camera" that the next line finds by name, so it must come first.
            Kit.Managers(false);
            // Outline colour 0 is reddish and colour 1 is bluish.
            Kit.Set(GameObject.Find("Main Camera").AddComponent<cakeslice.OutlineEffect>(),
                "lineColor0", new Color(1f, 0.3f, 0.3f, 1f), "lineColor1", new Color(0.3f, 0.5f, 1f, 1f));
            GameObject canvas = Kit.UI("Canvas", null, typeof(Canvas));

            // The portraits mirror each other about x 960, the banner's x: 300 + 1620 = 1920.
            Portrait("P1Portrait", canvas, 300);
            Portrait("P2Portrait", canvas, 1620);
            Banner("CharaSelectBanner", canvas, "CHARACTER SELECT").At(960, 1000);
            // One hidden prompt group per player: 0 for P1 and 1 for P2.
            Controls("P1Controls", canvas, 0);
            Controls("P2Controls", canvas, 1);

            GameObject stage = Kit.UI("StageSelect", canvas, typeof(CanvasGroup), typeof(StageSelectManager));
            Kit.Label("DisplayName", stage, "");
            Kit.UI("PreviewImage", stage, typeof(Image));
            Kit.Label("RandomText", Kit.UI("RandomizeImage", stage, typeof(Image)), "RANDOM");
            // The prompt sits two levels down, under StageSelectPrompt and then LayoutController.
            // It belongs to player 0 and gets one Image child for each of its four actions.
            Prompt("Prompt", Kit.UI("LayoutController", Kit.UI("StageSelectPrompt", stage)), 0, "Stage / Random / Confirm / Back",
                "UIHorizontal", "UIVertical", "UISubmit", "UICancel");
            Banner("StageSelectBanner", stage, "STAGE SELECT").At(960, 1000);
            Kit.Label("SelectingPlayer", Kit.UI("SelectingPlayerBack", stage, typeof(Image)), "");
            Kit.UI("LeftArrow", stage, typeof(Image)).At(600, 540);
            Kit.UI("RightArrow", stage, typeof(Image)).At(1320, 540);
            // Starts as fully transparent white.
            Kit.UI("ImageFlash", canvas, typeof(Image)).GetComponent<Image>().color = new Color(1, 1, 1, 0);

            Kit.UI("Fader", canvas, typeof(Image), typeof(CanvasGroup)).GetComponent<CanvasGroup>().alpha = 0;

            // All children are built before SetActive(false) at the end, so the whole mapper
            // subtree starts inactive. Show skips objects that are not activeInHierarchy, so none
            // of it is printed until it opens.
            GameObject mapperObject = Kit.Obj("ControlMapper", null, typeof(ControlMapper));
            ControlMapper mapper = mapperObject.GetComponent<ControlMapper>();
            GameObject mapperCanvas = Kit.UI("Canvas", mapperObject, typeof(Canvas));
            Kit.Label("Header", mapperCanvas, "CONTROLS");
            Kit.UI("Button Prompt Container_Horizontal", mapperCanvas);
            // The lambda reads mapper when clicked. Closing fires ScreenClosed, which is assigned
            // further down once the manager exists.
            Kit.Button("DoneBtn", mapperCanvas, () => mapper.Close(true));
            mapperObject.SetActive(false);

            // Placed at (760, 540) with both grid offsets set to 200.
            SelectScreenManager manager = Kit.Set(Kit.Obj("SelectScreenManager", null, typeof(SelectScreenManager)).At(760, 540).GetComponent<SelectScreenManager>(),
                "controlMapper", mapper, "xOffset", 200, "yOffset", 200);
            // This must follow the manager's creation just above, since the delegate is the
            // manager's own method.
            mapper.ScreenClosed = manager.CloseRemapMenu;

            GameObject prompt = Kit.UI("Return Prompt", canvas);
            Kit.Label("Question", prompt, "Return to the title screen?");
            Kit.Label("CancelerPlayer", Kit.UI("CancelerBack", prompt, typeof(Image)), "");
            // Clicking YesBtn goes through the select manager's LoadLevel with the scene name
            // "Title".
            Kit.Button("YesBtn", prompt, () => manager.LoadLevel("Title"));
            Prompt("Prompt", Kit.UI("ReturnPromptContainer", prompt), 0, "No", "UICancel");
        }

        private static void Portrait(string name, GameObject canvas, float x)
        {
            // The root at y 540 carries SelectPortraitScript. Under it go the portrait image, the
            // name label and a Stats holder with one row per entry of Stats.
            GameObject portrait = Kit.UI(name, canvas, typeof(SelectPortraitScript)).At(x, 540);
            Kit.UI("Portrait", portrait, typeof(Image));
            Kit.Label("Name", portrait, "");
            GameObject stats = Kit.UI("Stats", portrait);
            foreach (string stat in Stats)
            {
                GameObject row = Kit.UI(stat + "Row", stats);
                Kit.Label("Label", row, "");
                GameObject bar = Kit.UI("Bar", row);
                Kit.Label("Level", bar, "");
                // The image that carries StatBarScript takes the stat's name, for example
                // "SpikePower", under the row "SpikePowerRow".
                Kit.UI(stat, bar, typeof(Image), typeof(StatBarScript));
            }
        }

        private static GameObject Banner(string name, GameObject parent, string text)
        {
            GameObject banner = Kit.UI(name, parent, typeof(BannerScript));
            // The banner starts 200 units above its position and uses direction (100, 0, 0), with
            // one input string holding the given text.
            Kit.Set(banner.GetComponent<BannerScript>(), "inputStrings", new[] { text }, "startPosOffset", new Vector3(0, 200, 0),
                "direction", new Vector3(100, 0, 0), "textSize", 40, "textAlignment", TextAnchor.MiddleCenter, "textColor", Color.white);
            return banner;
        }

        private static void Controls(string name, GameObject canvas, int player)
        {
            // The group starts at alpha 0. Show's Visible drops any text under a CanvasGroup with
            // alpha 0 or less, so these prompts are not printed until the alpha rises.
            GameObject controls = Kit.UI(name, canvas, typeof(CanvasGroup));
            controls.GetComponent<CanvasGroup>().alpha = 0;
            Prompt("Prompt", controls, player, "Pick / Back / Controls", "UISubmit", "UICancel", "ControlMapper");
        }

        // A button prompt: a glyph image per action and a Label with the prompt's text.
        private static void Prompt(string name, GameObject parent, int player, string text, params string[] actions)
        {
            GameObject prompt = Kit.UI(name, parent, typeof(ButtonPromptScript));
            // Each action gets an Image child named after it, so the children's names match the
            // prompts array set below one for one.
            foreach (string action in actions) Kit.UI(action, prompt, typeof(Image));
            Kit.UI("Label", prompt, typeof(TMP_Text));
            // The prompt's text is a fixed string such as "Pick / Back / Controls".
            Kit.Set(prompt.GetComponent<ButtonPromptScript>(), "playerID", player, "customTextKey", text, "prompts", actions, "textColor", Color.white);
        }
    }
}
