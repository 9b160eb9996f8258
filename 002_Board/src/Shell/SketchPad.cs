using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using TackNote;
using App.Resources;

namespace Shell
{
    /// <summary>Drawing surface for a note: a canvas with mouse/touch/pen drawing, an ink-colour strip,
    /// width presets, an eraser with radius presets and clear. Strokes are stored with coordinates
    /// normalised 0..1 of the canvas so they survive resize.</summary>
    internal sealed class SketchPad : Grid
    {
        private readonly Note _note;
        private readonly Canvas _canvas;
        private SketchStroke _current;
        private Polyline _currentLine;
        // Colour/width of the next stroke. Pen pressure scales the stroke width (pen only — mouse & touch keep the chosen width).
        private string _ink;
        private double _width;
        private double _eraserRadius;                    // the erase radius (px)
        private bool _eraser;                            // drawing vs erasing
        private readonly Ellipse _eraserRing;            // the translucent erase-area overlay

        // Resize the overlay to the current eraser radius.
        private void SetEraserRingRadius()
        {
            _eraserRing.Width = _eraserRing.Height = _eraserRadius * 2;
        }

        /// <summary>Raised when the drawing was edited (stroked/erased/cleared) — the host saves + refreshes.</summary>
        public event Action Edited;

        private static readonly string[] Inks =
            { StringTable.CachedString967(), StringTable.CachedString1463(), StringTable.CachedString1464(), StringTable.CachedString1465() };

        public SketchPad(Note note)
        {
            _note = note;
            _ink = Inks[0];
            _width = 3;
            _eraserRadius = 11;

            // Eraser ring: a 22 px translucent outline that tracks the pointer while erasing.
            // Hidden until the pointer is over the canvas in erase mode.
            _eraserRing = new Ellipse
            {
                Width = 22, Height = 22,
                Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(144, 0, 0, 0)),
                StrokeThickness = 1,
                IsHitTestVisible = false,
                Visibility = Visibility.Collapsed,
            };

            // A transparent background, rather than none, lets the empty canvas receive pointer
            // events.
            _canvas = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };

            // The canvas keeps left-to-right layout so its points are not mirrored under a right-to-left page;
            // the toolbar below keeps the inherited direction.
            _canvas.FlowDirection = FlowDirection.LeftToRight;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            UiHelpers.AddToGrid(this, _canvas, 0, 0, 1, 1);
            UiHelpers.AddToGrid(this, BuildToolbar(), 1, 0, 1, 1);

