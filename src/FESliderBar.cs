using UnityEngine;

/// <summary>
/// A bar showing CurrentValue out of Max: bar's x scale is its full scale times the fraction. With a
/// BoxCollider it is also a slider: a press jumps the value to the finger and a drag follows it
/// along the collider's x extent, reporting Drag while moving and EndDrag when let go. Values set
/// by code are reported as Set.
/// </summary>
public class FESliderBar : MonoBehaviour
{
	public enum Stages
	{
		Set,
		Drag,
		EndDrag
	}

	public delegate void ValueChanged(float newValue, Stages stage);

	public ValueChanged valueChangedCallBack;

	public Transform bar;

	[SerializeField]
	private float max = 1.0f;
	private float currentValue;
	private float fullScaleX = -1.0f;

	public float Max
	{
		get { return max; }
		set { max = value; UpdateBar(); }
	}

	public float CurrentValue
	{
		get { return currentValue; }
		set { SetValue(value, Stages.Set); }
	}

	void SetValue(float value, Stages stage)
	{
		currentValue = value;
		UpdateBar();
		if (valueChangedCallBack != null)
		{
			valueChangedCallBack(currentValue, stage);
		}
	}

	void UpdateBar()
	{
		if (bar == null)
		{
			return;
		}
		if (fullScaleX < 0.0f)
		{
			fullScaleX = bar.localScale.x;
		}
		Vector3 scale = bar.localScale;
		scale.x = fullScaleX * (max > 0.0f ? Mathf.Clamp01(currentValue / max) : 0.0f);
		bar.localScale = scale;
	}

	void OnPress(UIUser user)
	{
		user.StartDrag();
	}

	void OnDrag(UIUser user)
	{
		user.Dragging = true;
		OnDragUpdate(user);
	}

	void OnDragUpdate(UIUser user)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Vector3 local = transform.InverseTransformPoint(user.HoverDetails.hit.point);
		SetValue(Mathf.Clamp01((local.x - box.center.x) / box.size.x + 0.5f) * max, Stages.Drag);
	}

	void OnDrop(UIUser user)
	{
		SetValue(currentValue, Stages.EndDrag);
	}
}
