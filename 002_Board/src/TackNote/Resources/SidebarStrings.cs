namespace TackNote.Resources;

/// <summary>The board's sidebar filter texts and the texts for notes moved back on screen, as the English keys Loc looks up.</summary>
internal static class SidebarStrings
{
    public const string FilterAll = "All notes";
    public const string FilterOpenTasks = "Open tasks";
    public const string FilterReminders = "Reminders";
    public const string FilterPictures = "Pictures";
    public const string FilterNeedsHome = "Needs a home";
    public const string ReturnedToScreen = "{0} notes moved back on screen";
    public const string AllOnScreen = "All notes are already on screen";
}
