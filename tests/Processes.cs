/*
 * Runs the game host and the analytics server as child dotnet processes and reads their output for
 * end-to-end tests. HostSession writes each command to the host's stdin and treats the reply, up
 * to the next blank line, as one screen. A background callback gathers stderr under a lock, and
 * helpers parse the current screen for HUD values, the character position and the board.
 * AnalyticsServer reserves a loopback port, starts the server on it, blocks until it reports
 * listening and keeps each event line it prints. Test parallelization is off for the whole
 * assembly, so these sessions run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as a player runs it: the host started with a data folder of its own, typed commands
/// in, printed screens out, the game's log (stderr) kept.
/// </summary>
public sealed class HostSession : IDisposable
{
    public readonly string DataPath;
    public string Screen;
    /// <summary>
    /// Screens read so far, counting the one the constructor reads; Log waits until the log holds
    /// this many markers.
    /// </summary>
    private int screens;
    private readonly Process process;
    private readonly StringBuilder log = new StringBuilder();

    public HostSession(int seed, string prefs = null, string endpoint = null, string dataPath = null)
    {
        // A fresh temp folder per session unless the caller passes one, so a later session can
        // start on the data an earlier one left.
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("hexagon").FullName;
        if (prefs != null)
        {
            // Pref matches keys only at line starts, so the space-separated pairs are written one
            // per line; "a=1 b=2" becomes two lines.
            File.WriteAllText(Path.Combine(DataPath, "playerprefs.txt"), prefs.Replace(' ', '\n') + "\n");
        }
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.ArgumentList.Add("--seed");
        info.ArgumentList.Add(seed.ToString());
        info.Environment["PERSISTENT_DATA_PATH"] = DataPath;
        // Port 9 is closed here: without a server every event fails and stays buffered.
        info.Environment["ANALYTICS_ENDPOINT"] = endpoint ?? "http://127.0.0.1:9/";
        process = Process.Start(info);
        // The handler runs on a thread-pool thread, hence the lock; it is attached before
        // BeginErrorReadLine so no line is missed.
        process.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
        process.BeginErrorReadLine();
        // The host prints a screen on start, and reading it here keeps each later Send paired with
        // exactly one reply.
        Screen = ReadScreen();
    }

    /// <summary>
    /// The log up to the last screen shown (the host marks each in it).
    /// </summary>
    public string Log
    {
        get
        {
            // Stderr arrives asynchronously and can trail stdout, so this polls up to 100 times at
            // 50 ms (about 5 s), then returns whatever has come.
            for (int i = 0; i < 100 && Regex.Matches(RawLog, @"\[screen shown\]").Count < screens; i++)
            {
                Thread.Sleep(50);
            }
            return RawLog;
        }
    }

    private string RawLog
    {
        get { lock (log) return log.ToString(); }
    }

    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        return Screen = ReadScreen();
    }

    private string ReadScreen()
    {
        screens++;
        StringBuilder screen = new StringBuilder();
        string line;
        // A screen ends at the first empty line or at end of output; a host that has exited yields
        // an empty string.
        while ((line = process.StandardOutput.ReadLine()) != null && line.Length > 0)
        {
            screen.AppendLine(line);
        }
        return screen.ToString();
    }

    public string Line(string prefix)
    {
        // Gives null when no line has the prefix; Trim also drops a trailing \r left by splitting
        // on \n.
        return Screen.Split('\n').FirstOrDefault(l => l.StartsWith(prefix))?.Trim();
    }

    public int Hud(string name)
    {
        // Takes the integer after the name, so "Gold -3" in the HUD line gives -3; a missing name
        // leaves the group empty and int.Parse throws.
        return int.Parse(Regex.Match(Line("HUD:"), name + " (-?\\d+)").Groups[1].Value);
    }

    public (int x, int y) Character
    {
        get
        {
            Match at = Regex.Match(Screen, @"character at \((\d+),(\d+)\)");
            return (int.Parse(at.Groups[1].Value), int.Parse(at.Groups[2].Value));
        }
    }

    /// <summary>
    /// The printed board, cell by cell.
    /// </summary>
    public Dictionary<(int x, int y), string> Board()
    {
        string[] lines = Screen.Split('\n');
        // Layout: a "Board around" line, then a line of column x values after one leading token,
        // then rows that each start with their y.
        int top = Array.FindIndex(lines, l => l.StartsWith("Board around"));
        int[] xs = lines[top + 1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(int.Parse).ToArray();
        Dictionary<(int, int), string> cells = new Dictionary<(int, int), string>();
        // Reads exactly 11 rows, top+2 through top+12.
        for (int row = top + 2; row < top + 13; row++)
        {
            string[] parts = lines[row].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i < parts.Length; i++)
            {
                // Example: with xs = [3,4] and row "5 a b", (3,5) maps to "a" and (4,5) to "b".
                cells[(xs[i - 1], int.Parse(parts[0]))] = parts[i];
            }
        }
        return cells;
    }

    public static (int, int)[] Neighbours((int x, int y) c)
    {
        // Offset columns: even x reaches diagonally to y-1, odd x to y+1; (2,5) gets (1,4) and
        // (3,4), (3,5) gets (2,6) and (4,6).
        int dy = c.x % 2 == 0 ? -1 : 1;
        return new[] { (c.x - 1, c.y), (c.x + 1, c.y), (c.x, c.y - 1), (c.x, c.y + 1), (c.x - 1, c.y + dy), (c.x + 1, c.y + dy) };
    }

    public int Pref(string key)
    {
        Match value = Regex.Match(File.ReadAllText(Path.Combine(DataPath, "playerprefs.txt")), "^" + key + "=(-?\\d+)", RegexOptions.Multiline);
        // A missing key reads as 0.
        return value.Success ? int.Parse(value.Groups[1].Value) : 0;
    }

    /// <summary>
    /// Types quit (end of input does the same) and waits for the run to end.
    /// </summary>
    public void Quit()
    {
        process.StandardInput.WriteLine("quit");
        // Closing stdin ends input, and draining stdout keeps the host from blocking on a full
        // pipe before it exits; the wait is capped at 20 s.
        process.StandardInput.Close();
        process.StandardOutput.ReadToEnd();
        process.WaitForExit(20000);
    }

    public void Dispose()
    {
        // Kills a host still running, then waits with no limit.
        if (!process.HasExited)
        {
            process.Kill();
        }
        process.WaitForExit();
    }
}

/// <summary>
/// The analytics server stand-in, started on a free port; the events it printed are kept.
/// </summary>
public sealed class AnalyticsServer : IDisposable
{
    public readonly string Endpoint;
    private readonly Process process;
    private readonly List<string> events = new List<string>();

    public AnalyticsServer()
    {
        // Port 0 lets the OS pick a free port, which is released again before the server binds it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Endpoint = "http://127.0.0.1:" + port + "/";
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "AnalyticsServer.dll"));
        info.ArgumentList.Add(port.ToString());
        process = Process.Start(info);
        ManualResetEventSlim listening = new ManualResetEventSlim();
        process.OutputDataReceived += (sender, e) =>
        {
            // Only lines starting with "event " are kept, in arrival order.
            if (e.Data != null && e.Data.StartsWith("event "))
            {
                lock (events) events.Add(e.Data);
            }
            else if (e.Data != null && e.Data.StartsWith("analytics server listening"))
            {
                listening.Set();
            }
        };
        process.BeginOutputReadLine();
        // Fails construction unless the server prints its listening line within 20 s.
        Assert.True(listening.Wait(20000));
    }

    public string[] Events
    {
        get { lock (events) return events.ToArray(); }
    }

    /// <summary>
    /// The events printed so far, once at least count of them have come (or 10 s have passed).
    /// </summary>
    public string[] WaitFor(int count)
    {
        // Polls up to 100 times at 100 ms.
        for (int i = 0; i < 100 && Events.Length < count; i++)
        {
            Thread.Sleep(100);
        }
        return Events;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
