/*
 * On Start, assigns to the quad the bitmap of the first Range whose OS version window, and
 * platform when tested, matches, so array order decides priority. If no range matches, including
 * when the array is empty, the quad's GameObject can be deactivated instead.
 */
using UnityEngine;


/// <summary>
/// Stretches a specified bitmap for the OS its on, if its on a certain version
/// </summary>
public class FEOsDependantBitmap : MonoBehaviour
{
	public TDQStretch quad;
	public bool hideGOIfRangeNotFound = false;
	public Range[] ranges;
	
	void Start()
	{
		// The first valid range wins and returns at once; later ranges are never checked.
		for ( int i = 0; i < ranges.Length; ++i )
		{
			if( ranges[ i ].IsValid() )
			{
				quad.Bitmap = ranges[ i ].bitmap;
				return;
			}
		}
		
		// Reached only when no range matched.
		if( hideGOIfRangeNotFound ) {
			quad.gameObject.SetActive( false );
		}
	}

	[System.Serializable]
	public class Range
	{
		public TDBitmap bitmap;
		public float minInc = float.MinValue;
		/// <summary>
		/// The window is half-open: minInc 7 and maxNonInc 8 match 7.0 up to 7.99 but not 8.0. The
		/// defaults accept every version.
		/// </summary>
		public float maxNonInc = float.MaxValue;
		public RuntimePlatform platform = RuntimePlatform.IPhonePlayer;
		/// <summary>
		/// When false, only the version is checked and platform is ignored.
		/// </summary>
		public bool testPlatform = false;
		
		public bool IsValid()
		{
			float version = UtilsOsVersion.GetVersion();
			
			Debug.Log( "version = " + version );
			
			if( version >= minInc && version < maxNonInc )
			{
				Debug.Log( "Version ok" );
				if( ( testPlatform == false || Application.platform == platform ) ) {
					Debug.Log( "Platform ok" );
					return true;
				}
				Debug.Log( "Platform missmatch: " + Application.platform + "!=" + platform );
			}
			else {
				Debug.Log( "Version missmatch: " + version + ">=" + minInc + " " + maxNonInc );
			}
			
			return false;
		}
	}
}
