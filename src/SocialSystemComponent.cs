/// <summary>
/// A part of the social system that needs a tick: SocialSystemManager calls Update each frame
/// while the part is in its update list.
/// </summary>
public class SocialSystemComponent
{
	public virtual void Update()
	{
	}
}
