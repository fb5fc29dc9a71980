using System.Collections.Generic;

/// <summary>
/// Lasting object that updates the registered social system parts each frame. A part may add or
/// remove parts, itself too, during the pass; one removed before its turn is not updated.
/// </summary>
public class SocialSystemManager : UtilsMonoSingleton<SocialSystemManager>
{
	private List<SocialSystemComponent> components = new List<SocialSystemComponent>();

	public static bool IsRegistered(SocialSystemComponent component)
	{
		return Instance.components.Contains(component);
	}

	public static void AddToUpdateList(SocialSystemComponent component)
	{
		Instance.components.Add(component);
	}

	public static void RemoveFromUpdateList(SocialSystemComponent component)
	{
		Instance.components.Remove(component);
	}

	/// <summary>
	/// The main Facebook user is known only once someone has logged in.
	/// </summary>
	public bool IsFBLoggedIn()
	{
		return DFaceBook.mainUser != null;
	}

	void Update()
	{
		foreach (SocialSystemComponent component in components.ToArray())
		{
			if (components.Contains(component))
			{
				component.Update();
			}
		}
	}
}
