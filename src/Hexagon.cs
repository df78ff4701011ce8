/*
 * The tile object on the board: it spawns the prefab for a HexagonType, rolls an Enemy for the
 * four enemy types, and drives the prefab's text, highlight and health-bar children by child
 * index. setComponents rebuilds a HexagonRenderer from the current type and enemy, so it must be
 * called after setType or an HP change for the sprite and text to follow. When an enemy dies,
 * KillEnemy starts a coroutine that drops one coin or food Loot per unit of the enemy's reward,
 * then clears the enemy.
 */
using System.Collections;
using UnityEngine;
using Random = System.Random;

public class Hexagon : MonoBehaviour
{
    public HexagonType hType;
    public GameObject Highlight;
    private HexagonRenderer hexagonRenderer;
    private Enemy enemy;
    

    public static Hexagon NewHexagon(HexagonType type, Transform parent)
    {
        // The prefab is picked by the enum's numeric value, so HexagonPrefabs must be ordered like
        // HexagonType.
        GameObject hexagon = Instantiate(Game.Instance().HexagonPrefabs[(int) type], parent.transform.position,
            Quaternion.identity);
        hexagon.transform.position = parent.transform.position;
        hexagon.transform.localScale = new Vector3(1f, 1f, 1f);

        Hexagon hex = hexagon.AddComponent<Hexagon>();
        hex.hType = type;

        if (type == HexagonType.Enemy1)
        {
            // Integer Random.Range excludes its maximum, so Enemy1 gets HP 5 to 7, damage 1 to 3,
            // coin and food 1 to 4, range 1 and score 3; Enemy2 is the only type with range 2.
            hex.enemy = new Enemy(UnityEngine.Random.Range(5,8),1,4, 1,UnityEngine.Random.Range(1,5),UnityEngine.Random.Range(1,5),3);
        }else if (type == HexagonType.Enemy2)
        {
            hex.enemy = new Enemy(UnityEngine.Random.Range(8,11),2,6,2,UnityEngine.Random.Range(3,7),UnityEngine.Random.Range(2,6),6);
        }else if (type == HexagonType.Enemy3)
        {
            hex.enemy = new Enemy(UnityEngine.Random.Range(9,14),4,11,1,UnityEngine.Random.Range(5,11),UnityEngine.Random.Range(3,7),10);
        }else if (type == HexagonType.Enemy4)
        {
            hex.enemy = new Enemy(UnityEngine.Random.Range(11,16),6,16,1,UnityEngine.Random.Range(7,16),UnityEngine.Random.Range(4,8),15);
        }
        else
        {
            hex.enemy = null;
            hex.ShowHighlight(false);
            hex.ShowText(false);
        }
        hex.setComponents();
        hex.ShowHighlight(false);
        return hex;
    }

    public HexagonType getType()
    {
        return hType;
    }

    public void setType(HexagonType hType)
    {
        this.hType = hType;
    }

    public Transform getParent()
    {
        return this.gameObject.transform.parent ;
    }

    public Enemy getEnemy()
    {
        return enemy;
    }

    public void setEnemy(Enemy e)
    {
        enemy = e;
    }

    public void KillEnemy(Player player)
    {
        // StartCoroutine runs SpawnLoot up to its first yield right away, and SpawnLoot reads the
        // coin and food counts before that yield, so the enemy must still be set here; clearing it
        // first would make those reads fail.
        StartCoroutine(SpawnLoot(player));
        enemy = null;
        ShowText(false);
    }

    /// <summary>
    /// Children 0, 2 and 3 are shown or hidden together; child 1 is the highlight, and child 2 is
    /// also the bar that setHealthBar scales, so the prefab's child order must stay fixed.
    /// </summary>
    public void ShowText(bool b)
    {
        transform.GetChild(0).gameObject.SetActive(b);
        transform.GetChild(2).gameObject.SetActive(b);
        transform.GetChild(3).gameObject.SetActive(b);
    }

    public void ShowHighlight(bool b)
    {
        transform.GetChild(1).gameObject.SetActive(b);
    }

    public void setHealthBar()
    {
        Debug.Log((float)enemy.getHp()/(float)enemy.getmaxHp());
        // The float casts avoid integer division: 3 of 6 HP scales the bar's x to 0.5 rather than
        // 0.
        transform.GetChild(2).gameObject.transform.localScale = new Vector3((float) enemy.getHp()/(float)enemy.getmaxHp(),1,1);
    }
    public void setComponents()
    {
        if (hexagonRenderer != null)
        {
            hexagonRenderer = null;
        }
        // The new renderer redraws the sprite and HP text right away in its constructor.
        hexagonRenderer = new HexagonRenderer(this);
        ShowHighlight(false);
        // Types below Enemy1, and White, lose any enemy and hide the text; Enemy1 up to just
        // before White, and types past Obstacle, show it; types after White up to Obstacle leave
        // the text as it was.
        if (hType < HexagonType.Enemy1 || hType == HexagonType.White)
        {
            ShowText(false);
            this.enemy = null;
        }
        else if (hType < HexagonType.White || hType > HexagonType.Obstacle)
        {
            ShowText(true);
        }
    }
    
    private IEnumerator SpawnLoot(Player player)
    {
        // Each loot is spawned on the hexagon and given a destination inside a 1-unit circle
        // around it, shifted by 0.1 on both axes.
        float lootRadius = 1f;
        int coinsGained = enemy.getCoin();
        int foodGained = enemy.getFood();

        // Coins drop first, then food, one at a time, with a random 0.1 to 0.2 second pause after
        // each; an enemy with 3 coin and 2 food takes about 0.5 to 1 second to empty.
        for (int i = 0; i < coinsGained; ++i)
        {
            Loot loot = SpawnNewLoot(lootRadius);
            loot.type = Loot.Type.COIN;
            loot.player = player;
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
        }

        for (int i = 0; i < foodGained; ++i)
        {
            Loot loot = SpawnNewLoot(lootRadius);
            loot.type = Loot.Type.FOOD;
            loot.player = player;
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
        }
    }

    private Vector2 GetRandomPointInCircle(float radius)
    {
        return UnityEngine.Random.insideUnitCircle * radius + new Vector2(0.1f, 0.1f);
    }

    private Loot SpawnNewLoot(float lootRadius)
    {
        // The Loot prefab is loaded from Resources on every spawn and must carry a Loot component.
        GameObject go = Resources.Load<GameObject>("Loot");
        GameObject newLoot = Instantiate(go);
        Transform tr = newLoot.transform;
        Loot loot = tr.GetComponent<Loot>();
        Vector2 res = GetRandomPointInCircle(lootRadius);
        loot.finalPosition = res + new Vector2(transform.position.x, transform.position.y);
        tr.position = transform.position;
        return loot;
    }
}
