/*
 * Manages licence state: a local trial clock, key activation against an HTTP service, and
 * Ed25519-signed entitlement tokens kept in license.json, which passes through SecretBox on read
 * and write. Data loads and caches that file, and SaveData writes it back and raises Changed.
 * Trial start, the highest time seen, revoked ids and signed ids are also mirrored to a
 * current-user registry key and to files under local app data. Reads merge all copies, taking the
 * earliest trial start and the largest stamps, so deleting one copy does not roll state back. Now
 * is a clock that never runs backwards, built from the wall clock, the stored high-water mark and
 * the tick count, and NoteTime and AdvanceClockTo move it forward. Status and CheckInStanding
 * combine the held grant, revocations and Now into what callers see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using App.Markdown;
using App.Resources;
using Microsoft.Win32;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using TackNote;

namespace Board;

/// <summary>
/// Licence activation, the local trial clock, and verification of the signed entitlement
/// tokens issued by the licensing service.
/// </summary>
static class Licensing
{
    const string ApiBase = "https://licensing.tacknote.example";

    /// <summary>
    /// The licence token's public half: 32 bytes of raw Ed25519 key, base64'd on one line.
    /// </summary>
    const string PublicKeyB64 = "5SM2F8GEZTY9rSasvaZZvhBOJi2yoAuNf5BaAJKbK8A=";
    const string Channel = "windows";

    public const string BuyUrl = "https://buy.stripe.com/PAYMENT_LINK_PLACEHOLDER";

    /// <summary>
    /// Length of the trial; TrialDaysLeft subtracts the whole days used from it.
    /// </summary>
    const int TrialDays = 7;
    /// <summary>
    /// ComputeStanding counts this many days from a grant's nbf. After that the grant is Lapsed and
    /// Status becomes Expired.
    /// </summary>
    public const int OfflineWindowDays = 60;
    /// <summary>
    /// How many days before the offline window runs out a reminder appears.
    /// </summary>
    public const int OfflineNoticeDays = 7;

    // A cached, successfully-opened license.json. While this is set the file is known-good,
    // so a failed re-read serves the cache.
    static LicenseStore? _stored;
    // Sticky: set when license.json existed but could not be opened.
    static bool _unreadable;
    /// <summary>
    /// When Data last tried to read the file; it paces retries while _unreadable is set.
    /// </summary>
    static DateTime _lastReadAttempt;
    /// <summary>
    /// Current-user registry key holding mirrors of the trial start, SeenMax, revocations and
    /// signed ids.
    /// </summary>
    const string RegPath = @"Software\SolviVo\TackNote";
    /// <summary>
    /// Cached maximum SeenMax from the registry and the seen file. It is null until first read, and
    /// DateTime.MinValue when read and found empty.
    /// </summary>
    static DateTime? _seenMirrors;
    /// <summary>
    /// Pairs a TickCount64 reading with the Now value taken at that moment, so elapsed uptime can
    /// carry Now forward even if the wall clock is moved back.
    /// </summary>
    static (long Ticks, DateTime Utc)? _tickBase;
    /// <summary>
    /// Cached merged maps of id to the newest nbf. The getters hand out copies, so callers can edit
    /// them without touching the cache.
    /// </summary>
    static Dictionary<string, long>? _revocations;
    static Dictionary<string, long>? _signed;
    /// <summary>
    /// Set by RenewEntitlementAsync when the wall clock is more than two days past a newly accepted
    /// grant's nbf; read by CheckClockAsync.
    /// </summary>
    static bool _clockAheadOfServer;

    /// <summary>
    /// Called twice by ReadFirmwareUuid: first with a null buffer to learn the size, then to fill
    /// the buffer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    static extern uint GetSystemFirmwareTable(uint provider, uint id, byte[]? buffer, uint size);

    /// <summary>
    /// Raised after every SaveData that completes its write.
    /// </summary>
    public static event Action? Changed;

    static string StorePath => Path.Combine(NoteStore.Dir, "license.json");

    /// <summary>
    /// The loaded store, or an empty one when the file is missing or has never been read; it never
    /// returns null.
    /// </summary>
    static LicenseStore Data
    {
        get
        {
            // Serve the cache rather than re-parse on every call. If the file was unreadable,
            // retry the read at most every 30 seconds so a transient bad read does not stick.
            if (_stored != null && (!_unreadable || DateTime.UtcNow - _lastReadAttempt <= TimeSpan.FromSeconds(30)))
                return _stored;

            // Recorded before the read, so a failure starts the 30-second wait.
            _lastReadAttempt = DateTime.UtcNow;
            try
            {
                if (File.Exists(StorePath))
                {
                    // The bytes are unprotected before JSON parsing. A missing file leaves the
                    // cache and the _unreadable flag as they are.
                    var loaded = JsonSerializer.Deserialize<LicenseStore>(SecretBox.UnprotectLocal(File.ReadAllBytes(StorePath)));
                    if (loaded != null)
                    {
                        // Logs only the change from unreadable to readable.
                        if (_unreadable) Logger.WriteLine("License restored");

                        // SeenMax is a ratchet: a fresh read must never move it backwards.
                        if (_stored?.SeenMax is { } held
                            && held > (loaded.SeenMax ?? DateTime.MinValue))
                            loaded.SeenMax = held;

                        _stored = loaded;
                        _unreadable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged once per unreadable streak, because _unreadable suppresses repeats.
                if (!_unreadable) Logger.WriteLine("License file unreadable: " + ex.Message + StringTable.CachedString124());
                _unreadable = true;
            }
            // After a failed read, an earlier cached store is still returned. Only when there is
            // no cache is an empty store created and cached.
            return _stored ??= new LicenseStore();
        }
    }

    /// <summary>
    /// Throws when the write fails. Most callers wrap it in try/catch, but ApplyActivationResponse
    /// and SyncStoreAsync do not.
    /// </summary>
    static void SaveData()
    {
        Directory.CreateDirectory(NoteStore.Dir);
        if (_unreadable)
        {
            // Move the unreadable file aside rather than overwriting it.
            try { File.Move(StorePath, StorePath + $".unreadable-{DateTime.UtcNow:yyyyMMddHHmmss}"); } catch { }
            // Cleared so that Data serves the in-memory store below and later saves proceed
            // normally.
            _unreadable = false;
        }
        // Writes the in-memory store, since Data now returns the cache.
        File.WriteAllBytes(StorePath, SecretBox.ProtectLocal(JsonSerializer.SerializeToUtf8Bytes(Data)));
        Changed?.Invoke();
    }

    public static string? LicenseKey => Data.Key;

    /// <summary>
    /// Joins the machine GUID (or the machine name) with the firmware UUID (or a fixed fallback
    /// text), hashes them with a version prefix, and keeps the first 16 bytes as 32 hex digits
    /// after "TH-". Changing any part changes every id, and tokens bound to the old id stop
    /// matching.
    /// </summary>
    static string GenerateHardwareId()
    {
        var host = ReadMachineGuid() ?? System.Environment.MachineName;
        var raw = host + "|" + (ReadFirmwareUuid() ?? "tacknote-uuid-unavailable");
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes("tacknote-hw-v1|" + raw));
        return "TH-" + Convert.ToHexString(hash, 0, 16);
    }

    /// <summary>
    /// Uses the 64-bit registry view so that 32-bit and 64-bit processes read the same value. The
    /// result is uppercased; empty values and errors give null.
    /// </summary>
    internal static string? ReadMachineGuid()
    {
        try
        {
            using var key = RegistryKey
                .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            var value = key?.GetValue("MachineGuid") as string;
            if (value?.Length > 0) return value.ToUpperInvariant();
        }
        catch { }
        return null;
    }

    /// <summary>
    /// The machine's SMBIOS system UUID, read with GetSystemFirmwareTable. Returns null when the
    /// firmware offers nothing usable.
    /// </summary>
    internal static string? ReadFirmwareUuid()
    {
        try
        {
            const uint RSMB = 0x52534D42;                       // 'RSMB' — raw SMBIOS tables
            // With no buffer, the call returns the size needed.
            uint size = GetSystemFirmwareTable(RSMB, 0, null, 0);
            if (size == 0) return null;

            var table = new byte[size];
            // A different byte count means the read failed or the table changed, so it is treated
            // as unavailable.
            if (GetSystemFirmwareTable(RSMB, 0, table, size) != size) return null;

            // Past the 8-byte raw-SMBIOS header. Type 1 is the System Information structure,
            // whose UUID sits at offset 0x08; read the length field rather than assume it is there.
            int i = 8;
            // Each SMBIOS structure has a type byte, a length byte covering its formatted area,
            // and then a string set.
            while (i + 4 < table.Length)
            {
                byte type = table[i], length = table[i + 1];
                if (length < 4) break;                          // corrupt — stop, do not guess

                if (type == 1 && length >= 25)                  // 8 + 16 bytes + 1 = 25
                {
                    // The 16 bytes are hex-encoded in table order, giving 32 characters.
                    var uuid = table.AsSpan(i + 8, 16).ToArray();
                    // All zeroes or all ones means the UUID was never set.
                    if (uuid.All(b => b == 0x00) || uuid.All(b => b == 0xFF)) return null;
                    return Convert.ToHexString(uuid);
                }

                if (type == 127) break;                         // End-of-Table

                // Skip the formatted area, then the string set, which ends at a double NUL.
                int j = i + length;
                while (j + 1 < table.Length && !(table[j] == 0 && table[j + 1] == 0)) j++;
                // Steps past the double NUL. If no terminator is found, j stops at the last index,
                // so i passes the end and the loop exits.
                i = j + 2;
            }
        }
        catch { }
        return null;
    }

    /// <summary>
    /// Two file copies of the trial start: one beside the notes and one under local app data.
    /// </summary>
    static string TrialFileA => Path.Combine(NoteStore.Dir, "trial.dat");
    static string TrialFileB => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TackNote", "trial.dat");

    /// <summary>
    /// The earliest trial start recorded in the registry and either trial file.
    /// </summary>
    static DateTime? TrialStart
    {
        get
        {
            var dates = new List<DateTime>();
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(RegPath);
                ReadTimestamps(key?.GetValue("TrialStart") as string, ref dates);
            }
            catch { }
            try { if (File.Exists(TrialFileA)) ReadTimestamps(File.ReadAllText(TrialFileA), ref dates); } catch { }
            try { if (File.Exists(TrialFileB)) ReadTimestamps(File.ReadAllText(TrialFileB), ref dates); } catch { }

            // Min takes the earliest copy, so rewriting or deleting one copy cannot move the start
            // later. The result is null only when no copy parses.
            return dates.Count > 0 ? dates.Min() : null;
        }
    }

    /// <summary>
    /// Writes one seconds-since-epoch stamp, fractional part included, to the registry and both
    /// files. Each write fails on its own without stopping the others.
    /// </summary>
    static void WriteTrialStart(DateTime value)
    {
        // Invariant format, never the culture's: a timestamp must read back in any locale.
        var stamp = (value - DateTime.UnixEpoch).TotalSeconds.ToString(CultureInfo.InvariantCulture);
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegPath);
            key.SetValue("TrialStart", stamp);
        }
        catch { }
        try { Directory.CreateDirectory(NoteStore.Dir); File.WriteAllText(TrialFileA, stamp); } catch { }
        try { Directory.CreateDirectory(Path.GetDirectoryName(TrialFileB)!); File.WriteAllText(TrialFileB, stamp); } catch { }
    }

    /// <summary>
    /// Startup path: it advances the seen-time ratchet, writes cached revocations back everywhere,
    /// then either rewrites the known trial start or begins a new trial.
    /// </summary>
    public static void Refresh()
    {
        NoteTime();

        var cached = Revocations;
        // Writing the merged map back restores any copy that was deleted from one place.
        if (cached != null && cached.Count > 0) SaveRevocations(cached);

        if (TrialStart is { } start)
        {
            // Rewriting the existing start restores deleted copies. A start more than a day past
            // Now is replaced by Now.
            WriteTrialStart(LimitToOneDayAhead(start, Now));
            return;
        }
        // No copy was found, so the trial starts now and the version report is sent,
        // fire-and-forget.
        WriteTrialStart(DateTime.UtcNow);
        _ = ReportVersionAsync();
    }

    static async Task ReportVersionAsync()
    {
        try
        {
            // Failures are ignored; the report has no effect on licence state.
            await Http.PostAsJsonAsync(StringTable.rT(), (Version, StringTable.Nq()));
        }
        catch { }
    }

    /// <summary>
    /// Reading Now records nothing; NoteTime does that.
    /// </summary>
    static DateTime Now => ComputeMonotonicNow(DateTime.UtcNow, StoredSeenMax, _tickBase, Environment.TickCount64);

    static string SeenFile => Path.Combine(
        Path.GetDirectoryName(TrialFileB)!, "seen");

    /// <summary>The highest SeenMax of the registry, the seen file and license.json.</summary>
    static DateTime? StoredSeenMax
    {
        get
        {
            // The registry and the seen file are read once per process. Later changes go through
            // WriteSeen, which updates the cache.
            if (_seenMirrors == null)
            {
                long best = 0;
                try
                {
                    using var key = Registry.CurrentUser.OpenSubKey(RegPath);
                    ReadTimer(key?.GetValue("SeenMax") as string, ref best);
                }
                catch { }
                try { if (File.Exists(SeenFile)) ReadTimer(File.ReadAllText(SeenFile), ref best); } catch { }
                // MinValue marks "read, nothing found", so the sources are not read again.
                _seenMirrors = best > 0 ? DateTime.UnixEpoch.AddSeconds(best) : DateTime.MinValue;
            }

            var mirrors = _seenMirrors.Value;
            // Returns the later of the mirrors and license.json, and null only when all three are
            // empty.
            if (Data.SeenMax is { } stored && stored > mirrors) return stored;
            return mirrors != DateTime.MinValue ? mirrors : Data.SeenMax;
        }
    }

    /// <summary>Advance the ratchet on the registry and the seen file.</summary>
    static void WriteSeen(DateTime value)
    {
        // Sets the in-memory store only; license.json is written by a later SaveData. The value is
        // written even if it is lower than the held one.
        Data.SeenMax = value;
        _seenMirrors = value;
        // The mirrors keep whole seconds, so any fraction is dropped.
        var stamp = ((long)(value - DateTime.UnixEpoch).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegPath);
            key.SetValue("SeenMax", stamp);
        }
        catch { }
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SeenFile)!);
            File.WriteAllText(SeenFile, stamp);
        }
        catch { }
    }

    /// <summary>
    /// The later of the clock and the highest time seen, carried forward by the tick count
    /// elapsed since the last anchor.
    /// </summary>
    internal static DateTime ComputeMonotonicNow(DateTime utcNow, DateTime? seenMax,
        (long Ticks, DateTime Utc)? tickBase, long ticks)
    {
        // Example: clock 10:00, seenMax 11:00, anchor (ticks 1,000 at 11:30), current ticks
        // 3,601,000. Elapsed is 11:30 plus 3,600,000 ms, which is 12:30, the latest of the three,
        // so 12:30 is returned.
        var now = seenMax is { } seen && seen > utcNow ? seen : utcNow;
        // A tick count below the anchor is ignored, leaving only the clock and seenMax.
        if (tickBase is { } anchor && ticks >= anchor.Ticks)
        {
            var elapsed = anchor.Utc.AddMilliseconds(ticks - anchor.Ticks);
            if (elapsed > now) now = elapsed;
        }
        return now;
    }

    /// <summary>
    /// Record the time Now has reached; writes it through only when it is a new high.
    /// </summary>
    static void NoteTime()
    {
        // Re-anchors the tick base at the current Now, so later readings count uptime from here.
        var now = Now;
        _tickBase = (Environment.TickCount64, now);

        // held is true when the cached mirror is missing or behind now. onDisk is true when
        // license.json already holds now or later. The write is skipped only when neither needs
        // updating.
        var held = _seenMirrors is not { } h || h < now;
        var onDisk = Data.SeenMax is { } d && d >= now;
        if (!held && onDisk) return;

        WriteSeen(now);
        // A file known to be damaged is not written over.
        if (_unreadable) return;
        // Save failures are swallowed, since the mirrors already hold the new value.
        try { SaveData(); } catch { }
    }

    /// <summary>
    /// Returns value, raised to the earlier of the two bounds if it is below that. Example: with
    /// bounds 10:00 and 11:00, a value of 09:00 gives 10:00 and a value of 12:00 stays 12:00.
    /// </summary>
    internal static DateTime ClampDate(DateTime value, DateTime first, DateTime second)
    {
        var lower = first < second ? first : second;
        return value > lower ? value : lower;
    }

    static void AdvanceClockTo(Entitlement2 entitlement)
    {
        // A grant nbf ahead of the local clock pulls Now forward to it. Otherwise the earlier of
        // the wall clock and Now is used, and the tick anchor moves with it.
        var at = ClampDate(DateTime.UnixEpoch.AddSeconds(entitlement.Nbf), DateTime.UtcNow, Now);
        WriteSeen(at);
        _tickBase = (Environment.TickCount64, at);
    }

    static string RevokedFile => Path.Combine(
        Path.GetDirectoryName(TrialFileB)!, StringTable.GL());

    /// <summary>
    /// Merges revoked id to the newest revocation nbf from license.json, the registry and the file,
    /// keeping the larger stamp per id. The result is cached after the first merge.
    /// </summary>
    static Dictionary<string, long> Revocations
    {
        get
        {
            // Always returns a copy, so edits reach the cache only through SaveRevocations.
            if (_revocations != null) return new Dictionary<string, long>(_revocations);

            var merged = new Dictionary<string, long>(Data.Revoked ?? new Dictionary<string, long>());
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(RegPath);
                ReadStampMap(key?.GetValue(StringTable.Gl()) as string, ref merged);
            }
            catch { }
            try { if (File.Exists(RevokedFile)) ReadStampMap(File.ReadAllText(RevokedFile), ref merged); } catch { }

            _revocations = merged;
            return new Dictionary<string, long>(merged);
        }
    }

    /// <summary>
    /// Replaces the cache and writes the whole map to the registry, the file and license.json. The
    /// license.json save is skipped while that file is unreadable.
    /// </summary>
    static void SaveRevocations(Dictionary<string, long> revocations)
    {
        _revocations = new Dictionary<string, long>(revocations);
        var json = JsonSerializer.Serialize(revocations);
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegPath);
            key.SetValue(StringTable.Gl(), json);
        }
        catch { }
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RevokedFile)!);
            File.WriteAllText(RevokedFile, json);
        }
        catch { }
        Data.Revoked = revocations;
        if (!_unreadable)
        {
            try { SaveData(); } catch { }
        }
    }

    static string SignedFile => Path.Combine(
        Path.GetDirectoryName(TrialFileB)!, StringTable.GM());

    /// <summary>
    /// The same merge as Revocations, applied to ids of satisfied grants, plus the held
    /// entitlement's own nbf when it parses as satisfied.
    /// </summary>
    static Dictionary<string, long> Signed
    {
        get
        {
            if (_signed != null) return new Dictionary<string, long>(_signed);

            var merged = new Dictionary<string, long>(Data.Signed ?? new Dictionary<string, long>());
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(RegPath);
                ReadStampMap(key?.GetValue(StringTable.Gm()) as string, ref merged);
            }
            catch { }
            try { if (File.Exists(SignedFile)) ReadStampMap(File.ReadAllText(SignedFile), ref merged); } catch { }

            if (Data.Entitlement is { } raw)
            {
                // LiveAnswer as asOf keeps the not-before check from dropping the held grant. The
                // null hardware and instance arguments mean HardwareId and the stored instance are
                // required.
                var entitlement = ParseEntitlement(raw, null, StringTable.GN(), null, LiveAnswer);
                if (entitlement != null && entitlement.Satisfied)
                    merged[entitlement.Id] = Math.Max(merged.GetValueOrDefault(entitlement.Id, entitlement.Nbf), entitlement.Nbf);
            }

            _signed = merged;
            return new Dictionary<string, long>(merged);
        }
    }

    /// <summary>
    /// Only raises an id's stamp; an equal or older nbf does nothing. It does not call SaveData, so
    /// license.json gets the map at the caller's next save.
    /// </summary>
    static void RecordSigned(Entitlement2 entitlement)
    {
        if (!entitlement.Satisfied) return;
        var signed = Signed;
        if (signed.TryGetValue(entitlement.Id, out var at) && at >= entitlement.Nbf) return;

        signed[entitlement.Id] = entitlement.Nbf;
        _signed = new Dictionary<string, long>(signed);
        var json = JsonSerializer.Serialize(signed);
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RegPath);
            key.SetValue(StringTable.Gm(), json);
        }
        catch { }
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SignedFile)!);
            File.WriteAllText(SignedFile, json);
        }
        catch { }
        Data.Signed = signed;
    }

    /// <summary>
    /// Only grants whose State equals StringTable.Gn() and whose id is non-empty are recorded. An
    /// nbf no newer than the stored one is ignored.
    /// </summary>
    static void RecordRevocation(Entitlement2 entitlement)
    {
        if (entitlement.State != StringTable.Gn() || entitlement.Id.Length == 0) return;
        var revocations = Revocations;
        if (revocations.TryGetValue(entitlement.Id, out var at) && at >= entitlement.Nbf) return;

        revocations[entitlement.Id] = entitlement.Nbf;
        SaveRevocations(revocations);
        Logger.WriteLine(StringTable.GO());
    }

    /// <summary>
    /// Example: a value 20 hours after now is kept; one 30 hours after now is replaced by now.
    /// </summary>
    internal static DateTime LimitToOneDayAhead(DateTime value, DateTime now)
    {
        // A reading more than a day ahead of now came from a wrong clock.
        if (value > now.AddDays(1)) return now;
        return value;
    }

    /// <summary>
    /// Counts whole days from the earliest trial start to Now. A start 2.5 days back gives 2 used
    /// and 5 left. A start after Now counts as 0 used, and with no start recorded all 7 days
    /// remain.
    /// </summary>
    public static int TrialDaysLeft
    {
        get
        {
            var start = TrialStart ?? Now;
            var used = Math.Max(0, (int)(Now - start).TotalDays);
            return Math.Max(0, TrialDays - used);
        }
    }

    /// <summary>
    /// Evaluated on every read from the held token, the revocations and Now.
    /// </summary>
    public static LicenseStatus Status
        => ComputeLicenseStatus(ReadGrant(), Data.Key != null, TrialDaysLeft, Revocations, Now);

    public static Standing CheckInStanding
        => ComputeEntitlementStanding(ReadGrant(), Revocations, Now);

    /// <summary>
    /// Days left in the offline window that starts at the grant's not-before time.
    /// </summary>
    internal static Standing ComputeStanding(long nbf, DateTime now)
    {
        var remaining = nbf + OfflineWindowDays * 86_400L - new DateTimeOffset(now).ToUnixTimeSeconds();
        if (remaining <= 0) return new(StandingKind.Lapsed);

        var days = (int)((remaining + 86_399) / 86_400);     // round a partial day up
        return new(days <= OfflineNoticeDays ? StandingKind.DueSoon : StandingKind.Current, days);
    }

    /// <summary>
    /// Whether a grant binds: it must be satisfied and newer than any revocation of the same id.
    /// </summary>
    static bool Satisfied(
        Entitlement2? grant,
        IReadOnlyDictionary<string, long>? revocations)
    {
        // A revocation with an equal nbf also blocks the grant, because the grant must be strictly
        // newer.
        if (grant is not { Satisfied: true }) return false;
        return revocations == null || !revocations.TryGetValue(grant.Id, out var at) || grant.Nbf > at;
    }

    internal static Standing ComputeEntitlementStanding(
        Entitlement2? grant, IReadOnlyDictionary<string, long>? revocations, DateTime now)
    {
        if (!Satisfied(grant, revocations)) return new(StandingKind.NotApplicable);
        return ComputeStanding(grant!.Nbf, now);
    }

    internal static LicenseStatus ComputeLicenseStatus(
        Entitlement2? grant,
        bool hasKey,
        int trialDaysLeft,
        IReadOnlyDictionary<string, long>? revocations = null,
        DateTime? asOf = null)
    {
        // Without a binding grant, a stored key means Expired even if trial days remain; the trial
        // applies only while no key is stored.
        if (!Satisfied(grant, revocations))
        {
            if (!hasKey) return trialDaysLeft > 0 ? LicenseStatus.Trial : LicenseStatus.Expired;
            return LicenseStatus.Expired;
        }

        // DueSoon still counts as Licensed; only Lapsed expires.
        return ComputeStanding(grant!.Nbf, asOf ?? Now).Kind != StandingKind.Lapsed
            ? LicenseStatus.Licensed
            : LicenseStatus.Expired;
    }

    /// <summary>
    /// Trial and Licensed are both usable.
    /// </summary>
    public static bool IsUsable => Status != LicenseStatus.Expired;
    public static bool IsLicensed => Status == LicenseStatus.Licensed;

    /// <summary>
    /// Returns null when there is no key, on any failure, or when the service does not report
    /// success. Otherwise it returns the service's validity flag. Stored state is not changed.
    /// </summary>
    public static async Task<bool?> VerifyKeyAsync()
    {
        var key = LicenseKey;
        if (string.IsNullOrEmpty(key)) return null;
        try
        {
            using var response = await Http.PostAsync(StringTable.rR(),
                new StringContent(JsonSerializer.Serialize(new { key }), Encoding.UTF8, StringTable.rr()));
            using var document = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            var root = document.RootElement;
            if (!root.TryGetProperty(StringTable.rS(), out var ok) || ok.ValueKind != JsonValueKind.True)
                return null;
            return root.TryGetProperty(StringTable.rs(), out var valid) && valid.ValueKind == JsonValueKind.True;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// An empty key, or one that does not verify as a seat token, is rejected before any network
    /// call. When given, replacing is sent as an extra field.
    /// </summary>
    public static async Task<ActivationResult> ActivateAsync(string rawKey, string? replacing = null)
    {
        var key = rawKey.Trim();
        if (key.Length == 0)
            return new ActivationResult(false, Loc.Localize(StringTable.rN()));
        if (ParseSeatToken(key, StringTable.GN()) == null)
            return new ActivationResult(false, Loc.Localize(StringTable.rn()));

        var body = new JsonObject
        {
            [StringTable.rO()] = key,
            [StringTable.ro()] = HardwareId,
            [StringTable.rP()] = Environment.MachineName,
            [StringTable.rp()] = StringTable.Nq(),
        };
        if (replacing != null) body[StringTable.rQ()] = replacing;

        // A null response means the request failed or the body was not a JSON object.
        var response = await PostJsonAsync(StringTable.CachedString126(), body);
        if (response == null)
            return new ActivationResult(false, Loc.Localize(StringTable.GP()));
        return ParseActivationResponse(key, response, StringTable.GN());
    }

    /// <summary>
    /// Errors from reading JSON values with the wrong type or format become a failed result instead
    /// of propagating.
    /// </summary>
    internal static ActivationResult ParseActivationResponse(string key, JsonObject response, string publicKeyB64 = PublicKeyB64)
    {
        try
        {
            return ApplyActivationResponse(key, response, publicKeyB64);
        }
        catch (Exception ex) when (ex is InvalidOperationException or FormatException)
        {
            Logger.WriteLine(StringTable.Go() + ex.GetType().Name + StringTable.CachedString124());
            return new ActivationResult(false, Loc.Localize(StringTable.GP()));
        }
    }

    /// <summary>
    /// On success it stores the key, instance and hardware id. It keeps the returned entitlement
    /// only if that entitlement verifies, is satisfied and is not older than the signed record,
    /// then saves. Activation succeeds only if an entitlement was kept.
    /// </summary>
    static ActivationResult ApplyActivationResponse(string key, JsonObject response, string publicKeyB64)
    {
        if (response["ok"]?.GetValue<bool>() ?? false)
        {
            var instance = response[StringTable.Gp()]?.GetValue<string>();
            if (instance != null)
            {
                // The held grant is parsed before Data.Instance is overwritten, because parsing
                // checks the instance stored at that moment.
                var held = Data.Entitlement is { } current
                    ? ParseEntitlement(current, null, publicKeyB64, Data.Instance, LiveAnswer)
                    : null;
                Data.Key = key;
                Data.Instance = instance;
                Data.Hardware = HardwareId;

                Entitlement2? next = null;
                var raw = response["entitlement"]?.GetValue<string>();
                if (raw != null)
                {
                    // Checked against the newly returned instance, not the stored one.
                    var parsed = ParseEntitlement(raw, null, publicKeyB64, instance, LiveAnswer);
                    if (parsed != null && parsed.Satisfied
                        && (!Signed.TryGetValue(parsed.Id, out var seen) || parsed.Nbf >= seen))
                        next = parsed;
                }

                // The held token is replaced even when nothing was accepted, leaving no
                // entitlement.
                Data.Entitlement = next == null ? null : raw;
                if (next != null)
                {
                    long? signedAt = Signed.TryGetValue(next.Id, out var at) ? at : null;
                    // The clock moves only when the grant is newer than both the held grant and
                    // the signed record.
                    if (ShouldReplaceEntitlement(next, held, signedAt))
                        AdvanceClockTo(next);
                    RecordSigned(next);
                }
                SaveData();

                if (Data.Entitlement == null)
                {
                    Logger.WriteLine(StringTable.Gq());
                    return new ActivationResult(false, Loc.Localize(StringTable.GR()));
                }
                return new ActivationResult(true, Loc.Localize(StringTable.Gr()));
            }
        }

        // The failure path, also reached when ok is true but no instance came back.
        var message = response[StringTable.GS()]?.GetValue<string>() ?? Loc.Localize(StringTable.Gs());
        // A seat list is returned only when the flag is true and the seats field is an array.
        // Entries without an id are dropped.
        if ((response[StringTable.GT()]?.GetValue<bool>() ?? false)
            && response[StringTable.Gt()] is JsonArray seats)
        {
            var list = seats.OfType<JsonObject>()
                .Select(ParseSeat)
                .Where(seat => seat.Id.Length > 0)
                .ToList();
            return new ActivationResult(false, message, list);
        }
        return new ActivationResult(false, message);
    }

    /// <summary>
    /// Missing fields fall back to defaults. The last-seen text is parsed in the current culture,
    /// and unparseable text becomes null.
    /// </summary>
    static Seat ParseSeat(JsonObject seat)
    {
        var id = seat[StringTable.Gw()]?.GetValue<string>() ?? StringTable.CachedString117();
        var name = seat[StringTable.rl()]?.GetValue<string>() ?? Loc.Localize(StringTable.rM());
        DateTime? lastSeen = DateTime.TryParse(seat[StringTable.rm()]?.GetValue<string>(), out var seen) ? seen : null;
        return new Seat(id, name, lastSeen);
    }

    /// <summary>
    /// Records the time, then asks the service for a fresh entitlement and keeps it only if
    /// VerifyEntitlementPayload accepts it.
    /// </summary>
    public static async Task RenewEntitlementAsync()
    {
        NoteTime();
        if (Data.Key == null) return;

        // Set before the request, so CheckInIfDueAsync waits ten minutes even after a failed
        // attempt.
        _lastCheckAttempt = DateTime.UtcNow;
        var response = await PostJsonAsync(StringTable.rV(), new JsonObject
        {
            [StringTable.rO()] = Data.Key,
            [StringTable.Gp()] = Data.Instance ?? StringTable.CachedString117(),
            [StringTable.ro()] = HardwareId,
            [StringTable.rp()] = StringTable.Nq(),
        });

        // Null hardware binds the token to HardwareId and the stored instance. LiveAnswer disables
        // the not-before rejection, and the signed map blocks answers older than ones already
        // seen.
        var raw = VerifyEntitlementPayload(response, Data.Entitlement, null, StringTable.GN(), null, LiveAnswer, Signed);
        if (raw == null) return;

        var held = Data.Entitlement is { } current
            ? ParseEntitlement(current, null, StringTable.GN(), null, LiveAnswer)
            : null;
        var next = ParseEntitlement(raw, null, StringTable.GN(), null, LiveAnswer);
        // A revocation is recorded in its own map, which Satisfied consults no matter which token
        // is held later.
        if (next != null) RecordRevocation(next);

        Data.Entitlement = raw;
        if (next != null)
        {
            long? signedAt = Signed.TryGetValue(next.Id, out var at) ? at : null;
            if (ShouldReplaceEntitlement(next, held, signedAt))
            {
                AdvanceClockTo(next);
                // 172,800 s is two days. CheckClockAsync reports ClockWrong when the wall clock is
                // that far past the newly accepted nbf.
                _clockAheadOfServer = DateTimeOffset.UtcNow.ToUnixTimeSeconds() > next.Nbf + 172_800L;
            }
        }
        if (next != null) RecordSigned(next);

        try
        {
            // Save failures are logged rather than thrown, because memory already holds the new
            // token.
            SaveData();
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.rv() + ex.Message + StringTable.CachedString124());
        }
    }

    /// <summary>
    /// Whether a newly received entitlement is newer than both the one held for the same id
    /// and the newest signed answer recorded for it.
    /// </summary>
    internal static bool ShouldReplaceEntitlement(Entitlement2 next, Entitlement2? held, long? signedAt = null)
    {
        // Example: held nbf 100 with the same id and signedAt 150 give a floor of 150, so next nbf
        // 150 is refused and 151 accepted. A held grant with another id is ignored, and with no
        // floor any satisfied grant passes.
        if (!next.Satisfied) return false;

        long? floor = held != null && held.Id == next.Id ? held.Nbf : null;
        if (signedAt is { } signed && (floor is not { } known || signed > known))
            floor = signed;

        return floor is not { } min || next.Nbf > min;
    }

    /// <summary>
    /// Renews only when a key exists, the standing is DueSoon or Lapsed, and ten minutes have
    /// passed since the last attempt. A NotApplicable standing never triggers a renewal here.
    /// </summary>
    public static async Task CheckInIfDueAsync()
    {
        if (Data.Key == null) return;
        if (CheckInStanding is not { Wanted: true }) return;
        if (DateTime.UtcNow - _lastCheckAttempt < TimeSpan.FromMinutes(10)) return;
        await RenewEntitlementAsync();
    }

    /// <summary>
    /// After renewing, a non-licensed result is put down to the clock only when _clockAheadOfServer
    /// was left set by an accepted grant, in this call or an earlier one. Otherwise it is reported
    /// as unreachable.
    /// </summary>
    public static async Task<ClockCheckResult> CheckClockAsync()
    {
        await RenewEntitlementAsync();
        if (Status == LicenseStatus.Licensed) return ClockCheckResult.Ok;
        return _clockAheadOfServer ? ClockCheckResult.ClockWrong : ClockCheckResult.Unreachable;
    }

    /// <summary>
    /// Checks a server response and returns its entitlement token, or null when it is missing,
    /// forged, older than the held one, or older than a signed answer already seen.
    /// </summary>
    internal static string? VerifyEntitlementPayload(
        JsonObject? response, string? held, string? hardware = null, string publicKeyB64 = PublicKeyB64,
        string? instance = null, DateTime? asOf = null, IReadOnlyDictionary<string, long>? signed = null)
    {
        if (response == null) return null;
        try
        {
            if (response["ok"]?.GetValue<bool>() != true) return null;                       // the worker refused
            var raw = response["entitlement"]?.GetValue<string>();
            if (raw == null) return null;                       // nothing to keep

            var next = ParseEntitlement(raw, hardware, publicKeyB64, instance, asOf);
            if (next == null) return null;                      // forged / wrong product / wrong install

            var current = held == null ? null : ParseEntitlement(held, hardware, publicKeyB64, instance, asOf);
            // Compared with the held token whatever its id; an equal nbf passes.
            if (current != null && next.Nbf < current.Nbf) { Logger.WriteLine("Entitlement went backwards"); return null; }
            // Only satisfied answers are checked against the signed record.
            if (next.Satisfied && signed != null
                && signed.TryGetValue(next.Id, out var seen) && next.Nbf < seen)
            { Logger.WriteLine("Entitlement contradicted an earlier signed answer"); return null; }

            return raw;
        }
        catch { return null; }
    }

    /// <summary>
    /// Notifies the service when both key and instance are held, then resets license.json to just
    /// SeenMax and the revocations, dropping the key, instance, entitlement and signed map. The
    /// reset happens even when the request fails.
    /// </summary>
    public static async Task SyncStoreAsync()
    {
        var key = Data.Key;
        var instance = Data.Instance;
        if (key != null && instance != null)
        {
            await PostJsonAsync(StringTable.rq(), new JsonObject
            {
                [StringTable.rO()] = key,
                [StringTable.Gp()] = instance,
            });
        }
        _stored = new LicenseStore { SeenMax = Data.SeenMax, Revoked = Data.Revoked };
        SaveData();
    }

    /// <summary>
    /// Three-part assembly version, with a fallback string when none is set.
    /// </summary>
    static string Version => typeof(Licensing).Assembly.GetName().Version?.ToString(3) ?? StringTable.CachedString86();

    /// <summary>
    /// Returns null on transport errors, on invalid JSON, or when the body is not an object. The
    /// status code is not checked, so an error body that is an object is returned.
    /// </summary>
    static async Task<JsonObject?> PostJsonAsync(string path, JsonObject body)
    {
        try
        {
            using var response = await Http.PostAsync(StringTable.rt() + path,
                new StringContent(body.ToJsonString(), Encoding.UTF8, StringTable.rr()));
            return JsonNode.Parse(await response.Content.ReadAsStringAsync()) as JsonObject;
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.rU() + path + StringTable.ru() + ex.Message + StringTable.CachedString124());
            return null;
        }
    }

    /// <summary>
    /// A token has three dot-separated parts: a fixed header, a base64url payload and a base64url
    /// signature. The signature covers a prefix plus the payload text and is checked before the
    /// payload is parsed.
    /// </summary>
    public static SeatToken? ParseSeatToken(string token, string publicKeyB64 = PublicKeyB64)
    {
        var parts = token.Trim().Split('.');
        if (parts.Length != 3 || parts[0] != StringTable.GV()) return null;
        if (!VerifySignature(StringTable.Gv() + parts[1], parts[2], publicKeyB64)) return null;
        try
        {
            var payload = JsonNode.Parse(Base64UrlDecode(parts[1])) as JsonObject;
            // A payload field must equal a fixed value, and the id and activation count must both
            // be present.
            if (payload?[StringTable.GW()]?.GetValue<string>() != StringTable.CachedString125()) return null;

            var id = payload[StringTable.Gw()]?.GetValue<string>();
            var acts = payload[StringTable.GX()];
            if (id == null || acts == null) return null;

            return new SeatToken(id, payload[StringTable.Gx()]?.GetValue<string>() ?? StringTable.CachedString117(), acts.GetValue<int>());
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// With asOf null, the not-before check in ParseEntitlement uses Now.
    /// </summary>
    static Entitlement2? ReadGrant()
    {
        var raw = Data.Entitlement;
        if (raw == null) return null;
        return ParseEntitlement(raw, null, StringTable.GN(), null, null);
    }

    /// <summary>
    /// Returns null unless the header matches, the signature verifies, and the hardware field
    /// equals the given hardware or HardwareId. When no hardware is given, the instance field must
    /// also equal the given or stored instance.
    /// </summary>
    public static Entitlement2? ParseEntitlement(string raw, string? hardware = null, string publicKeyB64 = PublicKeyB64,
        string? instance = null, DateTime? asOf = null)
    {
        var parts = raw.Split('.');
        if (parts.Length != 3 || parts[0] != StringTable.GY()) return null;
        if (!VerifySignature(StringTable.Gy() + parts[1], parts[2], publicKeyB64)) return null;
        try
        {
            if (JsonNode.Parse(Base64UrlDecode(parts[1])) is not JsonObject payload
                || payload[StringTable.GZ()]?.GetValue<string>() != (hardware ?? HardwareId))
                return null;

            if (hardware == null)
            {
                var expected = instance ?? Data.Instance;
                if (string.IsNullOrEmpty(expected) || payload[StringTable.Gz()]?.GetValue<string>() != expected)
                    return null;
            }

            // A grant in the state Satisfied requires is refused when asOf is more than a day
            // before its nbf. Example: with nbf 200,000 the cutoff is 113,600, so asOf 100,000 is
            // refused and 120,000 passes.
            var nbf = payload[StringTable.gA()]?.GetValue<long>() ?? 0L;
            var state = payload[StringTable.ga()]?.GetValue<string>() ?? StringTable.CachedString117();
            if (state == StringTable.gB()
                && new DateTimeOffset(asOf ?? Now).ToUnixTimeSeconds() < nbf - 86_400L)
                return null;

            return new Entitlement2(
                payload[StringTable.Gw()]?.GetValue<string>() ?? StringTable.CachedString117(),
                state,
                nbf,
                payload[StringTable.gb()]?.GetValue<long>() ?? 0L,
                payload[StringTable.gC()]?.GetValue<int>() ?? 0,
                payload[StringTable.gc()]?.GetValue<string>() ?? StringTable.CachedString117());
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Any decoding error or bad key length gives false rather than an exception.
    /// </summary>
    static bool VerifySignature(string message, string signature, string publicKeyB64)
    {
        try
        {
            var signer = new Ed25519Signer();
            signer.Init(false, new Ed25519PublicKeyParameters(Convert.FromBase64String(publicKeyB64), 0));
            var bytes = Encoding.UTF8.GetBytes(message);
            signer.BlockUpdate(bytes, 0, bytes.Length);
            return signer.VerifySignature(Base64UrlDecode(signature));
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Maps the URL-safe alphabet back to standard base64 and pads to a multiple of four.
    /// </summary>
    static byte[] Base64UrlDecode(string value)
    {
        var padded = value.Replace('-', '+').Replace('_', '/');
        while (padded.Length % 4 != 0) padded += StringTable.gD();
        return Convert.FromBase64String(padded);
    }

    /// <summary>
    /// Computed once, when the type is initialised, from the registry and firmware reads.
    /// </summary>
    public static string HardwareId { get; } = GenerateHardwareId();

    public static string MachineGuidId { get; } = StringTable.gd() + (ReadMachineGuid() ?? Environment.MachineName);

    /// <summary>
    /// MinValue lets the first check-in run at once.
    /// </summary>
    static DateTime _lastCheckAttempt = DateTime.MinValue;

    /// <summary>
    /// Passed as asOf when a grant's not-before time must not reject it. With this far-future date,
    /// the check in ParseEntitlement cannot fail for any nbf up to a day before it.
    /// </summary>
    internal static readonly DateTime LiveAnswer = new(9000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// A shared client with a 15-second timeout. Every request carries a header built from Version.
    /// </summary>
    static readonly HttpClient Http = new()
    {
        Timeout = TimeSpan.FromSeconds(15),
        DefaultRequestHeaders = { { StringTable.gE(), StringTable.ge() + Version } },
    };

    /// <summary>
    /// Adds a seconds-since-epoch timestamp; empty or malformed values are ignored.
    /// </summary>
    static void ReadTimestamps(string? content, ref List<DateTime> dates)
    {
        // NumberStyles.Float accepts the fractional seconds that WriteTrialStart writes.
        if (double.TryParse(content?.Trim(),
            NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
        {
            dates.Add(DateTime.UnixEpoch.AddSeconds(seconds));
        }
    }

    static void ReadTimer(string? content, ref long best)
    {
        // Parsed in the current culture; only the largest value across calls is kept.
        if (long.TryParse(content?.Trim(), out var value) && value > best) best = value;
    }

    /// <summary>
    /// Malformed JSON is ignored, and for each id the larger stamp wins.
    /// </summary>
    static void ReadStampMap(string? content, ref Dictionary<string, long> merged)
    {
        try
        {
            if (content == null) return;
            var map = JsonSerializer.Deserialize<Dictionary<string, long>>(content);
            if (map == null) return;
            foreach (var (id, time) in map)
                merged[id] = Math.Max(merged.GetValueOrDefault(id, time), time);
        }
        catch { }
    }

    /// <summary>
    /// Wanted marks the standings that call for a check-in.
    /// </summary>
    public readonly record struct Standing(StandingKind Kind, int DaysLeft = 0)
    {
        public bool Wanted => Kind is StandingKind.DueSoon or StandingKind.Lapsed;
    }

    /// <summary>
    /// The shape serialized to license.json; property names are the JSON keys.
    /// </summary>
    sealed class LicenseStore
    {
        public string? Key { get; set; }
        public string? Instance { get; set; }
        public string? Hardware { get; set; }
        public string? Entitlement { get; set; }
        public DateTime? SeenMax { get; set; }
        public Dictionary<string, long>? Revoked { get; set; }
        public Dictionary<string, long>? Signed { get; set; }
    }

    public sealed record Seat(string Id, string Name, DateTime? LastSeen);

    public sealed record ActivationResult(bool Ok, string Message, List<Seat>? Seats = null);

    public sealed record SeatToken(string Id, string Email, int Acts);

    /// <summary>
    /// Satisfied needs the granting state and a non-empty seed. Nbf is in seconds since the Unix
    /// epoch.
    /// </summary>
    public sealed record Entitlement2(string Id, string State, long Nbf, long Exp, int Grace, string Seed)
    {
        public bool Satisfied => State == StringTable.gB() && Seed.Length > 0;
    }

    /// <summary>
    /// Expired covers both an ended trial and a grant that is lapsed, revoked or missing while a
    /// key is stored.
    /// </summary>
    public enum LicenseStatus
    {
        Licensed,
        Trial,
        Expired,
    }

    public enum ClockCheckResult
    {
        Ok,
        Unreachable,
        ClockWrong,
    }

    public enum StandingKind
    {
        NotApplicable,
        Current,
        DueSoon,
        Lapsed,
    }
}
