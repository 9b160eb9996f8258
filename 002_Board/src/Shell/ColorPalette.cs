/*
 * Describes one visual theme for notes and renders its pieces: the ink colour, the stroke brush,
 * tint opacity and a paper-texture overlay. Current matches Prefs.Current.Theme against the Id of
 * each entry in the static All array. Callers then use that record to turn stored colour names
 * into hex (Resolve), adjust tint alpha (WithTintAlpha), build a non-interactive Canvas overlay
 * for a given size (BuildPaperTexture) and pick a border brush and thickness (CreateStrokeBrush).
 * The record holds no mutable state, so each call builds fresh brushes and geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using TackNote;
using Windows.Foundation;
using Windows.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Path = Microsoft.UI.Xaml.Shapes.Path;

namespace Shell;

/// <summary>
/// Positional theme data: Surface picks the base look and the special stroke and highlight cases;
/// Paper picks the texture pattern unless it equals the CachedString1425 value, in which case
/// Surface picks it instead. GlassTint caps tint alpha for glassy surfaces, and Designed turns the
/// design palette substitution on or off.
/// </summary>
internal sealed record ColorPalette(
    string Id, string Name, string Group, string Blurb,
    double Radius,
    string Ink,
    string Stroke,
    double StrokeAlpha,
    string Surface,
    string Paper = "plain",
    bool GlassLight = false,
    double GlassTint = 0.4,
    bool Designed = true
)
{
    /// <summary>
    /// A stored theme id that matches no entry, including one left over from a removed theme, falls
    /// back to the first entry in All rather than returning null.
    /// </summary>
    public static ColorPalette Current
        => All.FirstOrDefault(t => t.Id == Prefs.Current.Theme) ?? All[0];

    /// <summary>
    /// Exactly three Surface values count as glassy, and WithTintAlpha caps opacity only for those.
    /// </summary>
    public bool IsGlassy
        => Surface == StringTable.CachedString1420()
        || Surface == StringTable.CachedString1421()
        || Surface == StringTable.CachedString1422();

    /// <summary>
    /// Case-insensitive prefix test on the raw Ink string; it does not parse the colour.
    /// </summary>
    public bool DarkInk
        => Ink.StartsWith(StringTable.CachedString1423(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Swaps five specific colour keys for replacement values; any key not listed is left as is by
    /// ResolveDesignColor.
    /// </summary>
    private static readonly Dictionary<string, string> DesignPalette = new()
    {
        [StringTable.CachedString533()] = StringTable.CachedString1450(),
        [StringTable.CachedString970()] = StringTable.CachedString1451(),
        [StringTable.CachedString972()] = StringTable.CachedString1452(),
        [StringTable.CachedString974()] = StringTable.CachedString1453(),
        [StringTable.CachedString976()] = StringTable.CachedString1454(),
    };

    /// <summary>
    /// With Designed false the key is always returned unchanged, so themes built with that flag
    /// keep the plain colours.
    /// </summary>
    public string ResolveDesignColor(string key) => Designed && DesignPalette.TryGetValue(key, out var p) ? p : key;

    /// <summary>
    /// A colour name as Prefs stores it ("yellow", any case) gives its NoteColors hex; a hex or any
    /// other key passes as given. The result then goes through the design palette.
    /// </summary>
    public string Resolve(string key) => ResolveDesignColor(key.ToLowerInvariant() switch
    {
        "yellow" => NoteColors.Yellow,
        "pink" => NoteColors.Pink,
        "blue" => NoteColors.Blue,
        "green" => NoteColors.Green,
        "purple" => NoteColors.Purple,
        "white" => "#FFFFFF",
        "red" => "#D93A2B",
        _ => key,
    });

    /// <summary>
    /// Ink may carry an alpha suffix, so it goes through ParseHexWithAlpha instead of ParseColor
    /// directly.
    /// </summary>
    public Color InkColor
        => ParseHexWithAlpha(Ink);
    /// <summary>
    /// Stroke is parsed as a plain colour, and its opacity comes from StrokeAlpha.
    /// </summary>
    public Color StrokeColor
        => UiHelpers.WithOpacity(UiHelpers.ParseColor(Stroke), StrokeAlpha);

    // "#RRGGBB" or "#RRGGBBAA" → Color.
    private static Color ParseHexWithAlpha(string hex)
    {
        // The first seven characters ("#RRGGBB") give the RGB values. A string shorter than seven
        // characters throws on the range. For "#11223380" the last two digits, 0x80, give an alpha
        // of 128; any length other than nine keeps the colour that ParseColor returned.
        var b = UiHelpers.ParseColor(hex[..7]);
        return hex.Length == 9
            ? Color.FromArgb(Convert.ToByte(hex.Substring(7, 2), 16), b.R, b.G, b.B)
            : b;
    }

    /// <summary>
    /// Tints a note colour for the current theme: it may be warmed toward a tan first, and then its
    /// opacity is capped and clamped.
    /// </summary>
    public Color WithTintAlpha(Color color, double alpha)
    {
        // Moves the colour 45% of the way toward (200,162,107). Traced for white: R = 255 +
        // (200-255)*0.45 = 230.25, which truncates to 230.
        if (Paper == StringTable.CachedString1424())
            color = Blend(color, Color.FromArgb(255, 200, 162, 107), 0.45);
        // Glassy surfaces cap alpha at GlassTint plus a quarter of what remains. With GlassTint
        // 0.4 that is 0.4 + 0.6*0.25 = 0.55, so a requested 0.9 becomes 0.55.
        double effective = IsGlassy ? Math.Min(alpha, GlassTint + (1 - GlassTint) * 0.25) : alpha;
        // The 0.15 floor keeps a tint visible even when the caller asks for zero.
        return UiHelpers.WithOpacity(color, Math.Clamp(effective, 0.15, 1));
    }

    /// <summary>
    /// Linear interpolation per channel, truncated by the byte cast. The result is always fully
    /// opaque, whatever the alpha of from. An amount between 0 and 1 keeps every channel in byte
    /// range.
    /// </summary>
    private static Color Blend(Color from, Color to, double amount)
        => Color.FromArgb(
            255,
            (byte)(from.R + (to.R - from.R) * amount),
            (byte)(from.G + (to.G - from.G) * amount),
            (byte)(from.B + (to.B - from.B) * amount));

    /// <summary>
    /// Builds the texture and highlight overlay for a note of the given size. It returns null when
    /// the note is too small or when the theme adds nothing.
    /// </summary>
    public UIElement BuildPaperTexture(Size size, Color noteColor)
    {
        double width = size.Width,
            height = size.Height;
        // Below 2 px in either dimension no texture is drawn.
        if (width < 2 || height < 2)
            return null;
        var geo
            = new GeometryGroup();
        // Only the line-based branches set stroke. The dot branches fill their own Path and clear
        // geo, so the shared stroke step at the end skips them.
        Brush stroke = null;
        double thick = 1;
        var host = new Canvas
        {
            IsHitTestVisible = false,
            Width = width,
            Height = height,
        };

        // Paper equal to CachedString1425 hands the choice of pattern to Surface.
        var pattern = Paper == StringTable.CachedString1425() ? Surface : Paper;
        if (pattern == StringTable.CachedString1426())
        {
                // Ruled lines start at y=64, leaving a blank band at the top, and repeat every 22
                // px.
                for (double y = 64; y < height; y += 22)
                   
                    {
geo.Children.Add(
  new LineGeometry
  {
      StartPoint = new Point(0, y),
      EndPoint = new Point(width, y),
  }
);
                    }
                stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(85, 90, 143, 214));
                // A vertical margin rule at x=30, added straight to host. The stroked rules are
                // later inserted at index 0, so this line draws on top of them.
                host.Children.Add(new Line { X1 = 30, Y1 = 0, X2 = 30, Y2 = height,
                    Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(112, 217, 58, 43)), StrokeThickness = 1 });
        }
        else if (pattern == StringTable.CachedString1427())
        {
                // A square grid on 16 px spacing in both directions, drawn as a single stroked
                // geometry group.
                for (double y = 16; y < height; y += 16)
                   
                    {
geo.Children.Add(
  new LineGeometry
  {
      StartPoint = new Point(0, y),
      EndPoint = new Point(width, y),
  }
);
                    }
                for (double x = 16; x < width; x += 16)
                   
                    {
geo.Children.Add(
  new LineGeometry
  {
      StartPoint = new Point(x, 0),
      EndPoint = new Point(x, height),
  }
);
                    }
                stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(48, 43, 108, 217));
        }
        else if (pattern == StringTable.CachedString1428())
        {
                // A dot grid on an 18 px pitch with its first dot at (16,16).
                for (double y = 16; y < height; y += 18)
                for (double x = 16; x < width; x += 18)
                   
                    {
geo.Children.Add(
  new EllipseGeometry
  {
      Center = new Point(x, y),
      RadiusX = 1.1,
      RadiusY = 1.1,
  }
);
                    }
                host.Children.Add(new Path { Data = geo, Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(85, 0, 0, 0)) });
                // Clearing geo stops the shared stroke step from drawing these dots a second time
                // as outlines.
                geo = null;
        }
        else if (pattern == StringTable.CachedString1429())
        {
                // A fine 4 px crosshatch at very low opacity, which reads as texture more than as
                // visible lines.
                for (double y = 3; y < height; y += 4)
                   
                    {
geo.Children.Add(
  new LineGeometry
  {
      StartPoint = new Point(0, y),
      EndPoint = new Point(width, y),
  }
);
                    }
                for (double x = 3; x < width; x += 4)
                   
                    {
geo.Children.Add(
  new LineGeometry
  {
      StartPoint = new Point(x, 0),
      EndPoint = new Point(x, height),
  }
);
                    }
                stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(16, 0, 0, 0));
        }
        else if (pattern == StringTable.CachedString1424())
        {
                // The fixed seed gives the same scatter for the same size on every rebuild, so the
                // texture does not shimmer between renders.
                var rng = new Random(7);
                // The mark count grows with area. A 300x300 note gets 90000/900 = 100 marks, each
                // 3 to 10 px long at an angle between 0 and π.
                for (int m = 0; m < (int)(width * height / 900); m++) {
                    double px = rng.NextDouble() * width, py = rng.NextDouble() * height,
                           len = 3 + rng.NextDouble() * 7, ang = rng.NextDouble() * Math.PI;
geo.Children.Add(
  new LineGeometry
  {
      StartPoint = new Point(px, py),
      EndPoint = new Point(
        px + (Math.Cos(ang) * len),
        py + (Math.Sin(ang) * len)
      ),
  }
);
                }
                stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(34, 90, 58, 20));
        }
        else if (pattern == StringTable.CachedString1430())
        {
                // Dot rows alternate their start x by row index y / 9. Row y=6 (index 0) starts at
                // 6.0 and row y=15 (index 1) at 10.5, which staggers the dots half a step.
                for (double y = 6; y < height; y += 9)
                for (double x = ((int)(y / 9) % 2 == 0 ? 6.0 : 10.5); x < width; x += 9)
                   
                    {
geo.Children.Add(
  new EllipseGeometry
  {
      Center = new Point(x, y),
      RadiusX = 1.6,
      RadiusY = 1.6,
  }
);
                    }
                host.Children.Add(new Path { Data = geo, Fill = new SolidColorBrush(Windows.UI.Color.FromArgb(38, 0, 0, 0)) });
                geo = null;
        }

        // The stroked geometry is inserted at index 0, so it sits beneath anything already added,
        // such as the margin line.
        if (geo is not null && stroke is not null)
           
            {
host.Children.Insert(
  index: 0,
  new Path
  {
      Data = geo,
      Stroke = stroke,
      StrokeThickness = thick,
  }
);
            }

        // The folded corner appears only for the CachedString1431 surface when Paper defers to
        // Surface. It is a 22 px right triangle at the bottom-right, filled with the note colour
        // darkened to 82%.
        if (Surface == StringTable.CachedString1431() && Paper == StringTable.CachedString1425())
           
            {
var fold = new PathGeometry();
            var tail = new PathFigure
            {
                StartPoint = new Point(width - 22, height),
                IsClosed = true,
            };
            tail.Segments.Add(new LineSegment { Point = new Point(width, height - 22) });
            tail.Segments.Add(new LineSegment { Point = new Point(width - 22, height - 22) });
            fold.Figures.Add(tail);
            host.Children.Add(new Path
            {
                Data = fold,
                Fill = new SolidColorBrush(UiHelpers.ScaleColor(noteColor, 0.82)),
            });
}

        // Two of the glassy surfaces get a 26 px white gradient along the top edge that fades from
        // alpha 85 to fully transparent.
        if (Surface == StringTable.CachedString1420() || Surface == StringTable.CachedString1422())
            host.Children.
              Add(
                new Rectangle
                {
                    Width= width,
                    Height = 26,
                    Fill = new LinearGradientBrush
                    {
                      StartPoint = new Point(0, 0),
                      EndPoint = new Point(0, 1),
                      GradientStops =
                      {
                      new GradientStop { Color = Color.FromArgb(85, 255, 255, 255), Offset = 0 },
                      new GradientStop { Color = Color.FromArgb(0, 255, 255, 255), Offset = 1 },
                      }
                  },
            }
        );
        // Returning null instead of an empty Canvas lets callers skip adding an overlay at all.
        return host.Children.Count > 0 ? host : null;
    }

    /// <summary>
    /// Returns the border brush together with its thickness. Three Surface values get fixed special
    /// brushes, and every other surface uses the theme stroke.
    /// </summary>
    public (Brush, double) CreateStrokeBrush(Color noteColor)
    {
        // A near-black 2.5 px border that ignores the note colour.
        if (Surface == StringTable.CachedString1430())
            return (new SolidColorBrush(Windows.UI.Color.FromArgb(255, 20, 20, 20)), 2.5);
        // The border is the note colour scaled by 1.05 at 95% opacity, so it follows each note's
        // tint.
        if (Surface == StringTable.CachedString1421())
                return
                  (
                    new SolidColorBrush(
                      UiHelpers.WithOpacity(UiHelpers.ScaleColor(noteColor, 1.05), 0.95)
                    ), 2.5);
        if (Surface == StringTable.CachedString1422())
        {
                // A diagonal rainbow gradient with every stop at alpha 192, the same for every
                // note colour.
                var prism = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 1),
                    GradientStops =
                    {
                        new GradientStop { Color = Color.FromArgb(192, 255, 95, 109), Offset = 0.0 },
                        new GradientStop { Color = Color.FromArgb(192, 255, 195, 113), Offset = 0.25 },
                        new GradientStop { Color = Color.FromArgb(192, 71, 207, 115), Offset = 0.5 },
                        new GradientStop { Color = Color.FromArgb(192, 79, 139, 249), Offset = 0.75 },
                        new GradientStop { Color = Color.FromArgb(192, 176, 106, 247), Offset = 1.0 },
                    },
                };
                return (prism, 2);
        }
        // A StrokeAlpha of 0 gives a zero thickness, which hides the border even though a brush is
        // still returned.
        return (new SolidColorBrush(StrokeColor), StrokeAlpha > 0 ? 1 : 0);
    }

    /// <summary>
    /// Order matters: Current falls back to the first entry, and that entry is the only one built
    /// with Designed false. Arguments follow the record's positional order, ending with Paper,
    /// GlassLight, GlassTint and Designed.
    /// </summary>
    public static readonly ColorPalette[] All =
    [
        new ColorPalette(StringTable.CachedString1109(), Loc.Localize(StringTable.CachedString1455()), Loc.Localize(StringTable.CachedString1560()), Loc.Localize(StringTable.CachedString1561()), 10, StringTable.CachedString1562(), StringTable.CachedString489(), 0.1, StringTable.CachedString1563(), StringTable.CachedString1425(), false, 0.4, false),
        new ColorPalette(StringTable.CachedString1564(), Loc.Localize(StringTable.CachedString1565()), Loc.Localize(StringTable.CachedString1560()), Loc.Localize(StringTable.CachedString1566()), 0, StringTable.CachedString967(), StringTable.CachedString489(), 0.22, StringTable.CachedString1563(), StringTable.CachedString1425(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1567(), Loc.Localize(StringTable.CachedString1568()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1570()), 16, StringTable.CachedString967(), StringTable.CachedString489(), 0.12, StringTable.CachedString1431(), StringTable.CachedString1425(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1424(), Loc.Localize(StringTable.CachedString1571()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1572()), 12, StringTable.CachedString1573(), StringTable.CachedString489(), 0.12, StringTable.CachedString1431(), StringTable.CachedString1424(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1426(), Loc.Localize(StringTable.CachedString1574()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1575()), 8, StringTable.CachedString967(), StringTable.CachedString489(), 0.12, StringTable.CachedString1431(), StringTable.CachedString1426(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1427(), Loc.Localize(StringTable.CachedString1576()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1577()), 8, StringTable.CachedString967(), StringTable.CachedString489(), 0.12, StringTable.CachedString1431(), StringTable.CachedString1427(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1428(), Loc.Localize(StringTable.CachedString1578()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1579()), 8, StringTable.CachedString967(), StringTable.CachedString489(), 0.12, StringTable.CachedString1431(), StringTable.CachedString1428(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1429(), Loc.Localize(StringTable.CachedString1580()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1581()), 12, StringTable.CachedString967(), StringTable.CachedString489(), 0.12, StringTable.CachedString1431(), StringTable.CachedString1429(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1430(), Loc.Localize(StringTable.CachedString1582()), Loc.Localize(StringTable.CachedString1569()), Loc.Localize(StringTable.CachedString1583()), 12, StringTable.CachedString1584(), StringTable.CachedString489(), 0, StringTable.CachedString1430(), StringTable.CachedString1425(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1420(), Loc.Localize(StringTable.CachedString1585()), Loc.Localize(StringTable.CachedString1586()), Loc.Localize(StringTable.CachedString1587()), 16, StringTable.CachedString967(), StringTable.CachedString498(), 0.45, StringTable.CachedString1420(), StringTable.CachedString1425(), false, 0.4, true),
        new ColorPalette(StringTable.CachedString1588(), Loc.Localize(StringTable.CachedString1589()), Loc.Localize(StringTable.CachedString1586()), Loc.Localize(StringTable.CachedString1590()), 16, StringTable.CachedString967(), StringTable.CachedString498(), 0.55, StringTable.CachedString1420(), StringTable.CachedString1425(), true, 0.58, true),
        new ColorPalette(StringTable.CachedString1591(), Loc.Localize(StringTable.CachedString1592()), Loc.Localize(StringTable.CachedString1586()), Loc.Localize(StringTable.CachedString1593()), 16, StringTable.CachedString1594(), StringTable.CachedString498(), 0, StringTable.CachedString1421(), StringTable.CachedString1425(), false, 0.16, true),
        new ColorPalette(StringTable.CachedString1595(), Loc.Localize(StringTable.CachedString1596()), Loc.Localize(StringTable.CachedString1586()), Loc.Localize(StringTable.CachedString1597()), 16, StringTable.CachedString967(), StringTable.CachedString498(), 0, StringTable.CachedString1421(), StringTable.CachedString1425(), true, 0.5, true),
        new ColorPalette(StringTable.CachedString1422(), Loc.Localize(StringTable.CachedString1598()), Loc.Localize(StringTable.CachedString1586()), Loc.Localize(StringTable.CachedString1599()), 16, StringTable.CachedString967(), StringTable.CachedString498(), 0.5, StringTable.CachedString1422(), StringTable.CachedString1425(), true, 0.3, true),
    ];
}
