/*
 * Fades a serve line's help text in and out. Awake finds the Arrow child and the CanvasGroup under
 * its Canvas child. It sets id 0 when the object's name contains "P1", and 1 otherwise. Activate
 * and Deactivate tween the group's alpha to 1 or 0 over 0.25 s.
 */
using UnityEngine;
using DG.Tweening;

public class ServeLineScript : MonoBehaviour {

    public int ID {
        get { return id; }
    }

    private int id;
    private SpriteRenderer arrowSpriteRen;
    private GameObject textBox;
    

    // Use this for initialization
    void Awake () {
        DOTween.Init();
        arrowSpriteRen = transform.Find("Arrow").GetComponent<SpriteRenderer>();
        // Needs an Arrow child holding a Canvas with a CanvasGroup below it, or this lookup
        // throws.
        textBox = arrowSpriteRen.transform.Find("Canvas").GetComponentInChildren<CanvasGroup>().gameObject;
        if(name.Contains("P1")) { id = 0; } else { id = 1; }
    }
	
    /// <summary>
    /// Make the help text appear.
    /// </summary>
    public void Activate() {
        textBox.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
    }

    /// <summary>
    /// Makes the help text disappear.
    /// </summary>
    public void Deactivate() {
        textBox.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
    }
} // END ServeLineScript //
