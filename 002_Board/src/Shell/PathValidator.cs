/*
 * Decides whether a piece of text may be opened: IsWebUrl accepts only absolute http or https
 * addresses, and IsLaunchablePath accepts local folders, or existing files whose extension is in
 * neither of two blocked sets. The path check normalizes the input first and applies its prefix
 * test both before and after normalization. It rejects rather than throws on bad input.
 */
using System;
using System.Collections.Generic;
using App.Resources;

namespace Shell;

internal static class PathValidator
{
   public static bool IsWebUrl(string text) => Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

   /// <summary>
   /// Blocked extensions, compared without regard to case against the result of Path.GetExtension,
   /// so each entry is matched including its leading dot.
   /// </summary>
   static readonly HashSet<string> Runnable = new(StringComparer.OrdinalIgnoreCase) { StringTable.CachedString198(), StringTable.Lk(), StringTable.LL(), StringTable.Ll(), StringTable.LM(), StringTable.Lm(), StringTable.LN(), StringTable.Ln(), StringTable.LO(), StringTable.Lo(), StringTable.LP(), StringTable.Lp(), StringTable.LQ(), StringTable.Lq(), StringTable.LR(), StringTable.Lr(), StringTable.LS(), StringTable.Ls(), StringTable.LT(), StringTable.Lt(), StringTable.LU(), StringTable.Lu(), StringTable.LV(), StringTable.CachedString186(), StringTable.Lv(), StringTable.LW(), StringTable.Lw(), StringTable.LX(), StringTable.Lx(), StringTable.LY(), StringTable.Ly(), StringTable.LZ(), StringTable.Lz(), StringTable.lA(), StringTable.la(), StringTable.lB(), StringTable.lb(), StringTable.lC(), StringTable.lc(), StringTable.lD(), StringTable.ld(), StringTable.lE(), StringTable.le(), StringTable.lF(), StringTable.lf(), StringTable.lG(), StringTable.lg(), StringTable.lH(), StringTable.lh(), StringTable.lI(), StringTable.li(), StringTable.lJ(), StringTable.lj(), StringTable.lK(), StringTable.lk(), StringTable.lL(), StringTable.ll(), StringTable.lM(), StringTable.lm(), StringTable.lN(), StringTable.ln(), StringTable.lO(), StringTable.lo(), StringTable.lP(), StringTable.lp(), StringTable.lQ(), StringTable.lq(), StringTable.lR(), StringTable.lr(), StringTable.lS(), StringTable.ls(), StringTable.lT(), StringTable.lt(), StringTable.lU(), StringTable.lu(), StringTable.lV(), StringTable.lv(), StringTable.lW(), StringTable.lw() };
   /// <summary>
   /// A second blocked set read once from the environment variable named by StringTable.lX(), with
   /// StringTable.CachedString117() as the fallback; entries are split on ';', trimmed, and empty
   /// pieces are dropped.
   /// </summary>
   static readonly HashSet<string> PathExt = new(
      (Environment.GetEnvironmentVariable(StringTable.lX()) ?? StringTable.CachedString117()).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
      StringComparer.OrdinalIgnoreCase);

   public static bool IsLaunchablePath(string path)
   {
      if (string.IsNullOrWhiteSpace(path)) return false;
      // Rejected before normalization, so input that begins with either prefix never reaches
      // GetFullPath.
      if (path.StartsWith(StringTable.IO(), StringComparison.Ordinal) || path.StartsWith(StringTable.LK(), StringComparison.Ordinal)) return false;

      string full;
      // GetFullPath throws on malformed input; any such exception counts as not launchable.
      try { full = System.IO.Path.GetFullPath(path); } catch { return false; }
      // The prefix test repeats on the normalized form, so input that only takes that prefix after
      // normalization is rejected too.
      if (!System.IO.Path.IsPathRooted(full) || full.StartsWith(StringTable.IO(), StringComparison.Ordinal)) return false;

      if (System.IO.Directory.Exists(full)) return true; // opening the folder in explorer is safe

      // Trailing dots and spaces are stripped first: for "name.txt. " the extension is ".txt",
      // while the untrimmed text would give no extension and match neither blocked set.
      var extension = System.IO.Path.GetExtension(full.TrimEnd('.', ' '));
      // The search starts at index 2, past a drive colon such as "C:", so "C:\a\b.txt" passes
      // while "C:\a\b.txt:s" is rejected.
      if (full.IndexOf(':', 2) >= 0) return false;
      return System.IO.File.Exists(full) && !Runnable.Contains(extension) && !PathExt.Contains(extension);
   }
}
