using System.Diagnostics;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Velopack;
using Board;
using Shell;

namespace TackNote;

public static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        VelopackApp.Build()
            .OnAfterInstallFastCallback(_ => { ProtocolHandler.RegisterProtocol(); MsixPackageInstaller.InstallPackage("TackNote.msix", null); })
            .OnAfterUpdateFastCallback(_ => { MsixPackageInstaller.InstallPackage("TackNote.msix", null); })
            .OnBeforeUninstallFastCallback(_ => { MsixPackageInstaller.RemovePackage("TackNote"); })
            .Run();
        Loc.Init(args);

        // After an update hands off, wait for the old process to exit before taking over.
        int relaunched = Array.IndexOf(args, "--tn-relaunched");
        // Waits up to 15 seconds for the process whose id follows the flag; a missing or
        // unparsable id is skipped, and any error is ignored.
        if (relaunched >= 0 && relaunched + 1 < args.Length && int.TryParse(args[relaunched + 1], out int oldPid))
        { try { Process.GetProcessById(oldPid).WaitForExit(15000); } catch { } }

        // The using keeps the mutex held until Main returns, after Application.Start's message
        // loop ends.
        using var single = new Mutex(true, "TacknoteDesktoputilityv1.0.0.0single", out bool first);
        string? pending = args.FirstOrDefault(a => a.StartsWith("tacknote://", StringComparison.OrdinalIgnoreCase));
        if (!first)
        {
            if (pending != null) ProtocolHandler.SavePendingLink(pending);
            ShellIntegration.SignalExistingInstance();
            return;
        }
        App.PendingLink = pending;
        App.StartedInBackground = args.Contains("--tn-background");
        ShellIntegration.ApplyAppUserModelId();
        WinRT.ComWrappersSupport.InitializeComWrappers();
        Application.Start(_ => { SynchronizationContext.SetSynchronizationContext(
            new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread())); new App(); });
    }
}
