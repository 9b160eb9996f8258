/*
 * Keeps three in-memory lists (live notes, trashed notes and tombstones) and persists each to its
 * own file in Dir through SecretBox protection. Load reads all three. An unreadable file is copied
 * aside under a timestamped name and replaced by an empty list. Load then clears blank checklists
 * and saves if any were cleared. Edits call RestartSaveTimer, so a burst of changes less than 400
 * ms apart leads to one SaveAll on the dispatcher's timer. SaveAll writes every file at once and
 * raises Saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using App.Resources;
using Microsoft.UI.Dispatching;
using TackNote;

namespace Board;

// Owns the note files: load, debounced save, trash.
internal sealed class NoteStore
{
  public static string Dir { get; } = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.CachedString356());

  /// <summary>The notes file's name in Dir; backups copy it by this name.</summary>
  public static string File => StringTable.CachedString132();

  private static string NotesPath => Path.Combine(Dir, File);
  private static string TrashPath => Path.Combine(Dir, StringTable.CachedString256());
  private static string TombstonesPath => Path.Combine(Dir, StringTable.CachedString257());

  public List<Note> Notes { get; private set; } = new();
  public List<Note> Trash { get; private set; } = new();
  public List<Tombstone> Tombstones { get; private set; } = new();

  public event Action? Saved; // fires after each save

  private readonly DispatcherQueueTimer _saveTimer;

  public NoteStore(DispatcherQueue queue)
  {
    Directory.CreateDirectory(Dir);
    _saveTimer = queue.CreateTimer();   // debounced flush (live note editing can't save per keystroke)
    _saveTimer.Interval = TimeSpan.FromMilliseconds(400);
    _saveTimer.IsRepeating = false;
    _saveTimer.Tick += (_, _) => SaveAll();
  }

  public void Load()
  {
    Notes = ReadFile(NotesPath);
    Trash = ReadFile(TrashPath);
    try
    {
      // The tombstones file is always unprotected before parsing, without the magic check the note
      // files get.
      if (System.IO.File.Exists(TombstonesPath))
        Tombstones = JsonSerializer.Deserialize<List<Tombstone>>(SecretBox.UnprotectLocal(System.IO.File.ReadAllBytes(TombstonesPath)), JsonOptions.Options) ?? new();
    }
    catch (Exception ex)
    {
      Logger.WriteLine(StringTable.CachedString941() + ex.Message + StringTable.CachedString124());
      // As with the note files, the unreadable file is kept aside before the next save replaces it.
      System.IO.File.Copy(TombstonesPath, TombstonesPath + StringTable.CachedString632() + DateTime.Now.ToString(StringTable.CachedString943()), overwrite: false);
    }
    // Migrate: remove empty checklists from disk so they don't linger.
    bool migrated = false;
    foreach (var n in Notes.Concat(Trash))
    {
      if (n.TodoActive || n.SplitView) continue;
      var list = n.Checklist;
      if (list is null) continue;
      // All returns true on an empty list, so an empty checklist is also set to null.
      if (list.All(x => string.IsNullOrWhiteSpace(x.Text))) { n.Checklist = null; migrated = true; }
    }
    if (migrated) SaveAll();
  }

  // Debounced: flush to disk ~400 ms after the last change.
  public void RestartSaveTimer()
  {
    // Stopping before starting resets the countdown, so each call pushes the save a further 400 ms
    // out.
    _saveTimer.Stop();
    _saveTimer.Start();
  }

  // Immediate write; also cancels a pending debounced save.
  public void SaveAll()
  {
    _saveTimer.Stop();
    WriteFile(NotesPath, Notes);
    WriteFile(TrashPath, Trash);
    try
    {
      System.IO.File.WriteAllBytes(TombstonesPath, SecretBox.ProtectLocal(JsonSerializer.SerializeToUtf8Bytes(Tombstones, JsonOptions.Options)));
    }
    catch (Exception ex) { Logger.WriteLine(StringTable.CachedString942() + ex.Message + StringTable.CachedString124()); }
    Saved?.Invoke();
  }

  public void MoveToTrash(Note n)
  {
    Notes.Remove(n);
    Trash.Insert(0, n);
    // Removing first keeps at most one tombstone per Id, with DeletedAt set to the latest
    // deletion.
    Tombstones.RemoveAll(x => x.Id == n.Id);
    Tombstones.Add(new Tombstone { Id = n.Id, DeletedAt = DateTime.UtcNow });
    // New items go in at index 0, so trimming from index 200 drops the oldest; with 203 entries,
    // the 3 at indexes 200 to 202 are removed.
    if (Trash.Count > 200) Trash.RemoveRange(200, Trash.Count - 200);
    RestartSaveTimer();
  }

  public static int CountNotesInFile(string path)
  {
    var bytes = System.IO.File.ReadAllBytes(path);
    // Accepts both protected and plain JSON files and returns 0 when the JSON is null; read or
    // parse errors are not caught here.
    return (JsonSerializer.Deserialize<List<Note>>(SecretBox.HasLocalMagic(bytes) ? SecretBox.UnprotectLocal(bytes) : bytes, JsonOptions.Options)?.Count) ?? 0;
  }

  private static List<Note> ReadFile(string path)
  {
    if (!System.IO.File.Exists(path)) return new List<Note>();
    try
    {
      var bytes = System.IO.File.ReadAllBytes(path);
      // Files without the local magic are parsed as plain JSON; the next WriteFile stores them
      // protected.
      var body = SecretBox.HasLocalMagic(bytes) ? SecretBox.UnprotectLocal(bytes) : bytes;
      return JsonSerializer.Deserialize<List<Note>>(body, JsonOptions.Options) ?? new List<Note>();
    }
    catch (Exception ex)
    {
      var stamp = DateTime.Now.ToString(StringTable.CachedString943());
      var backup = path + StringTable.CachedString632() + stamp;
      System.IO.File.Copy(path, backup, overwrite: false);
      Logger.WriteLine(StringTable.CachedString944() + Path.GetFileName(path) + StringTable.CachedString476() + ex.Message + StringTable.CachedString945() + backup);
      return new List<Note>();
    }
  }

  private static void WriteFile(string path, List<Note> notes)
  {
    var bytes = SecretBox.ProtectLocal(JsonSerializer.SerializeToUtf8Bytes(notes, JsonOptions.Options));
    var tmp = path + StringTable.CachedString946();
    System.IO.File.WriteAllBytes(tmp, bytes);
    // The full content is written to the temp file first, so the real file is only swapped once
    // the write has succeeded; Move covers the first save, when there is no file to replace.
    if (System.IO.File.Exists(path)) System.IO.File.Replace(tmp, path, destinationBackupFileName: null);
    else System.IO.File.Move(tmp, path);
  }
}
