/*
 * Lays out children left to right in rows, starting a new row when the next child would pass the
 * available width. Measure and arrange run the same wrapping walk: measure sizes each child and
 * the panel, and arrange places children from their DesiredSize. Rows are as tall as their tallest
 * child, and the spacing properties go between items and between rows.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace Board;

internal sealed class WrapPanel : Panel
{
    public double HorizontalSpacing {
        get; set; }
    public double VerticalSpacing {
        get; set;
    }

    protected override Size MeasureOverride(Size available)
    {
        double x = 0d;
        double y = 0d;
        double rowHeight = 0d;
        double maxWidth = 0d;
        foreach (UIElement child in Children)
        {
            child.Measure(available);
            var size = child.DesiredSize;
            // The x > 0 check means a child wider than the whole width still goes on a row alone
            // instead of first pushing out an empty row.
            if (x > 0d && x + size.Width > available.Width)
            {
                y += rowHeight + VerticalSpacing;
                x = 0d;
                rowHeight = 0d;
            }
            x += size.Width + HorizontalSpacing;
            rowHeight = Math.Max(rowHeight, size.Height);
            // Takes off the trailing spacing added above, so a row's width ends at its last child.
            maxWidth = Math.Max(maxWidth, x - HorizontalSpacing);
        }
        // With unbounded width the panel reports its widest row. Otherwise it takes the full
        // available width. The height is the rows above plus the last row.
        return new Size(double.IsInfinity(available.Width) ? maxWidth : available.Width, y + rowHeight);
    }

    protected override Size ArrangeOverride(Size final)
    {
        double x = 0d;
        double y = 0d;
        double rowHeight = 0d;
        foreach (UIElement child in Children)
        {
            var size = child.DesiredSize;
            // Uses the arranged width. At width 100 with three 40-wide children and spacing 10,
            // the second child ends at x = 90 and the third wraps. If this width differs from the
            // measured one, rows can break in other places.
            if (x > 0d && x + size.Width > final.Width)
            {
                y += rowHeight + VerticalSpacing;
                x = 0d;
                rowHeight = 0d;
            }
            child.Arrange(new Rect(x, y, size.Width, size.Height));
            x += size.Width + HorizontalSpacing;
            rowHeight = Math.Max(rowHeight, size.Height);
        }
        return final;
    }
}
