/*
 * Pops up a message that shrinks from five times its size to normal while its CanvasGroup fades
 * in. After despawnTime it fades out over one second and removes itself. Awake applies size and
 * font to a BGText child and to the Text nested in it, and Config writes the same string to both
 * and starts the timing.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class DynamicTextScript : MonoBehaviour
{
    [Header("Config")]
    public int textSize = 72;

    Text textCmp;
    float inSpeed = 0.25f;
    float waitTime;
    public Font font;

    protected virtual void Awake()
    {
        DOTween.Init();

        transform.Find("BGText").GetComponent<Text>().fontSize = textSize;
        textCmp = transform.Find("BGText").Find("Text").GetComponent<Text>();
        textCmp.fontSize = textSize;

        transform.Find("BGText").GetComponent<Text>().font = font;
        textCmp.font = font;
    }

    protected virtual void Start()
    {
        
    }

    protected virtual void Update()
    {
        
    }

    public virtual void Config(string text, float despawnTime)
    {
        transform.Find("BGText").GetComponent<Text>().text = text;
        transform.DOScale(Vector3.one * 5f, 0f);

        waitTime = despawnTime;
        // A despawnTime of zero or less leaves the message up, because neither the fade-out nor
        // the destroy is scheduled.
        if (despawnTime > 0f) Invoke("DestroyObject", despawnTime);

        Sequence s = DOTween.Sequence();

        s.Insert(0f, GetComponent<CanvasGroup>().DOFade(1f, inSpeed));
        s.Insert(0f, transform.DOScale(Vector3.one, inSpeed).OnComplete(FadeOut));

        textCmp.text = text;
    }

    void FadeOut()
    {
        if (waitTime > 0f)
        {
            Sequence s = DOTween.Sequence();

            s.Append(GetComponent<CanvasGroup>().DOFade(0f, 1f));
            s.PrependInterval(waitTime);

            s.Play();
        }
    }

    void DestroyObject()
    {
        // FadeOut's one-second fade starts inSpeed after this wait, so the object goes when it ends
        Destroy(gameObject, inSpeed + 1f);
    }
}
