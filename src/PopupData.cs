/*
 * Animates a popup in and out and lets its content and button be swapped at runtime. On Start the
 * content is lifted above its place and bounces back down over one second. DestroySelf plays a
 * click sound, flies the content upward, then destroys the whole popup. The Content and Button
 * setters destroy any previous object, parent the new one to the popup, reset its scale and
 * stretch its RectTransform to fill the parent, and the Button setter wires its click to
 * DestroySelf.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.Framework.Services.AudioService;
using Dictionary = Assets.Scripts.Framework.Services.AudioService.Dictionary;

public class PopupData : MonoBehaviour
{

	[SerializeField]	private GameObject		_content;
	[SerializeField]	private GameObject		_button;

	public void Start()
	{
		float contentStartY = _content.transform.position.y;
		float contentHeight = 0;
		if(_content.GetComponent<Image>() != null)
		{
			contentHeight = _content.GetComponent<Image>().sprite.rect.height;
		}

		// The lift is half the screen height plus half the sprite height; for example, 1920 and
		// 400 give 960 + 200 = 1160 units.
		_content.transform.position += new Vector3(0, Screen.height * 0.5f + (contentHeight / 2));

		
		if(!LeanTween.isTweening(_content))
		{
			LeanTween.moveY(_content, contentStartY, 1).setEase(LeanTweenType.easeOutBounce);
		}
		
	}
	
	public GameObject Content {
		get {
			return _content;
		}
		set {
			if(_content != null)
			{
				Destroy(_content);
			}
			value.transform.SetParent(gameObject.transform);
			value.transform.localScale = new Vector3(1, 1, 1);
			value.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			value.GetComponent<RectTransform>().offsetMax = Vector2.zero;
			_content = value;
		}
	}

	public GameObject Button {
		get {
			return _button;
		}
		set {
			if(_button != null)
			{
				Destroy(_button);
			}
			value.transform.SetParent(gameObject.transform);
			value.transform.localScale = new Vector3(1, 1, 1);
			value.GetComponent<RectTransform>().offsetMin = Vector2.zero;
			value.GetComponent<RectTransform>().offsetMax = Vector2.zero;

			Button buttonComponent = value.GetComponent<Button>();
			if(buttonComponent == null)
			{
				Debug.LogWarning("[Popup Data] Trying to add a GameObject without the Button component as a button to the " + gameObject.name + " popup!");
				buttonComponent = value.AddComponent<Button>();
			}

			buttonComponent.onClick.AddListener(DestroySelf);
			_button = value;
		}
	}

	public void DestroySelf()
	{
		Assets.Scripts.Framework.Services.AudioService.AudioProvider.Instance.PlayEffect(
			Dictionary.Effect.UI_CLICK, false
		);
		
		// Clicks during the intro or outro tween are ignored after the sound plays, so a second
		// click cannot start another outro.
		if(LeanTween.isTweening(_content))
		{
			return;
		}

		
		float contentHeight = 0;
		if(_content.GetComponent<Image>() != null)
		{
			contentHeight = _content.GetComponent<Image>().sprite.rect.height;
		}

		

		LeanTween.moveY(_content, (_content.transform.position.y + Screen.height * 0.6f + (contentHeight / 2)), 0.6f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>
        {
			Destroy(gameObject);
		});
	}
}
