using App.Resources;
using Shell;
using TackNote;
using TackNote.Desktop;
using Xunit;

namespace TackNote.Tests;

public class BrowserUrlReaderTests
{
    static Note PageNote(string? url) => new() { IsBrowser = true, Url = url };
    /// <summary>
    /// The null-forgiving operator lets a test give the browser no address at all.
    /// </summary>
    static ForegroundTarget Browser(string? url) => new(0, StringTable.CachedString200(), "t") { Url = url! };

    [Fact]
    public void APageNote_FollowsItsPage_WhateverSchemeWwwTrailingSlashOrFragment()
    {
        // The stored page has "www", https, a trailing slash and a fragment; only the query value
        // or an extra path segment tells pages apart.
        var note = PageNote("https://www.example.com/docs/?q=1#top");
        Assert.True(NoteManager.MatchesBrowserUrl(note, Browser("http://example.com/docs?q=1")));
        Assert.True(NoteManager.MatchesBrowserUrl(note, Browser("example.com/docs/?q=1")));
        Assert.False(NoteManager.MatchesBrowserUrl(note, Browser("https://example.com/docs?q=2")));
        Assert.False(NoteManager.MatchesBrowserUrl(note, Browser("https://example.com/docs/more?q=1")));
    }

    [Fact]
    public void TheUrlLeavesItToTheTitle_WhenEitherSideIsNoWebAddressOrTheNoteIsNotPageScoped()
    {
        // Null means the address gives no verdict and the title decides.
        Assert.Null(NoteManager.MatchesBrowserUrl(PageNote("https://example.com/a"), Browser(null)));
        Assert.Null(NoteManager.MatchesBrowserUrl(PageNote("about:blank"), Browser("https://example.com/a")));
        var site = PageNote("https://example.com/a");
        // Any scope other than the page one turns the address check off.
        site.UrlScope = StringTable.CachedString862() + "-other";
        Assert.Null(NoteManager.MatchesBrowserUrl(site, Browser("https://example.com/a")));
    }

    [Fact]
    public void CanonicalForm_KeepsPortQueryAndPathCase_DropsDefaultPortAndRootSlash()
    {
        Assert.Equal("example.com", BrowserUrlReader.CanonicalizeUrl("https://www.example.com/"));
        Assert.Equal("example.com/a", BrowserUrlReader.CanonicalizeUrl("https://example.com:443/a"));
        Assert.Equal("localhost:3000/app", BrowserUrlReader.CanonicalizeUrl("localhost:3000/app/"));
        // The port is kept, so two local servers are two pages.
        Assert.NotEqual(BrowserUrlReader.CanonicalizeUrl("http://localhost:3000/app"), BrowserUrlReader.CanonicalizeUrl("http://localhost:4000/app"));
        // Path case is kept, so /A and /a differ.
        Assert.NotEqual(BrowserUrlReader.CanonicalizeUrl("https://example.com/A"), BrowserUrlReader.CanonicalizeUrl("https://example.com/a"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("two words")]
    [InlineData("chrome://newtab/")]
    [InlineData("about:blank")]
    [InlineData("intranet")]
    public void NoWebAddress_GivesNoHostAndNoPage(string? text)
    {
        Assert.Null(BrowserUrlReader.ExtractHost(text));
        Assert.Null(BrowserUrlReader.CanonicalizeUrl(text));
    }

    [Fact]
    public void Host_IsShownWithoutWwwPortOrPath()
    {
        Assert.Equal("example.com", BrowserUrlReader.ExtractHost("https://WWW.Example.com/a?b=1"));
        Assert.Equal("docs.example.com", BrowserUrlReader.ExtractHost("docs.example.com/x"));
        Assert.Equal("localhost", BrowserUrlReader.ExtractHost("http://localhost:3000/app"));
    }
}
