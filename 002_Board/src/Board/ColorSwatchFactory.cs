/*
 * Builds a color-choosing flyout with a reset button, a fixed grid of preset swatches and a custom
 * color editor, and reports each choice through a caller-supplied callback. CreateResetFlyout owns
 * the Flyout and rebuilds its content from BuildSwatchPanel on every opening, passing closures
 * that hide the flyout, replace its content, or rebuild it. BuildSwatchPanel reads the current
 * color once, marks any preset within a small per-channel tolerance as selected, and swaps in a
 * ColorPicker page when the custom button is pressed. ToHex turns a color's red, green and blue
 * channels into text and ignores alpha.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using App.Resources;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.UI;

namespace Board
{
    internal static class ColorSwatchFactory
    {
        /// <summary>
        /// Preset palette of six rows of ten color strings, each parsed by UiHelpers.ParseColor
        /// when the grid is built. The grid takes its column count from the first row, so every row
        /// is expected to have the same length.
        /// </summary>
        public static readonly string[][] Rows = new[]
        {
            new[] { StringTable.CachedString489(), StringTable.CachedString490(), StringTable.CachedString491(), StringTable.CachedString492(), StringTable.CachedString493(), StringTable.CachedString494(), StringTable.CachedString495(), StringTable.CachedString496(), StringTable.CachedString497(), StringTable.CachedString498() },
            new[] { StringTable.CachedString499(), StringTable.CachedString500(), StringTable.CachedString501(), StringTable.CachedString502(), StringTable.CachedString503(), StringTable.CachedString504(), StringTable.CachedString505(), StringTable.CachedString506(), StringTable.CachedString507(), StringTable.CachedString508() },
            new[] { StringTable.CachedString509(), StringTable.CachedString510(), StringTable.CachedString511(), StringTable.CachedString512(), StringTable.CachedString513(), StringTable.CachedString514(), StringTable.CachedString515(), StringTable.CachedString516(), StringTable.CachedString517(), StringTable.CachedString518() },
            new[] { StringTable.CachedString519(), StringTable.CachedString520(), StringTable.CachedString521(), StringTable.CachedString522(), StringTable.CachedString523(), StringTable.CachedString524(), StringTable.CachedString525(), StringTable.CachedString526(), StringTable.CachedString527(), StringTable.CachedString528() },
            new[] { StringTable.CachedString529(), StringTable.CachedString530(), StringTable.CachedString531(), StringTable.CachedString532(), StringTable.CachedString533(), StringTable.CachedString534(), StringTable.CachedString535(), StringTable.CachedString536(), StringTable.CachedString537(), StringTable.CachedString538() },
            new[] { StringTable.CachedString539(), StringTable.CachedString540(), StringTable.CachedString541(), StringTable.CachedString542(), StringTable.CachedString543(), StringTable.CachedString544(), StringTable.CachedString545(), StringTable.CachedString546(), StringTable.CachedString547(), StringTable.CachedString548() },
        };

        // ---------------------------------------------------------------
        // Flyout shell.
        // ---------------------------------------------------------------
        public static Flyout CreateResetFlyout(
            string resetLabel,
            Color? resetSwatch,
            Func<Color?> current,
            Action<Color?> onPick)
        {
            // Turning off root-bounds constraint lets the flyout extend beyond the window's root
            // area.
            var flyout = new Flyout { ShouldConstrainToRootBounds = false };
            // Local function that recurses by passing itself as goBack, so the picker page's back
            // button restores a freshly built swatch panel inside the same flyout.
            void Rebuild() =>
                flyout.Content = BuildSwatchPanel(resetLabel, resetSwatch, current, onPick,
                    hide: () => flyout.Hide(),
                    swap: panel => flyout.Content = panel,
                    goBack: Rebuild);
            // Rebuilding on each Opening means the selected-pill highlight and the picker's
            // starting color reflect current() at that moment, not at construction.
            flyout.Opening += (_, _) => Rebuild();
            return flyout;
        }

        /// <summary>
        /// hide closes the host, swap replaces the host's content with another element, and goBack
        /// should restore this panel; taking these as delegates means the panel never references
        /// the Flyout itself.
        /// </summary>
        internal static FrameworkElement BuildSwatchPanel(
            string resetLabel,
            Color? resetSwatch,
            Func<Color?> current,
            Action<Color?> onPick,
            Action hide,
            Action<UIElement> swap,
            Action goBack)
        {
            var panel = new StackPanel { Spacing = 8, Padding = new Thickness(2) };

            // ---- Reset row. ----
            var reset = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            var resetContent = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
            };
            // When a reset color is given, a small square of that color is shown; otherwise a font
            // glyph stands in for it.
            if (resetSwatch is { } swatch)
            {
                resetContent.Children.Add(new Border
                {
                    Width = 14,
                    Height = 14,
                    CornerRadius = new CornerRadius(3),
                    Background = new SolidColorBrush(swatch),
                });
            }
            else
            {
                resetContent.Children.Add(new FontIcon
                {
                    Glyph = StringTable.CachedString485(),
                    FontSize = 12,
                });
            }
            resetContent.Children.Add(new TextBlock { Text = resetLabel });
            reset.Content = resetContent;
            // Reset reports null to the callback, so callers can tell "no color" apart from any
            // picked color.
            reset.Click += (_, _) =>
            {
                onPick(null);
                hide();
            };
            panel.Children.Add(reset);

            // ---- Pill grid. ----
            var grid = new Microsoft.UI.Xaml.Controls.Grid
            {
                RowSpacing = 4,
                ColumnSpacing = 4,
            };
            for (int c = 0; c < Rows[0].Length; c++)
                grid.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = GridLength.Auto });

            // Read once per build and shared by the selection check and the custom picker's
            // initial color; later changes to the source are not seen until the panel is rebuilt.
            var now = current();
            for (int r = 0; r < Rows.Length; r++)
            {
                grid.RowDefinitions.Add(new Microsoft.UI.Xaml.Controls.RowDefinition { Height = GridLength.Auto });
                for (int c = 0; c < Rows[r].Length; c++)
                {
                    var hex = Rows[r][c];
                    var bg = UiHelpers.ParseColor(hex);
                    // Selection uses IsNear rather than equality, so a stored color a channel step
                    // or two away from a preset still highlights that pill.
                    var selected = now.HasValue && IsNear(now.Value, bg);

                    // A 20x20 button with corner radius 10 renders as a circle. A selected pill
                    // gets a 2px opaque accent border, the others a 1px translucent black outline
                    // (alpha 48).
                    var pill = new Button
                    {
                        Width = 20,
                        Height = 20,
                        MinWidth = 0,
                        MinHeight = 0,
                        Padding = new Thickness(0),
                        CornerRadius = new CornerRadius(10),
                        Background = new SolidColorBrush(bg),
                        BorderThickness = new Thickness(selected ? 2 : 1),
                        BorderBrush = new SolidColorBrush(selected
                            ? Color.FromArgb(255, 232, 98, 42)
                            : Color.FromArgb(48, 0, 0, 0)),
                        Margin = new Thickness(0, r == 2 ? 6 : 0, 0, 0),
                    };
                    // The raw color string serves as both tooltip and accessible name.
                    ToolTipService.SetToolTip(pill, hex);
                    AutomationProperties.SetName(pill, hex);

                    // bg is declared inside the loop body, so each handler captures its own pill's
                    // color.
                    pill.Click += (_, _) =>
                    {
                        onPick(bg);
                        hide();
                    };
                    Grid.SetRow(pill, r);
                    Grid.SetColumn(pill, c);
                    grid.Children.Add(pill);
                }
            }
            panel.Children.Add(grid);

            // ---- Custom row. ----
            var custom = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            custom.Content = Loc.Localize(StringTable.CachedString486());
            custom.Click += (_, _) =>
            {
                // The picker starts at the current color or black when there is none; with alpha
                // disabled it only edits RGB.
                var picker = new ColorPicker
                {
                    Color = now ?? Microsoft.UI.Colors.Black,
                    IsAlphaEnabled = false,
                    IsMoreButtonVisible = true,
                };
                var ok = new Button
                {
                    Content = Loc.Localize(StringTable.CachedString1770()),
                    Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources[StringTable.CachedString344()],
                };
                ok.Click += (_, _) =>
                {
                    // Nothing is reported until OK is pressed; dragging inside the picker never
                    // calls onPick.
                    onPick(picker.Color);
                    hide();
                };
                var back = new Button { Content = Loc.Localize(StringTable.CachedString1771()) };
                // Back does not pick or hide; it asks the host to restore the swatch panel.
                back.Click += (_, _) => goBack();
                var buttons = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    HorizontalAlignment = HorizontalAlignment.Right,
                };
                buttons.Children.Add(back);
                buttons.Children.Add(ok);

                var wrapper = new StackPanel { Spacing = 8 };
                wrapper.Children.Add(picker);
                wrapper.Children.Add(buttons);

                // Replaces the whole panel in the host, so the reset row and grid stay hidden
                // until goBack runs or the host rebuilds.
                swap(wrapper);
            };
            panel.Children.Add(custom);

            return panel;
        }

        // ---------------------------------------------------------------
        // Hex + color comparison helpers.
        // ---------------------------------------------------------------
        private static bool IsNear(Color a, Color b) =>
            Math.Abs(a.R - b.R) < 3 && Math.Abs(a.G - b.G) < 3 && Math.Abs(a.B - b.B) < 3;

        /// <summary>
        /// The output is a prefix string followed by R, G and B, each formatted with the same
        /// format string; alpha never appears, so colors that differ only in alpha give the same
        /// text.
        /// </summary>
        public static string ToHex(Color c) =>
            $"{StringTable.CachedString487()}{c.R.ToString(StringTable.CachedString488())}{c.G.ToString(StringTable.CachedString488())}{c.B.ToString(StringTable.CachedString488())}";
    }
}
