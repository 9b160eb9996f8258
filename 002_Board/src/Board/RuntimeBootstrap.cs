/*
 * Binds the native WindowsAppRuntime_EnsureIsLoaded export from the Windows App Runtime DLL,
 * returning its raw int result.
 */
using System.Runtime.InteropServices;

namespace Board;

static class RuntimeBootstrap
{
    [DllImport("Microsoft.WindowsAppRuntime.dll", EntryPoint = "WindowsAppRuntime_EnsureIsLoaded", ExactSpelling = true, CharSet = CharSet.Unicode)]
    internal static extern int WindowsAppRuntime_EnsureIsLoaded();
}
