/*
 * Gives a Button a click sound and a punch-scale animation, then restores its scale to one and
 * re-enables the Button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class PushButton : MonoBehaviour
{
    public bool streamable;
    Button button;

    void Awake()
    {
        button = GetComponent<Button>();
    }

    public void Push()
    {
        if(button.enabled)
        {
            // Without streamable, further pushes are ignored until the tween chain finishes and
            // sets enabled back to true.
            if(!streamable)button.enabled = false;
            SE.se.Play(Assets.assets.buttonSE,1,1);
            transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 8, 1.0f).OnComplete(() =>
                                                                   {
                transform.DOScale(Vector3.one, 0.3f).OnComplete(() => button.enabled = true);
            });
        }
    }
}
