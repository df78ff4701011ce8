/*
 * Turns mouse drags over the hexagon board into game turns. While the button is held, Update
 * passes each hexagon under the pointer to selectHexagon, which grows or backs up a path in
 * selectedHexagons and draws a link for each step. On release, merge hands a path of two or more
 * to Combat, which spends food, walks the character, attacks or heals at the end, and schedules
 * the enemies' replies. These steps run as chained LeanTween callbacks, so selectedHexagons must
 * stay intact until merge clears it 1.1 seconds later. charHexagon marks the character, and
 * FocusArea, setShadow and disableShadow work in boxes around it.
 */
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using System.Collections.Generic;
using UnityEngine;
public class Controller : MonoBehaviour
{
    private Board board;
    /// <summary>
    /// The drawn path. Index 0 is the character's hexagon and the last entry is the newest one.
    /// moveAnimation and Combat address its ends by index, so it is only cleared after their
    /// callbacks have run.
    /// </summary>
    private List<HexagonComponent> selectedHexagons = new List<HexagonComponent>();
    /// <summary>
    /// Holds one link per step of the path, so lines[k] joins selectedHexagons[k] and [k + 1].
    /// deleteLine relies on this to drop the newest link when the path backs up.
    /// </summary>
    private List<GameObject> lines = new List<GameObject>();
    /// <summary>
    /// The hexagon that currently holds the character; moveAnimation moves it along the path one
    /// step at a time.
    /// </summary>
    private HexagonComponent charHexagon;
    private GameObject line;
    private GameObject indicator;
    /// <summary>
    /// Half-width, in grid cells, of the box that setShadow and disableShadow touch; FocusArea
    /// scans twice this distance.
    /// </summary>
    private int focusRange = 5;
        
    private float startTime;
    private float endTime;

    /// <summary>
    /// Total steps the character has walked this game, saved and reported by isGameOver.
    /// </summary>
    public int distanceTravelled;

    private bool touchFlag;
    /// <summary>
    /// Cleared once isGameOver has reported a loss, which stops Update from handling input and
    /// keeps the game-over steps from running twice.
    /// </summary>
    private bool isGamePlayable = true;
	/// <summary>
	/// Records when play started so that isGameOver can report the elapsed time.
	/// </summary>
	void Awake()
	{
		Game.Instance().sendEvent("start", 0, 0, 0, 0, 0);
		startTime = Time.time;
		isGamePlayable = true;
	}
    /// <summary>
    /// Takes the character to be the White hexagon found last in row-then-column scan order,
    /// because the loop does not break. FocusArea, the camera and the indicator all read
    /// charHexagon, so it must be set first.
    /// </summary>
    public void Init(Board b)
    {
        board = b;
        List<List<HexagonComponent>> hexagons = board.getHexagonObjects();

        for (int i = 0; i < hexagons.Count; i++)
        {
            for (int j = 0; j < hexagons[i].Count; j++)
            {
                if (hexagons[i][j].getHexagon() != null && hexagons[i][j].getHexagon().getType() == HexagonType.White)
                {
                    charHexagon = hexagons[i][j];
                }
            }
        }
        FocusArea();

        // Subtracting (0, -0.2, 10) places the camera 0.2 units above and 10 units back on z from
        // the character, the same offset merge uses when it pans after a turn.
        Camera.main.transform.position = getCharHexagon().transform.position - new Vector3(0f, -0.2f, 10f);

        indicator = Instantiate(Game.Instance().indicator, getCharHexagon().transform.position, Quaternion.identity);
    }

