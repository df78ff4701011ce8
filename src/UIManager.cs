/*
 * Switches the game's UI panels and starts scene changes from button handlers. The static instance
 * is set in Awake, so Instance() returns null before then and the most recently awakened manager
 * after. BackToHome loads build index 0 at once, while Restart goes through SceneLoader and its
 * loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{



    public ScoreText HP;
    public ScoreText Score;
    public ScoreText Food;
    public ScoreText Coin;

    public Text Info;
    public Text InfoEffect;
    public Image InfoImage;

    public GameObject UIPanel;
    public GameObject TutorialPanel;
    public GameObject BottomPanel;
    public GameObject ExitGamePanel;
    public GameObject GameOverPanel;



	private static UIManager _instance;

	public static UIManager Instance()
	{
		return _instance;
	}

    void Awake()
    {
        _instance = this;
    }


    /// <summary>
    /// Leaves ExitGamePanel and GameOverPanel as they are.
    /// </summary>
    public void HideAll()
    {
        UIPanel.gameObject.SetActive(false);
        TutorialPanel.gameObject.SetActive(false);
        BottomPanel.gameObject.SetActive(false);
    }

    public void BackToHome()
    {
        Application.LoadLevel(0);
    }


    public void HideTutorial()
    {
        TutorialPanel.gameObject.SetActive(false);
        BottomPanel.gameObject.SetActive(true);
    }

    public void ShowTutorial()
    {
        TutorialPanel.gameObject.SetActive(true);
        BottomPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only shows the exit confirmation; ReturnToGame closes it again.
    /// </summary>
    public void BackToHomeButton()
    {
        ExitGamePanel.gameObject.SetActive(true);
    }

    public void ReturnToGame()
    {
        ExitGamePanel.gameObject.SetActive(false);
    }

    public void Restart()
    {
        SceneLoader.LoadScene("Scene");
    }


}
