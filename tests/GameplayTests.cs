/*
 * Plays the game end to end through HostSession, giving it text commands such as click Play or
 * drag x,y x,y and checking the printed screen, the HUD, the board, the log and the saved prefs.
 * Game starts a session with the tutorial marked done and clicks Play, so most tests begin on the
 * board of seed 5. Each case opens its own session, so moves in one never affect another; some set
 * prefs to add bonuses or coins, and some pass an AnalyticsServer endpoint to check the analytics
 * events the game sends. Walk and the game-over loop pick moves from the board the host prints
 * rather than from fixed paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The game, played through the host as a player would. Seed 5 gives a known board: around the
/// character at (50,50), blue (49,49) (49,48) (49,47) lead to an enemy of kind 1 at (50,47), yellow
/// (49,50) (48,50) to one of kind 3 at (47,49), red (51,49) (52,49) (53,48) to two tiles from an
/// enemy of kind 2 at (55,48).
/// </summary>
public class GameplayTests
{
    /// <summary>
    /// Saved pref marking the tutorial done; the tutorial test passes null instead and ends with
    /// TUTORIAL at 1.
    /// </summary>
    private const string NoTutorial = "TUTORIAL=1";

    private static HostSession Game(string prefs = NoTutorial, string endpoint = null, int seed = 5)
    {
        HostSession game = new HostSession(seed, prefs, endpoint);
        game.Send("click Play");
        return game;
    }

    private static int[] EnemyDamages(HostSession game)
    {
        // Every enemy hit logged so far in the session, in order, so Last is the latest hit and
        // Sum is all damage taken.
        return Regex.Matches(game.Log, @"Enemy damage: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
    }

    [Fact]
    public void Launch_ShowsTheMenuAndStartsTheServices()
    {
        using (HostSession game = new HostSession(5))
        {
            // Before Play, the launch shows the menu and has already started the services and the
            // lobby music.
            Assert.Contains("=== MainMenu ===", game.Screen);
            Assert.Equal("Buttons: Play, Chest", game.Line("Buttons:"));
            Assert.Contains("[FB] Init", game.Log);
            Assert.Contains("[Adjust] Start", game.Log);
            Assert.Contains("play lobby_music (loop)", game.Log);
        }
    }

    [Fact]
    public void Play_GoesThroughTheLoadingScreenToTheBoard()
    {
        using (AnalyticsServer server = new AnalyticsServer())
        using (HostSession game = Game(endpoint: server.Endpoint))
        {
            Assert.Contains("=== Scene ===", game.Screen);
            // A new game starts at HP 40, food 15 and no score or coins; the tests below count
            // from these.
            Assert.Equal("HUD: HP 40  Food 15  Score 0  Coin 0", game.Line("HUD:"));
            Dictionary<(int, int), string> board = game.Board();
            Assert.Equal((50, 50), game.Character);
            Assert.Equal("R", board[(50, 49)]);
            Assert.Equal("R", board[(50, 48)]);
            Assert.StartsWith("E1:", board[(50, 47)]);

            // Parsed with the invariant culture so a decimal point reads the same on any machine;
            // the board must load at least one second after the loading screen.
            float loading = float.Parse(Regex.Match(game.Log, @"LoadingScreen loaded at ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
            float scene = float.Parse(Regex.Match(game.Log, @"Scene loaded at ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.True(scene - loading >= 1f);
            // Lobby music stops before game music starts.
            Assert.True(game.Log.IndexOf("stop lobby_music") < game.Log.IndexOf("play game_music (loop)"));
            // Clicking Play sends a game start event within the first three lines.
            Assert.Contains(server.WaitFor(3), e => e.Contains("\"type\":\"start\""));
        }
    }

    [Fact]
    public void Tutorial_PanelInTheFirstGameOnly_FingerUntilTheFirstDrag()
    {
        using (HostSession game = Game(prefs: null))
        {
            // Without the TUTORIAL pref the tutorial panel shows and the finger hint is on.
            Assert.Equal("Panels: UIPanel, TutorialPanel", game.Line("Panels:"));
            Assert.Equal("Finger: shown", game.Line("Finger:"));
            game.Send("click Ok");
            Assert.Equal("Panels: UIPanel, BottomPanel", game.Line("Panels:"));
            game.Send("drag 50,50 50,49");
            Assert.Equal("Finger: hidden", game.Line("Finger:"));
            // Retry keeps the tutorial panel away but brings the finger back, and the pref now
            // records the tutorial as done.
            game.Send("click Retry");
            Assert.Equal("Panels: UIPanel, BottomPanel", game.Line("Panels:"));
            Assert.Equal("Finger: shown", game.Line("Finger:"));
            Assert.Equal(1, game.Pref("TUTORIAL"));
        }
    }

    [Fact]
    public void Drag_HighlightsThePathAndTellsWhatItDoes()
    {
        using (HostSession game = Game())
        {
            game.Send("drag 50,50 49,49 49,48");
            // The screen keeps a snapshot from before release: the blue path heals 0 HP at full
            // health, its three cells joined by two lines, with at least one cell shaded.
            Assert.Matches(@"Before release: Move and heal for 0HP; highlighted \(49,48\) \(49,49\) \(50,50\); 2 lines; [1-9]\d* shaded", game.Screen);
            Assert.Equal((49, 48), game.Character);
        }
    }

    [Fact]
    public void SelectionRules_NeighboursOfOneColourNoObstacleNoRevisitAndDragBack()
    {
        (string drag, int x, int y, int food)[] cases =
        {
            ("50,50 50,48", 50, 50, 15),                // not a neighbour: nothing selected
            ("50,50 50,49 49,49", 50, 49, 14),          // red, then blue is refused
            ("50,50 50,51 50,52 51,52", 50, 52, 14),    // blue, then an obstacle is refused
            ("50,50 51,49 52,49 52,50 51,49", 52, 50, 14), // back onto an earlier tile is refused
            ("50,50 51,49 52,49 51,49", 51, 49, 14),    // back onto the one before undoes the last
        };
        // Each case gets a fresh game; food stays at 15 when nothing moves and drops to 14 after
        // one move.
        foreach ((string drag, int x, int y, int food) in cases)
        {
            using (HostSession game = Game())
            {
                game.Send("drag " + drag);
                Assert.Equal((x, y), game.Character);
                Assert.Equal(food, game.Hud("Food"));
            }
        }
    }

    [Fact]
    public void Move_FollowsThePathRefillsAndSpendsFood()
    {
        using (HostSession game = Game())
        {
            game.Send("drag 50,50 50,49 50,48");
            Dictionary<(int, int), string> board = game.Board();
            Assert.Equal((50, 48), game.Character);
            // Cells left behind are refilled: neither the start nor the passed cell is empty or
            // the character, and no cell shows ~.
            Assert.DoesNotContain(board[(50, 50)], new[] { ".", "@" });
            Assert.DoesNotContain(board[(50, 49)], new[] { ".", "@" });
            Assert.DoesNotContain(board.Values, cell => cell == "~");
            Assert.Equal(14, game.Hud("Food"));
            Assert.Contains("play walking_sound", game.Log);
        }
        // Down to the board's low edge, where the focus area still shows every cell around the character.
        using (HostSession game = Game(NoTutorial + " HEAL_BONUS=40 RANGE_ATTACK_BONUS=20"))
        {
            // Bonuses keep the walk alive against enemies; it stops once y is below 10 or after 60
            // turns, and the test then requires y below 10.
            for (int turn = 0; turn < 60 && game.Character.y >= 10; turn++)
            {
                game.Send("drag " + string.Join(" ", Walk(game).Select(c => c.x + "," + c.y)));
            }
            Assert.True(game.Character.y < 10);
            Assert.DoesNotContain(game.Board().Values, cell => cell == "~");
        }
    }

    /// <summary>
    /// The next drag of a walk down the board: along yellow onto an enemy when it can, else along
    /// one colour to the lowest cell away from enemies, and to blue when HP is low.
    /// </summary>
    private static List<(int x, int y)> Walk(HostSession game)
    {
        Dictionary<(int, int), string> board = game.Board();
        // Under 20 HP the walk favours ending on blue, since other colours then get 40 added to
        // their score.
        bool hurt = game.Hud("HP") < 20;
        (int, int) bestScore = (int.MaxValue, 0);
        List<(int x, int y)> best = null;
        // A cell off the board counts as empty, never an enemy; kind narrows the check, for
        // example to E2.
        bool Enemy((int, int) cell, string kind = "E") => board.GetValueOrDefault(cell, "").StartsWith(kind);
        void Consider((int, int) score, List<(int x, int y)> path)
        {
            // Scores compare as tuples: the lower first value wins, then the second, which is
            // minus the path length, so of equal first values the longer path wins; a tie with the
            // best keeps the earlier path.
            if (score.CompareTo(bestScore) < 0)
            {
                bestScore = score;
                // Copied because path is the list Extend keeps changing as it backtracks.
                best = path.ToList();
            }
        }
        void Extend(List<(int x, int y)> path, string colour)
        {
            (int x, int y) end = path[^1];
            (int, int)[] near = HostSession.Neighbours(end);
            // The character's own cell alone is no move, so only paths of two or more cells are
            // scored.
            if (path.Count > 1)
            {
                // danger counts enemies next to the end plus kind 2 enemies one ring further out,
                // the ones that reach two tiles.
                int danger = near.Count(n => Enemy(n)) + near.SelectMany(HostSession.Neighbours).Except(near).Count(n => Enemy(n, "E2"));
                // A red end at y 40 with one adjacent enemy while hurt scores 6 + 40 + 40 = 86; a
                // blue end at y 45 with no danger scores 45 and is picked over it.
                Consider((danger * 6 + end.y + (hurt && colour != "B" ? 40 : 0), -path.Count), path);
            }
            // Paths stop at 10 cells and never revisit one.
            foreach ((int, int) next in near.Where(n => path.Count < 10 && !path.Contains(n)))
            {
                // An enemy after a yellow run of at least one tile is an attack and scores -1000,
                // ahead of any plain move.
                if (colour == "Y" && Enemy(next) && path.Count >= 2)
                {
                    Consider((-1000, 0), path.Append(next).ToList());
                }
                else if (board.GetValueOrDefault(next) == colour)
                {
                    // Add, search further, remove again, so one list serves the whole depth-first
                    // search.
                    path.Add(next);
                    Extend(path, colour);
                    path.RemoveAt(path.Count - 1);
                }
            }
        }
        // Each colour is searched from the character's cell; red goes first, so it keeps ties.
        foreach (string colour in new[] { "R", "Y", "B" })
        {
            Extend(new List<(int x, int y)> { game.Character }, colour);
        }
        return best;
    }

    [Fact]
    public void RangedAttack_AlongYellowDamagesTheEnemy()
    {
        using (HostSession game = Game())
        {
            game.Send("drag 50,50 49,50 48,50 47,49");
            // Two yellow tiles then the enemy make a ranged attack of 2 damage that leaves the
            // character in place.
            Assert.StartsWith("Before release: Attack for 2 DMG", game.Line("Before release:"));
            Assert.Equal("E3:9", game.Board()[(47, 49)]);
            Assert.Equal((50, 50), game.Character);
            Assert.Contains("play arrow_hit", game.Log);
        }
    }

    [Fact]
    public void Kill_WithTheRangeBonusGivesScoreAndLoot()
    {
        using (HostSession game = Game(NoTutorial + " RANGE_ATTACK_BONUS=20 COIN_COUNT=3"))
        {
            game.Send("drag 50,50 49,50 48,50 47,49");
            // With RANGE_ATTACK_BONUS 20 the attack deals 2 + 20 = 22, the enemy dies and a red or
            // yellow tile takes its cell.
            Assert.StartsWith("Before release: Attack for 22 DMG", game.Line("Before release:"));
            Assert.Contains(game.Board()[(47, 49)], new[] { "R", "Y" });
            Assert.Equal(10, game.Hud("Score"));
            int coins = game.Hud("Coin");
            // Loot gives 5 to 10 coins, added to the 3 already saved in COIN_COUNT.
            Assert.InRange(coins, 5, 10);
            Assert.Equal(3 + coins, game.Pref("COIN_COUNT"));
            // Food is 14 after the move's cost plus 3 to 6 from the loot.
            Assert.InRange(game.Hud("Food"), 14 + 3, 14 + 6);
            Assert.Contains("play loot_added", game.Log);
        }
    }

    [Fact]
    public void Heal_AlongBlueIsCappedAndCannotReachAnEnemy()
    {
        using (HostSession game = Game(NoTutorial + " HEAL_BONUS=10"))
        {
            // The first drag ends two tiles from the kind 2 enemy, whose hit leaves HP at 36.
            game.Send("drag 50,50 51,49 52,49 53,48");
            Assert.Equal(36, game.Hud("HP"));
            // The blue run cannot step onto the enemy at (55,48): only two cells are highlighted,
            // and the heal is 4 HP, what brings 36 back to the 40 cap.
            game.Send("drag 53,48 54,48 55,48");
            Assert.StartsWith("Before release: Move and heal for 4HP; highlighted (53,48) (54,48);", game.Line("Before release:"));
            Assert.Equal((54, 48), game.Character);
            // Ending next to the enemy, the character is hit after healing to 40.
            Assert.Equal(40 - EnemyDamages(game).Last(), game.Hud("HP"));
        }
    }

    [Fact]
    public void EnemyTurn_AdjacentEnemiesAndRangeTwoEnemiesTwoTilesAwayAttack()
    {
        using (HostSession game = Game())
        {
            // Next to a kind 1 enemy; a kind 3 enemy two tiles away reaches only one.
            game.Send("drag 50,50 49,49 49,48 49,47");
            Assert.Single(EnemyDamages(game));
            Assert.Equal(40 - EnemyDamages(game)[0], game.Hud("HP"));
        }
        using (HostSession game = Game())
        {
            // Ending two tiles from the kind 2 enemy draws one shot, logged as arrow_shoot.
            game.Send("drag 50,50 51,49 52,49 53,48");
            Assert.Single(EnemyDamages(game));
            Assert.Contains("play arrow_shoot", game.Log);
        }
        using (HostSession game = Game(seed: 26))
        {
            // Two adjacent enemies: the second hits after the turn's HUD update, and the HUD shows it.
            game.Send("drag 50,50 50,49 50,48");
            Assert.Equal(2, EnemyDamages(game).Length);
            Assert.Equal(40 - EnemyDamages(game).Sum(), game.Hud("HP"));
        }
    }

    [Fact]
    public void GameOver_SavesTheGameStopsInputAndRestarts()
    {
        using (AnalyticsServer server = new AnalyticsServer())
        using (HostSession game = Game(NoTutorial + " RANGE_ATTACK_BONUS=20", server.Endpoint))
        {
            // The nearby enemy is killed first, so the saved game has score 10 and one kill.
            game.Send("drag 50,50 49,50 48,50 47,49");
            int coins = game.Hud("Coin");
            bool starved = false;
            // One step a turn until the game-over panel shows, at most 80 turns.
            for (int turn = 0; turn < 80 && !game.Line("Panels:").Contains("GameOverPanel"); turn++)
            {
                int hp = game.Hud("HP");
                int food = game.Hud("Food");
                Dictionary<(int, int), string> board = game.Board();
                (int x, int y) from = game.Character;
                // Away from enemies, and not blue, so that starving shows.
                (int, int) to = HostSession.Neighbours(from).Where(n => new[] { "R", "Y", "B" }.Contains(board.GetValueOrDefault(n)))
                    .OrderBy(n => HostSession.Neighbours(n).SelectMany(HostSession.Neighbours).Count(m => board.GetValueOrDefault(m, "").StartsWith("E")))
                    .ThenBy(n => board[n] == "B").First();
                game.Send("drag " + from.x + "," + from.y + " " + to.Item1 + "," + to.Item2);
                // food is read before the step; stepping at 0 food onto a non-blue cell costs at
                // least 4 HP, more if an enemy also hits.
                if (food == 0 && board[to] != "B")
                {
                    starved = true;
                    Assert.True(game.Hud("HP") <= hp - 4);
                }
            }
            Assert.True(starved);
            Assert.Contains("GameOverPanel", game.Line("Panels:"));
            Assert.True(game.Hud("HP") <= 0);
            Assert.Equal(10, game.Pref("LAST_GAME_SCORE"));
            Assert.Equal(10, game.Pref("HIGHSCORE"));
            Assert.Equal(1, game.Pref("LAST_GAME_ENEMIES_KILLED"));
            Assert.Equal(coins, game.Pref("LAST_GAME_COINS_COLLECTED"));
            Assert.True(game.Pref("LAST_GAME_DISTANCE_MOVED") > 0);
            Assert.Contains(server.WaitFor(5), e => e.Contains("\"type\":\"gameover\""));

            // After game over a drag must change nothing from the HUD down.
            string before = game.Screen.Substring(game.Screen.IndexOf("HUD:"));
            (int x, int y) at = game.Character;
            (int x, int y) next = HostSession.Neighbours(at).First(n => new[] { "R", "Y", "B" }.Contains(game.Board().GetValueOrDefault(n)));
            game.Send("drag " + at.x + "," + at.y + " " + next.x + "," + next.y);
            Assert.Equal(before, game.Screen.Substring(game.Screen.IndexOf("HUD:")));

            // Restart goes back through the loading screen, a second load in the log, to a fresh
            // HUD.
            game.Send("click Restart");
            Assert.Equal(2, Regex.Matches(game.Log, "LoadingScreen loaded").Count);
            Assert.Equal("HUD: HP 40  Food 15  Score 0  Coin 0", game.Line("HUD:"));
        }
    }

    [Fact]
    public void Buttons_ExitNoYesAndRetry()
    {
        using (HostSession game = Game())
        {
            // Exit adds the confirm panel and No removes it.
            game.Send("click Exit");
            Assert.Equal("Panels: UIPanel, BottomPanel, ExitGamePanel", game.Line("Panels:"));
            game.Send("click No");
            Assert.Equal("Panels: UIPanel, BottomPanel", game.Line("Panels:"));
            game.Send("drag 50,50 50,49");
            // Retry after a move restores the start HUD and the character's cell.
            game.Send("click Retry");
            Assert.Equal("HUD: HP 40  Food 15  Score 0  Coin 0", game.Line("HUD:"));
            Assert.Equal((50, 50), game.Character);
            game.Send("click Exit");
            // Yes leaves for the menu and stops the game music.
            game.Send("click Yes");
            Assert.Contains("=== MainMenu ===", game.Screen);
            Assert.Contains("stop game_music", game.Log);
        }
    }

    [Fact]
    public void Chest_OpensFor500CoinsOnly()
    {
        using (AnalyticsServer server = new AnalyticsServer())
        using (HostSession game = new HostSession(5, "COIN_COUNT=520", server.Endpoint))
        {
            // With 520 coins opening costs 500, leaving 20, and one bonus pref goes to 1.
            game.Send("click Chest");
            string bonus = Regex.Match(game.Screen, @"Popup: \+1 (Melee Attack|Range Attack|Heal) Bonus").Groups[1].Value;
            Assert.Equal(20, game.Pref("COIN_COUNT"));
            // The pref name comes from the popup text: Range Attack becomes RANGE plus
            // _ATTACK_BONUS, so RANGE_ATTACK_BONUS, while Heal becomes HEAL_BONUS.
            Assert.Equal(1, game.Pref(bonus.Replace(" Attack", "").ToUpperInvariant() + (bonus == "Heal" ? "_BONUS" : "_ATTACK_BONUS")));
            // Opening the chest sends an opened event within the first three lines.
            Assert.Contains(server.WaitFor(3), e => e.Contains("\"type\":\"opened\""));
            game.Send("click Close");
            Assert.DoesNotContain("Popup:", game.Screen);
        }
        using (HostSession game = new HostSession(5, "COIN_COUNT=499"))
        {
            game.Send("click Chest");
            // With 499 the chest refuses and the coins are untouched.
            Assert.Equal("Popup: You need 500 coin to open chest!", game.Line("Popup:"));
            Assert.Equal(499, game.Pref("COIN_COUNT"));
        }
    }
}
