using App.Resources;
using TackNote;
using Windows.Foundation;

namespace Board;

/// <summary>Pure geometry for the connectors between notes.</summary>
internal static class ConnectorGeometry
{
    /// <summary>Start, two control points and end of the connector between two boxes.
    /// The axis whose centre gap is larger relative to the boxes' combined size picks
    /// the side each end leaves from, so a link runs out of whichever side of each
    /// note the other one sits on.</summary>
    public static (Point p0, Point p1, Point p2, Point p3) GetConnectorAnchors(Rect a, Rect b)
    {
        var acx = a.X + a.Width / 2; var acy = a.Y + a.Height / 2;
        var bcx = b.X + b.Width / 2; var bcy = b.Y + b.Height / 2;
        var dx = bcx - acx; var dy = bcy - acy;

        Point p0, p3;
        (double X, double Y) n0, n1;
        // Gaps are normalised by the combined sizes; Max(1, …) avoids dividing by zero for empty
        // boxes. Ties go horizontal.
        if (Math.Abs(dx) / Math.Max(1, a.Width + b.Width) >= Math.Abs(dy) / Math.Max(1, a.Height + b.Height))
        {
            var sx = dx >= 0 ? 1.0 : -1.0;
            // The 4-unit offset keeps the line end and arrowhead just outside the note border.
            p0 = new Point(sx > 0 ? a.Right + 4 : a.Left - 4, acy);
            n0 = (sx, 0);
            p3 = new Point(sx > 0 ? b.Left - 4 : b.Right + 4, bcy);
            n1 = (-sx, 0);
        }
        else
        {
            var sy = dy >= 0 ? 1.0 : -1.0;
            p0 = new Point(acx, sy > 0 ? a.Bottom + 4 : a.Top - 4);
            n0 = (0, sy);
            p3 = new Point(bcx, sy > 0 ? b.Top - 4 : b.Bottom + 4);
            n1 = (0, -sy);
        }

        // Control handles are 40% of the end-to-end distance, clamped to 24..120; a 100-unit gap
        // gives 40, a 500-unit gap gives 120.
        var tension = Math.Min(120, Math.Max(24, Math.Sqrt((p3.X - p0.X) * (p3.X - p0.X) + (p3.Y - p0.Y) * (p3.Y - p0.Y)) * 0.4));
        return (p0,
                new Point(p0.X + n0.X * tension, p0.Y + n0.Y * tension),
                new Point(p3.X + n1.X * tension, p3.Y + n1.Y * tension),
                p3);
    }

    /// <summary>The connector as a polyline: a straight line, an elbow, or a sampled curve.</summary>
    public static List<Point> BuildConnectorPath(Rect a, Rect b, string style)
    {
        var (p0, p1, p2, p3) = GetConnectorAnchors(a, b);
        switch (style)
        {
            case var s when s == NoteLink.StraightStyle:
                return [p0, p3];
            case var s when s == NoteLink.OrthogonalStyle:
                // The handle direction shows which side the connector leaves from; the elbow turns
                // at the midpoint between the ends on that axis.
                if (Math.Abs(p1.X - p0.X) > Math.Abs(p1.Y - p0.Y))
                {
                    var mx = (p0.X + p3.X) / 2;
                    return [p0, new Point(mx, p0.Y), new Point(mx, p3.Y), p3];
                }
                var my = (p0.Y + p3.Y) / 2;
                return [p0, new Point(p0.X, my), new Point(p3.X, my), p3];
            default:
                var points = new List<Point>(33);
                // 32 segments, 33 points including both ends, with t stepping by 1/32.
                for (var i = 0; i <= 32; i++) points.Add(Cubic(p0, p1, p2, p3, i / 32.0));
                return points;
        }
    }

    private static Point Cubic(Point a, Point b, Point c, Point d, double t)
    {
        var inv = 1 - t;
        // Bernstein weights of a cubic Bézier; they sum to 1 for every t.
        var c0 = inv * inv * inv; var c1 = 3 * inv * inv * t; var c2 = 3 * inv * t * t; var c3 = t * t * t;
        return new Point(c0 * a.X + c1 * b.X + c2 * c.X + c3 * d.X,
                         c0 * a.Y + c1 * b.Y + c2 * c.Y + c3 * d.Y);
    }