            // Later code relies on the ring being the last child when it inserts strokes below it.
            _canvas.Children.Add(_eraserRing); // last child — always the top layer
            _canvas.SizeChanged += OnCanvasSizeChanged;
            _canvas.PointerPressed += OnCanvasPointerPressed;
            _canvas.PointerMoved += OnCanvasPointerMoved;
            _canvas.PointerReleased += OnCanvasPointerReleased;
            _canvas.PointerCanceled += OnCanvasPointerReleased;
            _canvas.PointerExited += OnCanvasPointerExited;
        }

        // Colours · width presets · eraser · clear, in a row below the canvas.
        private StackPanel BuildToolbar()
        {
            var row = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                Margin = new Thickness(8, 0, 8, 6),
            };

            // Ink colours: an 18px round swatch in the ink colour, with a 2px white border on the selected one.
            var swatches = new List<Button>();
            foreach (var hex in Inks)
            {
                var b = new Button
                {
                    Width = 18, Height = 18, Padding = new Thickness(0), CornerRadius = new CornerRadius(9), MinWidth = 0, MinHeight = 0,
                    Background = UiHelpers.CreateBrushFromHex(hex),
                    BorderThickness = new Thickness(hex == _ink ? 2 : 0),
                    BorderBrush = new SolidColorBrush(Colors.White),
                };
                b.Click += (s, e) =>
                {
                    _ink = hex;
                    _eraser = false;
                    // Only the chosen swatch keeps the 2 px border.
                    foreach (var sw in swatches) sw.BorderThickness = new Thickness(sw == b ? 2 : 0);
                };
                swatches.Add(b);
                row.Children.Add(b);
            }

            // Pen width: a button opening a menu of width presets; choosing one switches back to drawing.
            var sizeBtn = UiHelpers.CreateIconButton(StringTable.CachedString1346(), Loc.Localize(StringTable.CachedString1347()), 22, 12);
            var sizeMenu = new MenuFlyout { ShouldConstrainToRootBounds = false }; // popup not clipped by the dialog content area
            foreach (var (label, size) in new (string, double)[] { (Loc.Localize(StringTable.CachedString1348()), 1.5), (Loc.Localize(StringTable.CachedString1388()), 3), (Loc.Localize(StringTable.CachedString988()), 5), (Loc.Localize(StringTable.CachedString1349()), 8) })
                sizeMenu.Items.Add(UiHelpers.CreateRadioMenuItem(label, StringTable.CachedString1350(), size == _width, () =>
                {
                    _width = size;
                    _eraser = false;
                }));
            sizeBtn.Flyout = sizeMenu; // left-click opens a menu anchored to the button

            // Eraser: the first click selects the tool; clicking again while active opens the radius menu,
            // which sets the radius and selects the tool.
            var eraser = UiHelpers.CreateIconButton(StringTable.CachedString1351(), Loc.Localize(StringTable.CachedString1456()), 22, 12);

            var eraserMenu = new MenuFlyout { ShouldConstrainToRootBounds = false };
            foreach (var (label, size) in new (string, double)[] { (Loc.Localize(StringTable.CachedString1457()), 6), (Loc.Localize(StringTable.CachedString1458()), 11), (Loc.Localize(StringTable.CachedString1459()), 18), (Loc.Localize(StringTable.CachedString1460()), 28) })
                eraserMenu.Items.Add(UiHelpers.CreateRadioMenuItem(label, StringTable.CachedString1461(), size == _eraserRadius, () =>
                {
                    _eraserRadius = size;
                    _eraser = true;
                    SetEraserRingRadius();
                }));
            eraser.Click += (s, e) =>
            {
                // The menu opens only when the eraser is already active; the first click just
                // switches tools.
                if (_eraser) eraserMenu.ShowAt(eraser);
                _eraser = true;
            };

            // Clear: removes all strokes, if there are any.
            var clear = UiHelpers.CreateIconButton(StringTable.CachedString311(), Loc.Localize(StringTable.CachedString1462()), 22, 12);
            clear.Click += (s, e) =>
            {
                // Clearing an empty sketch returns early so no edit event is raised.
                if (_note.Sketch.Count == 0) return;
                _note.Sketch.Clear();
                RedrawStrokes();
                Edited?.Invoke();
            };

            row.Children.Add(sizeBtn);
            row.Children.Add(eraser);
            row.Children.Add(clear);

            return row;
        }

        /// <summary>Repaint all strokes from the model (fractional coords, scaled to the canvas size).</summary>
        public void RedrawStrokes()
        {
            _canvas.Children.Clear();
            foreach (var s in _note.Sketch) _canvas.Children.Add(Render(s));
            // Clearing the children also removes the ring, so it is added back last to stay on
            // top.
            _canvas.Children.Add(_eraserRing); // keep the ring on the top layer after repainting strokes
        }

        private Polyline Render(SketchStroke s)
        {
            // A zero-size canvas is treated as 1 px, matching Norm.
            double w = Math.Max(1, _canvas.ActualWidth), h = Math.Max(1, _canvas.ActualHeight);
            // Round joins and caps.
            var p = new Polyline
            {
                Stroke = UiHelpers.CreateBrushFromHex(s.ColorHex), StrokeThickness = s.Width,
                StrokeLineJoin = PenLineJoin.Round, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
                IsHitTestVisible = false, // drawing is captured by the canvas; strokes mustn't eat pointer
            };
            foreach (var pt in s.Points) p.Points.Add(new Point(pt[0] * w, pt[1] * h));
            return p;
        }

        private double[] Norm(Point p) => new[] { Math.Round(p.X / Math.Max(1, _canvas.ActualWidth), 4), Math.Round(p.Y / Math.Max(1, _canvas.ActualHeight), 4) };

        // A mouse needs the left button; touch and pen start on contact. In erase mode (or with the pen's
        // eraser end) the press erases; otherwise it starts a new stroke with the current ink and width.
        private void OnCanvasPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            var pt = e.GetCurrentPoint(_canvas);
            // Only a mouse must have its left button down; touch and pen presses count on contact.
            if (!pt.Properties.IsLeftButtonPressed && e.Pointer.PointerDeviceType == Microsoft.UI.Input.PointerDeviceType.Mouse) return;
            // Pointer capture keeps moves and the release coming to the canvas when the pointer
            // leaves it mid-stroke.
            _canvas.CapturePointer(e.Pointer);
            if (_eraser || pt.Properties.IsEraser)
            {
                EraseAt(pt.Position);
                return;
            }
            double width = _width;
            // Pressure runs 0..1, so the pen width is scaled by 0.5 to 1.5; with width 3 and
            // pressure 0.2 it becomes 2.1. It never drops below 1 px.
            if (e.Pointer.PointerDeviceType == Microsoft.UI.Input.PointerDeviceType.Pen) width = Math.Max(1, _width * (0.5 + pt.Properties.Pressure));
            _current = new SketchStroke
            {
                ColorHex = _ink,
                Width = Math.Round(width, 1),
            };
            _current.Points.Add(Norm(pt.Position));
            _currentLine = Render(_current);
            // The eraser ring is always the last child, so inserting at Count - 1 puts the live
            // stroke just beneath it.
            _canvas.Children.Insert(_canvas.Children.Count - 1, _currentLine); // below the eraser-ring overlay
            e.Handled = true; // keep it on the canvas; don't drag the dialog
        }

        private void OnCanvasPointerMoved(object sender, PointerRoutedEventArgs e)
        {
            var pt = e.GetCurrentPoint(_canvas);
            if (_eraser || pt.Properties.IsEraser)
            {
                // Track the cursor with the erase-area ring, also when not pressed.
                Canvas.SetLeft(_eraserRing, pt.Position.X - _eraserRadius);
                Canvas.SetTop(_eraserRing, pt.Position.Y - _eraserRadius);
                _eraserRing.Visibility = Visibility.Visible;
                if (pt.IsInContact) EraseAt(pt.Position);
                return;
            }
            _eraserRing.Visibility = Visibility.Collapsed; // only shown while erasing
            // Moves without a press in progress, such as hover or erase presses, have no current
            // stroke and are ignored.
            if (_current == null || _currentLine == null) return;
            _current.Points.Add(Norm(pt.Position));
            // The live polyline takes pixel positions directly, while the model gets the
            // normalised copy.
            _currentLine.Points.Add(pt.Position);
        }

        private void OnCanvasPointerReleased(object sender, PointerRoutedEventArgs e)
        {
            // Also used for PointerCanceled, so a cancelled contact still saves the stroke drawn
            // so far.
            _canvas.ReleasePointerCapture(e.Pointer);
            if (_current == null) return;
            // A stroke with one point would draw nothing; repeating the point gives a two-point
            // line that round caps turn into a dot.
            if (_current.Points.Count == 1) _current.Points.Add(_current.Points[0]); // a single tap = one dot
            _note.Sketch.Add(_current);
            _current = null;
            _currentLine = null;
            Edited?.Invoke();
        }

        private void OnCanvasPointerExited(object sender, PointerRoutedEventArgs e)
        {
            _eraserRing.Visibility = Visibility.Collapsed;
        }

        // When the canvas resizes, repaint the strokes from the normalised 0..1 coords so they stay in place.
        private void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e) => RedrawStrokes();


        // Remove stroke points under the eraser ring, then repaint and notify if anything changed.
        private void EraseAt(Point p)
        {
            double w = Math.Max(1, _canvas.ActualWidth), h = Math.Max(1, _canvas.ActualHeight);
            // The eraser radius is in pixels but the strokes are normalised, so it is divided by
            // each axis separately; on a non-square canvas the circle on screen becomes an ellipse
            // in stroke space.
            if (EraseStrokes(_note.Sketch, p.X / w, p.Y / h, _eraserRadius / w, _eraserRadius / h))
            {
                RedrawStrokes();
                Edited?.Invoke();
            }
        }

        // Eraser core on normalised strokes: an ellipse with centre (px, py) and radii (rx, ry). True when
        // anything was removed.
        internal static bool EraseStrokes(List<SketchStroke> strokes, double px, double py,
            double rx, double ry)
        {
            bool removedAny = false;
            // The loop runs backwards because a stroke is replaced in place by zero or more
            // pieces; going forwards would revisit the inserted pieces or skip strokes.
            for (int i = strokes.Count - 1; i >= 0; i--)
            {
                var strokeModel = strokes[i];
                // Strokes with no point under the eraser stay as they are, so the same object is
                // kept.
                if (!strokeModel.Points.Any(p => Under(p, px, py, rx, ry))) continue;
                removedAny = true;
                // Keep only the points outside the ring, splitting the stroke at each erased point and dropping
                // any resulting run shorter than two points.
                var pieces = new List<SketchStroke>();
                var run = new List<double[]>();
                foreach (var pt in strokeModel.Points)
                {
                    if (Under(pt, px, py, rx, ry)) { Break(ref run, strokeModel, pieces); continue; }
                    run.Add(pt);
                }
                // Flushes the final run after the last point; without it the tail of the stroke
                // would be lost.
                Break(ref run, strokeModel, pieces);
                strokes.RemoveAt(i);
                // The pieces go back at the same index, so the stacking order of the remaining
                // strokes does not change.
                strokes.InsertRange(i, pieces);
            }
            return removedAny;
        }

        private static bool Under(double[] p, double px, double py, double rx, double ry)
        {
            // A point is inside when ((x-px)/rx)^2 + ((y-py)/ry)^2 <= 1; the boundary counts as
            // inside.
            double dx = (p[0] - px) / rx, dy = (p[1] - py) / ry;
            return dx * dx + dy * dy <= 1;
        }

        private static void Break(ref List<double[]> run, SketchStroke s, List<SketchStroke> pieces)
        {
            // A run shorter than two points is dropped, so single leftover points disappear
            // instead of becoming dots.
            if (run.Count >= 2) pieces.Add(new SketchStroke
            {
                ColorHex = s.ColorHex,
                Width = s.Width,
                Points = run,
            });
            // Each piece keeps its own list; starting a new one means later points cannot be added
            // to a piece already saved.
            run = new List<double[]>();
        }
    }
}
