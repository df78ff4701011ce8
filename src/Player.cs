/*
 * The player's HP, food, score and coins, plus the three actions that change them: melee and
 * ranged attacks on an enemy hexagon, and a healing spell. Both attacks lower the enemy's HP,
 * refresh its bar and show feedback. On a kill they add the enemy's score, raise the Game's kill
 * count, drop loot through KillEnemy, turn the tile into one of the first two types and redraw it
 * with setComponents. setHp caps values at maxHp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Player
{
    private int hp;
    private int food;
    private int score;
    private int coin;
    /// <summary>
    /// Field initialisers run before the constructor body, so hp starts at 40.
    /// </summary>
    public int maxHp=40;
    
    public Player()
    {
        this.hp = maxHp;
        this.food = 15;
        this.score = 0;
        this.coin = 0;
    }

    public int getHp()
    {
        return hp;
    }

    public int getMaxHp()
    {
        return maxHp;
    }
    
    public int getFood()
    {
        return food;
    }

    /// <summary>
    /// Only the upper bound is enforced: 45 becomes 40, while 0 or negative values are stored
    /// unchanged.
    /// </summary>
    public void setHp(int i)
    {
        if (i > maxHp)
        {
            hp = maxHp;
        }
        else
        {
            this.hp = i;
        }
    }

    public void setFood(int i)
    {
        this.food = i;
    }

    public int getScore()
    {
        return score;
    }
    public int getCoin()
    {
        return coin;
    }

    public void setScore(int i)
    {
        this.score = i;
    }

    public void AddFood(int food)
    {
        this.food += food;
    }

    public void AddCoins(int coins)
    {
        this.coin += coins;
    }

    public void hitMeleeAttack(int i,HexagonComponent hc)
    {
        Hexagon hexagon = hc.getHexagon();
        // Melee adds 2 to the given value, so 3 deals 5; the ranged attack uses its value as is.
        int damage = i+2;
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.SWORD_HIT, false);
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.SWORD_SWING, false);
        if (hexagon.getEnemy() != null)
        {
            Debug.Log("Melee Attack");
            hexagon.getEnemy().setHp(hexagon.getEnemy().getHp() - damage);

            hexagon.setHealthBar();
            CombatController.ShowFloatingText(hc.gameObject,damage);
            CombatController.ShowAnimation(hc.gameObject, 0);
            if (hexagon.getEnemy().getHp() <= 0)
            {
                // Score is read before KillEnemy because that call clears the hexagon's enemy.
                score += hexagon.getEnemy().getScore();
                Game.Instance().increaseEnemyCount();
                CombatController.ShowAnimation(hc.gameObject, 1);
                Debug.Log("Gained score: " + hexagon.getEnemy().getScore());
                hexagon.KillEnemy(this);
                // Integer Random.Range(0, 2) gives 0 or 1, so the freed tile becomes one of the
                // first two HexagonType values.
                hexagon.setType((HexagonType) Random.Range(0, 2));
                Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.ENEMY_DEAD, false);
            }

            // Runs after both hits and kills, rebuilding the renderer so the HP text shows the new
            // value or the new type's sprite appears.
            hexagon.setComponents();
        }

        Debug.Log("Melee: " + damage);
    }

    public void useSpell(int i,HexagonComponent hc)
    {
        // The number shown is what is actually gained: with maxHp 40, hp 35 and i 8 it shows 5 and
        // setHp caps at 40. At full HP no number appears, but setHp still runs.
        if (hp + i < maxHp)
        {
            CombatController.ShowFloatingText(hc.gameObject,i,false,true);
            CombatController.ShowAnimation(hc.gameObject, 2);
        }
        else if(hp != maxHp && hp +i >= maxHp)
        {
            CombatController.ShowFloatingText(hc.gameObject,maxHp-hp,false,true);
            CombatController.ShowAnimation(hc.gameObject, 2);
        }
        setHp(hp + i);
        Debug.Log("Spell: " + i);
    }

    public void hitRangeAttack(int i,HexagonComponent target,HexagonComponent source)
    {
        Hexagon hexagon = target.getHexagon();
        int damage = i;
        if (hexagon.getEnemy() != null)
        {
            Debug.Log("Range Attack");
            hexagon.getEnemy().setHp(hexagon.getEnemy().getHp() - damage);

            hexagon.setHealthBar();

            // The number waits 0.2 seconds into the 0.3-second arrow flight, while the HP loss and
            // any kill happen at once.
            LeanTween.delayedCall(0.2f,()=>
            {
                CombatController.ShowFloatingText(target.gameObject,damage);
            } );
            CombatController.RangeAttackAnimation(target,source);
            if (hexagon.getEnemy().getHp() <= 0)
            {
                score += hexagon.getEnemy().getScore();
                Game.Instance().increaseEnemyCount();
                CombatController.ShowAnimation(target.gameObject,1);
                Debug.Log("Gained score: " + hexagon.getEnemy().getScore());
                hexagon.KillEnemy(this);
                hexagon.setType((HexagonType) Random.Range(0, 2));
                Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.ENEMY_DEAD, false);
            }

            hexagon.setComponents();
        }

        Debug.Log("Range: " + damage);
    }
}
