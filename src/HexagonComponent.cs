/*
 * One cell of the board grid: it owns a grid position, a base sprite, a small collider and the
 * Hexagon that carries the tile type and any enemy. The factory turns the grid position into a
 * staggered local position where odd columns sit half a row higher. The neighbour queries use the
 * same stagger to find the six adjacent cells and the twelve cells two steps away, reading the
 * board's nested list as [x][y] and clipping at its edges. setHexagon, deleteHexagon and
 * deleteComponents let the board swap or destroy the tile without destroying the cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexagonComponent : MonoBehaviour
{
    private Hexagon hexagon;
    private Vector2 pos;

    /// <summary>
    /// pos holds whole-number grid coordinates; the neighbour queries check x against the board's
    /// rowSize and y against its columnSize.
    /// </summary>
    public static HexagonComponent NewHexagonComponent(HexagonType hType, Vector2 pos, Transform parent)
    {
        GameObject hexagonComponent = new GameObject("HexagonComponent");
        HexagonComponent comp = hexagonComponent.AddComponent<HexagonComponent>();
        hexagonComponent.AddComponent<SpriteRenderer>();
        hexagonComponent.GetComponent<SpriteRenderer>().sortingLayerName = "HexagonComponent";
        hexagonComponent.GetComponent<SpriteRenderer>().sprite = Resources.Load("0_0", typeof(Sprite)) as Sprite;

        comp.pos = pos;
        if (parent != null)
        {
            hexagonComponent.transform.parent = parent.transform;
        }

        // Columns are 1/7.72 apart and rows 1/6.688 apart; odd columns add 0.96/12.8 = 0.075,
        // about half a row. For pos (1, 2) that gives x = -0.51 + 0.1295 = -0.3805 and y = -0.50 +
        // 0.2990 + 0.075 = -0.126.
        float c = 3.2f;

        Vector3 off = new Vector3(-0.51f, -0.50f, 0f);

        if (pos.x % 2 == 0)
            hexagonComponent.transform.localPosition = new Vector3(off.x + pos.x / ((c + 0.66f) * 2),
                off.y + pos.y / (c * 2.09f), off.z);
        else
            hexagonComponent.transform.localPosition = new Vector3(off.x + pos.x / ((c + 0.66f) * 2),
                off.y + pos.y / (c * 2.09f) + 0.96f / (c * 4), off.z);

        comp.hexagon = Hexagon.NewHexagon(hType, hexagonComponent.transform);
        BoxCollider2D col = hexagonComponent.AddComponent<BoxCollider2D>();
        col.size = new Vector2(0.12f, 0.12f);
        hexagonComponent.gameObject.SetActive(false);
        
        return comp;
    }

    private void OnBecameVisible()
    {
        gameObject.SetActive(true);
    }
    
    private void OnBecameInvisible()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Up to six cells: the two along x, the two along y, and two diagonals whose y side depends on
    /// column parity. Even columns take their diagonals at y - 1 and odd columns at y + 1, matching
    /// the upward shift of odd columns. For (2, 3) that is (1,3), (3,3), (2,4), (2,2), (3,2) and
    /// (1,2); edge cells get fewer.
    /// </summary>
    public List<HexagonComponent> getNeighbors(Board b)
    {
        List<List<HexagonComponent>> hexComponents = b.getHexagonObjects();
        List<HexagonComponent> retList = new List<HexagonComponent>();
        Vector2 pos = getPosition();
        if (pos.x - 1 >= 0)
        {
            retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y]);
        }

        if (pos.x + 1 < b.rowSize)
        {
            retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y]);
        }

        if (pos.y + 1 < b.columnSize)
        {
            retList.Add(hexComponents[(int) pos.x][(int) pos.y + 1]);
        }

        if (pos.y - 1 >= 0)
        {
            retList.Add(hexComponents[(int) pos.x][(int) pos.y - 1]);
        }
        //y-1 x+1,y-1 x-1
        if (pos.x % 2 == 0)
        {
            if (pos.y - 1 >= 0 && pos.x + 1 < b.rowSize)
            {
                retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y - 1]);
            }

            if (pos.y - 1 >= 0 && pos.x - 1 >= 0)
            {
                retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y - 1]);
            }
        }

        //y+1 x+1,y+1 x-1
        if (pos.x % 2 == 1)
        {
            if (pos.y + 1 < b.columnSize && pos.x + 1 < b.rowSize)
            {
                retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y + 1]);
            }

            if (pos.y + 1 < b.columnSize && pos.x - 1 >= 0)
            {
                retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y + 1]);
            }
        }

        return retList;
    }


    /// <summary>
    /// The ring of up to twelve cells at distance two. Columns x - 2 and x + 2 contribute y - 1, y
    /// and y + 1, and the cell's own column contributes y - 2 and y + 2. The adjacent columns
    /// contribute two cells each, chosen by parity: odd x takes y - 1 and y + 2, even x takes y - 2
    /// and y + 1. For odd (3, 3) those picks are (2,2), (2,5), (4,2) and (4,5).
    /// </summary>
    public List<HexagonComponent> getSecondNeighbors(Board b)
    {
        List<List<HexagonComponent>> hexComponents = b.getHexagonObjects();
        List<HexagonComponent> retList = new List<HexagonComponent>();
        Vector2 pos = getPosition();

        if (pos.x - 2 >= 0)
        {
            retList.Add(hexComponents[(int) pos.x - 2][(int) pos.y]);
        }

        if (pos.x - 2 >= 0 && pos.y - 1 >= 0)
        {
            retList.Add(hexComponents[(int) pos.x - 2][(int) pos.y - 1]);
        }

        if (pos.x - 2 >= 0 && pos.y + 1 < b.columnSize)
        {
            retList.Add(hexComponents[(int) pos.x - 2][(int) pos.y + 1]);
        }

        if (pos.x + 2 < b.rowSize)
        {
            retList.Add(hexComponents[(int) pos.x + 2][(int) pos.y]);
        }

        if (pos.x + 2 < b.rowSize && pos.y - 1 >= 0)
        {
            retList.Add(hexComponents[(int) pos.x + 2][(int) pos.y - 1]);
        }

        if (pos.x + 2 < b.rowSize && pos.y + 1 < b.columnSize)
        {
            retList.Add(hexComponents[(int) pos.x + 2][(int) pos.y + 1]);
        }

        if (pos.y - 2 >= 0)
        {
            retList.Add(hexComponents[(int) pos.x][(int) pos.y - 2]);
        }

        if (pos.y + 2 < b.columnSize)
        {
            retList.Add(hexComponents[(int) pos.x][(int) pos.y + 2]);
        }

        if (pos.x % 2 == 1)
        {
            if (pos.x - 1 >= 0 && pos.y - 1 >= 0)
            {
                retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y - 1]);
            }

            if (pos.x - 1 >= 0 && pos.y + 2 < b.columnSize)
            {
                retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y + 2]);
            }

            if (pos.x + 1 < b.rowSize && pos.y - 1 >= 0)
            {
                retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y - 1]);
            }

            if (pos.x + 1 < b.rowSize && pos.y + 2 < b.columnSize)
            {
                retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y + 2]);
            }
        }
        else
        {
            if (pos.x - 1 >= 0 && pos.y - 2 >= 0)
            {
                retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y - 2]);
            }

            if (pos.x - 1 >= 0 && pos.y + 1 < b.columnSize)
            {
                retList.Add(hexComponents[(int) pos.x - 1][(int) pos.y + 1]);
            }

            if (pos.x + 1 < b.rowSize && pos.y - 2 >= 0)
            {
                retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y - 2]);
            }

            if (pos.x + 1 < b.rowSize && pos.y + 1 < b.columnSize)
            {
                retList.Add(hexComponents[(int) pos.x + 1][(int) pos.y + 1]);
            }
        }

        return retList;
    }

    /// <summary>
    /// Compares grid positions rather than references, so any cell at the same coordinates counts;
    /// the neighbour list is rebuilt on every call.
    /// </summary>
    public bool isNeighborOf(HexagonComponent h, Board b)
    {
        List<HexagonComponent> neighbors = getNeighbors(b);
        for (int i = 0; i < neighbors.Count; ++i)
        {
            if (neighbors[i].getPosition() == h.getPosition())
            {
                return true;
            }
        }

        return false;
    }

    public Vector2 getPosition()
    {
        return pos;
    }

    public Hexagon getHexagon()
    {
        return hexagon;
    }

    /// <summary>
    /// Reparents the tile under this cell; assigning transform.parent keeps its world position.
    /// </summary>
    public void setHexagon(Hexagon h)
    {
        hexagon = h;
        hexagon.gameObject.transform.parent = this.transform;
    }

    /// <summary>
    /// Only drops the reference; the tile's GameObject is left alive and still parented here.
    /// </summary>
    public void deleteHexagon()
    {
        hexagon = null;
    }

    /// <summary>
    /// Destroys the tile at once rather than at frame end, so code later in the same frame no
    /// longer finds it; hexagon must be set or the first line throws.
    /// </summary>
    public void deleteComponents()
    {
        DestroyImmediate(hexagon.gameObject);
        hexagon = null;
    }
}
