/*
 * Builds a starting board at random. Each grid cell first gets a weighted random item and
 * variation from getRandomItem. generate then turns each cell into a HexagonComponent at (x, y)
 * under the board's transform and returns them as one list per x. Colour variations are cast
 * straight to HexagonType, rocks, bushes and trees all become Obstacle, and enemy variations are
 * added to Enemy1.
 */
using System;
using System.Collections.Generic;
using UnityEngine; 

//Map generator: creates an initial state of our level
public class MapGenerator
{
    public enum ITEM
    {
        COLOR,
        ROCK,
        BUSH,
        TREE,
        ENEMY,
	    NONE
    }
    
    private Node[,] grid;
    private List<List<HexagonComponent>> hexagonObjects = new List<List<HexagonComponent>>();
    
    /// <summary>
    /// The item weights add up to 100, and each entry also carries weights for its variations.
    /// </summary>
    Dictionary<ITEM, ItemDef> items = new Dictionary<ITEM, ItemDef>() {
        {ITEM.COLOR, new ItemDef(74, new int[] {34,33,33})},
        {ITEM.ROCK, new ItemDef(6, new int[] {50,50})},
        {ITEM.BUSH, new ItemDef(6, new int[] {100})},
        {ITEM.TREE, new ItemDef(6, new int[] {50,50})},
        {ITEM.ENEMY, new ItemDef(8, new int[] {31,27,23,19})},
    };
    public List<List<HexagonComponent>> generate(int gridSizeX, int gridSizeY, Board b)
    {
        grid = new Node[gridSizeX, gridSizeY];
        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++) {
                grid[x, y] = getRandomItem();
            }
        }
        for (int x = 0; x < grid.GetLength(0); x++)
        {
            List<HexagonComponent> rowHexagonObjects = new List<HexagonComponent>();
            for (int y = 0; y < grid.GetLength(1); y++)
            {
                if (grid[x, y].item == ITEM.COLOR)
                {
                    rowHexagonObjects.Add(HexagonComponent.NewHexagonComponent((HexagonType)grid[x, y].variation, new Vector2(x, y), b.transform));
                }
                else if (grid[x, y].item == ITEM.BUSH)
                {
                    rowHexagonObjects.Add(HexagonComponent.NewHexagonComponent(HexagonType.Obstacle, new Vector2(x, y), b.transform));
                }
                else if (grid[x, y].item == ITEM.ROCK)
                {
                    rowHexagonObjects.Add(HexagonComponent.NewHexagonComponent(HexagonType.Obstacle, new Vector2(x, y), b.transform));
                }
                else if (grid[x, y].item == ITEM.TREE)
                {
                    rowHexagonObjects.Add(HexagonComponent.NewHexagonComponent(HexagonType.Obstacle, new Vector2(x, y), b.transform));
                }
                else if (grid[x, y].item == ITEM.ENEMY)
                {
                    rowHexagonObjects.Add(HexagonComponent.NewHexagonComponent(HexagonType.Enemy1 + grid[x, y].variation, new Vector2(x, y), b.transform));
                }
            }
            hexagonObjects.Add(rowHexagonObjects);
        }
        for (int x = 0; x < hexagonObjects.Count;x++)
        {
            for (int y = 0; y < hexagonObjects[x].Count; y++) {
                // Hands each component its own hexagon again, once every component exists.
                hexagonObjects[x][y].setHexagon(hexagonObjects[x][y].getHexagon());
            }
        }
        return hexagonObjects;
    }

    public void dump()
    {
        for (int x = 0; x < grid.GetLength(0); x++)
        {
            for (int y = 0; y < grid.GetLength(1); y++)
            {
                Debug.Log(grid[x, y].item + ":" + grid[x, y].variation);
            }
        }

    }
    /// <summary>
    /// Pairs an item with an index into that item's variationWeights.
    /// </summary>
    public class Node
    {
        public ITEM item;
        public int variation;
        public Node(ITEM item,int variation)
        {
            this.item = item;
            this.variation = variation;
        }
    }

    /// <summary>
    /// Range(1, overall_sum) with int arguments excludes the upper bound, so pick runs from 1 to
    /// 99. The walk adds each weight to ptr and stops at the first item whose running total reaches
    /// pick. Walking the entries in the listed order, 1–74 is COLOR, 75–80 ROCK, 81–86 BUSH, 87–92
    /// TREE and 93–99 ENEMY, so NONE is not returned.
    /// </summary>
    private Node getRandomItem()
    {
        int overall_sum = 0;

        foreach(ItemDef weight in items.Values)
        {
            overall_sum += weight.overallWeight;
        }

        int pick = UnityEngine.Random.Range(1,overall_sum);
        ITEM item = ITEM.NONE;
        int ptr = 0;
        foreach (ITEM weightKey in items.Keys)
        {
            if (pick <= items[weightKey].overallWeight + ptr)
            {
                item = weightKey;
                break;
            }
            ptr += items[weightKey].overallWeight;
        }

        int sum_variations = 0;
        foreach (int variation in items[item].variationWeights)
        {            
            sum_variations += variation;
        }

        int variationPick = 0;
        int vptr = 0;
        // variationPick counts the weight bands passed before pickVariation fits. For the ENEMY
        // weights 31, 27, 23 and 19, a pick of 60 passes totals 31 and 58 and stops at 81, giving
        // variation 2. A single-weight item such as BUSH always yields 0.
        int pickVariation = UnityEngine.Random.Range(1, sum_variations);
        foreach (int variation in items[item].variationWeights)
        {
            if (pickVariation <= variation + vptr)
            {
                break;
            }
            vptr += variation;
            variationPick++;
        }

        return new Node(item, variationPick);

    }
    /// <summary>
    /// Holds an item's share of the overall weight and the relative weights of its variations.
    /// </summary>
    private class ItemDef
    {
        public ItemDef(int overallWeight, int[] variationWeights)
        {
            this.overallWeight = overallWeight;
            this.variationWeights = variationWeights;
        }
        public int overallWeight { get; set; }
        public int[] variationWeights { get; set; }
    }
}
