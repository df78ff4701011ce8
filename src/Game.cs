/*
 * Scene-level singleton that holds the prefabs and animators other classes spawn, builds the board
 * and sends analytics events. Awake stores the instance before Start runs StartGame, so
 * Game.Instance() returns null until this Awake has run. StartGame creates a child object, places
 * it from the camera's aspect and size, and adds and initialises a Board; Restart tears that board
 * down and repeats the same steps. It also keeps the count of enemies killed, which the player's
 * attacks raise.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.AudioService;
using UnityEngine;

public class Game : MonoBehaviour
{
    private static Game _instance;
    public GameObject[] HexagonPrefabs;
    public Animator[] Animations;
    public GameObject floatingText;
    public GameObject arrow;
    public GameObject line;
    public GameObject indicator;
    
    public TutorialEngine engine;
    
    private Board board;
    private int enemyCount;
    
    public static Game Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        Application.targetFrameRate = 60;
    }

    void Start()
    {
        StartGame();
    }

    public Board getBoard()
    {
        return board;
    }

    public void increaseEnemyCount()
    {
        enemyCount++;
    }

    public int getEnemyCount()
    {
        return enemyCount;
    }

    public void StartGame()
    {
        UIManager.Instance().UIPanel.gameObject.SetActive(true);
        GameObject boardObj = new GameObject();
        boardObj.transform.parent = this.gameObject.transform;

        // The vertical offset shrinks as the aspect widens: aspect 0.5 with orthographic size 5
        // gives ratio 1 and local y -2.5 + 0.1 = -2.4, while aspect 1 gives ratio 2 and y -1.25 +
        // 0.1 = -1.15.
        float ratio = Camera.main.aspect * 2;
        
        boardObj.transform.localPosition = new Vector3(0f,
            -Camera.main.orthographicSize / 2 * (1 / ratio)+0.1f, 0f);
        boardObj.name = "Board";
        boardObj.layer = 8;
        board = boardObj.AddComponent<Board>();
        board.Init();
    }
    
    public void Restart()
    {
        // Destroy is deferred to the end of the frame, so the old board still exists while
        // StartGame builds the new one in this same call.
        Destroy(board.gameObject);
        UIManager.Instance().TutorialPanel.gameObject.SetActive(false);
        StartGame();
    }

    /// <summary>
    /// Every value is turned into a string because TrackEvent takes a string-to-string map;
    /// gameStatus is sent under the "type" key.
    /// </summary>
    public void sendEvent(string gameStatus,int duration,int enemyKilled,int distance,int coin,int score)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            { "type", gameStatus },
            { "duration", duration.ToString() },
            { "enemyKilled", enemyKilled.ToString() },
            { "distance", distance.ToString() },
            { "coin", coin.ToString() },
            { "score", score.ToString() }
        };
        Locator.GetAnalytics().TrackEvent("game", parameters);
    }

    /// <summary>
    /// Static, so callers such as MainMenu need no Game instance; it is sent under the same "game"
    /// name with type "opened".
    /// </summary>
    public static void sendChestEvent()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"type","opened"}
        };
        Locator.GetAnalytics().TrackEvent("game",parameters);
    }
    


    private void OnThemeChange()
    {
    }

    private void OnApplicationQuit()
    {
    }

    private void OnApplicationPause(bool pauseState)
    {
    }

    private void SaveInProgress()
    {
    }

    private void InitStart()
    {
    }

    private void LoadSaved()
    {
    }

    private void OnUiEnableChange(Dictionary<string, object> parameters)
    {
    }

    public void InitUi(bool hasSave)
    {
    }

    private void Destroy()
    {
    }

    private void OnPlayClicked(Dictionary<string, object> parameters)
    {
    }

    private void EndGame(bool back = false, bool gameOver = false)
    {
    }

    private bool IsCurrentlyInGameMode()
    {
        return board != null;
    }

    private void OnUserEndGame(Dictionary<string, object> obj)
    {
    }
}
