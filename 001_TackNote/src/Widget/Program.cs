/*
 * Hosts the widget provider as an out-of-process COM server. Main first sets up localisation. It
 * then either runs a debug probe and exits, or registers Factory as a class object so COM can
 * create Provider instances. After registering, it arms Provider's idle handling, blocks until
 * Provider.Done is signalled and revokes the registration. Identity supplies the package identity
 * for the start log line.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Windows.Widgets.Providers;
using WinRT;

namespace TackNote.Widget;

internal static class Program
{
    /// <summary>
    /// Factory is registered under this class ID, so COM activation requests for it are served by
    /// this process.
    /// </summary>
    public static readonly Guid Clsid = Guid.Parse("5B0C8E2D-6F41-4C3A-9E57-2A1D7C4B9F60");

    [DllImport("ole32.dll")]
    static extern int CoRegisterClassObject(
        [MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
        [MarshalAs(UnmanagedType.IUnknown)] object pUnk,
        uint dwClsContext, uint flags, out uint lpdwRegister);

    [DllImport("ole32.dll")]
    static extern int CoRevokeClassObject(uint dwRegister);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    static extern int GetCurrentPackageFullName(ref int length, StringBuilder? name);

    // The package's identity, or "none" when the process holds none.
    internal static string Identity()
    {
        // The first call, with a zero length and no buffer, only asks for the needed length. Any
        // other result, such as the process having no package, yields "none".
        int length = 0;
        if (GetCurrentPackageFullName(ref length, null) != 122)   // ERROR_INSUFFICIENT_BUFFER
            return "none";
        var name = new StringBuilder(length);
        GetCurrentPackageFullName(ref length, name);
        return name.ToString();
    }

    /// <summary>
    /// The COM server runs in the multithreaded apartment.
    /// </summary>
    [MTAThread]
    static int Main(string[] args)
    {
        Loc.Init(args);

        // Debug hook (no COM, no packaging): write the cards each state would get.
        if (args.Length == 3 && args[0] == "--probe-card")
        {
            var bytes = File.ReadAllBytes(args[1]);
            // This probe calls Entries directly without unprotecting, so it only reads plain JSON.
            // A protected file exits with code 2.
            if (bytes.AsSpan().StartsWith("TNW1"u8))
            {
                Console.Error.WriteLine("probe-card: plain fixtures only");
                return 2;
            }
            var entries = Card.Entries(bytes);
            // Six cards are written: Notes at three sizes, then each other state at medium with no
            // entries, joined by newlines.
            string[] cards = [
                ..new[] { "small", "medium", "large" }.Select(s => Card.Build(Card.State.Notes, entries, s)),
                ..Enum.GetValues<Card.State>().Where(s => s != Card.State.Notes)
                      .Select(s => Card.Build(s, [], "medium")),
            ];
            File.WriteAllText(args[2], string.Join("\n", cards));
            return 0;
        }
        Log.Write($"start {string.Join(' ', args)} identity={Identity()} lang={Loc.Language}");
        // Exits right after the start log line, which already records the identity.
        if (args.Contains("--probe-identity"))
            return 0;
        if (args.Length == 2 && args[0] == "--probe-launch")
        {
            Provider.Launch(args[1]);
            return 0;
        }
        if (args.Length == 2 && args[0] == "--probe-launch-child")
        {
            // Starts TackNote.exe from this executable's folder, with the argument quoted so it
            // stays one argument.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                Path.Combine(AppContext.BaseDirectory, "TackNote.exe"), $"\"{args[1]}\"")
                { UseShellExecute = false });
            return 0;
        }

        try
        {
            // ComWrappers must be set up before the factory is handed to COM.
            WinRT.ComWrappersSupport.InitializeComWrappers();
            int hr = CoRegisterClassObject(Clsid, new Factory(), 4 /*LOCAL_SERVER*/, 1 /*MULTIPLE_USE*/,
                                           out uint cookie);
            if (hr != 0)
            {
                Log.Write($"CoRegisterClassObject hr=0x{hr:X8}");
                return 1;
            }

            Provider.ArmIdle();
            // The main thread blocks here while the class object stays registered, until Provider
            // signals Done.
            Provider.Done.WaitOne();
            CoRevokeClassObject(cookie);
            return 0;
        }
        catch (Exception ex)
        {
            Log.Write("fatal: " + ex);
            return 1;
        }
    }
}

[ComVisible(true)]
internal sealed class Factory : IClassFactory
{
    public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
    {
        ppvObject = IntPtr.Zero;
        if (pUnkOuter != IntPtr.Zero) return unchecked((int)0x80040110);   // CLASS_E_NOAGGREGATION
        // Each successful request creates a new Provider and returns it marshalled as
        // IWidgetProvider. The second fixed IID also returns it.
        if (riid == typeof(IWidgetProvider).GUID || riid == new Guid("00000000-0000-0000-C000-000000000046"))
        {
            ppvObject = MarshalInspectable<IWidgetProvider>.FromManaged(new Provider());
            return 0;
        }
        return unchecked((int)0x80004002);                                  // E_NOINTERFACE
    }

    /// <summary>
    /// LockServer does nothing; the process lifetime is governed by Provider.Done instead.
    /// </summary>
    int IClassFactory.LockServer(bool fLock) => 0;
}
