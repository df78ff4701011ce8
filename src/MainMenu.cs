/*
 * Menu handlers: StartGame loads the game scene, OpenChest spends saved coins on a random
 * permanent bonus, and Start loads configuration, starts AdjustAdapter and switches to lobby
 * audio. Coins and bonuses are read from and written to PlayerPrefs under PreferencesKeys names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public void StartGame()
    {
        SceneLoader.LoadScene("Scene");
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.UI_CLICK, false);
    }

    public void OpenChest()
    {
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.UI_CLICK, false);
        // The popup is created before the coin check, so both outcomes write into the same Text in
        // its content.
        GameObject popup = PopupManager.CreatePopup(null, null, null, null);
        // The chest costs 500 from the saved coin count, and a missing key reads as 0; with 730
        // saved the balance becomes 230, while with 499 nothing is spent and only the message is
        // shown.
        if (PlayerPrefs.GetInt(PreferencesKeys.COIN_COUNT.ToString(), 0) >= 500)
        {
            Game.sendChestEvent();
            Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.OPEN_CHEST, false);
            PlayerPrefs.SetInt(PreferencesKeys.COIN_COUNT.ToString(), PlayerPrefs.GetInt(PreferencesKeys.COIN_COUNT.ToString(), 0)-500);
            // Integer Random.Range(0, 3) yields 0, 1 or 2 with equal odds, each picking one bonus
            // and adding 1 to its saved count.
            int rnd = Random.Range(0, 3);
            if (rnd == 0)
            {
                popup.GetComponent<PopupData>().Content.GetComponentInChildren<Text>().text = "+1 Melee Attack Bonus";
                PlayerPrefs.SetInt(PreferencesKeys.MELEE_ATTACK_BONUS.ToString(),PlayerPrefs.GetInt(PreferencesKeys.MELEE_ATTACK_BONUS.ToString(),0)+1 );
            }else if (rnd == 1)
            {
                popup.GetComponent<PopupData>().Content.GetComponentInChildren<Text>().text = "+1 Range Attack Bonus";
                PlayerPrefs.SetInt(PreferencesKeys.RANGE_ATTACK_BONUS.ToString(),PlayerPrefs.GetInt(PreferencesKeys.RANGE_ATTACK_BONUS.ToString(),0)+1 );
            }else if (rnd == 2)
            {
                popup.GetComponent<PopupData>().Content.GetComponentInChildren<Text>().text = "+1 Heal Bonus";
                PlayerPrefs.SetInt(PreferencesKeys.HEAL_BONUS.ToString(),PlayerPrefs.GetInt(PreferencesKeys.HEAL_BONUS.ToString(),0)+1);
            }
        }
        else
        {
            popup.GetComponent<PopupData>().Content.GetComponentInChildren<Text>().text = "You need 500 coin to open chest!";
        }
    }
    void Start()
    {
        Configurator.LoadConfiguration();
        AdjustAdapter.Start();
        // Any effect still playing is stopped before the lobby music starts.
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.CancelAllEffects();
        Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(Assets.Scripts.Framework.Services.AudioService.Dictionary.Effect.LOBBY_MUSIC, true);
    }

    void Update()
    {
    }
}
