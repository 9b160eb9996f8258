using System.Reflection;
using System.Text.Json;
using Xunit;

namespace TackNote.Tests;

public class LocTests
{
    [Fact]
    public void Match_PicksTheExactTableOrTheNearestParent()
    {
        Assert.Equal("de", Loc.Match("de"));
        // Input is trimmed and matched regardless of case, returning the table's own spelling.
        Assert.Equal("pt-BR", Loc.Match(" pt-br "));
        Assert.Equal("pt-PT", Loc.Match("pt-PT"));
        // A regional tag with no table of its own falls back to its language.
        Assert.Equal("he", Loc.Match("he-IL"));
        Assert.Equal("fr", Loc.Match("fr-CA"));
        // Chinese regions map by script: SG to Hans, HK and TW to Hant.
        Assert.Equal("zh-Hans", Loc.Match("zh-SG"));
        Assert.Equal("zh-Hant", Loc.Match("zh-HK"));
        Assert.Equal("zh-Hant", Loc.Match("zh-TW"));
        Assert.Equal("zh-Hans", Loc.Match("zh-CN"));
        Assert.Equal("nb", Loc.Match("nb-NO"));
        // "no" resolves to the nb table.
        Assert.Equal("nb", Loc.Match("no"));
        // A language with no table gives null.
        Assert.Null(Loc.Match("sw-KE"));
        Assert.Null(Loc.Match("not a culture!"));
        Assert.Null(Loc.Match(" "));
    }

    [Fact]
    public void Plural_TakesAPlainStringTranslationAsIs()
    {
        // _table is static and shared, so it is swapped here and restored in finally even if the
        // assertion fails.
        var table = typeof(Loc).GetField("_table", BindingFlags.NonPublic | BindingFlags.Static)!;
        var kept = table.GetValue(null);
        table.SetValue(null, new Dictionary<string, JsonElement> { ["{0} notes"] = JsonDocument.Parse("\"{0} Notizen\"").RootElement });
        // A plain string rather than per-category forms serves every count.
        try { Assert.Equal("3 Notizen", Loc.Plural("{0} notes", 3)); }
        finally { table.SetValue(null, kept); }
    }

    // CLDR cardinal categories for whole numbers, one row per rule the code has.
    [Theory]
    [InlineData("en", 1, "one")]
    [InlineData("en", 0, "other")]
    [InlineData("en", -1, "one")]
    [InlineData("fr", 0, "one")]
    [InlineData("de", 0, "other")]
    [InlineData("es", 1, "one")]
    [InlineData("pt-BR", 0, "one")]
    [InlineData("zh-Hant", 1, "other")]
    [InlineData("ru", 21, "one")]
    [InlineData("ru", 11, "many")]
    [InlineData("ru", 22, "few")]
    [InlineData("uk", 21, "one")]
    [InlineData("ar", 0, "zero")]
    [InlineData("ar", 3, "few")]
    public void Category_FollowsTheLanguagesPluralRules(string lang, int n, string expected)
        => Assert.Equal(expected, Loc.Category(lang, n));
}
