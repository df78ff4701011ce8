/*
 * Draws a Hexagon's look once, at construction: it makes sure a SpriteRenderer exists, loads the
 * sprite for the tile type and picks a sorting layer by type range. It also writes the enemy's HP
 * into the first TextMesh found under the tile, and clears that text in every other case.
 */
using UnityEngine;

class HexagonRenderer
{
    private readonly Hexagon hex;
    private readonly GameObject hexagonBase;

    public HexagonRenderer(Hexagon h)
    {
        hexagonBase = h.gameObject;
        if (hexagonBase.GetComponent<SpriteRenderer>() == null)
        {
            hexagonBase.AddComponent<SpriteRenderer>();
        }

        hex = h;
        DrawBaseSprite();
    }

    private void DrawBaseSprite()
    {
        SpriteRenderer rnd = hexagonBase.GetComponent<SpriteRenderer>();

        // Sprite names are the type's number followed by "_1", so type 3 loads "3_1" from
        // Resources; if no such sprite exists, the cast yields null and the renderer shows
        // nothing.
        string spriteName = (int) hex.getType() + "_" + 1;
        rnd.sprite = Resources.Load(spriteName, typeof(Sprite)) as Sprite;

        if (hex.getType() < HexagonType.Enemy1)
        {
            rnd.sortingLayerName = "Hexagon";
        }else if (hex.getType() < HexagonType.White)
        {
            rnd.sortingLayerName = "Enemy";
        }
        else
        {
            rnd.sortingLayerName = "Character";
        }

        if (hex.gameObject.GetComponentInChildren<TextMesh>() != null)
        {
            hex.gameObject.GetComponentInChildren<TextMesh>().text = string.Empty;
        }

        if (hex.getType() >= HexagonType.Enemy1 && hex.getType() <= HexagonType.Enemy4 && hex.getEnemy() != null)
        {
            if (hex.gameObject.GetComponentInChildren<TextMesh>() != null)
            {
                hex.gameObject.GetComponentInChildren<TextMesh>().text = hex.getEnemy().getHp().ToString();
            }
            
        }
    }
}
