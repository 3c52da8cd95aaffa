/*
 * Builds a one-lane map whose L-shaped path runs from (0,0,0) to (10,0,0) and on to (10,0,30). Map
 * checks whether a point lies on the lane and finds the closest point on the path.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
	static Map LShapedLane()
	{
		MapPath path = new MapPath(3);
		path.SetPoint(new Vector3(0, 0, 0), 0);
		path.SetPoint(new Vector3(10, 0, 0), 1);
		path.SetPoint(new Vector3(10, 0, 30), 2);
		Map map = new Map(1, 0);
		map.SetPath(path, 0);
		return map;
	}

	[Fact]
	public void APointIsOnTheLaneWithinItsRadius()
	{
		Map map = LShapedLane();
		// The points inside are 9.5 and 9 from their nearest segment; the points outside are 10.5
		// from the first segment and 11 past the end.
		Assert.True(map.IsPointInPaths(new Vector3(5, 0, 9.5f)));
		Assert.True(map.IsPointInPaths(new Vector3(19, 0, 20)));
		Assert.False(map.IsPointInPaths(new Vector3(5, 0, -10.5f)));
		Assert.False(map.IsPointInPaths(new Vector3(10, 0, 41)));
	}

	[Fact]
	public void TheClosestPointLiesOnTheNearestSegmentAndStopsAtTheEnds()
	{
		Map map = LShapedLane();
		// (14,0,4) projects onto the second segment at (10,0,4) and (3,0,-2) onto the first at
		// (3,0,0); (-5,0,-5) and (12,0,50) are clamped to the path's start and end points.
		Assert.Equal(new Vector3(10, 0, 4), map.GetClosestPointInPath(new Vector3(14, 0, 4)));
		Assert.Equal(new Vector3(3, 0, 0), map.GetClosestPointInPath(new Vector3(3, 0, -2)));
		Assert.Equal(Vector3.zero, map.GetClosestPointInPath(new Vector3(-5, 0, -5)));
		Assert.Equal(new Vector3(10, 0, 30), map.GetClosestPointInPath(new Vector3(12, 0, 50)));
	}
}
