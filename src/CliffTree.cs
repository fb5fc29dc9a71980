/// <summary>
/// Makes a tree non-solid once something collides with it, playing the child "Leaf Particles"
/// system if it was found. It turns solid again when a collider whose name contains "Rock" leaves
/// the trigger, or when the game manager's restart-level callback fires.
/// </summary>
public class CliffTree : UnityEngine.MonoBehaviour
{
	private UnityEngine.ParticleSystem leafParticles;
	
	private void
	OnEnable()
	{
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.restartLevelCallBack += Restart;
	}
	
	private void
	OnDisable()
	{
		// The handler is only removed while the manager still exists, which matters when both
		// objects are torn down together.
		if (UtilsMonoSceneSingleton<TFGameMgr>.Exists())
		{
			UtilsMonoSceneSingleton<TFGameMgr>.Instance.restartLevelCallBack -= Restart;
		}
	}
	
	private void
	Restart()
	{
		collider.isTrigger = false;
	}
	
	private void
	Start()
	{
		if (transform.childCount > 0)
		{
			leafParticles = transform.Find("Leaf Particles").GetComponent<UnityEngine.ParticleSystem>();
		}
	}

	private void
	OnCollisionEnter(UnityEngine.Collision collision)
	{
		if (leafParticles)
		{
			leafParticles.Play();
		}
		
		collider.isTrigger = true;
	}
	
	private void
	OnCollisionStay(UnityEngine.Collision collision)
	{
		collider.isTrigger = true;
	}
	
	private void
	OnTriggerExit(UnityEngine.Collider other)
	{
		if (other.name.Contains("Rock") == true)
		{
			collider.isTrigger = false;
		}
	}
}
