using App.Resources;
using Board;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class ProtocolHandlerTests
{
    static string Link(string host, string query = "") => ProtocolHandler.Scheme + "://" + host + query;

    [Fact]
    public void NoteLink_CarriesItsId_AndABadIdFallsBackToThePlainTarget()
    {
        string note = StringTable.CachedString130(), param = StringTable.CachedString131();
        var id = Guid.NewGuid();

        Assert.Equal((note, (Guid?)id), ProtocolHandler.ParseTarget(Link(note, $"?{param}={id}")));
        // Any valid id is taken, even one that follows a bad value for the same key.
        Assert.Equal((note, (Guid?)id), ProtocolHandler.ParseTarget(Link(note, $"?other=1&{param}=bad&{param}={id}")));
        // A note link without a usable id falls back to the plain target, with no id.
        Assert.Equal((StringTable.CachedString129(), (Guid?)null), ProtocolHandler.ParseTarget(Link(note, $"?{param}=not-a-guid")));
        Assert.Equal((StringTable.CachedString129(), (Guid?)null), ProtocolHandler.ParseTarget(Link(note)));
    }

    [Fact]
    public void PlainTargets_Map_OtherHostsAndSchemesAreRefused()
    {
        string a = StringTable.CachedString128(), b = StringTable.CachedString129();

        Assert.Equal((a, (Guid?)null), ProtocolHandler.ParseTarget(Link(a)));
        // Surrounding spaces, upper case and a trailing slash are tolerated.
        Assert.Equal((b, (Guid?)null), ProtocolHandler.ParseTarget("  " + Link(b).ToUpperInvariant() + "/ "));
        // The "scheme:" form without "//" is accepted too.
        Assert.Equal((a, (Guid?)null), ProtocolHandler.ParseTarget(ProtocolHandler.Scheme + ":" + a));
        Assert.Null(ProtocolHandler.ParseTarget(Link("elsewhere")));
        Assert.Null(ProtocolHandler.ParseTarget("https://" + a));
        Assert.Null(ProtocolHandler.ParseTarget("not a link"));
        Assert.Null(ProtocolHandler.ParseTarget(null));
    }

    [Fact]
    public void ExtractToken_TakesTheFirstKeyOfAnActivationLinkOnly()
    {
        string host = StringTable.CachedString126(), param = StringTable.CachedString127();

        // The token is URL-decoded and trimmed, so "%20ABC%2D123%20" gives "ABC-123".
        Assert.Equal("ABC-123", ProtocolHandler.ExtractToken(Link(host, $"?x=1&{param}=%20ABC%2D123%20")));
        // Only the first occurrence of the key counts. If it is empty the result is null, even
        // though a later one has a value.
        Assert.Null(ProtocolHandler.ExtractToken(Link(host, $"?{param}=&{param}=later")));
        Assert.Null(ProtocolHandler.ExtractToken(Link(host, "?x=ABC")));
        // The right key on another host, or under another scheme, gives no token.
        Assert.Null(ProtocolHandler.ExtractToken(Link(StringTable.CachedString128(), $"?{param}=ABC")));
        Assert.Null(ProtocolHandler.ExtractToken($"https://{host}?{param}=ABC"));
        Assert.Null(ProtocolHandler.ExtractToken(null));
    }
}
