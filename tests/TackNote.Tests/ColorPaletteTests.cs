using System.Reflection;
using App.Resources;
using Board;
using Shell;
using Windows.UI;
using Xunit;

namespace TackNote.Tests;

/// <summary>
/// Prefs.Current is process-wide; the shared collection keeps tests that change it from running in
/// parallel.
/// </summary>
[Collection("Shared")]
public class ColorPaletteTests
{
    /// <summary>
    /// Only surface, paper and the designed flag vary; the rest are fixed values.
    /// </summary>
    private static ColorPalette Theme(string surface = "flat", string paper = "plain", bool designed = true) =>
        new("t", "T", "g", "b", 0, "#000000", "#000000", 0.1, surface, paper, false, 0.4, designed);

    [Fact]
    public void NewNoteColour_ResolvesTheStoredNameToItsHex()
    {
        Assert.Equal(NoteColors.Yellow, ColorPalette.All[0].Resolve(new Prefs().DefaultColor));
        var plain = Theme(designed: false);
        // Names match regardless of case; a hex passes through unchanged.
        Assert.Equal(NoteColors.Purple, plain.Resolve("PURPLE"));
        Assert.Equal("#123456", plain.Resolve("#123456"));
        Assert.Equal(StringTable.CachedString533(), plain.Resolve(StringTable.CachedString533()));
        // The same name resolves differently: an undesigned theme returns it as given, a designed
        // one maps it to its own hex.
        Assert.Equal(StringTable.CachedString1450(), Theme().Resolve(StringTable.CachedString533()));
    }

    [Fact]
    public void EveryDefaultCycleColour_ResolvesToAHex()
    {
        foreach (var name in new Prefs().CycleColors)
            Assert.Matches("^#[0-9A-Fa-f]{6}$", Theme(designed: false).Resolve(name));
    }

    [Fact]
    public void WithTintAlpha_CapsGlassAndClampsTheRest()
    {
        var white = Color.FromArgb(255, 255, 255, 255);
        var glass = Theme(surface: StringTable.CachedString1420());
        // Glass caps alpha at 140, so 0.9 (229.5) becomes 140, while 0.2 gives 51.
        Assert.Equal(140, glass.WithTintAlpha(white, 0.9).A);
        Assert.Equal(51, glass.WithTintAlpha(white, 0.2).A);
        var flat = Theme();
        // Flat clamps to 0..255 with a floor of 38: 1.4 gives 255, and 0.05 (12.75) is raised to
        // 38.
        Assert.Equal(255, flat.WithTintAlpha(white, 1.4).A);
        Assert.Equal(38, flat.WithTintAlpha(white, 0.05).A);
        // This paper turns white at full tint into opaque (230, 213, 188).
        Assert.Equal(Color.FromArgb(255, 230, 213, 188), Theme(paper: StringTable.CachedString1424()).WithTintAlpha(white, 1));
    }

    [Fact]
    public void TheColourButton_StepsThroughTheCycleAndWraps()
    {
        // NextCycleColor is private, so a rename breaks this test only when it runs.
        var next = typeof(NoteCard).GetMethod("NextCycleColor", BindingFlags.NonPublic | BindingFlags.Static)!;
        string Next(string current) => (string)next.Invoke(null, [current])!;
        var saved = Prefs.Current.CycleColors;
        try
        {
            var resolve = ColorPalette.Current.Resolve;
            Prefs.Current.CycleColors = ["pink", "#123456"];
            // The current colour is matched regardless of case.
            Assert.Equal(resolve("#123456"), Next(resolve("pink").ToLowerInvariant()));
            Assert.Equal(resolve("pink"), Next(resolve("#123456")));
            // A colour outside the cycle restarts at its first entry.
            Assert.Equal(resolve("pink"), Next("#000000"));
            Prefs.Current.CycleColors = [];
            // An empty cycle leaves the colour as it is.
            Assert.Equal(resolve("yellow"), Next(resolve("yellow")));
        }
        finally { Prefs.Current.CycleColors = saved; }
    }
}
