using System.Text;
using System.Text.Json.Nodes;
using App.Resources;
using Board;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class LicensingTests
{
    /// <summary>
    /// A fixed instant keeps the expected values independent of the real clock.
    /// </summary>
    static readonly DateTime Now = new(2025, 6, 1, 12, 0, 0, DateTimeKind.Utc);
    static long Unix(DateTime t) => new DateTimeOffset(t).ToUnixTimeSeconds();
    /// <summary>
    /// The defaults give a grant that licenses; each test changes one field.
    /// </summary>
    static Licensing.Entitlement2 Grant(long nbf, string? state = null, string seed = "seed")
        => new("grant-1", state ?? StringTable.gB(), nbf, 0, 0, seed);

    [Fact]
    public void Trial_CountsOnlyWithoutAKey_AndASetBackClockWinsNoDaysBack()
    {
        // The second argument says a key is present; the trial counts only without one, and 0 days
        // left means expired.
        Assert.Equal(Licensing.LicenseStatus.Trial, Licensing.ComputeLicenseStatus(null, false, 1));
        Assert.Equal(Licensing.LicenseStatus.Expired, Licensing.ComputeLicenseStatus(null, false, 0));
        Assert.Equal(Licensing.LicenseStatus.Expired, Licensing.ComputeLicenseStatus(null, true, 5));

        // A time more than a day ahead of the last seen one falls back to it; within a day it is
        // accepted.
        Assert.Equal(Now, Licensing.LimitToOneDayAhead(Now.AddDays(2), Now));
        Assert.Equal(Now.AddHours(20), Licensing.LimitToOneDayAhead(Now.AddHours(20), Now));

        var clock = Now.AddHours(-2);
        // A clock behind the last seen time gives the seen time; with nothing seen, the clock
        // stands.
        Assert.Equal(Now, Licensing.ComputeMonotonicNow(clock, Now, null, 0));
        Assert.Equal(clock, Licensing.ComputeMonotonicNow(clock, null, null, 0));
        // Anchor at 11:00 with two hours of ticks since: 13:00 beats the seen 12:00.
        Assert.Equal(Now.AddHours(1), Licensing.ComputeMonotonicNow(clock, Now, (1000, Now.AddHours(-1)), 1000 + 7_200_000));
        // Fewer ticks than the anchor means a restart: the anchor is ignored.
        Assert.Equal(Now, Licensing.ComputeMonotonicNow(clock, Now, (5000, Now.AddHours(5)), 10));
    }

    [Fact]
    public void OfflineWindow_Runs60DaysFromNbf_WarnsInTheLastSeven_ThenExpires()
    {
        // Places nbf so that exactly `remaining` seconds of the offline window are left at Now.
        long Nbf(long remaining) => Unix(Now) - Licensing.OfflineWindowDays * 86_400L + remaining;

        Assert.Equal(new Licensing.Standing(Licensing.StandingKind.Current, 8), Licensing.ComputeStanding(Nbf(8 * 86_400), Now));
        Assert.Equal(new Licensing.Standing(Licensing.StandingKind.DueSoon, 7), Licensing.ComputeStanding(Nbf(7 * 86_400), Now));
        // Days round up: 90,000 s is just over a day, so it reads 2, and one second reads 1.
        Assert.Equal(new Licensing.Standing(Licensing.StandingKind.DueSoon, 2), Licensing.ComputeStanding(Nbf(90_000), Now));
        Assert.Equal(new Licensing.Standing(Licensing.StandingKind.DueSoon, 1), Licensing.ComputeStanding(Nbf(1), Now));
        Assert.Equal(Licensing.StandingKind.Lapsed, Licensing.ComputeStanding(Nbf(0), Now).Kind);
        // At zero the grant lapses and asks for a check-in.
        Assert.True(Licensing.ComputeStanding(Nbf(0), Now).Wanted);

        var grant = Grant(Unix(Now));
        // The 60-day window: day 59 is still licensed, day 60 is not.
        Assert.Equal(Licensing.LicenseStatus.Licensed, Licensing.ComputeLicenseStatus(grant, true, 0, null, Now.AddDays(59)));
        Assert.Equal(Licensing.LicenseStatus.Expired, Licensing.ComputeLicenseStatus(grant, true, 0, null, Now.AddDays(60)));
    }

    [Fact]
    public void OnlyASatisfiedUnrevokedGrant_Licenses()
    {
        long nbf = Unix(Now);
        // A revocation at nbf revokes the grant; one strictly before nbf does not.
        var revokedSame = new Dictionary<string, long> { ["grant-1"] = nbf };
        var revokedBefore = new Dictionary<string, long> { ["grant-1"] = nbf - 1 };

        Assert.Equal(Licensing.LicenseStatus.Expired, Licensing.ComputeLicenseStatus(Grant(nbf), true, 3, revokedSame, Now));
        Assert.Equal(Licensing.LicenseStatus.Licensed, Licensing.ComputeLicenseStatus(Grant(nbf), true, 0, revokedBefore, Now));
        // An empty seed or an unexpected state refuses the grant.
        Assert.Equal(Licensing.LicenseStatus.Expired, Licensing.ComputeLicenseStatus(Grant(nbf, seed: ""), true, 3, null, Now));
        Assert.Equal(Licensing.LicenseStatus.Expired, Licensing.ComputeLicenseStatus(Grant(nbf, state: "other"), true, 3, null, Now));
        Assert.Equal(Licensing.StandingKind.NotApplicable, Licensing.ComputeEntitlementStanding(Grant(nbf), revokedSame, Now).Kind);
    }

    // Padding kept: the app pads with a hidden text, which is "slotN" here and would never reach a multiple of 4.
    static string B64Url(byte[] bytes) => Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');

    // Signed with a key pair made here, never the product's: the app must refuse it.
    static string Forge(string prefix, string messagePrefix, JsonObject payload)
    {
        var key = new Ed25519PrivateKeyParameters(new SecureRandom());
        var body = B64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        var signer = new Ed25519Signer();
        signer.Init(true, key);
        var message = Encoding.UTF8.GetBytes(messagePrefix + body);
        signer.BlockUpdate(message, 0, message.Length);
        return prefix + "." + body + "." + B64Url(signer.GenerateSignature());
    }

    [Fact]
    public void UnsignedOrWronglySignedTokens_AreRefused()
    {
        var payload = new JsonObject
        {
            [StringTable.GZ()] = "hw", [StringTable.Gz()] = "inst", [StringTable.gA()] = Unix(Now),
            [StringTable.ga()] = StringTable.gB(), [StringTable.Gw()] = "grant-1", [StringTable.gc()] = "seed",
        };
        var forged = Forge(StringTable.GY(), StringTable.Gy(), payload);
        // Cut after the last dot, leaving an empty signature.
        var unsigned = forged[..(forged.LastIndexOf('.') + 1)];

        Assert.Null(Licensing.ParseEntitlement(forged, "hw", asOf: Now));
        Assert.Null(Licensing.ParseEntitlement(unsigned, "hw", asOf: Now));
        // "AAAA" is a signature of the wrong length.
        Assert.Null(Licensing.ParseEntitlement(unsigned + "AAAA", "hw", asOf: Now));
        // The same forged token wrapped in a server reply is refused too.
        Assert.Null(Licensing.VerifyEntitlementPayload(
            new JsonObject { ["ok"] = true, ["entitlement"] = forged }, null, "hw", asOf: Now));

        var seat = new JsonObject { [StringTable.GW()] = StringTable.CachedString125(), [StringTable.Gw()] = "seat-1", [StringTable.GX()] = 1 };
        // Seat tokens go through the same signature check with their own prefixes.
        Assert.Null(Licensing.ParseSeatToken(Forge(StringTable.GV(), StringTable.Gv(), seat)));
    }
}
