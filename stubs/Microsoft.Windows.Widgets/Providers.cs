// Stand-in for the Windows Widgets API (Microsoft.Windows.Widgets.Providers): no package serves it here.
// It holds only the members the widget provider and its host example call. WidgetManager plays the
// Widgets board's receiving side: it keeps each widget's last card and prints it.
namespace Microsoft.Windows.Widgets.Providers;

public enum WidgetSize { Small, Medium, Large }

/// <summary>What the host tells the provider about one widget.</summary>
public sealed class WidgetContext(string id, string definitionId, WidgetSize size, bool isActive)
{
    public string Id { get; } = id;
    public string DefinitionId { get; } = definitionId;
    public WidgetSize Size { get; } = size;
    public bool IsActive { get; } = isActive;
}

public sealed class WidgetActionInvokedArgs(WidgetContext context, string verb, string data)
{
    public WidgetContext WidgetContext { get; } = context;
    public string Verb { get; } = verb;
    public string Data { get; } = data;
}

public sealed class WidgetContextChangedArgs(WidgetContext context)
{
    public WidgetContext WidgetContext { get; } = context;
}

/// <summary>The calls the host makes into a widget provider.</summary>
public interface IWidgetProvider
{
    void CreateWidget(WidgetContext widgetContext);
    void DeleteWidget(string widgetId, string customState);
    void OnActionInvoked(WidgetActionInvokedArgs actionInvokedArgs);
    void OnWidgetContextChanged(WidgetContextChangedArgs contextChangedArgs);
    void Activate(WidgetContext widgetContext);
    void Deactivate(string widgetId);
}

/// <summary>One update the provider pushes for a widget.</summary>
public sealed class WidgetUpdateRequestOptions(string widgetId)
{
    public string WidgetId { get; } = widgetId;
    public string? Template { get; set; }
    public string? Data { get; set; }
}

/// <summary>The host's side of UpdateWidget: the last card each widget received, printed as it arrives.</summary>
public sealed class WidgetManager
{
    private static readonly WidgetManager Default = new();
    private readonly Dictionary<string, string> _templates = new();

    public static WidgetManager GetDefault() => Default;

    public void UpdateWidget(WidgetUpdateRequestOptions options)
    {
        lock (_templates)
        {
            // An update without a template keeps the card the widget already shows.
            if (options.Template is { } template) _templates[options.WidgetId] = template;
            Console.WriteLine($"widget {options.WidgetId}: {_templates.GetValueOrDefault(options.WidgetId)}");
        }
    }

    /// <summary>The card the widget shows now, or null before the provider has pushed one.</summary>
    public string? LastTemplate(string widgetId)
    {
        lock (_templates) return _templates.GetValueOrDefault(widgetId);
    }
}
