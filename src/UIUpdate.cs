using UnityEngine;

/// <summary>
/// Switches UI input off and on. Disable and Enable come in pairs, so input is back on only when
/// every Disable has had its Enable; the component is enabled exactly while input is on.
/// </summary>
public class UIUpdate : UtilsMonoSceneSingleton<UIUpdate>
{
	private int disableCount = 0;

	public void Disable()
	{
		++disableCount;
		enabled = false;
	}

	public void Enable()
	{
		disableCount = Mathf.Max(0, disableCount - 1);
		enabled = disableCount == 0;
	}
}
