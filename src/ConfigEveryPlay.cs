/// <summary>
/// On Awake, and only when game is Santa, copies each non-empty credential string onto the
/// Everyplay component on the same object. A null or empty field leaves Everyplay's own value in
/// place, as does a missing component.
/// </summary>
public class ConfigEveryPlay : UnityEngine.MonoBehaviour
{
	public enum Games
	{
		Eddie,
		Rider,
		Santa
	}

	public Games game;
	public string clientId;
	public string clientSecret;
	public string redirectURI;

	void Awake()
	{
		if (game == Games.Santa)
		{
			Everyplay everyplay = GetComponent<Everyplay>();
			if (everyplay != null)
			{
				if (clientId != null && clientId.Length > 0)
				{
					everyplay.clientId = clientId;
				}
					
				if (clientSecret != null && clientSecret.Length > 0)
				{
					everyplay.clientSecret = clientSecret;
				}
					
				if (redirectURI != null && redirectURI.Length > 0)
				{
					everyplay.redirectURI = redirectURI;
				}
			}
		}
	}
}
