using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using App.Resources;
using TackNote;

namespace Board
{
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
