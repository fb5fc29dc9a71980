/// <summary>
/// Facebook utilities.
/// </summary>
public static class UFacebook
{
	/// <summary>
	/// Posting needs a valid Facebook session.
	/// </summary>
	public static bool CanPost()
	{
		return Facebook.instance.isSessionValid();
	}
}
