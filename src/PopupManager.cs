using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// PopupPrefab is static and shared across scenes. Start only overwrites it when the inspector
/// field is set.
/// </summary>
public class PopupManager : MonoBehaviour {

	[SerializeField]
	private GameObject DefaultPopupPrefab;
	public static GameObject PopupPrefab;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		if(DefaultPopupPrefab != null)
		{
			PopupPrefab = DefaultPopupPrefab;
		}
	}

	/// <summary>
	/// Helper method to try search for the Popup prefab
	/// in the scene in a GameObject named "Popup".
	/// </summary>
	/// <returns>The to find prefab.</returns>
	public static GameObject TryToFindPrefab()
	{
		return GameObject.Find("Popup");
	}

	/// <summary>
	/// Sets the prefab.
	/// </summary>
	/// <param name="ToSet">To set.</param>
	public static void SetPrefab(GameObject ToSet)
	{
		PopupPrefab = ToSet;
	}

	/// <summary>
	/// Creates the popup.
	/// </summary>
	/// <returns>The popup.</returns>
	/// <param name="content">Content.</param>
	/// <param name="outro">Outro action.</param>
	public static GameObject CreatePopup(GameObject content = null, UnityAction outro = null, GameObject button = null, GameObject OverridePopupPrefab = null)
	{

		// If there is an override for this
		// Use this instead
		GameObject toUse;
		if(OverridePopupPrefab == null)
		{

			// Try finding a popup prefab
			// Return null if we didn't find any (default should be there)
			if(PopupPrefab == null)
			{
				// Falls back to a scene object named "Popup" and caches it in PopupPrefab, so
				// later calls reuse it.
				PopupPrefab = TryToFindPrefab();
				if(PopupPrefab == null)
				{
					if(content != null)
					{
						Debug.LogError("[Popup] ERROR: Could not find the Popup prefab! Failed creating popup for " + content.name + "! Consider calling PopupManager.SetPrefab() before this function? Or passing in a custom prefab?");
					}
					else
					{
						Debug.LogError("[Popup] ERROR: Could not find the Popup prefab! Failed creating popup. Consider calling PopupManager.SetPrefab() before this function? Or passing in a custom prefab?");
					}
					return null; // safety return
				}
			}

			toUse = PopupPrefab;
		}
		else
		{
			// An override is used for this call only. PopupPrefab is left unchanged.
			toUse = OverridePopupPrefab;
		}

		GameObject toPopup = Instantiate(toUse);
		PopupData pd = toPopup.GetComponent<PopupData>();

		// Returns null when the prefab has no PopupData, so callers must check the result.
		if(pd == null)
		{
			Debug.LogError("[Popup] ERROR: Popup prefab '" + toPopup.name + "' does not contain the PopupData component! Add it to use it as a popup. Failed creating popup for " + (content != null ? content.name : "null"));
			Destroy(toPopup);
			return null; // safety return
		}

		if(content != null)
		{
			pd.Content = content;
		}

		if(button != null)
		{
			pd.Button = button;
		}


		// outro goes on pd.Button, so it needs either a button argument or a prefab with its
		// button already set. It runs on the same click as DestroySelf.
		if(outro != null)
		{
			pd.Button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(outro);
		}

		return toPopup;
	}
}
