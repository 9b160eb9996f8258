// Plays the Widgets board's part for the widget provider, as the host calls it: creates one widget per
// size given (small, medium, large), opens the first note, resizes, then deletes them all. The stand-in
// WidgetManager prints every card the provider pushes for the current user's notes.json.
using Microsoft.Windows.Widgets.Providers;
using TackNote.Widget;

var sizes = (args.Length > 0 ? args : ["small", "medium", "large"]).Select(s => Enum.Parse<WidgetSize>(s, true)).ToList();
IWidgetProvider provider = new Provider();
for (int i = 0; i < sizes.Count; i++)
    provider.CreateWidget(new WidgetContext($"widget{i}", "TackNote", sizes[i], true));

var first = new WidgetContext("widget0", "TackNote", WidgetSize.Large, true);
var note = Card.Read(Card.NotesPath).Item2.FirstOrDefault();
// Each activation is a new provider, as COM makes one per call.
new Provider().OnActionInvoked(note is null
    ? new WidgetActionInvokedArgs(first, "new", "")
    : new WidgetActionInvokedArgs(first, "open", $$"""{"note":"{{note.Id.ToString().ToUpperInvariant()}}"}"""));
new Provider().OnWidgetContextChanged(new WidgetContextChangedArgs(first));

Provider.ArmIdle();
for (int i = 0; i < sizes.Count; i++) new Provider().DeleteWidget($"widget{i}", "");
Console.WriteLine(Provider.Done.WaitOne(0) ? "no widget left: the provider is done" : "the provider is still running");
