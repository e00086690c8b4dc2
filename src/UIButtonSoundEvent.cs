/*
 * Plays menu sounds for pointer and navigation events on a UI element. Hovering or selecting plays
 * the cursor sound, pressing or submitting plays the select sound, and cancel plays its own sound.
 * Deselecting is silent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LorreNex.FinalSpike;

public class UIButtonSoundEvent : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData ped)
    {
        AudioManager.instance.PlaySFX("CursorMove");
    }

    public void OnPointerDown(PointerEventData ped)
    {
        AudioManager.instance.PlaySFX("CharaSelect");
    }

    public void OnSelect(BaseEventData bed)
    {
        AudioManager.instance.PlaySFX("CursorMove");
    }

    public void OnDeselect(BaseEventData bed)
    {
    }

    public void OnSubmit(BaseEventData bed)
    {
        AudioManager.instance.PlaySFX("CharaSelect");
    }

    public void OnCancel(BaseEventData bed)
    {
        AudioManager.instance.PlaySFX("UICancel");
    }
}
