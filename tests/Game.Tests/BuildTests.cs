/*
 * Builds four points, links three of them in a triangle and leaves the fourth alone, then expects
 * GetPath to return the route through B and, for the lone point, a list holding only that point's
 * index.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BuildTests : SceneTest
{
    [Fact]
    public void GetPathTakesTheShorterTwoHopRouteAndGivesTheEndAloneWhenUnreachable()
    {
        // Weights are truncated hundredths: 1.009 + 1.009 weigh 100 + 100, the direct 2.018 weighs 201.
        GraphPoint a = Point("A", 0, 0), b = Point("B", 1.009f, 0), c = Point("C", 2.018f, 0), lone = Point("D", 5, 5);
        a.LinkPoint(b);
        b.LinkPoint(c);
        a.LinkPoint(c);
        GraphManager manager = new GameObject("GraphManager").AddComponent<GraphManager>();

        List<int> path = manager.GetPath(a, c);
        Assert.Equal(new[] { a, b, c }, path.ConvertAll(manager.GetPointFromIndex));
        Assert.Equal(new List<int> { manager.GetIndexFromPoint(lone) }, manager.GetPath(a, lone));
    }
}
