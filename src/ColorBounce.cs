/// <summary>
/// Each frame sets the sibling TDQStretch's colour between color1 and color2 using |sin(time ×
/// speed)|. The colour pulses from color1 to color2 and back every π/speed seconds, about 3.14 s at
/// speed 1.
/// </summary>
public class ColorBounce : UnityEngine.MonoBehaviour
{
	public UnityEngine.Color color1 = UnityEngine.Color.white;
	public UnityEngine.Color color2 = UnityEngine.Color.red;
	public float speed = 1;
	
	float colorFloat = 0;
	TDQStretch tdq;
	
	private void Start () 
	{
		tdq = gameObject.GetComponent<TDQStretch>();
	}
	
	private void Update () 
	{
		colorFloat = UnityEngine.Mathf.Sin(UnityEngine.Time.time * speed);
		colorFloat = UnityEngine.Mathf.Abs(colorFloat);
		tdq.Color = UnityEngine.Color.Lerp(color1, color2, colorFloat);
	}
}
