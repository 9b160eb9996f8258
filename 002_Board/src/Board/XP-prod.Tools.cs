using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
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
            var flyout = new Flyout { ShouldConstrainToRootBounds = false };
            // Rebuilds on every open so the highlighted pill follows current() at that moment. It
            // is also passed as goBack, so Back from the custom picker swaps the fresh main panel
            // back into the same flyout.
            void Rebuild() =>
                flyout.Content = BuildSwatchPanel(resetLabel, resetSwatch, current, onPick,
                    hide: () => flyout.Hide(),
                    swap: panel => flyout.Content = panel,
                    goBack: Rebuild);
            // The content is built lazily here rather than once at creation, so a colour picked
            // elsewhere since the last open is reflected.
            flyout.Opening += (_, _) => Rebuild();
            return flyout;
        }

        /// <summary>
        /// The three callbacks keep this panel unaware of the flyout: hide closes it, swap replaces
        /// its content with the custom picker view, and goBack restores the main panel.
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
            // A preset reset colour shows as a small square. With no preset colour, a glyph icon
            // stands in its place.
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
            // Reset passes null rather than a colour, so the caller can tell "no colour" apart
            // from any real pick.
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
            // Column count comes from the first row only. Every row in Rows must therefore have
            // the same length, or pills land outside the defined columns.
            for (int c = 0; c < Rows[0].Length; c++)
                grid.ColumnDefinitions.Add(new Microsoft.UI.Xaml.Controls.ColumnDefinition { Width = GridLength.Auto });

            // Read once per build. Both the selection check and the custom picker's starting
            // colour use this snapshot.
            var now = current();
            for (int r = 0; r < Rows.Length; r++)
            {
                grid.RowDefinitions.Add(new Microsoft.UI.Xaml.Controls.RowDefinition { Height = GridLength.Auto });
                for (int c = 0; c < Rows[r].Length; c++)
                {
                    var hex = Rows[r][c];
                    var bg = UiHelpers.ParseColor(hex);
                    // Matching is tolerant, not exact, so a colour that drifted slightly through
                    // hex round-trips still highlights its pill.
                    var selected = now.HasValue && Equal(now.Value, bg);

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
                    // The hex string doubles as tooltip and accessible name, because pills carry
                    // no text.
                    ToolTipService.SetToolTip(pill, hex);
                    AutomationProperties.SetName(pill, hex);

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
                    onPick(picker.Color);
                    hide();
                };
                var back = new Button { Content = Loc.Localize(StringTable.CachedString1771()) };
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

                // Replaces the flyout content in place instead of opening a second flyout, so Back
                // can return to the grid.
                swap(wrapper);
            };
            panel.Children.Add(custom);

            return panel;
        }

        // ---------------------------------------------------------------
        // Hex + color comparison helpers.
        // ---------------------------------------------------------------
        private static bool Equal(Color a, Color b) =>
            Math.Abs(a.R - b.R) < 3 && Math.Abs(a.G - b.G) < 3 && Math.Abs(a.B - b.B) < 3;

        /// <summary>
        /// Emits a prefix followed by R, G and B, each formatted with the same per-byte format
        /// string. Alpha is dropped.
        /// </summary>
        public static string ToHex(Color c) =>
            $"{StringTable.CachedString487()}{c.R.ToString(StringTable.CachedString488())}{c.G.ToString(StringTable.CachedString488())}{c.B.ToString(StringTable.CachedString488())}";
    }

    /// <summary>
    /// Crash detection works by a mark file. It is written at startup and deleted by DeleteMarkFile
    /// on a clean exit. If it still exists at the next startup, the previous session did not reach
    /// that delete.
    /// </summary>
    internal static class StartupTracer
    {
        /// <summary>
        /// Holds whether a leftover mark was found, plus the build and start time recorded in it.
        /// It stays default (false, null, null) when there was no mark.
        /// </summary>
        private static (bool, string?, DateTime?) _last;

        private static string MarkPath => System.IO.Path.Combine(NoteStore.Dir, StringTable.CachedString549());
        private static string TracePath => System.IO.Path.Combine(NoteStore.Dir, StringTable.CachedString550());
        private static string Build => typeof(StartupTracer).Assembly.GetName().Version?.ToString(3) ?? StringTable.CachedString239();

        public static void WriteStartupMark()
        {
            try
            {
                // The old mark must be read before the write below overwrites it, or the previous
                // session's data is lost.
                if (System.IO.File.Exists(MarkPath))
                {
                    var parts = System.IO.File.ReadAllText(MarkPath).Split('|');
                    _last = (true,
                        parts.ElementAtOrDefault(0),
                        System.DateTime.TryParse(parts.ElementAtOrDefault(1), null,
                            System.Globalization.DateTimeStyles.RoundtripKind, out var d) ? d : (System.DateTime?)null);
                }
                System.IO.File.WriteAllText(MarkPath, $"{Build}{StringTable.CachedString480()}{System.DateTime.UtcNow.ToString(StringTable.CachedString551())}");
            }
            catch (Exception ex)
            {
                Logger.WriteLine(StringTable.CachedString552() + ex.Message + StringTable.CachedString124());
            }
            // Registered outside the try, so crash traces are still captured even if reading or
            // writing the mark fails.
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
                WriteTrace(e.ExceptionObject as Exception, e.IsTerminating);
        }

        public static void DeleteMarkFile()
        {
            try { System.IO.File.Delete(MarkPath); } catch { }
        }

        public static void WriteTrace(Exception? ex, bool terminating)
        {
            // Only terminating exceptions are traced. Each one overwrites the previous trace
            // rather than appending.
            if (ex == null || !terminating) return;
            try
            {
                System.IO.File.WriteAllText(TracePath, $"{System.DateTime.UtcNow.ToString(StringTable.CachedString551())}{StringTable.CachedString420()}{ex.GetType().FullName}{StringTable.CachedString553()}{ex.Message}{StringTable.CachedString420()}{ex.StackTrace}");
            }
            catch { }
        }

        /// <summary>
        /// A report is offered only if the last session crashed and ran this same build. A crash
        /// under another build is not reported.
        /// </summary>
        internal static bool IsSameBuild(bool crashed, string? lastBuild, string build) =>
            crashed && lastBuild == build;

        public static async Task SendReportAsync()
        {
            // The trace file is consumed either way. It is deleted in the else branch, and
            // BuildReportText deletes it below.
            if (IsSameBuild(_last.Item1, _last.Item2, Build))
            {
                Logger.WriteLine(StringTable.CachedString1772());
                var pick = await DialogPrompts.ChoicePrompt(Loc.Localize(StringTable.CachedString1773()),
                    Loc.Localize(StringTable.CachedString1774()),
                    new[] { Loc.Localize(StringTable.CachedString1775()), Loc.Localize(StringTable.CachedString156()) },
                    false);
                // Built before the user's answer is checked, so the trace file is deleted even
                // when the user declines.
                var trace = BuildReportText(_last.Item3);
                // Index 0 is the first choice offered. The send also requires the text prompt to
                // return non-null text, which the user may have edited.
                if (pick is { Item1: 0 } && await DialogPrompts.MultilineTextPrompt(
                    Loc.Localize(StringTable.CachedString1776()),
                    Loc.Localize(StringTable.CachedString1777()),
                    trace,
                    Loc.Localize(StringTable.CachedString581())) is { } text)
                {
                    // Stays false on an exception or a non-success status, so the failure toast
                    // shows in both cases.
                    var ok = false;
                    try
                    {
                        using var res = await Http.PostAsJsonAsync(StringTable.CachedString1778(), new
                        {
                            email = StringTable.CachedString1779(),
                            message = text,
                            build = Build + StringTable.CachedString555(),
                            os = $"{StringTable.CachedString556()}{Environment.OSVersion.Version}",
                            notes = StringTable.CachedString117(),
                            pinned = false,
                        });
                        ok = res.IsSuccessStatusCode;
                    }
                    catch (Exception ex)
                    {
                        // Only the exception type is logged, not its message.
                        Logger.WriteLine(StringTable.CachedString1780() + ex.GetType().Name + StringTable.CachedString124());
                    }
                    ToastPopup.Show(ok ? Loc.Localize(StringTable.CachedString1782()) : Loc.Localize(StringTable.CachedString1781()), null, null, 6);
                }
            }
            else Delete(TracePath);
        }

        internal static string BuildReportText(DateTime? crashedAt)
        {
            var lines = new List<string>
            {
                StringTable.CachedString554() + Build + StringTable.CachedString555(),
                StringTable.CachedString556() + Environment.OSVersion.Version + StringTable.CachedString557() +
                    (Environment.Is64BitOperatingSystem ? StringTable.CachedString559() : StringTable.CachedString558()),
                StringTable.CachedString117(),
            };
            string? trace = null;
            try
            {
                // When the crash start time is known, only a trace written no earlier than one
                // minute before that time counts. This skips a stale trace from an older session.
                if (System.IO.File.Exists(TracePath) &&
                    (crashedAt is not { } c || System.IO.File.GetLastWriteTimeUtc(TracePath) >= c.AddMinutes(-1)))
                    trace = System.IO.File.ReadAllText(TracePath);
            }
            catch { }
            // Deleted whether or not it was read, so one trace is never offered twice.
            Delete(TracePath);
            lines.Add(trace is { Length: > 0 }
                ? string.Join(StringTable.CachedString420(), trace.Split('\n').Take(50))
                : StringTable.CachedString560());
            // Paths are redacted over the whole text before truncation, so a cut can never leave
            // part of an unredacted path.
            var text = RedactPaths(string.Join(StringTable.CachedString420(), lines));
            // Capped at 3800 characters, plus a suffix marking the cut.
            return text.Length > 3800 ? text[..3800] + StringTable.CachedString561() : text;
        }

        internal static string RedactPaths(string t) =>
            Regex.Replace(t, StringTable.CachedString562(), StringTable.CachedString563());

        private static void Delete(string path)
        {
            try { System.IO.File.Delete(path); } catch { }
        }

        /// <summary>
        /// Shared for the process lifetime. Requests time out after 15 seconds, which lands in the
        /// catch above.
        /// </summary>
        private static readonly HttpClient Http = new() { Timeout = System.TimeSpan.FromSeconds(15) };
    }
}
