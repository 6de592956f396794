using UnityEngine;
using Xunit;

/// <summary>G18: the small pieces, each its own job.</summary>
public class SmallPiecesTests
{
	[Fact]
	public void DestroyAfterTime_removes_its_object_once_waitTime_has_passed()
	{
		GameObject timed = null;
		Host.Scene(() => { timed = new GameObject("Timed"); timed.AddComponent<DestroyAfterTime>().waitTime = 2; });
		Player.Run(1.9f);
		Assert.True(timed);
		Player.Run(0.2f);
		Assert.False(timed);
	}
}
