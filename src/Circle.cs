/// <summary>
/// Draws a circle of the given radius as a closed four-point RageSpline, with one point on each
/// axis and tangent handles scaled by kappa so that each Bézier segment approximates a quarter arc.
/// Start caches the spline and builds the points. Update retries that build until it succeeds.
/// Whenever radius differs from the radius last applied, Update moves the same four points in place
/// and refreshes the mesh. It runs in edit mode as well, so inspector changes show at once.
/// </summary>
[UnityEngine.RequireComponent(typeof(RageSpline))]
[UnityEngine.ExecuteInEditMode]
public class Circle : UnityEngine.MonoBehaviour
{
	private RageSpline spline;
	/// <summary>
	/// Radius last written to the points; Update compares it with radius to decide whether to
	/// rebuild.
	/// </summary>
	private float splineRadius;
	/// <summary>
	/// Becomes true only after InitSpline gets past its null check and adds the points.
	/// </summary>
	private bool initialized;
	
	public float width = 0.01f;
	public float radius;
	/// <summary>
	/// Standard cubic Bézier circle constant; for radius 2 each handle sits about 1.1046 units from
	/// its point.
	/// </summary>
	private float kappa = 0.5522848f;
	
	void 
	Start()
	{
		spline = GetComponent<RageSpline>();
		
		// Makes splineRadius differ from radius, so the first Update that reaches the check
		// rewrites the points.
		splineRadius = radius - 1;
		
		InitSpline();
	}

	void 
	Update()
	{
		// Both Update and InitSpline do nothing until the RageSpline's inner spline exists.
		if (spline.spline == null)
		{
			return;
		}
		
		if (initialized == false)
		{
			InitSpline();
		}
		
		if (splineRadius != radius)
		{
			// Points go left, top, right, bottom, and each handle pair is perpendicular to the
			// radius, so the outline stays round.
			spline.SetPoint( 0, new UnityEngine.Vector3( -radius, 0f, 0f ), new UnityEngine.Vector3( 0f, -kappa * radius, 0f ), new UnityEngine.Vector3( 0f, kappa * radius, 0f ), width, true );
			spline.SetPoint( 1, new UnityEngine.Vector3( 0f, radius, 0f ), new UnityEngine.Vector3( -kappa * radius, 0f, 0f ), new UnityEngine.Vector3( kappa * radius, 0f, 0f ), width, true );
			spline.SetPoint( 2, new UnityEngine.Vector3( radius, 0f, 0f ), new UnityEngine.Vector3( 0f, kappa * radius, 0f ), new UnityEngine.Vector3( 0f, -kappa * radius, 0f ), width, true );
			spline.SetPoint( 3, new UnityEngine.Vector3( 0f, -radius, 0f ), new UnityEngine.Vector3( kappa * radius, 0f, 0f ), new UnityEngine.Vector3( -kappa * radius, 0f, 0f ), width, true );
			splineRadius = radius;

			spline.RefreshMesh();
		}		
	}
	
	void 
	InitSpline()
	{
		if (spline.spline == null)
		{
			return;
		}
		
		// Clearing first keeps a repeated build at exactly four points instead of appending more.
		spline.ClearPoints();
		
		spline.AddPoint( 0, new UnityEngine.Vector3( -radius, 0f, 0f ), new UnityEngine.Vector3( 0f, -kappa * radius, 0f ), new UnityEngine.Vector3( 0f, kappa * radius, 0f ), width, true );
		spline.AddPoint( 1, new UnityEngine.Vector3( 0f, radius, 0f ), new UnityEngine.Vector3( -kappa * radius, 0f, 0f ), new UnityEngine.Vector3( kappa * radius, 0f, 0f ), width, true );
		spline.AddPoint( 2, new UnityEngine.Vector3( radius, 0f, 0f ), new UnityEngine.Vector3( 0f, kappa * radius, 0f ), new UnityEngine.Vector3( 0f, -kappa * radius, 0f ), width, true );
		spline.AddPoint( 3, new UnityEngine.Vector3( 0f, -radius, 0f ), new UnityEngine.Vector3( kappa * radius, 0f, 0f ), new UnityEngine.Vector3( -kappa * radius, 0f, 0f ), width, true );
		
		spline.RefreshMesh();
		
		initialized = true;
	}
}