    private void Update()
    {
        RaycastHit2D hit;
        // A zero direction makes the raycast a point test at the pointer's world position.
        hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        // Input is ignored while any tween runs, so a new path cannot start while a turn's
        // animations are still playing.
        if (!LeanTween.isTweening() && isGamePlayable)
        {
            
            // Holding the button extends the path; the else branch handles every frame in which
            // the button is up.
            if (Input.GetMouseButton(0))
            {
                touchFlag = true;
                if (hit.collider != null)
                {
                    // This is an exact type comparison, so only a collider whose runtime type is
                    // BoxCollider2D leads to a selection.
                    if (hit.collider.GetType() == typeof(BoxCollider2D))
                    {
                        selectHexagon(hit.transform.gameObject.GetComponent<HexagonComponent>());
                    }
                    if (selectedHexagons.Count > 0)
                    {
                        UIManager.Instance().Info.gameObject.SetActive(true);
                        UIManager.Instance().InfoEffect.gameObject.SetActive(true);
                        UIManager.Instance().InfoImage.gameObject.SetActive(true);

                        if (getTypeOfSelectedHexagons() == HexagonType.White)
                        {
                            // When the newest hexagon differs from the path's White type, the
                            // preview shows a move plus an attack.
                            if (selectedHexagons[selectedHexagons.Count - 1].getHexagon().getType() != HexagonType.White)
                            {
                                UIManager.Instance().Info.text = "Move and attack for ";
                                UIManager.Instance().InfoEffect.text = selectedHexagons.Count + PlayerPrefs.GetInt(PreferencesKeys.MELEE_ATTACK_BONUS.ToString(), 0) + " DMG";
                                UIManager.Instance().InfoImage.sprite = Resources.Load("UI/Sword", typeof(Sprite)) as Sprite;
                            }
                            else
                            {
                                UIManager.Instance().Info.text = "Move";
                                UIManager.Instance().InfoEffect.text = string.Empty;
                                UIManager.Instance().InfoImage.sprite = Resources.Load("transparent", typeof(Sprite)) as Sprite;
                            }
                        }
                        else if (getTypeOfSelectedHexagons() == HexagonType.Yellow)
                        {
                            if (selectedHexagons[selectedHexagons.Count - 1].getHexagon().getType() != HexagonType.Yellow)
                            {
                                UIManager.Instance().Info.text = "Attack for ";
                                // Ranged damage is the path length minus its two end hexagons,
                                // plus the stored bonus. This is the same amount Combat passes to
                                // hitRangeAttack; for example, 5 hexagons with a bonus of 1 show 4
                                // DMG.
                                UIManager.Instance().InfoEffect.text = selectedHexagons.Count - 2 + PlayerPrefs.GetInt(PreferencesKeys.RANGE_ATTACK_BONUS.ToString(), 0) + " DMG";
                                UIManager.Instance().InfoImage.sprite = Resources.Load("UI/Bow", typeof(Sprite)) as Sprite;
                            }
                            else
                            {
                                UIManager.Instance().Info.text = "Move";
                                UIManager.Instance().InfoEffect.text = string.Empty;
                                UIManager.Instance().InfoImage.sprite = Resources.Load("transparent", typeof(Sprite)) as Sprite;
                            }
                        }
                        else if (getTypeOfSelectedHexagons() == HexagonType.Blue)
                        {
                            int hp = 0;
                            // Heal is the path length minus the character's hexagon, plus the
                            // bonus, capped at the HP still missing. For example, HP 8 of 10 with
                            // a 4-hexagon path and no bonus gives 3, which is capped to 2.
                            if ((board.getPlayer().getHp() + (selectedHexagons.Count-1 + PlayerPrefs.GetInt(PreferencesKeys.HEAL_BONUS.ToString(), 0))) > board.getPlayer().getMaxHp())
                            {
                                hp = board.getPlayer().getMaxHp() - board.getPlayer().getHp();
                            }
                            else
                            {
                                hp = (selectedHexagons.Count-1 + PlayerPrefs.GetInt(PreferencesKeys.HEAL_BONUS.ToString(), 0));
                            }

                            UIManager.Instance().Info.text = "Move and heal for ";
                            UIManager.Instance().InfoEffect.text = hp + "HP";
                            UIManager.Instance().InfoImage.sprite = Resources.Load("UI/Heal", typeof(Sprite)) as Sprite;
                        }
                        else
                        {
                            UIManager.Instance().InfoImage.sprite = Resources.Load("transparent", typeof(Sprite)) as Sprite;
                            UIManager.Instance().Info.text = string.Empty;
                            UIManager.Instance().InfoEffect.text = string.Empty;
                        }
                    }

                }
            }
            else
            {
                // merge runs on every frame the button is up. With fewer than two hexagons
                // selected, it only drops the selection and restores the tile colours.
                merge();
                UIManager.Instance().InfoImage.gameObject.SetActive(false);
                UIManager.Instance().Info.gameObject.SetActive(false);
                UIManager.Instance().InfoEffect.gameObject.SetActive(false);
                resetLines();
            }
        }
    }
    /// <summary>
    /// Moves the character one step, from selectedHexagons[i] to [i + 1], then recurses from the
    /// completion callback until step size - 1 has finished. Each step lasts 0.5/size, so the whole
    /// walk takes about 0.5 seconds at any length. For an attack, size is Count - 2, which stops
    /// the walk beside the enemy at the last index; for example, a 4-hexagon path walks 0→1→2 and
    /// strikes index 3.
    /// </summary>
    public void moveAnimation(int i,int size, HexagonType ht,bool isAttack)
    {
        GameObject animationObject = selectedHexagons[i].getHexagon().gameObject;
        if (i == 0)
        {
            AudioProvider.Instance.PlayEffect(Effect.WALKING_SOUND, isLoop: false);
        }
        LeanTween.move(animationObject, selectedHexagons[i+1].getHexagon().gameObject.transform.position, (0.5f/size)).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
            // The destination turns White and becomes the character's cell before the moved sprite
            // is destroyed and the vacated cell is cleared.
            selectedHexagons[i + 1].getHexagon().setType(HexagonType.White);
            selectedHexagons[i + 1].getHexagon().setComponents();
            charHexagon = selectedHexagons[i+1];

            indicator.transform.position = charHexagon.gameObject.transform.position;

            GameObject.DestroyImmediate(animationObject);
            selectedHexagons[i].deleteHexagon();
            // Recursing from inside the callback makes the steps run strictly one after another.
            if (i < size-1)
            {
                moveAnimation(i + 1, size, ht, isAttack);
            }
            else
            {
                // After the final step, FocusArea re-centres the active area on the new position
                // before the end effect is applied. Melee damage is Count - 2 plus the bonus, and
                // distance counts the steps actually walked.
                FocusArea();
                if (isAttack && (ht == HexagonType.White))
                {
                    board.getPlayer().hitMeleeAttack(selectedHexagons.Count-2 + PlayerPrefs.GetInt(PreferencesKeys.MELEE_ATTACK_BONUS.ToString(),0), selectedHexagons[selectedHexagons.Count - 1]);
                    distanceTravelled += (selectedHexagons.Count - 2);
                }
                else if (!isAttack && ht == HexagonType.Blue)
                {
					board.getPlayer().useSpell((selectedHexagons.Count-1 + PlayerPrefs.GetInt(PreferencesKeys.HEAL_BONUS.ToString(),0)), selectedHexagons[selectedHexagons.Count - 1]);
                    distanceTravelled += (selectedHexagons.Count - 1);
                }
                else if (!isAttack)
                {
                    distanceTravelled += (selectedHexagons.Count - 1);
                }

                // Food is read after Combat has already spent this turn's unit. This fires both on
                // the turn food reaches zero and on turns when it was already empty.
                if (board.getPlayer().getFood() <= 0)
                {
					CombatController.ShowAnimation(getCharHexagon().gameObject, 0);
					CombatController.ShowFloatingText(getCharHexagon().gameObject, 4, false, false);
                }
            }
            return;
        });
    }
    /// <summary>
    /// Charges the turn before anything moves: one food if any is left, otherwise 4 HP. It then
    /// picks the action from the newest hexagon and the path type. On a path ending at an enemy, a
    /// White path walks and strikes, while a Yellow path stays put, clears the cells in between and
    /// fires. Any other ending is a plain walk. Enemies reply after one second, by which point the
    /// 0.5-second walk has finished.
    /// </summary>
    public void Combat()
    {
        
        if (board.getPlayer().getFood() > 0) {
            board.getPlayer().setFood(board.getPlayer().getFood() - 1);
        } else {
            board.getPlayer().setHp(board.getPlayer().getHp() - 4);
        }

        // Any type at or above Enemy1 counts as an enemy ending here.
        if (selectedHexagons[selectedHexagons.Count-1].getHexagon().getType() >= HexagonType.Enemy1)
        {
            if (getTypeOfSelectedHexagons() == HexagonType.White)
            {
                moveAnimation(0, selectedHexagons.Count - 2, getTypeOfSelectedHexagons(), true);
            }
            else if (getTypeOfSelectedHexagons() == HexagonType.Yellow)
            {               
                // Indices 1 to Count - 2 are the cells between the character and the target; both
                // ends are kept.
                for (int i = 1; i < (selectedHexagons.Count - 1); i++)
                {
                    GameObject animationObject = selectedHexagons[i].getHexagon().gameObject;
                    Destroy(animationObject);
                    selectedHexagons[i].deleteHexagon();
                }
            
                board.getPlayer().hitRangeAttack(selectedHexagons.Count -2 + PlayerPrefs.GetInt(PreferencesKeys.RANGE_ATTACK_BONUS.ToString(),0), selectedHexagons[selectedHexagons.Count - 1], selectedHexagons[0]);
            }
        }
        else
        {
            moveAnimation(0, selectedHexagons.Count -1, getTypeOfSelectedHexagons(), false);
        }

        LeanTween.delayedCall(1f, () =>
        {
            controlEnemyAttack();
        });

    }
    /// <summary>
    /// Commits a path of two or more hexagons. Combat runs at once, highlights go off after 1
    /// second, and at 1.1 seconds the path is cleared, the camera pans and the HUD is refreshed. At
    /// 1.7 seconds the board is refilled and checked for game over. Clearing waits until
    /// moveAnimation's callbacks, which index selectedHexagons, are done.
    /// </summary>
    public void merge()
    {
        if (selectedHexagons.Count >= 2)
        {
            // The first committed drag completes the drag tutorial and hides its finger.
            if(!board.getTuturialEngine().isDragTutorialCompleted)
            {
                board.getTuturialEngine().HideFinger();
                board.getTuturialEngine().isDragTutorialCompleted = true;
            }
            int size = selectedHexagons.Count;
            for (int i = 0; i < selectedHexagons.Count; i++)
            {
                selectedHexagons[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            resetLines();

            Combat();

            LeanTween.delayedCall(1f, () =>
            {
                setHighlight(false);

                LeanTween.delayedCall(0.1f, () =>
                {
                    selectedHexagons.Clear();
                    LeanTween.move(Camera.main.gameObject, getCharHexagon().transform.position - new Vector3(0f, -0.2f, 10f), 0.5f);
                    UIManager.Instance().HP.Set(board.getPlayer().getHp());
                    UIManager.Instance().Food.Set(board.getPlayer().getFood());
                    UIManager.Instance().Score.Set(board.getPlayer().getScore());
                    UIManager.Instance().Coin.Set(board.getPlayer().getCoin());
                    LeanTween.delayedCall(0.6f, () =>
                    {
                        board.fillHexagons();
                        // isGamePlayable is tested first, so isGameOver's one-time steps run only
                        // for the first loss.
                        if (isGamePlayable && isGameOver())
                        {
                            isGamePlayable = false;
                        }
                    });


                    disableShadow();
                });
            });
            if (touchFlag)
            {
                touchFlag = false;
            }

        }
        else
        {
            // A single hexagon, or none, is dropped without a turn.
            for (int i = 0; i < selectedHexagons.Count; i++)
            {
                selectedHexagons[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            setHighlight(false);
            selectedHexagons.Clear();

            disableShadow();
        }
    }

    /// <summary>
    /// Gathers every adjacent enemy, plus enemies two cells away whose range is 2, and then starts
    /// their attacks one at a time.
    /// </summary>
    public void controlEnemyAttack()
    {
        List<HexagonComponent> enemies = new List<HexagonComponent>();
        HexagonComponent selectedCharHexagon = getCharHexagon();
        List<HexagonComponent> neighbors = selectedCharHexagon.getNeighbors(board);
        for (int i = 0; i < neighbors.Count; i++)
        {
            if (neighbors[i].getHexagon() != null && neighbors[i].getHexagon().getEnemy() != null)
            {
                enemies.Add(neighbors[i]);
            }
        }

        List<HexagonComponent> neighbors2 = selectedCharHexagon.getSecondNeighbors(board);
        for (int i = 0; i < neighbors2.Count; i++)
        {
            if (neighbors2[i].getHexagon() != null && neighbors2[i].getHexagon().getEnemy() != null && neighbors2[i].getHexagon().getEnemy().getRange() == 2)
            {
                enemies.Add(neighbors2[i]);
            }
        }

        attackToPlayer(selectedCharHexagon, enemies, 0);
    }

    /// <summary>
    /// Handles enemy i and schedules enemy i + 1 half a second later, which matches the 0.25-second
    /// lunge plus the 0.25-second return. The lunge goes halfway to the character: an enemy at (2,
    /// 0) with the character at (0, 0) moves to (1, 0) and back.
    /// </summary>
    public void attackToPlayer(HexagonComponent hc, List<HexagonComponent> list, int i)
    {
        if (list.Count - 1 >= i)
        {
            list[i].getHexagon().getEnemy().attackToPlayer(board.getPlayer(), hc, list[i]);

            Vector3 vec = list[i].transform.position;
            Vector3 vec2 = list[i].transform.position + ((hc.transform.position - list[i].transform.position) / 2f);
            LeanTween.move(list[i].gameObject, vec2, 0.25f).setOnComplete(() =>
            {
                LeanTween.move(list[i].gameObject, vec, 0.25f);
            });
            LeanTween.delayedCall(0.5f, () =>
            {
                attackToPlayer(hc, list, i + 1);
            });
        }
        else if (isGamePlayable && isGameOver())
        {
            // The enemy turn ends here; with three or more enemies that is after merge's game-over
            // check, so the check runs again.
            isGamePlayable = false;
        }
    }

    /// <summary>
    /// The first pick must be a White hexagon, which becomes the character. Each later pick must be
    /// a different, neighbouring cell not already in the path. The path may grow only while its
    /// newest cell is not an enemy; once it ends on an enemy, only backing up is allowed. Update
    /// calls this every frame, so hovering over the newest cell again is ignored by the position
    /// check.
    /// </summary>
    public void selectHexagon(HexagonComponent hc)
    {

        if (selectedHexagons.Count == 0)
        {
            if (hc.getHexagon().getType() == HexagonType.White)
            {
                selectedHexagons.Add(hc);
                charHexagon = hc;
            }
        }
        else if (selectedHexagons[selectedHexagons.Count - 1].getHexagon().getType() < HexagonType.Enemy1 || selectedHexagons[selectedHexagons.Count - 1].getHexagon().getType() > HexagonType.Enemy4)
        {
            if (hc.transform.position != selectedHexagons[selectedHexagons.Count - 1].transform.position && hc.isNeighborOf(selectedHexagons[selectedHexagons.Count - 1], board))
            {

                bool flag = true;
                HexagonType typeSelected = getTypeOfSelectedHexagons();
                HexagonType typeTomatch = hc.getHexagon().getType();
                // A typed path only accepts cells of its own type; a White path skips this test.
                if (typeSelected != HexagonType.White && typeTomatch != typeSelected)
                {
                    flag = false;
                }
                // Enemies are refused on a White path and, on other paths, directly after a Blue
                // cell. Otherwise an enemy may end the path even though its type differs.
                if (typeSelected == HexagonType.White && typeTomatch >= HexagonType.Enemy1 && typeTomatch <= HexagonType.Enemy4)
                {
                    flag = false;
                }
                else if (typeTomatch >= HexagonType.Enemy1 && typeTomatch <= HexagonType.Enemy4)
                {
                    if (selectedHexagons[selectedHexagons.Count - 1].getHexagon().getType() == HexagonType.Blue)
                    {
                        flag = false;
                    }
                    else
                    {
                        flag = true;
                    }
                }

                // Obstacles are never accepted, whatever the path type.
                if (typeTomatch == HexagonType.Obstacle)
                {
                    flag = false;
                }

                // Repeated cells are refused by grid position, so the path never crosses itself.
                for (int i = 0; i < selectedHexagons.Count; i++)
                {
                    if (selectedHexagons[i].getPosition() == hc.getPosition())
                    {
                        flag = false;
                    }
                }

                // Moving back onto the second-to-last cell removes the newest cell and its link.
                // Highlights are cleared before the removal so the dropped cell loses its glow,
                // then shadows and highlights are rebuilt for the shorter path.
                if (selectedHexagons.Count >= 2 && hc.transform.position == selectedHexagons[selectedHexagons.Count - 2].transform.position)
                {
                    deleteLine();
                    setHighlight(false);
                    selectedHexagons[selectedHexagons.Count - 1].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    selectedHexagons.RemoveAt(selectedHexagons.Count - 1);
                    flag = false;

                    disableShadow();
                    setShadow();
                    setHighlight(true);
                }
                if (flag == true)
                {
                    selectedHexagons.Add(hc);

                    setShadow();
                    setHighlight(true);
                    // Runs after the Add, so it links the previous cell to the new one.
                    drawLine(selectedHexagons[selectedHexagons.Count - 2], selectedHexagons[selectedHexagons.Count - 1]);
                }
            }
        }
        else
        {
            // Once the path ends on an enemy, backing up is the only change accepted.
            if (selectedHexagons.Count >= 2 && hc.transform.position == selectedHexagons[selectedHexagons.Count - 2].transform.position)
            {
                deleteLine();
                setHighlight(false);
                selectedHexagons[selectedHexagons.Count - 1].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                selectedHexagons.RemoveAt(selectedHexagons.Count - 1);
                setHighlight(true);
            }
        }
    }
    /// <summary>
    /// Returns the type of the first path cell whose type compares below Obstacle. When there is no
    /// such cell, including when the path is empty, it returns White.
    /// </summary>
    public HexagonType getTypeOfSelectedHexagons()
    {
        HexagonType type = HexagonType.White;
        for (int i = 0; i < selectedHexagons.Count; i++)
        {
            if (selectedHexagons[i].getHexagon() != null && selectedHexagons[i].getHexagon().getType() < HexagonType.Obstacle)
            {
                type = selectedHexagons[i].getHexagon().getType();
                break;
            }
        }
        return type;
    }

    public void setHighlight(bool b)
    {
        for (int i = 0; i < selectedHexagons.Count; i++)
        {
            if (selectedHexagons[i].getHexagon() != null)
            {
                selectedHexagons[i].getHexagon().ShowHighlight(b);
            }
        }
    }

    /// <summary>
    /// Hides the indicator and dims, to 40% alpha, the cells in the box around the character whose
    /// type differs from the path's, skipping White cells and enemies. Nothing is dimmed while the
    /// path type is White. The box is clamped to the board and its upper bounds are exclusive: with
    /// the character at x = 2, focusRange 5 and rowSize 20, x runs from 0 to 6.
    /// </summary>
    public void setShadow()
    {
        indicator.gameObject.SetActive(false);
        List<List<HexagonComponent>> hexagons = board.getHexagonObjects();
        int x1 = (int)((charHexagon.getPosition().x - focusRange) < 0 ? 0 : (charHexagon.getPosition().x - focusRange));
        int x2 = (int)((charHexagon.getPosition().x + focusRange) > board.rowSize ? board.rowSize : (charHexagon.getPosition().x + focusRange));

        int y1 = (int)((charHexagon.getPosition().y - focusRange) < 0 ? 0 : (charHexagon.getPosition().y - focusRange));
        int y2 = (int)((charHexagon.getPosition().y + focusRange) > board.columnSize ? board.columnSize : (charHexagon.getPosition().y + focusRange));
        for (int x = x1; x < x2; x++)
        {
            for (int y = y1; y < y2; y++)
            {
                if (hexagons[x][y].getHexagon() != null && hexagons[x][y].getHexagon().getType() != getTypeOfSelectedHexagons() && (getTypeOfSelectedHexagons() != HexagonType.White && hexagons[x][y].getHexagon().getType() != HexagonType.White) && hexagons[x][y].getHexagon().getType() != HexagonType.Enemy1 && hexagons[x][y].getHexagon().getType() != HexagonType.Enemy2 && hexagons[x][y].getHexagon().getType() != HexagonType.Enemy3 && hexagons[x][y].getHexagon().getType() != HexagonType.Enemy4)
                {
                    hexagons[x][y].getHexagon().gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.4f);
                }
            }
        }
    }

    /// <summary>
    /// Restores full opacity over the same clamped box that setShadow uses, and shows the indicator
    /// again.
    /// </summary>
    public void disableShadow()
    {
        indicator.gameObject.SetActive(true);
        List<List<HexagonComponent>> hexagons = board.getHexagonObjects();

        int x1 = (int)((charHexagon.getPosition().x - focusRange) < 0 ? 0 : (charHexagon.getPosition().x - focusRange));
        int x2 = (int)((charHexagon.getPosition().x + focusRange) > board.rowSize ? board.rowSize : (charHexagon.getPosition().x + focusRange));

        int y1 = (int)((charHexagon.getPosition().y - focusRange) < 0 ? 0 : (charHexagon.getPosition().y - focusRange));
        int y2 = (int)((charHexagon.getPosition().y + focusRange) > board.columnSize ? board.columnSize : (charHexagon.getPosition().y + focusRange));

        for (int x = x1; x < x2; x++)
        {
            for (int y = y1; y < y2; y++)
            {
                if (hexagons[x][y].getHexagon() != null)
                {
                    hexagons[x][y].getHexagon().gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }

    }

    /// <summary>
    /// Scans a box of twice focusRange around the character. Cells within focusRange on both axes
    /// are activated, the rest of the box is deactivated, and cells beyond the scan keep their
    /// state. For example, with the character at (10, 10), the scan covers 0–19, cells 5–15 stay
    /// active, and cells 0–4 and 16–19 are turned off.
    /// </summary>
    public void FocusArea()
    {
        List<List<HexagonComponent>> hexagons = board.getHexagonObjects();
        int x1 = (int)((charHexagon.getPosition().x - focusRange * 2) < 0 ? 0 : (charHexagon.getPosition().x - focusRange * 2));
        int x2 = (int)((charHexagon.getPosition().x + focusRange * 2) > board.rowSize ? board.rowSize : (charHexagon.getPosition().x + focusRange * 2));

        int y1 = (int)((charHexagon.getPosition().y - focusRange * 2) < 0 ? 0 : (charHexagon.getPosition().y - focusRange * 2));
        int y2 = (int)((charHexagon.getPosition().y + focusRange * 2) > board.columnSize ? board.columnSize : (charHexagon.getPosition().y + focusRange * 2));
        for (int x = x1; x < x2; x++)
        {
            for (int y = y1; y < y2; y++)
            {
                if (x < charHexagon.getPosition().x - focusRange || x > charHexagon.getPosition().x + focusRange || y < charHexagon.getPosition().y - focusRange || y > charHexagon.getPosition().y + focusRange)
                {
                    hexagons[x][y].gameObject.SetActive(false);
                }
                else
                {
                    hexagons[x][y].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when HP is 0 or below. Before returning, it records the end time, plays the
    /// sound and shows the game-over panel. It also saves the last game's coins, distance, enemy
    /// count and score, raises the high score if it was beaten, and sends the "gameover" event.
    /// Elapsed time is truncated to whole seconds, so 95.7 becomes 95.
    /// </summary>
    public bool isGameOver()
    {
        if (board.getPlayer().getHp() <= 0)
        {
            Debug.Log("Game over");
            endTime = Time.time;
            AudioProvider.Instance.PlayEffect(Effect.GAME_OVER, isLoop: false);
            Instantiate(UIManager.Instance().GameOverPanel);
            PlayerPrefs.SetInt(PreferencesKeys.LAST_GAME_COINS_COLLECTED.ToString(), board.getPlayer().getCoin());
            PlayerPrefs.SetInt(PreferencesKeys.LAST_GAME_DISTANCE_MOVED.ToString(), distanceTravelled);
            PlayerPrefs.SetInt(PreferencesKeys.LAST_GAME_ENEMIES_KILLED.ToString(), Game.Instance().getEnemyCount());
            PlayerPrefs.SetInt(PreferencesKeys.LAST_GAME_SCORE.ToString(), board.getPlayer().getScore());
            if (board.getPlayer().getScore() > PlayerPrefs.GetInt(PreferencesKeys.HIGHSCORE.ToString(), 0))
            {
                PlayerPrefs.SetInt(PreferencesKeys.HIGHSCORE.ToString(), board.getPlayer().getScore());
            }
			Game.Instance().sendEvent("gameover", (int)(endTime - startTime), Game.Instance().getEnemyCount(), distanceTravelled, board.getPlayer().getCoin(), board.getPlayer().getScore());
            UIManager.Instance().GameOverPanel.SetActive(true);
            return true;
        }
        return false;
    }
    public HexagonComponent getCharHexagon()
    {
        return charHexagon;
    }

    /// <summary>
    /// Places a link at the midpoint of two cells and turns it by -2 times the angle, in degrees,
    /// from the first cell to the second. For example, a second cell up and to the right at 45°
    /// gives -90°.
    /// </summary>
    private void drawLine(HexagonComponent hc1, HexagonComponent hc2)
    {
        Vector3 hc1pos = hc1.transform.position;
        Vector3 hc2pos = hc2.transform.position;

        GameObject line_instance = Instantiate(Game.Instance().line, (hc1pos + hc2pos) / 2f, Quaternion.identity);
        line_instance.transform.localEulerAngles = new Vector3(0f, 0f, -2f * Mathf.Atan2(hc2pos.y - hc1pos.y, hc2pos.x - hc1pos.x) * 180 / Mathf.PI);
        lines.Add(line_instance);
    }

    private void resetLines()
    {
        for (int i = 0; i < lines.Count; i++)
        {
            Destroy(lines[i].gameObject);
        }
        lines.Clear();
    }

    /// <summary>
    /// Removes the newest link. The path has at least two cells whenever this is called, so a link
    /// always exists.
    /// </summary>
    private void deleteLine()
    {
        Destroy(lines[lines.Count - 1].gameObject);
        lines.RemoveAt(lines.Count - 1);
    }
}
