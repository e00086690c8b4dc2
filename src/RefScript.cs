/*
 * Animates a referee's hands to point at the scoring side. Awake keeps a static reference to the
 * instance and each hand's starting rotation. StartRotHand runs a coroutine on that instance that
 * turns one hand to zero rotation and fades it in, waits, then returns it to its stored rotation
 * and fades it out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RefScript : MonoBehaviour
{
    Transform leftHand, rightHand;
    Vector3 leftHandInitRot, rightHandInitRot;

    static RefScript instance;

    void Awake()
    {
        DOTween.Init();
        instance = this;
        leftHand = transform.Find("RefLeftHand");
        rightHand = transform.Find("RefRightHand");

        leftHandInitRot = leftHand.localRotation.eulerAngles;
        rightHandInitRot = rightHand.localRotation.eulerAngles;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Static so callers need no reference, but it works only after Awake has set instance.
    /// </summary>
    public static void StartRotHand(int playerToScoreFor)
    {
        // 0 is a left hand, 1 is a right handed point
        instance.StartCoroutine(RotHand(playerToScoreFor));
    }

    static IEnumerator RotHand(int playerToScoreFor)
    {
        Sequence fwdSequence = DOTween.Sequence();
        Sequence backSequence = DOTween.Sequence();

        // Values other than 0 or 1 leave both sequences empty, so no hand moves.
        switch (playerToScoreFor)
        {
            case 0:
                fwdSequence.Append(instance.leftHand.DOLocalRotate(Vector3.zero, 1, RotateMode.Fast));
                // Inserting at time 0 makes the fade run alongside the one-second rotation instead
                // of after it.
                fwdSequence.Insert(0, instance.leftHand.GetComponent<SpriteRenderer>().DOFade(1, 1));
                break;
            case 1:
                fwdSequence.Append(instance.rightHand.DOLocalRotate(Vector3.zero, 1, RotateMode.Fast));
                fwdSequence.Insert(0, instance.rightHand.GetComponent<SpriteRenderer>().DOFade(1, 1));
                break;
        }
        fwdSequence.Play();

        // Counted from the start, so the hand holds at zero rotation for about one second before
        // turning back over one more second.
        yield return new WaitForSeconds(2f);

        switch (playerToScoreFor)
        {
            case 0:
                backSequence.Append(instance.leftHand.DOLocalRotate(instance.leftHandInitRot, 1, RotateMode.Fast));
                backSequence.Insert(0, instance.leftHand.GetComponent<SpriteRenderer>().DOFade(0, 1));
                break;
            case 1:
                backSequence.Append(instance.rightHand.DOLocalRotate(instance.rightHandInitRot, 1, RotateMode.Fast));
                backSequence.Insert(0 , instance.rightHand.GetComponent<SpriteRenderer>().DOFade(0, 1));
                break;
        }
        backSequence.Play();
    }
}
