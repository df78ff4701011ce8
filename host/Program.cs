// The host: plays Unity's part for the game. It sets the player settings, loads scene 0, runs the
// frames, takes the player's input as typed commands (one a line) and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 17: Upper bound on frames for one RunUntilIdle call: 60 * 60 = 3600 frames.
/// </summary>
public static class Program
{
    private const int FrameCap = 60 * 60;
    /// <summary>
    /// Cells shown on each side of the character: a radius of 5 gives 11 columns (cx-5 to cx+5) and
    /// 11 rows.
    /// </summary>
    private const int BoardRadius = 5;
    /// <summary>
    /// Map letters for the non-enemy types; Cell handles Enemy1 to Enemy4 before it looks here, so
    /// every type that reaches this lookup has an entry.
    /// </summary>
    private static readonly Dictionary<HexagonType, string> Letters = new Dictionary<HexagonType, string> {
        { HexagonType.Red, "R" }, { HexagonType.Yellow, "Y" }, { HexagonType.Blue, "B" },
        { HexagonType.Obstacle, "#" }, { HexagonType.White, "@" } };

    public static int Main(string[] args)
    {
        // The argument after --seed is parsed as an invariant-culture integer to seed Unity's
        // random state, so a run can be repeated.
        int seedIndex = Array.IndexOf(args, "--seed");
        if (seedIndex >= 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[seedIndex + 1], CultureInfo.InvariantCulture));
        }
        Application.productName = "HexagonBoard";
        Application.version = "1.0.0";
        Application.identifier = "com.example.hexagonboard";
        Screen.width = 1080;
        Screen.height = 1920;
        // Scenes must be registered before LoadLevel(0), since build index 0 is only known once
        // MainMenu is registered.
        Scenes.Register();

        Application.LoadLevel(0);
        // The first screen is printed only after the opening scene has settled.
        RunUntilIdle();
        Show();

        string line;
        // Reads one command a line until end of input; blank lines and lines starting with # are
        // skipped without an echo or a screen.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // The echo comes before the command runs, so any output it prints follows its own line
            // in the transcript.
            Console.WriteLine("> " + line);
            // quit leaves before Run and Show, so no screen follows it.
            if (line == "quit")
            {
                break;
            }
            // A failing command only prints its message and the loop goes on; the screen is still
            // shown, but Run's settling frames are skipped if it threw before them.
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            Show();
        }

        // Reached on quit and at end of input alike.
        EngineLoop.SendApplicationQuit();
        Console.WriteLine("quit");
        return 0;
    }

    /// <summary>
    /// Prints the screen, and marks in the log where it was shown.
    /// </summary>
    private static void Show()
    {
        Console.WriteLine(Screenshot());
        Console.Error.WriteLine("[screen shown]");
    }

    private static void Run(string command)
    {
        // The trimmed line is non-empty here, so words[0] always exists.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "click":
                // Matches the GameObject's name exactly; these are the names listed under Buttons
                // on the screen.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == words[1]);
                if (button == null)
                {
                    throw new ArgumentException("no button " + words[1] + " on the screen");
                }
                // Calls the listeners directly; no pointer event is simulated.
                button.onClick.Invoke();
                break;
            case "drag":
                Drag(words.Skip(1).ToArray());
                break;
            case "wait":
                // Seconds become whole frames by Time.deltaTime, truncated: with a deltaTime of
                // 0.02, "wait 1" gives 50 frames and "wait 0.05" gives 2.
                int frames = (int)(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime);
                for (int i = 0; i < frames; i++)
                {
                    Frame();
                }
                break;
            case "pause":
                EngineLoop.SendApplicationPause(true);
                break;
            case "resume":
                EngineLoop.SendApplicationPause(false);
                break;
            // Does nothing itself; the settling frames below still run, and Main prints the
            // screen.
            case "show":
                break;
            default:
                throw new ArgumentException("unknown command " + words[0] + " (click NAME, drag x,y x,y ..., wait SECONDS, pause, resume, show, quit)");
        }
        // Every known command ends by letting tweens, loading and coroutines finish.
        RunUntilIdle();
    }

    /// <summary>
    /// Presses on the first hexagon, moves over the rest a frame each, and releases.
    /// </summary>
    private static void Drag(string[] cells)
    {
        // Cells are given as x,y and index the board as [x][y], the same layout Cell uses.
        Board board = Game.Instance().getBoard();
        foreach (string cell in cells)
        {
            string[] xy = cell.Split(',');
            HexagonComponent hexagon = board.getHexagonObjects()[int.Parse(xy[0])][int.Parse(xy[1])];
            // The pointer is put on the hexagon's screen point and the button is held down; the
            // first cell is where the press begins.
            Input.mousePosition = Camera.main.WorldToScreenPoint(hexagon.transform.position);
            Input.SetMouseButton(0, true);
            Frame();
            Frame();
        }
        // The selection is read while the button is still down, before the release ends the drag.
        Console.WriteLine("Before release: " + InfoLine() + "; " + Selection(board));
        Input.SetMouseButton(0, false);
        Frame();
    }

    private static void Frame()
    {
        EngineLoop.Tick();
        // While network requests are pending, each frame sleeps 2 ms so wall-clock time passes for
        // them.
        if (EngineLoop.PendingRequests > 0)
        {
            Thread.Sleep(2);
        }
    }

    /// <summary>
    /// Runs frames until nothing is tweening, loading, waiting in a coroutine or on the network.
    /// </summary>
    private static void RunUntilIdle()
    {
        // Stops at whichever comes first: 3600 frames, 20 seconds of wall time, or no tween, load
        // or coroutine left; frames < 2 forces at least two frames even when idle.
        Stopwatch clock = Stopwatch.StartNew();
        int frames = 0;
        do
        {
            Frame();
            frames++;
        }
        while (frames < FrameCap && clock.ElapsedMilliseconds < 20000
            && (LeanTween.isTweening() || EngineLoop.IsLoading || EngineLoop.PendingCoroutines > 0 || frames < 2));
    }

    private static string Screenshot()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("=== " + SceneManager.ActiveSceneName + " ===");
        UIManager ui = UIManager.Instance();
        // The HUD, info, panels and finger appear only in the game scene with a UIManager present.
        if (SceneManager.ActiveSceneName == "Scene" && ui != null)
        {
            screen.AppendLine("HUD: HP " + Text(ui.HP) + "  Food " + Text(ui.Food) + "  Score " + Text(ui.Score) + "  Coin " + Text(ui.Coin));
            if (ui.Info.gameObject.activeInHierarchy)
            {
                screen.AppendLine("Info: " + InfoLine());
            }
            // Names of the five panels that are active in the hierarchy, always in this fixed
            // order.
            string[] panels = new[] { ui.UIPanel, ui.TutorialPanel, ui.BottomPanel, ui.ExitGamePanel, ui.GameOverPanel }
                .Where(p => p.activeInHierarchy).Select(p => p.name).ToArray();
            screen.AppendLine("Panels: " + string.Join(", ", panels));
            TutorialEngine tutorial = UnityEngine.Object.FindObjectsOfType<TutorialEngine>().FirstOrDefault();
            screen.AppendLine("Finger: " + (tutorial != null && tutorial.finger.activeInHierarchy ? "shown" : "hidden"));
        }
        // Popups and buttons are listed in every scene.
        foreach (PopupData popup in UnityEngine.Object.FindObjectsOfType<PopupData>())
        {
            screen.AppendLine("Popup: " + popup.Content.GetComponentInChildren<Text>().text);
        }
        screen.AppendLine("Buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name)));
        // The board map needs a Game and its board.
        if (SceneManager.ActiveSceneName == "Scene" && Game.Instance() != null && Game.Instance().getBoard() != null)
        {
            screen.Append(BoardView(Game.Instance().getBoard()));
        }
        return screen.ToString();
    }

    /// <summary>
    /// What a drag shows on the board: the highlighted hexagons, the lines between them and the
    /// hexagons shaded as out of reach.
    /// </summary>
    private static string Selection(Board board)
    {
        List<string> highlighted = new List<string>();
        int shaded = 0;
        foreach (List<HexagonComponent> column in board.getHexagonObjects())
        {
            foreach (HexagonComponent cell in column)
            {
                Hexagon hexagon = cell.getHexagon();
                // Cells without a hexagon, or whose object is inactive, count neither as
                // highlighted nor as shaded.
                if (hexagon == null || !cell.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Child 1 is the Highlight child, by the order in which Scenes builds the hexagon
                // prefabs.
                if (hexagon.transform.GetChild(1).gameObject.activeSelf)
                {
                    highlighted.Add("(" + cell.getPosition().x + "," + cell.getPosition().y + ")");
                }
                // A sprite alpha below 1 counts as shaded.
                if (hexagon.GetComponent<SpriteRenderer>().color.a < 1f)
                {
                    shaded++;
                }
            }
        }
        // Counts drawn lines by "Line(Clone)", the name Unity gives instances of the Line prefab.
        int lines = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.gameObject.name == "Line(Clone)");
        return "highlighted " + string.Join(" ", highlighted) + "; " + lines + " lines; " + shaded + " shaded";
    }

    private static string Text(ScoreText counter)
    {
        // Counter puts this Text on the same object as the ScoreText.
        return counter.GetComponent<Text>().text;
    }

    private static string InfoLine()
    {
        UIManager ui = UIManager.Instance();
        // Info and InfoEffect are joined and then trimmed as one line.
        return (ui.Info.text + ui.InfoEffect.text).Trim();
    }

    /// <summary>
    /// The 11x11 cells around the character: x across, y rows with the highest on top.
    /// </summary>
    private static string BoardView(Board board)
    {
        // The view is centred on the character's cell.
        Vector2 at = board.getController().getCharHexagon().getPosition();
        int cx = (int)at.x;
        int cy = (int)at.y;
        StringBuilder view = new StringBuilder();
        view.AppendLine("Board around the character at (" + cx + "," + cy + "):");
        view.Append("  y\\x");
        for (int x = cx - BoardRadius; x <= cx + BoardRadius; x++)
        {
            view.Append(x.ToString().PadLeft(6));
        }
        view.AppendLine();
        // Rows run from the highest y down: a character at (3,7) gives columns -2 to 8 and rows 12
        // down to 2.
        for (int y = cy + BoardRadius; y >= cy - BoardRadius; y--)
        {
            view.Append(y.ToString().PadLeft(4));
            for (int x = cx - BoardRadius; x <= cx + BoardRadius; x++)
            {
                view.Append(Cell(board, x, y).PadLeft(6));
            }
            view.AppendLine();
        }
        view.AppendLine("R red, Y yellow, B blue, # obstacle, @ character, E2:7 enemy of kind 2 with 7 HP, . empty, ~ out of view");
        view.AppendLine("Neighbours of (x,y): (x-1,y) (x+1,y) (x,y-1) (x,y+1), and (x-1,y-1) (x+1,y-1) when x is even, (x-1,y+1) (x+1,y+1) when x is odd");
        return view.ToString();
    }

    private static string Cell(Board board, int x, int y)
    {
        // Cells off the board give an empty string, which pads to a blank column.
        if (x < 0 || y < 0 || x >= board.rowSize || y >= board.columnSize)
        {
            return "";
        }
        HexagonComponent cell = board.getHexagonObjects()[x][y];
        if (!cell.gameObject.activeInHierarchy)
        {
            return "~";
        }
        Hexagon hexagon = cell.getHexagon();
        if (hexagon == null)
        {
            return ".";
        }
        HexagonType type = hexagon.getType();
        // Enemy1 is value 4, so (int)type - 3 numbers the kinds 1 to 4: Enemy2 with "7" on its HP
        // child (child 0) prints as E2:7.
        if (type >= HexagonType.Enemy1 && type <= HexagonType.Enemy4)
        {
            return "E" + ((int)type - 3) + ":" + hexagon.transform.GetChild(0).GetComponent<TextMesh>().text;
        }
        return Letters[type];
    }
}
