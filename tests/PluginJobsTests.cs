/*
 * Runs single plugin components under the test engine host: each test builds one inside
 * EngineHost.Build, steps frames and checks the component or its GameObject. The cases cover a
 * circle spline following its radius and Everyplay settings copied for the Santa config only. They
 * also cover an Everyplay-only object's visibility by processor count and platform, and a
 * multi-transform moving and tweening between named poses.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PluginJobsTests : GameTest
{
	/// <summary>
	/// Creates a GameObject named after T that carries T, and runs setUp within the same Build
	/// call, so the fields are set before building ends.
	/// </summary>
	static T Build<T>(System.Action<T> setUp) where T : Component
	{
		T made = null;
		EngineHost.Build(() => { made = (T)Make(typeof(T).Name, null, typeof(T)).GetComponent(typeof(T)); setUp(made); });
		return made;
	}

	[Fact]
	public void CircleSplinePointsFollowRadius()
	{
		Circle circle = Build<Circle>(c => c.radius = 2f);
		EngineHost.Step(2);
		// The list is read once here and checked again after the radius change, so the points are
		// expected to be updated in place, still four of them.
		List<RageSpline.Point> points = circle.GetComponent<RageSpline>().spline.points;
		Assert.Equal(new[] { new Vector3(-2, 0, 0), new Vector3(0, 2, 0), new Vector3(2, 0, 0), new Vector3(0, -2, 0) }, points.ConvertAll(p => p.position));
		circle.radius = 3f;
		EngineHost.Step(1);
		Assert.Equal(new Vector3(0, 3, 0), points[1].position);
		Assert.Equal(4, points.Count);
		AssertNoExceptions();
	}

	[Fact]
	public void EveryplaySettingsCopiedWhenGivenForSanta()
	{
		ConfigEveryPlay santa = null, rider = null;
		EngineHost.Build(() =>
		{
			santa = Make("Santa", null, typeof(Everyplay), typeof(ConfigEveryPlay)).GetComponent<ConfigEveryPlay>();
			santa.game = ConfigEveryPlay.Games.Santa;
			santa.clientId = "santa-id";
			santa.clientSecret = "";
			santa.GetComponent<Everyplay>().clientSecret = "own-secret";
			santa.GetComponent<Everyplay>().redirectURI = "own-uri";
			rider = Make("Rider", null, typeof(Everyplay), typeof(ConfigEveryPlay)).GetComponent<ConfigEveryPlay>();
			rider.game = ConfigEveryPlay.Games.Rider;
			rider.clientId = "rider-id";
		});
		Everyplay everyplay = santa.GetComponent<Everyplay>();
		Assert.Equal(new[] { "santa-id", "own-secret", "own-uri" }, new[] { everyplay.clientId, everyplay.clientSecret, everyplay.redirectURI });
		Assert.Null(rider.GetComponent<Everyplay>().clientId);
	}

	[Fact]
	public void EveryplayOnlyObjectHiddenWhenUnsupportedOrOneCore()
	{
		System.Func<bool, bool> shown = opposite => Build<FEVisibleIfEveryplaySupported>(v => v.opposite = opposite).gameObject.activeSelf;
		Assert.True(shown(false));
		Assert.False(shown(true));
		// One processor flips both results. The Windows player then hides the plain object even
		// with four processors.
		EngineHost.ProcessorCount = 1;
		Assert.False(shown(false));
		Assert.True(shown(true));
		EngineHost.ProcessorCount = 4;
		EngineHost.Platform = RuntimePlatform.WindowsPlayer;
		Assert.False(shown(false));
	}

	static UtilsMultiTransform Poses()
	{
		return Build<UtilsMultiTransform>(m =>
		{
			m.transforms.Add(new UtilsMultiTransform.NamedTransform { name = "home", localScale = Vector3.one, localRotation = Quaternion.identity });
			m.transforms.Add(new UtilsMultiTransform.NamedTransform { name = "away", localPosition = new Vector3(10, 0, 0), localScale = new Vector3(2, 2, 2), localRotation = Quaternion.Euler(0, 0, 90) });
			// Index 1 is the "away" pose, so the object starts at x 10.
			m.switchToTransform = 1;
		});
	}

	[Fact]
	public void MultiTransformMovesAndTweensToNamedPoses()
	{
		UtilsMultiTransform poses = Poses();
		Transform t = poses.transform;
		Assert.Equal(new Vector3(10, 0, 0), t.localPosition);
		poses.MoveTo("home");
		Assert.Equal(Vector3.zero, t.localPosition);
		Assert.Equal(0, poses.switchToTransform);

		List<object> done = new List<object>();
		poses.TweenTo("away", done.Add, "arrived", 0f);
		// After 15 frames the tween is partway and the callback has not run yet; 20 more frames
		// land it exactly and call back once with "arrived".
		EngineHost.Step(15);
		Assert.InRange(t.localPosition.x, 1f, 9f);
		Assert.Empty(done);
		EngineHost.Step(20);
		Assert.Equal(new Vector3(10, 0, 0), t.localPosition);
		Assert.Equal(new Vector3(2, 2, 2), t.localScale);
		Assert.True(Quaternion.Angle(t.localRotation, Quaternion.Euler(0, 0, 90)) < 0.1f);
		Assert.Equal(new object[] { "arrived" }, done);

		UtilsMultiTransform other = Poses();
		// A static call that moves both built instances home at once.
		UtilsMultiTransform.BroadcastMoveTo("home");
		Assert.Equal(Vector3.zero, t.localPosition);
		Assert.Equal(Vector3.one, other.transform.localScale);
		AssertNoExceptions();
	}
}
