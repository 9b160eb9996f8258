using App.Resources;
using Shell;
using Xunit;

namespace TackNote.Tests;

public class TreeRowScannerTests
{
    static string Slack => StringTable.CachedString226();
    static string Teams => StringTable.CachedString228();

    [Fact]
    public void ASlackNote_NamesItsChannelRowAndWorkspace_FromTheKeyItWasStoredUnder()
    {
        // TitleKey drops the leading "* " mark, and the stored key still parses to the channel and
        // workspace.
        string stored = new ForegroundTarget(0, Slack, "* general (Channel) - Acme - Slack").TitleKey;
        Assert.Equal(("general", (string?)"Acme"), TreeRowScanner.ParseWindowTitle(Slack, stored));
        // The app name is compared without regard to case, and a leading "#" is dropped from the
        // channel.
        Assert.Equal(("general", (string?)"Acme"), TreeRowScanner.ParseWindowTitle(Slack.ToUpperInvariant(), "#general - Acme - Slack"));
        // The bracketed kind after the name is dropped.
        Assert.Equal(("Jane Doe", (string?)"Globex"), TreeRowScanner.ParseWindowTitle(Slack, "Jane Doe (DM) - Globex - Slack"));
    }

    [Fact]
    public void ATeamsTitle_DropsTheViewAndAccount_AndNamesTheChatAndOrganisation()
    {
        Assert.Equal(("Jane Doe", (string?)"Contoso"), TreeRowScanner.ParseWindowTitle(Teams, "Chat | Jane Doe | Contoso | jane@contoso.com | Microsoft Teams"));
        Assert.Equal(("Jane Doe", (string?)null), TreeRowScanner.ParseWindowTitle(Teams, "● Chat | Jane Doe | Microsoft Teams"));
        Assert.Equal(("Jane Doe", (string?)null), TreeRowScanner.ParseWindowTitle(Teams, "Jane Doe | Microsoft Teams"));
    }

    [Fact]
    public void ATitleWithOnlyTheApp_NamesNoConversation()
    {
        Assert.Null(TreeRowScanner.ParseWindowTitle(Slack, "Slack"));
        Assert.Null(TreeRowScanner.ParseWindowTitle(Slack, "* Slack"));
        Assert.Null(TreeRowScanner.ParseWindowTitle(Teams, "Microsoft Teams"));
        // An address alone before the app name names no chat.
        Assert.Null(TreeRowScanner.ParseWindowTitle(Teams, "jane@contoso.com | Microsoft Teams"));
        // If nothing comes before the bracketed kind, no conversation is found.
        Assert.Null(TreeRowScanner.ParseWindowTitle(Slack, "(Channel) - Acme - Slack"));
    }
}