    /// <summary>Total length of the polyline.</summary>
    public static double PathLength(List<Point> points)
    {
        var length = 0.0;
        for (var i = 1; i < points.Count; i++) length += Distance(points[i - 1], points[i]);
        return length;
    }
    public static double Distance(Point a, Point b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

    /// <summary>The point <paramref name="t"/> of the way along the line by arc length.</summary>
    public static Point PointAlongPath(List<Point> points, double t)
    {
        // An empty list returns the default point (0,0).
        if (points.Count < 2) return points.Count == 1 ? points[0] : default;
        var remaining = PathLength(points) * Math.Clamp(t, 0, 1);
        for (var i = 1; i < points.Count; i++)
        {
            var segment = Distance(points[i - 1], points[i]);
            // Zero-length segments are skipped, so duplicate points never divide by zero.
            if (remaining <= segment && segment > 0)
            {
                var fraction = remaining / segment;
                return new Point(points[i - 1].X + (points[i].X - points[i - 1].X) * fraction,
                                 points[i - 1].Y + (points[i].Y - points[i - 1].Y) * fraction);
            }
            remaining -= segment;
        }
        // Reached when rounding leaves a small remainder after the last segment.
        return points[^1];
    }

    /// <summary>Shortest distance from a point to the polyline.</summary>
    public static double DistanceToPath(List<Point> points, Point point)
    {
        // With fewer than two points no segment is checked and double.MaxValue is returned, which
        // never counts as a hit.
        var best = double.MaxValue;
        for (var i = 1; i < points.Count; i++)
        {
            var a = points[i - 1]; var b = points[i];
            var dx = b.X - a.X; var dy = b.Y - a.Y;
            var length2 = dx * dx + dy * dy;
            // Projection onto the segment, clamped to its ends; a zero-length segment measures to
            // its single point.
            var t = length2 == 0 ? 0 : Math.Clamp(((point.X - a.X) * dx + (point.Y - a.Y) * dy) / length2, 0, 1);
            best = Math.Min(best, Distance(new Point(a.X + dx * t, a.Y + dy * t), point));
        }
        return best;
    }

    /// <summary>Arrowhead: the tip, then the two corners on either side of a point
    /// <paramref name="length"/> back from it.</summary>
    public static Point[] ArrowHeadPoints(Point tip, Point from, double length)
    {
        var dx = tip.X - from.X;
        var dy = tip.Y - from.Y;
        // The floor stops division by zero when tip and from coincide; the direction is then (0,0)
        // and all three points collapse onto the tip.
        var distance = Math.Max(0.001, Math.Sqrt(dx * dx + dy * dy));
        dx /= distance; dy /= distance;
        var baseX = tip.X - dx * length;
        var baseY = tip.Y - dy * length;
        // The corners sit half the length to each side of the axis, so the head's base is as wide
        // as the head is long.
        var spread = length * 0.5;
        return [tip, new Point(baseX - dy * spread, baseY + dx * spread), new Point(baseX + dy * spread, baseY - dx * spread)];
    }

    /// <summary>Where a ray from the rect's centre through a point meets the rect's edge.</summary>
    public static Point ProjectToRectEdge(Rect rect, Point point)
    {
        var cx = rect.X + rect.Width / 2;
        var cy = rect.Y + rect.Height / 2;
        var dx = point.X - cx;
        var dy = point.Y - cy;
        if (dx == 0 && dy == 0) return new Point(cx, cy);

        // The smaller scale is the edge the ray reaches first; for a 100×50 rect and offset
        // (100,10), scale is min(0.5, 2.5) = 0.5, giving the right edge.
        var scale = Math.Min(
            dx == 0 ? double.MaxValue : rect.Width / 2 / Math.Abs(dx),
            dy == 0 ? double.MaxValue : rect.Height / 2 / Math.Abs(dy));
        return new Point(cx + dx * scale, cy + dy * scale);
    }

    /// <summary>The four edge midpoints: top, right, bottom, left.</summary>
    public static Point[] GetSideMidpoints(Rect rect) =>
        [
            new Point(rect.X + rect.Width / 2, rect.Y),
            new Point(rect.Right, rect.Y + rect.Height / 2),
            new Point(rect.X + rect.Width / 2, rect.Bottom),
            new Point(rect.X, rect.Y + rect.Height / 2),
        ];

    /// <summary>Grow a rectangle out from its centre, for hit tests that want a grab margin.</summary>
    public static Rect InflateRect(Rect rect, double delta) =>
        new(rect.X - delta, rect.Y - delta, rect.Width + 2 * delta, rect.Height + 2 * delta);

    /// <summary>
    /// Strict comparisons: rectangles that only share an edge do not intersect.
    /// </summary>
    public static bool Intersects(Rect a, Rect b) =>
        a.X < b.Right && b.X < a.Right && a.Y < b.Bottom && b.Y < a.Bottom;
}

/// <summary>The link styles a note stores for a line (the board's line-style menu ids); a
/// curved line stores none.</summary>
internal static class NoteLink
{
    public static string StraightStyle => StringTable.CachedString258();
    public static string OrthogonalStyle => StringTable.CachedString259();
}
