/*
 * The serialized shape of one device's sync file. Its defaults keep strings and collections
 * initialized when a field is missing from the JSON.
 */
using System;
using System.Collections.Generic;
using App.Resources;

namespace Shell {
internal sealed class SyncPayload
{
    public int Format { get; set; }
    public string Device { get; set; } = StringTable.CachedString117();
    public string DeviceName { get; set; } = StringTable.CachedString117();
    public string Platform { get; set; } = StringTable.CachedString117();
    public DateTime WrittenAt { get; set; }
    public List<TackNote.Note> Notes { get; set; } = new();
    public List<TackNote.Tombstone> Tombstones { get; set; } = new();
} }
