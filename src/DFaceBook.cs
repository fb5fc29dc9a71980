/// <summary>
/// Facebook data: the logged in player's own user, null while nobody is logged in.
/// </summary>
public static class DFaceBook
{
	public static FBUser mainUser = null;
}
