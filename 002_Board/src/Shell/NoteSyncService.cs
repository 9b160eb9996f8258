/*
 * Keeps notes in step across devices through a shared folder: each device writes one
 * passphrase-encrypted payload of its syncable notes and tombstones into an inbox folder, then
 * reads and merges every other device's payload. Store saves restart a two-second one-shot write
 * timer, so a burst of saves becomes one write. A ten-second poll and a FileSystemWatcher both
 * trigger reads, and every read is run on the dispatcher queue. Merging is last-writer-wins on
 * UpdatedAt, with tombstones and private notes acting as deletions, and the changes go to the note
 * manager as one batch. Attachments are copied into a shared folder in encrypted form on write and
 * fetched on merge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using App.Resources;
using Microsoft.UI.Dispatching;

namespace Shell
{
    /// <summary>Syncs notes with other devices through one encrypted file per device in a shared folder.</summary>
    internal sealed class NoteSyncService : IDisposable
    {
        /// <summary>
        /// Both timers come from the dispatcher queue, so their ticks run on that queue's thread.
        /// The write timer is one-shot and OnStoreSaved restarts it. The poll timer is not set to
        /// non-repeating. Dispose removes the Saved handler added here.
        /// </summary>
        public NoteSyncService(TackNote.Desktop.NoteManager manager, DispatcherQueue queue) { _manager = manager; _queue = queue; _writeTimer = queue.CreateTimer(); _writeTimer.Interval = TimeSpan.FromSeconds(2); _writeTimer.IsRepeating = false; _writeTimer.Tick += (_, _) => WriteOwnFile(); _pollTimer = queue.CreateTimer(); _pollTimer.Interval = TimeSpan.FromSeconds(10); _pollTimer.Tick += (_, _) => ReadOtherDevices(); _manager.Store.Saved += OnStoreSaved; }

        /// <summary>
        /// Written into each payload; ReadOtherDevices skips any payload whose Format is higher
        /// than this.
        /// </summary>
        public const int Format = 1;
        /// <summary>
        /// Run through SafeFileName, this names this device's own payload file, and
        /// ReadOtherDevices uses it to skip that file.
        /// </summary>
        public string DeviceId { get; } = Board.Licensing.MachineGuidId;
        public DateTime? LastSync { get; private set; }
        public string Status { get; private set; } = TackNote.Loc.Localize(StringTable.mJ());
        /// <summary>
        /// Rebuilt on each successful read, with one label per other device file, including files
        /// too old to merge.
        /// </summary>
        public List<string> OtherDevices { get; } = new();
        public event Action? StatusChanged;

        static string SyncDir(string folder) => Path.Combine(folder, StringTable.NL()); // the sync folder under the chosen folder
        private readonly TackNote.Desktop.NoteManager _manager;
        private readonly DispatcherQueue _queue;
        private readonly DispatcherQueueTimer _writeTimer;
        private readonly DispatcherQueueTimer _pollTimer;
        /// <summary>
        /// Exists only between StartSync and StopSync.
        /// </summary>
        private FileSystemWatcher? _watcher;
        /// <summary>
        /// Null means sync is off; StartSync reloads it from the key file.
        /// </summary>
        private string? _passphrase;
        /// <summary>
        /// Sync needs both a folder preference and a loaded passphrase; the timer ticks and the
        /// watcher reads check this first.
        /// </summary>
        public bool Enabled => !string.IsNullOrEmpty(TackNote.Prefs.Current.SyncFolder) && _passphrase is not null;
        /// <summary>
        /// Holds the passphrase, protected with ProtectLocal, beside the note store rather than in
        /// the shared folder.
        /// </summary>
        private static string KeyPath => Path.Combine(Board.NoteStore.Dir, StringTable.Nl());

        /// <summary>
        /// Any failure, whether a missing file or a failed unprotect, yields null and so leaves
        /// sync disabled.
        /// </summary>
        private static string? LoadPassphrase() { try { return File.Exists(KeyPath) ? Encoding.UTF8.GetString(Board.SecretBox.UnprotectLocal(File.ReadAllBytes(KeyPath))) : null; } catch { return null; } }

        public void StartSync()
        {
            // Reloaded on every start, so a key written by EnableSync or deleted by DisableSync
            // takes effect here.
            _passphrase = LoadPassphrase();
            if (!Enabled) { SetStatus(TackNote.Loc.Localize(StringTable.mJ())); return; }
            try
            {
                var inbox = Path.Combine(SyncDir(TackNote.Prefs.Current.SyncFolder!), StringTable.NM());
                // The inbox must exist before the watcher is built, because FileSystemWatcher
                // throws on a missing directory.
                Directory.CreateDirectory(inbox);
                _watcher = new FileSystemWatcher(inbox, StringTable.Nm()) { NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite, EnableRaisingEvents = true };
                // Watcher events arrive on thread-pool threads; TryEnqueue moves the read onto the
                // dispatcher thread used by the timers.
                _watcher.Changed += (_, _) => _queue.TryEnqueue(ReadOtherDevices);
                _watcher.Created += (_, _) => _queue.TryEnqueue(ReadOtherDevices);
                _watcher.Renamed += (_, _) => _queue.TryEnqueue(ReadOtherDevices);
            } catch (Exception ex) { Board.Logger.WriteLine(StringTable.NN() + ex.Message + StringTable.Nn()); }
            _pollTimer.Start();
            // One read and one write right away, instead of waiting for the first tick.
            ReadOtherDevices(); WriteOwnFile();
        }

        /// <summary>Turn sync on — check or write the verification block in the sync folder, store the passphrase, save the setting. Returns an error message, or null.</summary>
        public string? EnableSync(string folder, string passphrase)
        {
            var sd = SyncDir(folder);
            // The check file holds a fixed plaintext encrypted with the passphrase, so every
            // device sharing the folder must use the same passphrase.
            var check = Path.Combine(sd, StringTable.NO());
            try
            {
                Directory.CreateDirectory(Path.Combine(sd, StringTable.NM())); Directory.CreateDirectory(Path.Combine(sd, StringTable.No()));
                if (File.Exists(check))
                {
                    // The stored check must decrypt with this passphrase to exactly CheckPlain;
                    // otherwise a localized error is returned and nothing is saved.
                    var existing = Board.SecretBox.DecryptWithPassword(Convert.FromBase64String((JsonNode.Parse(File.ReadAllText(check))?[StringTable.NP()]?.GetValue<string>()) ?? StringTable.CachedString117()), passphrase);
                    if (existing is null || !existing.AsSpan().SequenceEqual(CheckPlain)) return TackNote.Loc.Localize(StringTable.Np());
                }
                else
                {
                    var c = Board.SecretBox.EncryptWithPassword(CheckPlain, passphrase);
                    // The first device to enable sync on a folder creates the check file.
                    File.WriteAllText(check, new JsonObject { [StringTable.jM()] = 1, [StringTable.NP()] = Convert.ToBase64String(c) }.ToJsonString());
                }
            } catch (Exception ex) { return TackNote.Loc.Localize(StringTable.NQ(), ex.Message); }
            // Reached only once the check passed or was created; the passphrase is stored
            // protected for this machine.
            Directory.CreateDirectory(Board.NoteStore.Dir); File.WriteAllBytes(KeyPath, Board.SecretBox.ProtectLocal(Encoding.UTF8.GetBytes(passphrase)));
            TackNote.Prefs.Current.SyncFolder = folder; TackNote.Prefs.Current.Save();
            // A restart applies the new folder and passphrase and drops the old watcher and
            // seen-file cache.
            StopSync(); StartSync(); return null;
        }

        /// <summary>Turn sync off on this device (the key file → deleted). The shared folder is untouched.</summary>
        public void DisableSync()
        {
            // Stopping first means no queued write fires while the key is being removed.
            StopSync();
            // A failed delete is ignored; the null passphrase below still turns Enabled off for
            // this session.
            try { File.Delete(KeyPath); } catch { }
            _passphrase = null; TackNote.Prefs.Current.SyncFolder = null; TackNote.Prefs.Current.Save();
            SetStatus(TackNote.Loc.Localize(StringTable.mJ()));
        }

        /// <summary>
        /// Clearing _seen makes the next read decrypt every other device file again.
        /// </summary>
        private void StopSync() { _pollTimer.Stop(); _writeTimer.Stop(); _watcher?.Dispose(); _watcher = null; _seen.Clear(); }

        /// <summary>
        /// Clearing _seen makes each other device's file be merged again even if it is unchanged.
        /// </summary>
        public void ForceRefresh() { if (!Enabled) return; _seen.Clear(); ReadOtherDevices(); WriteOwnFile(); }

        /// <summary>
        /// A fresh random salt per service instance, used for this device's payload and for
        /// uploaded attachments.
        /// </summary>
        private readonly byte[] _salt = RandomNumberGenerator.GetBytes(16);
        /// <summary>
        /// _seen maps a file path to the last write time handled, and _seenNames caches its label,
        /// so an unchanged file skips decryption but is still listed.
        /// </summary>
        private readonly Dictionary<string, DateTime> _seen = new(); private readonly Dictionary<string, string> _seenNames = new();
        private static readonly byte[] CheckPlain = Encoding.UTF8.GetBytes("tacknote-sync-check");
        /// <summary>
        /// Every public writable property of Note; CopyNoteState copies all of them by reflection.
        /// </summary>
        private static readonly PropertyInfo[] NoteProps = Enumerable.ToArray(Enumerable.Where(typeof(TackNote.Note).GetProperties(), p => p.CanWrite));
        /// <summary>
        /// Property names left out of the copy when the two devices report different platforms.
        /// </summary>
        private static readonly HashSet<string> Placement = new() { StringTable.Ny(), StringTable.NZ(), StringTable.Nz(), StringTable.nA(), StringTable.na() };
        private void SetStatus(string status) { Status = status; StatusChanged?.Invoke(); }

        /// <summary>
        /// Restarting the timer debounces saves: saves at 0 s, 1 s and 1.5 s give a single write at
        /// 3.5 s.
        /// </summary>
        private void OnStoreSaved() { if (Enabled) { _writeTimer.Stop(); _writeTimer.Start(); } }

        // ----- write our file -----

        private void WriteOwnFile()
        {
            if (!Enabled) return;
            try
            {
                var root = SyncDir(TackNote.Prefs.Current.SyncFolder!);
                var store = _manager.Store;
                // Tombstones older than 60 days are no longer announced.
                var cutoff = DateTime.UtcNow.AddDays(-60);
                var file = new SyncPayload
                {
                    Format = Format, Device = DeviceId, DeviceName = Environment.MachineName, Platform = StringTable.Nq(), WrittenAt = DateTime.UtcNow,
                    Notes = SyncableNotes(store.Notes),
                    Tombstones = MergeTombstones(store.Tombstones.Where(t => t.DeletedAt > cutoff), store.Notes)
                };
                // The payload is serialized, then encrypted and written to a temporary file. The
                // move with overwrite keeps readers from seeing a half-written target.
                var plain = JsonSerializer.SerializeToUtf8Bytes(file, Board.JsonOptions.Options);
                var target = Path.Combine(root, StringTable.NM(), SafeFileName(DeviceId) + StringTable.NR());
                var tmp = target + StringTable.Nr();
                File.WriteAllBytes(tmp, Board.SecretBox.EncryptWithPasswordAndSalt(plain, _passphrase!, _salt));
                File.Move(tmp, target, overwrite: true);

                var keep = SyncableNotes(store.Notes);
                UploadAttachments(root, keep);
                // Notes left out of sync, the private and board notes, have their attachments
                // removed from the shared folder unless a synced note uses the same filename.
                PruneAttachments(root, store.Notes.Except(keep), keep);
                LastSync = DateTime.UtcNow; SetStatus(TackNote.Loc.Localize(StringTable.NS()));
            }
            catch (Exception ex) { Board.Logger.WriteLine(StringTable.Ns() + ex.Message + StringTable.CachedString124()); SetStatus(TackNote.Loc.Localize(StringTable.NT())); }
        }

        // what this device announces as deleted: its tombstones plus its private notes (the newest per id wins)
        internal static List<TackNote.Tombstone> MergeTombstones(IEnumerable<TackNote.Tombstone> tombstones, IEnumerable<TackNote.Note> notes)
        {
            var map = new Dictionary<Guid, TackNote.Tombstone>();
            // Private notes become tombstones dated by UpdatedAt, or now, so other devices drop
            // them. For a duplicate id the later DeletedAt wins: a 10:00 tombstone and an 11:00
            // private note keep the 11:00 one.
            foreach (var t in tombstones.Concat(notes.Where(n => n.IsPrivate).Select(n => new TackNote.Tombstone { Id = n.Id, DeletedAt = n.UpdatedAt ?? DateTime.UtcNow }))) { if (!map.TryGetValue(t.Id, out var e) || t.DeletedAt > e.DeletedAt) map[t.Id] = t; }
            return map.Values.ToList();
        }

        /// <summary>
        /// A private note is never deleted by an incoming tombstone. Otherwise the tombstone wins
        /// only if it is strictly later than UpdatedAt, and a null UpdatedAt counts as MinValue.
        /// </summary>
        internal static bool IsTombstoneNewer(TackNote.Note note, TackNote.Tombstone tombstone) => !note.IsPrivate && tombstone.DeletedAt > (note.UpdatedAt ?? DateTime.MinValue);

        /// <summary>
        /// Private and board notes are never sent.
        /// </summary>
        internal static List<TackNote.Note> SyncableNotes(IEnumerable<TackNote.Note> notes) => Enumerable.Where(notes, n => !n.IsPrivate && !n.IsBoard).ToList();

        /// <summary>
        /// Any one of these counts as existing layout.
        /// </summary>
        internal static bool HasLayoutData(TackNote.Note note) => note.IsBoard || note.BoardID is not null || note.BoardX is not null || note.BranchCollapsed || note.Links.Count > 0 || note.ArrowsTo.Count > 0 || note.LinkLabels.Count > 0 || note.LinkStyles.Count > 0;

        /// <summary>
        /// Layout is copied only onto a target that has none; lists and dictionaries are copied
        /// into new collections, so the two notes share none of them.
        /// </summary>
        internal static void CopyLayout(TackNote.Note source, TackNote.Note target) { if (HasLayoutData(target)) return; target.IsBoard = source.IsBoard; target.BoardID = source.BoardID; target.BoardX = source.BoardX; target.BoardY = source.BoardY; target.BranchCollapsed = source.BranchCollapsed; target.Links = source.Links.ToList(); target.ArrowsTo = source.ArrowsTo.ToList(); target.LinkLabels = new(source.LinkLabels); target.LinkStyles = new(source.LinkStyles); }

        // prune image/voice files no synced note references any more (in-use files are left)
        private void PruneAttachments(string root, IEnumerable<TackNote.Note> localOnly, List<TackNote.Note> synced)
        {
            var attachDir = Path.Combine(root, StringTable.No());
            var referenced = synced.SelectMany(AttachmentNames).ToHashSet();
            foreach (var fn in localOnly.SelectMany(AttachmentNames))
            {
                if (referenced.Contains(fn)) continue;
                // A name for which CombinePath returns null is skipped.
                var path = App.Markdown.PathHelpers.CombinePath(attachDir, fn);
                if (path is not null && File.Exists(path)) { try { File.Delete(path); Board.Logger.WriteLine(StringTable.Nt()); } catch (Exception ex) { Board.Logger.WriteLine(StringTable.NU() + ex.Message + StringTable.CachedString124()); } }
            }
        }

        private static IEnumerable<string> AttachmentNames(TackNote.Note n) => n.Images.Select(i => i.Filename).Concat(n.VoiceMemos.Select(v => v.Filename));

        // upload each attachment of the synced notes not yet in the folder (encrypted with the session salt + passphrase)
        private void UploadAttachments(string root, IEnumerable<TackNote.Note> notes)
        {
            var attachDir = Path.Combine(root, StringTable.No());
            // Each filename is paired with the local directory it is loaded from.
            foreach (var (dir, fn) in notes.SelectMany(n => n.Images.Select(i => (Board.ProjectFiles.ImagesDir, i.Filename)).Concat(n.VoiceMemos.Select(v => (Board.ProjectFiles.VoiceDir, v.Filename)))))
            {
                var dst = App.Markdown.PathHelpers.CombinePath(attachDir, fn);
                // Existence alone decides; a file already in the folder is not compared or
                // rewritten.
                if (dst is null || File.Exists(dst)) continue;
                var data = Board.ProjectFiles.LoadFile(dir, fn);
                // A missing local file is skipped without error.
                if (data is not null) File.WriteAllBytes(dst, Board.SecretBox.EncryptWithPasswordAndSalt(data, _passphrase!, _salt));
            }
        }

        // ----- read the other devices' files (also on the poll tick) -----

        private void ReadOtherDevices()
        {
            if (!Enabled) return;
            var root = SyncDir(TackNote.Prefs.Current.SyncFolder!);
            var inbox = Path.Combine(root, StringTable.NM());
            // Without an inbox the status is set and OtherDevices keeps its old entries.
            if (!Directory.Exists(inbox)) { SetStatus(TackNote.Loc.Localize(StringTable.Nu())); return; }
            OtherDevices.Clear();
            foreach (var file in Directory.GetFiles(inbox, StringTable.Nm()))
            {
                var stem = Path.GetFileNameWithoutExtension(file);
                if (stem == SafeFileName(DeviceId)) continue; // our own
                try
                {
                    var ts = File.GetLastWriteTimeUtc(file);
                    // Same write time and a cached label means nothing new, so the device is
                    // listed without decrypting.
                    if (_seen.TryGetValue(file, out var seen) && seen == ts && _seenNames.TryGetValue(file, out var known)) { OtherDevices.Add(known); continue; }
                    var plain = Board.SecretBox.DecryptWithPassword(File.ReadAllBytes(file), _passphrase!);
                    // A file that fails to decrypt is not recorded in _seen, so it is tried again
                    // on every read.
                    if (plain is null) { Board.Logger.WriteLine(StringTable.NV() + Path.GetFileName(file) + StringTable.Nv()); continue; }
                    var other = JsonSerializer.Deserialize<SyncPayload>(plain, Board.JsonOptions.Options);
                    if (other is null || other.Format > Format) { Board.Logger.WriteLine(StringTable.NV() + Path.GetFileName(file) + StringTable.NW() + other?.Format + StringTable.CachedString124()); continue; }
                    var label = other.DeviceName + StringTable.eE() + other.Platform + StringTable.CachedString124();
                    OtherDevices.Add(label);
                    // Recorded before the age check, so a stale file is not decrypted again while
                    // unchanged.
                    _seen[file] = ts; _seenNames[file] = label;
                    if (other.WrittenAt < DateTime.UtcNow.AddDays(-60)) continue; // their stale self; don't merge, but the list above notes it is there
                    MergeFrom(other, root);
                }
                catch (IOException) { /* mid-write by the sibling; the next poll picks it up */ }
                catch (Exception ex) { Board.Logger.WriteLine(StringTable.NV() + Path.GetFileName(file) + StringTable.fK() + ex.Message + StringTable.CachedString124()); }
            }
            // Set even when individual files failed, since those are logged and skipped.
            LastSync = DateTime.UtcNow; SetStatus(TackNote.Loc.Localize(StringTable.NS()));
        }

        // last-writer-wins merge of one other device's state
        private void MergeFrom(SyncPayload other, string root)
        {
            var store = _manager.Store;
            // Devices count as cross-platform when their Platform string differs from the one this
            // device writes.
            var crossPlatform = other.Platform != StringTable.Nq();
            var created = new List<TackNote.Note>();
            var updated = new List<TackNote.Note>();
            var deleted = new List<TackNote.Note>();
            foreach (var incoming in other.Notes)
            {
                // Remapping happens before any comparison or copy.
                if (crossPlatform) Board.NoteTransfer.RemapBundleId(incoming);
                var local = store.Notes.FirstOrDefault(n => n.Id == incoming.Id);
                var tomb = store.Tombstones.FirstOrDefault(t => t.Id == incoming.Id);
                if (local is null)
                {
                    // With a local tombstone at 12:00, an incoming note updated at 11:00 is
                    // skipped. One updated at 13:00 removes the tombstone and any trashed copy and
                    // is recreated.
                    if (tomb is not null && tomb.DeletedAt >= (incoming.UpdatedAt ?? DateTime.MinValue)) continue; // we deleted a later version
                    if (tomb is not null) store.Tombstones.Remove(tomb);
                    var trashed = store.Trash.FirstOrDefault(n => n.Id == incoming.Id); if (trashed is not null) store.Trash.Remove(trashed);
                    FetchAttachments(root, incoming);
                    created.Add(incoming);
                    continue;
                }
                if (local.IsPrivate) continue;
                // Only a strictly newer incoming note replaces the local one; equal times keep the
                // local note.
                if ((incoming.UpdatedAt ?? DateTime.MinValue) <= (local.UpdatedAt ?? DateTime.MinValue)) continue;
                // CopyLayout first gives the incoming note the local layout if it carries none.
                // CopyNoteState then writes the incoming properties onto the existing local
                // object, so existing references to it stay valid.
                CopyLayout(local, incoming); CopyNoteState(local, incoming, crossPlatform);
                FetchAttachments(root, local); updated.Add(local);
            }
            foreach (var t in other.Tombstones)
            {
                var note = store.Notes.FirstOrDefault(n => n.Id == t.Id);
                // A deletion is applied only when the tombstone is newer than the local note.
                if (note is not null && IsTombstoneNewer(note, t)) deleted.Add(note);
                var mine = store.Tombstones.FirstOrDefault(x => x.Id == t.Id);
                // Adopted or advanced tombstones become part of this device's store, so the next
                // WriteOwnFile passes them on.
                if (mine is null) store.Tombstones.Add(t); else if (t.DeletedAt > mine.DeletedAt) mine.DeletedAt = t.DeletedAt;
            }
            // Tombstone bookkeeping alone does not call MergeSyncedNotes.
            if (created.Count + updated.Count + deleted.Count == 0) return;
            Board.Logger.WriteLine(StringTable.Nw() + other.DeviceName + StringTable.NX() + created.Count + StringTable.Nx() + updated.Count + StringTable.NY() + deleted.Count);
            _manager.MergeSyncedNotes(created, updated, deleted);
        }

        // copy the other device's whole-note state onto ours, minus (on a cross-platform pair) the platform-specific placement
        private static void CopyNoteState(TackNote.Note target, TackNote.Note source, bool crossPlatform) { foreach (var pr in NoteProps) { if (crossPlatform && Placement.Contains(pr.Name)) continue; pr.SetValue(target, pr.GetValue(source)); } }

        // fetch each referenced attachment we don't have yet from the sync folder and decrypt it
        private void FetchAttachments(string root, TackNote.Note note)
        {
            var attachDir = Path.Combine(root, StringTable.No());
            foreach (var (dir, fn) in note.Images.Select(i => (Board.ProjectFiles.ImagesDir, i.Filename)).Concat(note.VoiceMemos.Select(v => (Board.ProjectFiles.VoiceDir, v.Filename))))
            {
                // A file already present locally is never overwritten.
                if (Board.ProjectFiles.FileExists(dir, fn)) continue;
                var src = App.Markdown.PathHelpers.CombinePath(attachDir, fn);
                if (src is null || !File.Exists(src)) continue;
                // A file that fails to decrypt is not saved, so a later merge tries it again.
                var dec = Board.SecretBox.DecryptWithPassword(File.ReadAllBytes(src), _passphrase!);
                if (dec is not null) Board.ProjectFiles.SaveFile(dir, fn, dec);
            }
        }

        /// <summary>
        /// Any character other than a letter, digit, hyphen or underscore becomes an underscore:
        /// "ab:c.d" becomes "ab_c_d".
        /// </summary>
        private static string SafeFileName(string name) => string.Concat(name.Select(c => char.IsLetterOrDigit(c) || c is '-' or '_' ? c : '_'));

        /// <summary>
        /// Stops timers and the watcher, then detaches from store saves so no write is scheduled
        /// afterwards.
        /// </summary>
        public void Dispose() { StopSync(); _manager.Store.Saved -= OnStoreSaved; }
    }

}
