/*
 * Writes LEVEL and the number into the text, wrapped in a red rich-text tag when best is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelText : MonoBehaviour
{
    public Text text;

    public void SetLevel(int level, bool best)
    {
        if (best)
        {
            text.text = "<color=red>LEVEL " + level + "</color>";
        }
        else
        {
            text.text = "LEVEL " + level;
        }
    }
}
