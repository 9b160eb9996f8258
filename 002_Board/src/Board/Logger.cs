using System;
using System.IO;
using System.Linq;
using App.Resources;

namespace Board;

// Diagnostic log: plain lines in LogPath, same folder as the note files.
// Logged strings carry no note content.
internal static class Logger
{
  private static readonly string LogPath = Path.Combine(NoteStore.Dir, StringTable.CachedString947());
  private const long MaxBytes = 1_000_000; // ~1 MB
  private static readonly string ScrubMark = Path.Combine(NoteStore.Dir, StringTable.CachedString948());
  private static int _writes;

  static Logger()
  {
    // Startup rotate + one-time scrub of older builds that logged note text. Best-effort: never throws.
    try { TrimLog(); } catch { }
  }

  public static void WriteLine(string message)
  {
    try
    {
      Directory.CreateDirectory(NoteStore.Dir);
      File.AppendAllText(LogPath, DateTime.Now.ToString(StringTable.CachedString949()) + StringTable.CachedString557() + message + Environment.NewLine);
      // Counts only this process's writes, so a trim check happens once every 500 lines.
      if ((++_writes) % 500 == 0) TrimLog(); // rare rotation
    }
    catch { }
  }

  // Patterns carrying user content. Could miss some; catching any is the goal.
  internal static bool ContainsSensitiveText(string line) =>
    line.Contains(StringTable.CachedString950()) || line.Contains(StringTable.CachedString951()) ||
    line.Contains(StringTable.CachedString952()) || line.Contains(StringTable.CachedString953()) ||
    line.Contains(StringTable.CachedString954()) || (line.Contains(StringTable.CachedString955()) && line.Contains('\''));

  // Scrubs and trims the log when the sentinel marker is missing or the log is over MaxBytes.
  internal static void TrimLog()
  {
    // With no log file there is nothing to scrub, so only the marker is written.
    if (!File.Exists(LogPath)) { File.WriteAllText(ScrubMark, StringTable.CachedString117()); return; }
    // Once the marker exists, a trim happens only when the log is over MaxBytes.
    if (File.Exists(ScrubMark) && new FileInfo(LogPath).Length <= MaxBytes) return;

    var keep = File.ReadAllLines(LogPath).Where(l => !ContainsSensitiveText(l)).ToList();
    long size = 0;
    int i = keep.Count;
    while (i > 0 && size + keep[i - 1].Length + 2 <= MaxBytes / 2) size += keep[--i].Length + 2;

    var tmp = LogPath + StringTable.CachedString946();
    // Goes through a temp file so an interrupted write never leaves a half-written log.
    File.WriteAllLines(tmp, keep.Skip(i));
    File.Move(tmp, LogPath, overwrite: true);
    // The marker is written last, so an interrupted scrub runs again at the next start.
    File.WriteAllText(ScrubMark, StringTable.CachedString117());
  }
}
