namespace TackNote.Resources;

/// <summary>The board's sidebar filter and sort texts, as the English keys Loc looks up.</summary>
internal static class T
{
    public const string BoardLegendOutline = "All notes";
    public const string BoardLegendGoing = "Open tasks";
    public const string BoardLegendCall = "Reminders";
    public const string BoardLegendOffscreen = "Pictures";
    public const string BoardLegendReady = "Needs a home";
    public const string BoardSortDone = "{0} notes moved back on screen";
    public const string BoardSortNothing = "All notes are already on screen";
}
