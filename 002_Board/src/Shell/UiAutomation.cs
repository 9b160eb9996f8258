using System.Runtime.InteropServices;
using Board;

namespace Shell;

/// <summary>
/// The few UI Automation calls the app makes, through Windows' own COM client (UIAutomationCore):
/// find the elements of one control type under a window and read their name, bounds and value.
/// The COM object is free-threaded, so background threads share the one instance.
/// </summary>
internal static class UiAutomation
{
    public const int EditControl = 50004, TextControl = 50020, TreeControl = 50023, TreeItemControl = 50024;
    private const int BoundsProperty = 30001, ControlTypeProperty = 30003, NameProperty = 30005, OffscreenProperty = 30022, ValueProperty = 30045;
    private const int Descendants = 4;

    private static readonly Lazy<IUIAutomation> Client = new(() => (IUIAutomation)new CUIAutomation());

    public static IUIAutomationElement? FromHandle(nint hwnd) => Client.Value.ElementFromHandle(hwnd);

    /// <summary>The first descendant of the control type, in tree order, or null.</summary>
    public static IUIAutomationElement? FindFirst(IUIAutomationElement root, int controlType) =>
        root.FindFirst(Descendants, Client.Value.CreatePropertyCondition(ControlTypeProperty, controlType));

    /// <summary>Every descendant of the control type, in tree order.</summary>
    public static List<IUIAutomationElement> FindAll(IUIAutomationElement root, int controlType)
    {
        var found = root.FindAll(Descendants, Client.Value.CreatePropertyCondition(ControlTypeProperty, controlType));
        var list = new List<IUIAutomationElement>();
        for (int i = 0; found != null && i < found.Length; i++) list.Add(found.GetElement(i));
        return list;
    }

    public static string Name(IUIAutomationElement e) => e.GetCurrentPropertyValue(NameProperty) as string ?? "";

    public static string? Value(IUIAutomationElement e) => e.GetCurrentPropertyValue(ValueProperty) as string;

    public static bool IsOffscreen(IUIAutomationElement e) => e.GetCurrentPropertyValue(OffscreenProperty) is true;

    /// <summary>Screen bounds in pixels; UI Automation gives left, top, width and height.</summary>
    public static WindowInterop.WindowRect Bounds(IUIAutomationElement e) =>
        e.GetCurrentPropertyValue(BoundsProperty) is double[] { Length: 4 } r
            ? new WindowInterop.WindowRect { Left = (int)r[0], Top = (int)r[1], Right = (int)(r[0] + r[2]), Bottom = (int)(r[1] + r[3]) }
            : default;

    [ComImport, Guid("FF48DBA4-60EF-4201-AA87-54103EEF594E")]
    private class CUIAutomation
    {
    }

    /// <summary>
    /// Only the slots called are named; the placeholders keep the vtable order of
    /// UIAutomationClient.h.
    /// </summary>
    [ComImport, Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IUIAutomation
    {
        void CompareElements(); void CompareRuntimeIds(); void GetRootElement();
        IUIAutomationElement? ElementFromHandle(nint hwnd);
        void ElementFromPoint(); void GetFocusedElement(); void GetRootElementBuildCache(); void ElementFromHandleBuildCache();
        void ElementFromPointBuildCache(); void GetFocusedElementBuildCache(); void CreateTreeWalker(); void ControlViewWalker();
        void ContentViewWalker(); void RawViewWalker(); void RawViewCondition(); void ControlViewCondition();
        void ContentViewCondition(); void CreateCacheRequest(); void CreateTrueCondition(); void CreateFalseCondition();
        IUIAutomationCondition CreatePropertyCondition(int propertyId, [MarshalAs(UnmanagedType.Struct)] object value);
    }

    [ComImport, Guid("352FFBA8-0973-437C-A61F-F64CAFD81DF9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IUIAutomationCondition
    {
    }

    [ComImport, Guid("D22108AA-8AC5-49A5-837B-37BBB3D7591E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IUIAutomationElement
    {
        void SetFocus(); void GetRuntimeId();
        IUIAutomationElement? FindFirst(int scope, IUIAutomationCondition condition);
        IUIAutomationElementArray? FindAll(int scope, IUIAutomationCondition condition);
        void FindFirstBuildCache(); void FindAllBuildCache(); void BuildUpdatedCache();
        [return: MarshalAs(UnmanagedType.Struct)] object? GetCurrentPropertyValue(int propertyId);
    }

    [ComImport, Guid("14314595-B4BC-4055-95F2-58F2E42C9855"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IUIAutomationElementArray
    {
        int Length { get; }
        IUIAutomationElement GetElement(int index);
    }
}
