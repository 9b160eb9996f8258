/*
 * Adds invisible strips along the left, right and bottom edges and the two bottom corners of a
 * window root Grid. Pressing one with the left button hands the drag to the system's own resize
 * handling for the matching border. It does this by sending the non-client button-down message
 * with that edge's hit-test code.
 */
using System;
using App.Resources;
using Board;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace Shell;

internal sealed class ResizeGrip : Grid
{
   const uint WmNcLButtonDown = 0xA1;

   /// <summary>
   /// Standard Win32 hit-test codes for the left, right, bottom and bottom corner borders.
   /// </summary>
   public const int Left = 10, Right = 11, Bottom = 15, BottomLeft = 16, BottomRight = 17;

   public ResizeGrip(nint hwnd, int hitTest, InputSystemCursorShape cursor)
   {
      // A transparent brush, unlike a null background, makes the grid receive pointer input.
      Background = new SolidColorBrush(Colors.Transparent);
      ProtectedCursor = InputSystemCursor.Create(cursor);
      PointerPressed += (_, e) =>
      {
         if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
         e.Handled = true;
         // Mouse capture is released first, and the message then makes the system act as if the
         // border itself were pressed, starting its resize loop for hitTest.
         WindowInterop.ReleaseCapture();
         WindowInterop.SendMessage(hwnd, WmNcLButtonDown, hitTest, IntPtr.Zero);
      };
   }

   /// <summary>
   /// Edges are 6 pixels thick and stretch along their side, while the corners are 14 and 18 pixel
   /// squares. The corners are added last, so they sit above the edge strips where they overlap and
   /// take those presses.
   /// </summary>
   public static void AttachGrips(Grid root, nint hwnd, int rowSpan)
   {
      Place(new ResizeGrip(hwnd, Right, InputSystemCursorShape.SizeWestEast), HorizontalAlignment.Right, VerticalAlignment.Stretch, 6, double.NaN, rowSpan, root);
      Place(new ResizeGrip(hwnd, Left, InputSystemCursorShape.SizeWestEast), HorizontalAlignment.Left, VerticalAlignment.Stretch, 6, double.NaN, rowSpan, root);
      Place(new ResizeGrip(hwnd, Bottom, InputSystemCursorShape.SizeNorthSouth), HorizontalAlignment.Stretch, VerticalAlignment.Bottom, double.NaN, 6, rowSpan, root);
      Place(new ResizeGrip(hwnd, BottomLeft, InputSystemCursorShape.SizeNortheastSouthwest), HorizontalAlignment.Left, VerticalAlignment.Bottom, 14, 14, rowSpan, root);
      Place(new ResizeGrip(hwnd, BottomRight, InputSystemCursorShape.SizeNorthwestSoutheast)
      {
         Children = { new FontIcon { Glyph = StringTable.Lj(), FontFamily = UiHelpers.IconFont, FontSize = 10, Opacity = 0.4, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Margin = new(0, 0, 2, 2), IsHitTestVisible = false } },
      }, HorizontalAlignment.Right, VerticalAlignment.Bottom, 18, 18, rowSpan, root);
   }

   static void Place(ResizeGrip grip, HorizontalAlignment horizontal, VerticalAlignment vertical, double width, double height, int rowSpan, Grid root)
   {
      grip.HorizontalAlignment = horizontal; grip.VerticalAlignment = vertical;
      // NaN leaves the size unset, so a stretched grip fills its direction; rowSpan lets it cover
      // every row of root.
      if (!double.IsNaN(width)) grip.Width = width;
      if (!double.IsNaN(height)) grip.Height = height;
      SetRowSpan(grip, rowSpan);
      root.Children.Add(grip);
   }
}
