using Board;
using Windows.Foundation;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class ConnectorGeometryTests
{
    private static readonly Rect Left = new(0, 0, 100, 50);

    [Fact]
    public void StraightLink_RunsBetweenFacingSides_WithItsLabelHalfway()
    {
        var right = new Rect(300, 0, 100, 50);
        var path = ConnectorGeometry.BuildConnectorPath(Left, right, NoteLink.StraightStyle);
        // Ends sit 4 px off the facing sides (100 + 4 = 104, 300 - 4 = 296), at the mid-height of
        // 25.
        Assert.Equal([new Point(104, 25), new Point(296, 25)], path);
        Assert.Equal(new Point(200, 25), ConnectorGeometry.PointAlongPath(path, 0.5));
        // Swapping the cards reverses the path.
        Assert.Equal([new Point(296, 25), new Point(104, 25)], ConnectorGeometry.BuildConnectorPath(right, Left, NoteLink.StraightStyle));
    }

    [Fact]
    public void OrthogonalLink_TurnsHalfwayOnTheAxisItLeaves()
    {
        var across = ConnectorGeometry.BuildConnectorPath(Left, new Rect(300, 100, 100, 50), NoteLink.OrthogonalStyle);
        // Leaving sideways, the turn is at x = (104 + 296) / 2 = 200, then it runs down to the
        // target's mid-height of 125.
        Assert.Equal([new Point(104, 25), new Point(200, 25), new Point(200, 125), new Point(296, 125)], across);
        var below = ConnectorGeometry.BuildConnectorPath(Left, new Rect(60, 300, 100, 50), NoteLink.OrthogonalStyle);
        // Leaving downward from 50 + 4 = 54 to 300 - 4 = 296, the turn is at y = 175; 110 is the
        // target's centre x.
        Assert.Equal([new Point(50, 54), new Point(50, 175), new Point(110, 175), new Point(110, 296)], below);
    }

    [Fact]
    public void ALinkWithNoStyle_IsACurveBetweenTheSameEnds()
    {
        var curve = ConnectorGeometry.BuildConnectorPath(Left, new Rect(300, 0, 100, 50), "");
        // An unknown style gives a 33-point curve whose middle sample, index 16, is the halfway
        // point.
        Assert.Equal(33, curve.Count);
        Assert.Equal(new Point(104, 25), curve[0]);
        Assert.Equal(new Point(200, 25), curve[16]);
        Assert.Equal(new Point(296, 25), curve[^1]);
    }

    [Fact]
    public void PointAlongPath_GoesByLength_ClampsAndSkipsRepeatedPoints()
    {
        List<Point> elbow = [new(0, 0), new(0, 0), new(10, 0), new(10, 30)];
        // The length is 0 + 10 + 30 = 40, and half is 20: ten across, then ten down. The repeated
        // point adds no length.
        Assert.Equal(new Point(10, 10), ConnectorGeometry.PointAlongPath(elbow, 0.5));
        // The fraction is clamped to 0..1.
        Assert.Equal(new Point(0, 0), ConnectorGeometry.PointAlongPath(elbow, -1));
        Assert.Equal(new Point(10, 30), ConnectorGeometry.PointAlongPath(elbow, 2));
        Assert.Equal(new Point(7, 7), ConnectorGeometry.PointAlongPath([new(7, 7)], 0.5));
        // An empty path gives the default point.
        Assert.Equal(default, ConnectorGeometry.PointAlongPath([], 0.5));
    }

    [Fact]
    public void EdgeRules_ForHitsAndAttachPoints()
    {
        // Rectangles that only touch at x = 100 do not intersect; a one-pixel overlap does.
        Assert.False(ConnectorGeometry.Intersects(Left, new Rect(100, 0, 50, 50)));
        Assert.True(ConnectorGeometry.Intersects(Left, new Rect(99, 49, 50, 50)));
        List<Point> line = [new(0, 0), new(10, 0)];
        Assert.Equal(5, ConnectorGeometry.DistanceToPath(line, new Point(5, 5)));
        Assert.Equal(10, ConnectorGeometry.DistanceToPath(line, new Point(20, 0)));
        // A single point has no segment to measure against.
        Assert.Equal(double.MaxValue, ConnectorGeometry.DistanceToPath([new(0, 0)], new Point(0, 0)));
        // The projection runs along the ray from the centre (50, 25): toward (150, 35) it meets
        // the right side at t = 0.5, so y = 30.
        Assert.Equal(new Point(100, 30), ConnectorGeometry.ProjectToRectEdge(Left, new Point(150, 35)));
        Assert.Equal(new Point(50, 0), ConnectorGeometry.ProjectToRectEdge(Left, new Point(50, -80)));
        Assert.Equal(new Point(50, 25), ConnectorGeometry.ProjectToRectEdge(Left, new Point(50, 25)));
    }
}
