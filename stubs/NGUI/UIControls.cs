// Stand-in for NGUI's UIButtonColor, UIButton, UIInput, UIProgressBar and UIEventTrigger; written from the game's callers.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Disabled }

	// In NGUI only the look changes, and nothing is drawn here; clicks depend on the collider.
	public void SetState(State state, bool instant) { }
}

public class UIButton : UIButtonColor
{
	public UILabel buttonLabel;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// The sprite shown in the normal state: the UISprite on the button's object.
	public string normalSprite
	{
		set
		{
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	void OnClick()
	{
		EventDelegate.Execute(onClick);
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
	public bool isSelected;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public void EnsureSelected()
	{
		isSelected = true;
	}
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

// The start hangs the pull-down of a list (HomeScreenController.dragObject) on onDragEnd; the console's `drag` sends OnDragEnd.
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	void OnDragEnd()
	{
		EventDelegate.Execute(onDragEnd);
	}
}
