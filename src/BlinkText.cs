/*
 * Shows a Text and pulses its alpha between 1 and 0.2 every 0.8 seconds until FadeOut stops the
 * loop, fades it to 0 and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BlinkText : MonoBehaviour
{
    
    public Text text;

    Tweener tweener;

    public void BlinkStart()
    {
        gameObject.SetActive (true);

        Color color = text.color;
        color.a = 1;
        text.color = color;
        tweener = text.DOFade(0.2f, 0.8f).SetLoops(-1, LoopType.Yoyo);
    }

    public void FadeOut()
    {
        // tweener is assigned only in BlinkStart, so BlinkStart must have run first.
        tweener.Kill (false);
        text.DOFade (0, 0.5f).OnComplete (() => {
            gameObject.SetActive(false);
        });
    }

}
