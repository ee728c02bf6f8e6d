using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A text that rises and fades at a point, then deactivates so that Pool reuses it.
/// </summary>
public class PopupText : MonoBehaviour
{
    public Text text;

    public void Popup(Vector3 position, string message)
    {
        transform.position = position;
        text.text = message;

        Color color = text.color;
        color.a = 1;
        text.color = color;
        text.DOFade(0, 1f).OnComplete(() => gameObject.SetActive(false));
    }

    void Update()
    {
        transform.Translate(Vector3.up * Time.deltaTime);
    }
}
