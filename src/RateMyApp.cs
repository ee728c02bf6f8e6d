using UnityEngine;

/// <summary>
/// Asks the player to rate the game: rate opens the store page and stops asking, later only closes,
/// never stops asking.
/// </summary>
public class RateMyApp : MonoBehaviour
{
    public static RateMyApp rateMyApp;

    public GameObject dialog;
    public string storeUrl;

    void Awake()
    {
        rateMyApp = this;
    }

    public void RateDialog()
    {
        dialog.SetActive(true);
    }

    public void Rate()
    {
        Application.OpenURL(storeUrl);
        Never();
    }

    public void Later()
    {
        dialog.SetActive(false);
    }

    public void Never()
    {
        User.user.offerRate = false;
        SaveLoad.Save();
        dialog.SetActive(false);
    }
}
