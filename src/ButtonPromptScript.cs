/*
 * Shows on-screen input prompts for one Rewired player. For each action name in prompts, it finds
 * the element bound on the player's first joystick, or on the keyboard when no joystick is
 * assigned. It puts the matching sprite into the glyph slot with the same index, which is either a
 * child UI Image or a child SpriteRenderer. Awake gathers the slots and the keyboard sprite table,
 * Start finds the Label text and then either hides everything or fills the glyphs, and
 * ReloadGlyphs and ChangePrompts repeat the lookup later. Label text may contain <~Action~>
 * markers that become TextMeshPro sprite tags, and showing or hiding fades either a CanvasGroup or
 * each piece, tracked by promptIsShowing.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using TMPro;
using System.Text;
using System.Text.RegularExpressions;
using Rewired;
using DG.Tweening;

public class ButtonPromptScript : MonoBehaviour
{
    [Header("Setup")]
    public int playerID;
    /// <summary>
    /// When non-empty, SetPromptText shows this string instead of the prompt's action name, and it
    /// still goes through the &lt;~...~&gt; marker substitution.
    /// </summary>
    public string customTextKey;
    public string localizationKey;
    public bool hideOnAwake;
    public bool hideTextOnAwake;
    /// <summary>
    /// Read only when buttonsOnly is false: entry i picks which pole of the binding for prompts[i]
    /// is shown, so it needs at least as many entries as prompts.
    /// </summary>
    public Pole[] axisContributionsToCheck;
    public Color textColor;

    Controller activeController;
    /// <summary>
    /// Rewired action names where entry i drives glyph slot i, so there must be at least as many
    /// child slots as entries; null or empty entries are skipped.
    /// </summary>
    public string[] prompts;
    List<Image> buttonImgs_UnityUI;
    List<SpriteRenderer> buttonImgs_SpriteRenderer;
    int glyphCount;
    TMP_Text buttonLabel_TextMeshPro;
    /// <summary>
    /// Keyboard sprites keyed by sprite name, which has to equal the bound KeyCode's ToString(),
    /// e.g. a sprite named Space for the space key.
    /// </summary>
    Dictionary<string, Sprite> kbImages;

    public const float PROMPT_DEFAULT_TOGGLE_TIME = 0.25f;

    /// <summary>
    /// Starts true, so the first TogglePrompt (as Start does with hideOnAwake) fades to 0;
    /// ShowPrompt, HidePrompt and TogglePrompt keep it in step.
    /// </summary>
    bool promptIsShowing = true;

    public bool buttonsOnly = true;
    /// <summary>
    /// Read-only inverse of buttonsOnly; assignments have no effect.
    /// </summary>
    public bool useAxisCont
    {
        get
        {
            return !buttonsOnly;
        }

        set { }
    }

    void Awake()
    {
        // Get the glyphs container objects
        buttonImgs_UnityUI = new List<Image>();
        buttonImgs_SpriteRenderer = new List<SpriteRenderer>();
        // Images win: if any child Image exists, the SpriteRenderer list is set to null, and the
        // other branch nulls the Image list, so later code tests for null to know which kind of
        // slot to write; with neither kind, both lists stay empty and non-null.
        if (GetComponentsInChildren<Image>().Length > 0)
        {
            foreach(Image img in GetComponentsInChildren<Image>())
            {
                // GetComponentsInChildren also returns this object's own component, so any
                // component on a GameObject with this object's name is left out.
                if ((img.name != name))
                {
                    buttonImgs_UnityUI.Add(img);
                    glyphCount += 1;
                }
            }
            buttonImgs_SpriteRenderer = null;
        } else if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
        {
            foreach (SpriteRenderer img in GetComponentsInChildren<SpriteRenderer>())
            {
                if ((img.name != name))
                {
                    buttonImgs_SpriteRenderer.Add(img);
                    glyphCount += 1;
                }
            }
            buttonImgs_UnityUI = null;
        }

        // Get the keyboard image mappings
        kbImages = new Dictionary<string, Sprite>();
        // Loads every sprite under Resources/Images/UI/Buttons/KB; Dictionary.Add throws if two
        // sprites share a name.
        Sprite[] spriteArray = Resources.LoadAll<Sprite>("Images/UI/Buttons/KB/");
        foreach (Sprite sprite in spriteArray)
        {
            kbImages.Add(sprite.name, sprite);
        }
        Debug.Log(kbImages.Count);
    }

    public void Start()
    {
        // Requires a direct child named Label that carries a TMP_Text; everything that writes the
        // label checks it for null because it is only found here.
        buttonLabel_TextMeshPro = transform.Find("Label").GetComponent<TMP_Text>();
        buttonLabel_TextMeshPro.color = textColor;

        // With hideOnAwake, a zero-length toggle hides everything at once, because promptIsShowing
        // starts true; the glyphs are then not filled until ReloadGlyphs or ChangePrompts runs.
        if (hideOnAwake) TogglePrompt(0f);
        else ShowAllGlyphs();

        if (hideTextOnAwake) buttonLabel_TextMeshPro.alpha = 0f;
    }

    private void ShowAllGlyphs()
    {
        // playerID indexes ReInput.players.Players directly, so it must be a valid position in
        // that list.
        Player player = ReInput.players.Players[playerID];

        // Determine what controller the current player is using
        if (player.controllers.joystickCount > 0) activeController = player.controllers.Joysticks[0];
        else activeController = player.controllers.Keyboard;

        // If for whatever reason no controllers are bound to this player, stop here
        if (activeController != null)
        {
            // And grab the glyphs!
            for (int i = 0; i < prompts.Length; i++)
            {
                // Names with no matching Rewired action are skipped, and that slot keeps whatever
                // sprite it had.
                if (!string.IsNullOrEmpty(prompts[i]))
                {
                    var action = ReInput.mapping.GetAction(prompts[i]);
                    if (action != null)
                    {
                        ValidateAction(player, activeController, action, i);
                    }
                }
            }

            return;
        }
    }

    void ValidateAction(Player p, Controller controller, InputAction action, int index)
    {
        // Joystick bindings get glyphs from ControllerButtons by hardware GUID and element;
        // keyboard bindings use the kbImages sprite named after the KeyCode; any other controller
        // type changes nothing.
        switch (controller.type)
        {
            // Controller
            case ControllerType.Joystick:
                // Button mode takes the first element map bound to the action on this controller,
                // and it leaves both slot and label untouched when there is no map or no glyph for
                // it.
                if (buttonsOnly)
                {
                    if (p == null || controller == null || action == null) return;

                    ActionElementMap elementMap = p.controllers.maps.GetFirstElementMapWithAction(controller, action.id, false);
                    if (elementMap == null) return;

                    var button = ControllerButtons.GetButton(((Joystick)controller).hardwareTypeGuid, elementMap.elementIdentifierId, elementMap.axisRange);
                    if (button == null) return;

                    SetJoystickGlyph(index, button);
                    SetPromptText(index);
                } else
                {
                    // Axis mode scans button maps and then axis maps, keeping the first match of
                    // each for the wanted pole, so an axis match overrides a button match; with no
                    // match, the slot's sprite is set to null.
                    Sprite button = null;
                    foreach(var elementMap in p.controllers.maps.ButtonMapsWithAction(controller.type, prompts[index], false))
                    {
                        // axisContributionsToCheck[index] throws when the pole array is shorter
                        // than prompts.
                        if (elementMap.axisContribution == axisContributionsToCheck[index])
                        {
                            button = ControllerButtons.GetButton(((Joystick)controller).hardwareTypeGuid, elementMap.elementIdentifierId, elementMap.axisRange);
                            break;
                        }
                    }
                    foreach (var elementMap in p.controllers.maps.AxisMapsWithAction(controller.type, prompts[index], false))
                    {
                        if (elementMap.axisContribution == axisContributionsToCheck[index])
                        {
                            button = ControllerButtons.GetButton(((Joystick)controller).hardwareTypeGuid, elementMap.elementIdentifierId, elementMap.axisRange);
                            break;
                        }
                    }

                    SetJoystickGlyph(index, button);
                    SetPromptText(index);
                }
                break;

            // Keyboard
            case ControllerType.Keyboard:
                // SetKeyboardGlyph indexes kbImages directly, so every key bound to a prompted
                // action needs a sprite there or a KeyNotFoundException follows.
                if (buttonsOnly)
                {
                    if (p == null || controller == null || action == null) return;

                    ActionElementMap elementMap = p.controllers.maps.GetFirstElementMapWithAction(controller, action.id, false);
                    if (elementMap != null)
                    {
                        SetKeyboardGlyph(index, elementMap);
                        SetPromptText(index);
                    }
                    else return;
                } else
                {
                    // Runs the same button-then-axis scan as the joystick branch, but the result
                    // is a key name; an unmatched or unknown key only logs and leaves the slot's
                    // sprite as it was.
                    string keyCodeString = string.Empty;
                    foreach(var elementMap in p.controllers.maps.ButtonMapsWithAction(ControllerType.Keyboard, prompts[index], false))
                    {
                        if (elementMap.axisContribution == axisContributionsToCheck[index])
                        {
                            keyCodeString = elementMap.keyCode.ToString();
                            break;
                        }
                    }
                    foreach (var elementMap in p.controllers.maps.AxisMapsWithAction(ControllerType.Keyboard, prompts[index], false))
                    {
                        if (elementMap.axisContribution == axisContributionsToCheck[index])
                        {
                            keyCodeString = elementMap.keyCode.ToString();
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(keyCodeString) && kbImages.ContainsKey(keyCodeString))
                    {
                        // Unlike SetKeyboardGlyph, this path assigns the sprite without resizing
                        // the Image to native size.
                        if (buttonImgs_UnityUI != null) buttonImgs_UnityUI[index].sprite = kbImages[keyCodeString];
                        else if (buttonImgs_SpriteRenderer != null) buttonImgs_SpriteRenderer[index].sprite = kbImages[keyCodeString];
                    }
                    else if (string.IsNullOrEmpty(keyCodeString) || !kbImages.ContainsKey(keyCodeString))
                    {
                        Debug.Log("Couldn't find key " + keyCodeString + " in dictionary");
                    }

                    // Only this branch skips the label when hideTextOnAwake is set.
                    if (buttonLabel_TextMeshPro != null && !hideTextOnAwake) SetPromptText(index);
                }
                break;
        }
    }

    void SetJoystickGlyph(int index, Sprite newGlyph)
    {
        if (buttonImgs_UnityUI != null)
        {
            buttonImgs_UnityUI[index].sprite = newGlyph;

            // The factor is the parent's x scale when the parent has a Canvas, otherwise this
            // object's own x scale; e.g. a 64x64 native size under a Canvas scaled 0.5 ends at
            // sizeDelta 32x32.
            var thisScale = transform.parent == null ? transform.localScale.x :
                !transform.parent.GetComponent<Canvas>() ? transform.localScale.x : transform.parent.localScale.x;
            // SetNativeSize overwrites sizeDelta, so it has to run before the multiply; swapped,
            // the scaling would be lost.
            buttonImgs_UnityUI[index].SetNativeSize();
            buttonImgs_UnityUI[index].GetComponent<RectTransform>().sizeDelta *= thisScale;
        } else if (buttonImgs_SpriteRenderer != null)
        {
            buttonImgs_SpriteRenderer[index].sprite = newGlyph;
        }
    }

    void SetKeyboardGlyph(int index, ActionElementMap aem)
    {
        if (buttonImgs_UnityUI != null)
        {
            // Same sizing as SetJoystickGlyph, but the sprite comes from kbImages by the bound
            // key's name.
            buttonImgs_UnityUI[index].sprite = kbImages[aem.keyCode.ToString()];

            var thisScale = transform.parent == null ? transform.localScale.x :
                !transform.parent.GetComponent<Canvas>() ? transform.localScale.x : transform.parent.localScale.x;
            buttonImgs_UnityUI[index].SetNativeSize();
            buttonImgs_UnityUI[index].GetComponent<RectTransform>().sizeDelta *= thisScale;
        } else if (buttonImgs_SpriteRenderer != null)
        {
            buttonImgs_SpriteRenderer[index].sprite = kbImages[aem.keyCode.ToString()];
            
        }
    }

    void SetPromptText(int index)
    {
        string txtToSet = "Oof";
        if (buttonLabel_TextMeshPro != null)
        {
            // The label is shared by all slots, and each call overwrites it, so with several
            // prompts the text of the last index that reaches here is what stays shown.
            if (string.IsNullOrEmpty(customTextKey)) txtToSet = prompts[index];
            else txtToSet = customTextKey;

            // Parse any button remaps found in text
            string substitutePattern = "<~(.*?)~>";
            StringBuilder formattedText = new StringBuilder(txtToSet);

            // Matches are taken from the text before the markers are rewritten, so Groups[1] is
            // the bare action name between <~ and ~>.
            MatchCollection matches = Regex.Matches(formattedText.ToString(), substitutePattern);
            if (matches.Count != 0)
            {
                // Example: Press <~Jump~> first becomes Press <sprite name="Jump">, then Jump is
                // swapped for the bound glyph's sprite name; Replace acts on the whole string, so
                // every occurrence of that name changes.
                formattedText.Replace("<~", "<sprite name=\"");
                formattedText.Replace("~>", "\">");

                for (int i = 0; i < matches.Count; i++)
                {
                    string matchToReplace = matches[i].Groups[1].Value;
                    InputAction action = ReInput.mapping.GetAction(matchToReplace);
                    if (action == null) continue;
                    // Uses activeController from the last ShowAllGlyphs; markers whose action or
                    // binding is not found keep the action name inside the sprite tag.
                    ActionElementMap aem = ReInput.players.GetPlayer(playerID).controllers.maps.GetFirstElementMapWithAction(activeController, action.id, false);
                    if (aem == null) continue;
                    // Any controller other than this player's keyboard is treated as a Joystick
                    // here.
                    string replacementText = activeController != ReInput.players.GetPlayer(playerID).controllers.Keyboard ?
                        ControllerButtons.GetButton((activeController as Joystick).hardwareTypeGuid, aem.elementIdentifierId, aem.axisRange).name :
                        kbImages[aem.keyCode.ToString()].name;

                    formattedText.Replace(matchToReplace, replacementText);
                }
            }

            txtToSet = formattedText.ToString();
            buttonLabel_TextMeshPro.text = txtToSet;
        }
    }

    /// <summary>
    /// Re-reads the player's current controller and bindings; ControllerManager calls it on every
    /// prompt when a controller connects or is about to disconnect.
    /// </summary>
    public void ReloadGlyphs()
    {
        ShowAllGlyphs();
    }

    public void ChangeLabelText(string newValue)
    {
        if (buttonLabel_TextMeshPro != null) buttonLabel_TextMeshPro.text = newValue;
    }

    /// <summary>
    /// Keeps the current pole array, which must still cover the new length when buttonsOnly is
    /// false.
    /// </summary>
    public void ChangePrompts(string[] newPrompts)
    {
        prompts = newPrompts;
        ShowAllGlyphs();
    }

    public void ChangePrompts(string[] newPrompts, Pole[] newAxes)
    {
        prompts = newPrompts;
        axisContributionsToCheck = newAxes;
        ReloadGlyphs();
    }

    public void ShowPrompt()
    {
        // A CanvasGroup on this object fades everything as a unit; otherwise the label and each
        // slot of whichever list survived Awake fade one by one. SetUpdate(true) runs the tweens
        // on unscaled time, so they still play while Time.timeScale is 0.
        if (!GetComponent<CanvasGroup>())
        {
            if (buttonLabel_TextMeshPro != null) buttonLabel_TextMeshPro.DOFade(1f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
            if (buttonImgs_SpriteRenderer != null)
            {
                foreach (SpriteRenderer img in buttonImgs_SpriteRenderer)
                {
                    img.DOFade(1f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
                }
            } else if (buttonImgs_UnityUI != null)
            {
                foreach (Image img in buttonImgs_UnityUI)
                {
                    img.DOFade(1f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
                }
            }
        } else
        {
            GetComponent<CanvasGroup>().DOFade(1f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
        }
        promptIsShowing = true;
    }

    public void HidePrompt()
    {
        if (!GetComponent<CanvasGroup>())
        {
            if (buttonLabel_TextMeshPro != null) buttonLabel_TextMeshPro.DOFade(0f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
            if (buttonImgs_SpriteRenderer != null)
            {
                foreach (SpriteRenderer img in buttonImgs_SpriteRenderer)
                {
                    img.DOFade(0f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
                }
            }
            else if (buttonImgs_UnityUI != null)
            {
                foreach (Image img in buttonImgs_UnityUI)
                {
                    img.DOFade(0f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
                }
            }
        }
        else
        {
            GetComponent<CanvasGroup>().DOFade(0f, PROMPT_DEFAULT_TOGGLE_TIME).SetUpdate(true);
        }
        promptIsShowing = false;
    }

    public void TogglePrompt(float timeToFade)
    {
        // The target is the opposite of the current state, so showing fades to 0 and hidden fades
        // to 1, and the flag flips at once rather than when the fade ends.
        float fadeValue = promptIsShowing ? 0 : 1;
        if (!GetComponent<CanvasGroup>())
        {
            if (buttonLabel_TextMeshPro != null) buttonLabel_TextMeshPro.DOFade(fadeValue, timeToFade).SetUpdate(true);
            if (buttonImgs_SpriteRenderer != null)
            {
                foreach (SpriteRenderer img in buttonImgs_SpriteRenderer)
                {
                    img.DOFade(fadeValue, timeToFade).SetUpdate(true);
                }
            }
            else if (buttonImgs_UnityUI != null)
            {
                foreach (Image img in buttonImgs_UnityUI)
                {
                    img.DOFade(fadeValue, timeToFade).SetUpdate(true);
                }
            }
        }
        else
        {
            GetComponent<CanvasGroup>().DOFade(fadeValue, timeToFade).SetUpdate(true);
        }
        promptIsShowing = !promptIsShowing;
    }
}
