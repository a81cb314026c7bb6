// Stand-in for NGUI's UIInput and UISlider: values that fire their onChange delegates, the input's
// label showing the value (starred for passwords, defaultText when empty), selection and submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		Password,
	}

	public UILabel label;
	public string defaultText = string.Empty;
	public bool isSelected;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = string.Empty;
	InputType mType = InputType.Standard;

	public InputType inputType
	{
		get { return mType; }
		set { mType = value; UpdateLabel(); }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = string.Empty;
			if (value == mValue) return;
			mValue = value;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>What the return key does: runs onSubmit.</summary>
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	void OnSelect(bool selected)
	{
		isSelected = selected;
	}

	void UpdateLabel()
	{
		if (label == null) return;
		if (mValue.Length == 0) label.text = defaultText;
		else label.text = mType == InputType.Password ? new string('*', mValue.Length) : mValue;
	}
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}
