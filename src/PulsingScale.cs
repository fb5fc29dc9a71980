using UnityEngine;

/// <summary>
/// Pulses the object's scale around its scale at Awake while enabled, and rests at it when
/// disabled.
/// </summary>
public class PulsingScale : MonoBehaviour
{
	/// <summary>
	/// How far the scale swings: 0.1 pulses between 90% and 110%.
	/// </summary>
	public float amount = 0.1f;
	/// <summary>
	/// Pulses per second.
	/// </summary>
	public float speed = 1.0f;

	Vector3 baseScale;

	void Awake()
	{
		baseScale = transform.localScale;
	}

	void Update()
	{
		transform.localScale = baseScale * (1.0f + amount * Mathf.Sin(Time.time * speed * 2.0f * Mathf.PI));
	}

	void OnDisable()
	{
		transform.localScale = baseScale;
	}
}
