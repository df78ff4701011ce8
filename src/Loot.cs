using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using UnityEngine;

/// <summary>
/// A coin or a food dropped by a killed enemy: it flies out to finalPosition, then gives itself
/// to the player. Coins also go to COIN_COUNT, the purse the chest spends.
/// </summary>
public class Loot : MonoBehaviour
{
    public enum Type
    {
        COIN,
        FOOD
    }

    public Type type;
    public Player player;
    public Vector2 finalPosition;
    public float flyDuration = 0.4f;

    void Start()
    {
        AudioProvider.Instance.PlayEffect(Effect.LOOTS_DROP, false);
        Vector3 to = new Vector3(finalPosition.x, finalPosition.y, transform.position.z);
        LeanTween.move(gameObject, to, flyDuration).setEase(LeanTweenType.easeOutQuad).setOnComplete(Collect);
    }

    private void Collect()
    {
        if (type == Type.COIN)
        {
            player.AddCoins(1);
            PlayerPrefs.SetInt(PreferencesKeys.COIN_COUNT.ToString(), PlayerPrefs.GetInt(PreferencesKeys.COIN_COUNT.ToString(), 0) + 1);
            UIManager.Instance().Coin.Set(player.getCoin());
        }
        else
        {
            player.AddFood(1);
            UIManager.Instance().Food.Set(player.getFood());
        }
        AudioProvider.Instance.PlayEffect(Effect.LOOT_ADDED, false);
        Destroy(gameObject);
    }
}
