using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world whose saved preferences live in a fresh temporary folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "trials-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		EngineHost.Reset();
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	/// <summary>A new object under parent (or a root) with the given components.</summary>
	protected static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	protected static void AssertNoExceptions()
	{
		Assert.True(EngineHost.Exceptions.Count == 0, EngineHost.Exceptions.Count == 0 ? "" : EngineHost.Exceptions[0].ToString());
	}
}
