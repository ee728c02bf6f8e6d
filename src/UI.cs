using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens: title, the game screen with its slots and HP slider, pause, the continue dialog and
/// the result. The scene wires each button to PushButton.Push, then to a handler here.
/// </summary>
public class UI : MonoBehaviour
{
    public static UI ui;

    public Text meterText;
    public Text scoreText;
    public Text resultText;
    public Text coinText;
    public Button startButton;
    public Button gameBackButton;
    public Button pauseButton;
    public Text startText;
    public Slider hpSlider;
    public Button[] itemSlots;
    public Image[] slotImages;

    public GameObject titlePanel;
    public GameObject gamePanel;
    public GameObject pausePanel;
    public GameObject continuePanel;
    public GameObject resultPanel;
    public Image bgmImage;
    public Image seImage;

    void Awake()
    {
        ui = this;
    }

    void Start()
    {
        ShowSound();
    }

    void ShowSound()
    {
        bgmImage.sprite = User.user.bgm ? Assets.assets.bgmOnButton : Assets.assets.bgmOffButton;
        seImage.sprite = User.user.se ? Assets.assets.seOnButton : Assets.assets.seOffButton;
    }

    public void ToggleBGM()
    {
        User.user.bgm = !User.user.bgm;
        ShowSound();
        SaveLoad.Save();
    }

    public void ToggleSE()
    {
        User.user.se = !User.user.se;
        ShowSound();
        SaveLoad.Save();
    }

    public void Play()
    {
        titlePanel.SetActive(false);
        gamePanel.SetActive(true);
        Game.game.Play();
    }

    public void StartGame()
    {
        startButton.gameObject.SetActive(false);
        gameBackButton.gameObject.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        startText.GetComponent<BlinkText>().FadeOut();
        BGM.bgm.Play();
        Game.game.Unpause();
    }

    // Back to the title, from the game screen before the start or from the result.
    public void Back()
    {
        resultPanel.SetActive(false);
        gamePanel.SetActive(false);
        titlePanel.SetActive(true);
    }

    public void Pause()
    {
        Game.game.Pause();
        pausePanel.SetActive(true);
    }

    public void Resume()
    {
        pausePanel.SetActive(false);
        Game.game.Unpause();
    }

    // The touch area (a GraphicCast) reports a finger going down on it and lifting.
    public void TouchDown()
    {
        Game.game.touching = true;
    }

    public void TouchUp()
    {
        Game.game.touching = false;
    }

    // A round continues once; a second down ends it.
    public void AskContinue()
    {
        if (Game.game.continued)
        {
            Game.game.GameOver();
        }
        else
        {
            continuePanel.SetActive(true);
        }
    }

    public void Continue()
    {
        continuePanel.SetActive(false);
        Game.game.Continue();
    }

    public void GiveUp()
    {
        continuePanel.SetActive(false);
        Game.game.GameOver();
    }

    public void GameOverCoin(int from, int to)
    {
        resultPanel.SetActive(true);
        StartCoroutine(CountCoin(from, to));
    }

    // Counts up over a second.
    IEnumerator CountCoin(int from, int to)
    {
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            coinText.text = (from + (int)((to - from) * t)).ToString();
            yield return null;
        }
        coinText.text = to.ToString();
    }

    public void Retry()
    {
        resultPanel.SetActive(false);
        Play();
    }

    public void MoveHpSlider(Vector3 position)
    {
        hpSlider.transform.position = position;
    }
}
