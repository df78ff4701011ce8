/*
 * Static helpers that put combat feedback on screen: a floating number over a hexagon, a
 * short-lived animator chosen by index, and an arrow that flies from one hexagon to another. Each
 * spawns from prefabs held by the Game singleton, one unit nearer the camera on z. Each also
 * cleans itself up: the animator after 0.5 seconds, the arrow when its tween ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatController : MonoBehaviour
{
    public static void ShowFloatingText(GameObject target, int value, bool targetEnemy = true, bool isHeal = false)
    {
        // The text is spawned at the target but parented to the target's parent, so it sits beside
        // the target instead of inside it; SetValue then colours, offsets and animates it.
        GameObject text =
          Instantiate(Game.Instance().floatingText, new Vector3(target.transform.position.x, target.transform.position.y,
            target.transform.position.z - 1), Quaternion.identity);
        text.transform.SetParent(target.transform.parent);
        text.GetComponent<CombatFloatingText>().SetValue(value, isHeal);
        Debug.Log(value);
    }

    public static void ShowAnimation(GameObject go,int type)
    {
        // type indexes Game.Animations directly, so indices 0 to 3 must exist there; each of those
        // plays its own clip below, and any other valid index only spawns the animator.
        Animator animator=Instantiate(Game.Instance().Animations[type], go.transform.position+new Vector3(0,0,-1), Quaternion.identity);
        
        if (type == 0)
        {
            animator.Play("damage");
        }else if (type == 1)
        {
            animator.Play("damage2");
        }else if (type == 2)
        {
            animator.Play("healAnimation");
            Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.HEALING_SOUND, false);
        }
        else if (type == 3)
        {
            animator.Play("kill");
        }

        // The animator object is destroyed 0.5 seconds later whichever clip ran.
        LeanTween.delayedCall(0.5f, (() =>
        {
            Destroy(animator.gameObject);
        }));
        
    }
    
    public static void RangeAttackAnimation(HexagonComponent target, HexagonComponent source)
    {
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.ARROW_SHOOT, false);
        GameObject arrow = Instantiate(Game.Instance().arrow, source.transform.position+new Vector3(0,0,-1), Quaternion.identity);
        Vector3 targetvec = target.transform.position;
        Vector3 sourcevec = source.transform.position;
        // Atan2 of the target-to-source vector, turned from radians to degrees, sets the z
        // rotation; a source directly right of the target gives 0 degrees, one directly above
        // gives 90.
        arrow.transform.localEulerAngles = new Vector3(0,0, Mathf.Atan2(sourcevec.y - targetvec.y,sourcevec.x-targetvec.x) * 180 / Mathf.PI);
        // The arrow takes 0.3 seconds to reach the target; only on arrival do the hit sound, the
        // damage animation and the refresh of the HP display from the board's player happen.
        LeanTween.move(arrow, targetvec, 0.3f).setOnComplete(() =>
        {
            Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.ARROW_HIT, false);
            ShowAnimation(target.gameObject,0);
            UIManager.Instance().HP.Set(Game.Instance().getBoard().getPlayer().getHp(),true);
            Destroy(arrow);
        });
    }
}
