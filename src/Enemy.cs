/*
 * Holds one enemy's stats and resolves its attack on the player. Hexagon creates it with rolled
 * values, and the player's attacks lower its HP through setHp. attackToPlayer applies a damage
 * roll to the player and triggers the matching feedback: an immediate number and HP refresh at
 * range 1, or a delayed number plus an arrow whose landing refreshes the HP display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Enemy
{
    private int hp;
    private int damage;
    private int maxDamage;
    private int range;
    private int coin;
    private int food;
    private int score;
    private int maxHp;

    public Enemy(int hp,int damage,int maxDamage,int range,int coin,int food,int score)
    {
        // HP starts full; maxHp is kept so the health bar can show the remaining fraction.
        this.maxHp = hp;
        this.hp = hp;
        this.damage = damage;
        this.maxDamage = maxDamage;
        this.range = range;
        this.coin = coin;
        this.food = food;
        this.score = score;
    }

    public int getHp()
    {
        return hp;
    }

    public int getmaxHp()
    {
        return maxHp;
    }
    public int getDamage()
    {
        return damage;
    }

    public int getRange()
    {
        return range;
    }

    public int getCoin()
    {
        return coin;
    }

    public int getFood()
    {
        return food;
    }

    public void setHp(int i)
    {
        this.hp = i;
    }

    public int getScore()
    {
        return score;
    }
    
     public void attackToPlayer(Player p,HexagonComponent target,HexagonComponent source)
    {
        // The int overload of Random.Range excludes the upper bound, so damage 1 and maxDamage 4
        // roll 1, 2 or 3.
        int dmg = Random.Range(damage, maxDamage);
        p.setHp(p.getHp() - dmg);
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.ENEMY_MELEE_ATTACK, false);
        // Only range 1 counts as melee; any other range goes through the arrow path.
        if (range == 1)
        {
            CombatController.ShowFloatingText(target.gameObject, dmg,false);
            CombatController.ShowAnimation(target.gameObject, 0);
            UIManager.Instance().HP.Set(p.getHp());
        }
        else
        {
            // The number appears 0.2 seconds in, while the 0.3-second arrow is still flying.
            LeanTween.delayedCall(0.2f,()=>
            {
                CombatController.ShowFloatingText(target.gameObject, dmg,true);
            } );    
            CombatController.RangeAttackAnimation(target,source);
        }
        Debug.Log(Game.Instance().getBoard().getPlayer().getHp());
        Debug.Log("Enemy damage: " + dmg);
    }
}
