/*
 * Drives a UI button's look and sounds from pointer events, using DOTween sequences to fade a
 * hover overlay image, an optional text and an optional canvas group. The pointer handlers read
 * buttonState, isToggle and toggleActive to choose between highlight, disabled-highlight, press
 * and error feedback. The Set* methods switch the state and apply its sprites and colors at once.
 * Tween ids combine the instance id with a name, so each handler can kill this button's
 * conflicting tween before it starts its own. isPointerOverButton, kept by the enter and exit
 * handlers, lets the state setters leave hover visuals alone while the pointer is over the button.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Active and Normal share the value 0, so every check against Active also matches Normal.
	/// </summary>
	public enum ButtonStates
	{
		Active = 0,
		Normal = 0,
		Deactive = 1,
		Locked = 2,
		Freezed = 3
	}

	public Image normalImage;

	public Image mouseOverImage;

	public Image toggleActiveImage;

	public Sprite normalSprite;

	public Sprite overSprite;

	public Sprite toggleActiveSprite;

	public Sprite deactiveSprite;

	public Sprite freezedSprite;

	public Sprite lockedSprite;

	public CanvasGroup additionalOverSprites;

	public Text overText;

	public Color normalColor = new Color(1f, 1f, 1f, 0.74509805f);

	public Color highlightedColor = new Color(1f, 1f, 1f, 1f);

	public Color pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.43137255f);

	public Color disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.3137255f);

	public Color disabledHighlightedColor = new Color(1f, 1f, 1f, 1f);

	public Color normalTextColor = new Color(1f, 1f, 1f, 0.74509805f);

	public Color disabledHighlightedTextColor = new Color(1f, 1f, 1f, 0.74509805f);

	public Color highlightedTextColor = new Color(1f, 1f, 1f, 1f);

	public Color groupNormalColor = new Color(1f, 1f, 1f, 0.74509805f);

	public Color groupHighlightColor = new Color(1f, 1f, 1f, 1f);

	public Color groupDisabledNormalColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0f);

	public Color groupDisabledHighlightColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0f);

	/// <summary>
	/// Duration in seconds of every hover, exit and release tween.
	/// </summary>
	public float fadeTime = 0.3f;

	public bool isToggle;

	public bool toggleActive;

	public bool disableClickSound;

	public bool pointerExitHideGroup;

	public bool disableSound;

	public ButtonStates buttonState;

	/// <summary>
	/// Set on pointer enter and cleared on exit; while it is true, the state setters skip their
	/// hover reset so a hovered button keeps its highlight.
	/// </summary>
	private bool isPointerOverButton;

	/// <summary>
	/// Instance id cached in Awake and used as a prefix for tween ids, so DOTween.Kill reaches only
	/// this button's tweens.
	/// </summary>
	private int id;

	private EventTrigger trigger;

	public void Awake()
	{
		id = GetInstanceID();
		trigger = GetComponent<EventTrigger>();
	}

	private void OnEnable()
	{
		// Re-applies an on toggle's colors on each enable. The overlay reset below runs
		// afterwards, so the overlay ends transparent while the text and group keep SetToggle's
		// values.
		if (isToggle && toggleActive)
		{
			SetToggle(_value: true);
		}
		if (mouseOverImage != null)
		{
			mouseOverImage.color = new Color(1f, 1f, 1f, 0f);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		isPointerOverButton = true;
		// Freezed and Locked buttons give no hover feedback.
		if (buttonState != ButtonStates.Freezed && buttonState != ButtonStates.Locked)
		{
			if (buttonState == ButtonStates.Active)
			{
				MasterAudio.PlaySoundAndForget("buttonOver02");
				// Stops a running fade-out so it doesn't compete with this fade-in.
				DOTween.Kill(string.Concat(id, "pointerExitTween"));
				Sequence sequence = DOTween.Sequence();
				if (isToggle)
				{
					mouseOverImage.sprite = overSprite;
				}
				sequence.Insert(0f, mouseOverImage.DOFade(highlightedColor.a, fadeTime));
				sequence.Insert(0f, mouseOverImage.DOColor(highlightedColor, fadeTime));
				if (overText != null)
				{
					sequence.Insert(0f, overText.DOFade(highlightedTextColor.a, fadeTime));
				}
				if (additionalOverSprites != null)
				{
					sequence.Insert(0f, additionalOverSprites.DOFade(groupHighlightColor.a, fadeTime));
				}
				// Runs on unscaled time, so the hover still animates when Time.timeScale is 0.
				sequence.SetUpdate(isIndependentUpdate: true);
				sequence.SetId(string.Concat(id, "pointerEnterTween"));
				sequence.Play();
			}
			else
			{
				// Deactive is the only state left here; it fades the text and group to their
				// disabled-highlight alphas but leaves the overlay image untouched.
				DOTween.Kill(string.Concat(id, "pointerExitTween"));
				Sequence sequence2 = DOTween.Sequence();
				if (overText != null)
				{
					sequence2.Insert(0f, overText.DOFade(disabledHighlightedTextColor.a, fadeTime));
				}
				if (additionalOverSprites != null)
				{
					sequence2.Insert(0f, additionalOverSprites.DOFade(groupDisabledHighlightColor.a, fadeTime));
				}
				sequence2.SetUpdate(isIndependentUpdate: true);
				sequence2.SetId(string.Concat(id, "pointerEnterDisabledTween"));
				sequence2.Play();
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isPointerOverButton = false;
		// Freezed buttons keep whatever hover visuals they have; Locked falls through and fades
		// out like the other states.
		if (buttonState == ButtonStates.Freezed)
		{
			return;
		}
		// Either enter tween may be running, so both are killed before fading out.
		DOTween.Kill(string.Concat(id, "pointerEnterTween"));
		DOTween.Kill(string.Concat(id, "pointerEnterDisabledTween"));
		// A toggle that is on keeps its highlighted overlay; only its sprite changes, plus the
		// group alpha when pointerExitHideGroup is set.
		if (!isToggle || !toggleActive)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.Insert(0f, mouseOverImage.DOFade(0f, fadeTime));
			if (buttonState == ButtonStates.Active)
			{
				if (overText != null)
				{
					sequence.Insert(0f, overText.DOFade(normalTextColor.a, fadeTime));
				}
				if (additionalOverSprites != null)
				{
					sequence.Insert(0f, additionalOverSprites.DOFade(groupNormalColor.a, fadeTime));
				}
			}
			else
			{
				if (overText != null)
				{
					// Deactive and Locked both fade the text to disabledColor's alpha.
					sequence.Insert(0f, overText.DOFade(disabledColor.a, fadeTime));
				}
				if (additionalOverSprites != null)
				{
					sequence.Insert(0f, additionalOverSprites.DOFade(groupDisabledNormalColor.a, fadeTime));
				}
			}
			sequence.SetUpdate(isIndependentUpdate: true);
			sequence.SetId(string.Concat(id, "pointerExitTween"));
			sequence.Play();
		}
		else
		{
			if (isToggle && toggleActive && toggleActiveSprite != null)
			{
				mouseOverImage.sprite = toggleActiveSprite;
			}
			else if (isToggle && !toggleActive)
			{
				mouseOverImage.sprite = overSprite;
			}
			if (additionalOverSprites != null && pointerExitHideGroup)
			{
				additionalOverSprites.DOFade(groupNormalColor.a, fadeTime);
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Only an Active button that isn't an already-on toggle reacts. The up tween is killed so
		// it can't overwrite pressedColor.
		if (buttonState != ButtonStates.Freezed && buttonState == ButtonStates.Active && !toggleActive)
		{
			DOTween.Kill(string.Concat(id, "pointerUpTween"));
			DOTween.Kill(string.Concat(id, "pointerEnterTween"));
			mouseOverImage.color = pressedColor;
			// Because the branch requires toggleActive to be false, a press can only switch a
			// toggle on; within this class, SetToggle(false) is what switches it off.
			if (isToggle)
			{
				toggleActive = !toggleActive;
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Freezed, Locked and Deactive buttons play the error sound unless disableClickSound is
		// set.
		if (buttonState == ButtonStates.Freezed)
		{
			if (!disableClickSound)
			{
				MasterAudio.PlaySoundAndForget("buttonError01");
			}
		}
		else if (buttonState == ButtonStates.Locked)
		{
			if (!disableClickSound)
			{
				MasterAudio.PlaySoundAndForget("buttonError01");
			}
		}
		else if (buttonState == ButtonStates.Active && !toggleActive)
		{
			if (!disableClickSound)
			{
				MasterAudio.PlaySoundAndForget("buttonPress02");
			}
			// Tweens the overlay from pressedColor back to highlightedColor. A toggle just
			// switched on by OnPointerDown reaches the last branch instead, so it gets the sound
			// but no tween, and its overlay stays at pressedColor.
			Sequence sequence = DOTween.Sequence();
			sequence.Insert(0f, mouseOverImage.DOColor(highlightedColor, fadeTime));
			sequence.SetUpdate(isIndependentUpdate: true);
			sequence.SetId(string.Concat(id, "pointerUpTween"));
			sequence.Play();
		}
		else if (buttonState == ButtonStates.Deactive)
		{
			if (!disableClickSound)
			{
				MasterAudio.PlaySoundAndForget("buttonError01");
			}
		}
		else if (buttonState == ButtonStates.Active && toggleActive && !disableClickSound)
		{
			MasterAudio.PlaySoundAndForget("buttonPress02");
		}
	}

	/// <summary>
	/// Turns the EventTrigger cached in Awake on or off; the setter does nothing when the object
	/// has no EventTrigger.
	/// </summary>
	public bool eventTrigger
	{
		get
		{
			return trigger.enabled;
		}
		set
		{
			if (trigger != null)
			{
				trigger.enabled = value;
			}
		}
	}

	/// <summary>
	/// While the button is hovered, the overlay and group are not hidden, so the current highlight
	/// stays until pointer exit.
	/// </summary>
	public void SetActive()
	{
		buttonState = ButtonStates.Active;
		normalImage.sprite = normalSprite;
		mouseOverImage.sprite = overSprite;
		normalImage.color = normalColor;
		if (!isPointerOverButton)
		{
			mouseOverImage.color = new Color(1f, 1f, 1f, 0f);
			if (additionalOverSprites != null)
			{
				additionalOverSprites.alpha = groupNormalColor.a;
			}
		}
	}

	/// <summary>
	/// Unlike SetActive, this ignores hover, leaves the overlay color unchanged and shows the group
	/// at full alpha.
	/// </summary>
	public void SetActiveForced()
	{
		buttonState = ButtonStates.Active;
		normalImage.sprite = normalSprite;
		mouseOverImage.sprite = overSprite;
		normalImage.color = normalColor;
		if (additionalOverSprites != null)
		{
			additionalOverSprites.alpha = 1f;
		}
	}

	/// <summary>
	/// The sprites change only when deactiveSprite is assigned. The text keeps normalTextColor's
	/// hue but takes disabledColor's alpha.
	/// </summary>
	public void SetDeactive()
	{
		buttonState = ButtonStates.Deactive;
		if (deactiveSprite != null)
		{
			normalImage.sprite = deactiveSprite;
			mouseOverImage.sprite = deactiveSprite;
		}
		normalImage.color = disabledColor;
		if (!isPointerOverButton)
		{
			mouseOverImage.color = new Color(1f, 1f, 1f, 0f);
			if (additionalOverSprites != null)
			{
				additionalOverSprites.alpha = groupDisabledNormalColor.a;
			}
		}
		if (overText != null)
		{
			overText.color = new Color(normalTextColor.r, normalTextColor.g, normalTextColor.b, disabledColor.a);
		}
	}

	/// <summary>
	/// Unlike SetDeactive, this assigns lockedSprite without a check and gives the text the full
	/// disabledColor.
	/// </summary>
	public void SetLocked()
	{
		buttonState = ButtonStates.Locked;
		normalImage.sprite = lockedSprite;
		mouseOverImage.sprite = lockedSprite;
		normalImage.color = disabledColor;
		if (!isPointerOverButton)
		{
			mouseOverImage.color = new Color(1f, 1f, 1f, 0f);
			if (additionalOverSprites != null)
			{
				additionalOverSprites.alpha = groupDisabledNormalColor.a;
			}
		}
		if (overText != null)
		{
			overText.color = disabledColor;
		}
	}

	/// <summary>
	/// Hides the overlay even while hovered and leaves the text and group as they were;
	/// OnPointerExit then changes nothing while the button is frozen.
	/// </summary>
	public void SetFreezed()
	{
		buttonState = ButtonStates.Freezed;
		normalImage.sprite = freezedSprite;
		mouseOverImage.sprite = freezedSprite;
		normalImage.color = normalColor;
		mouseOverImage.color = new Color(1f, 1f, 1f, 0f);
	}

	/// <summary>
	/// Applies the toggle state and its colors at once, without tweens. Switching on leaves the
	/// group alone when pointerExitHideGroup is set. Switching off sets the group alpha to
	/// groupDisabledNormalColor's alpha whatever the buttonState.
	/// </summary>
	public void SetToggle(bool _value)
	{
		if (_value)
		{
			toggleActive = true;
			mouseOverImage.color = highlightedColor;
			if (overText != null)
			{
				overText.color = highlightedTextColor;
			}
			if (additionalOverSprites != null && !pointerExitHideGroup)
			{
				additionalOverSprites.alpha = groupHighlightColor.a;
			}
		}
		else
		{
			toggleActive = false;
			mouseOverImage.color = new Color(1f, 1f, 1f, 0f);
			if (additionalOverSprites != null)
			{
				additionalOverSprites.alpha = groupDisabledNormalColor.a;
			}
			if (overText != null)
			{
				overText.color = normalTextColor;
			}
		}
	}

	public Sprite setNormalSprite
	{
		get
		{
			return normalSprite;
		}
		// Also shows the new sprite immediately, whatever the current state.
		set
		{
			normalSprite = value;
			normalImage.sprite = normalSprite;
		}
	}

	public Sprite setDeactiveSprite
	{
		get
		{
			return deactiveSprite;
		}
		// Only stores the sprite; it takes effect on the next SetDeactive.
		set
		{
			deactiveSprite = value;
		}
	}

	public Sprite setOverSprite
	{
		// Returns the overlay's current sprite, which may be a locked, freezed or deactive sprite
		// rather than overSprite.
		get
		{
			return mouseOverImage.sprite;
		}
		set
		{
			overSprite = value;
			mouseOverImage.sprite = overSprite;
		}
	}

	public Sprite setFreezedSprite
	{
		get
		{
			return freezedSprite;
		}
		// Only stores the sprite; it takes effect on the next SetFreezed.
		set
		{
			freezedSprite = value;
		}
	}

	public Color setNormalColor
	{
		// Applied to normalImage at once and kept for later state changes.
		set
		{
			normalImage.color = value;
			normalColor = value;
		}
	}

	public Color setHighlightColor
	{
		// Only stored; used by the next hover tween, release tween or SetToggle(true).
		set
		{
			highlightedColor = value;
		}
	}
}
