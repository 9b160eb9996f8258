namespace Shell;

using App.Resources;
using Board;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;

/// <summary>
/// Gating a deletion: re-prompts the signed-in user through the Windows credential prompt (no admin
/// elevation) and checks the password with an interactive logon, which also enforces lockout and expiry.
/// The result counts only when the logged-on account is the one running this process.
/// </summary>
static class CredentialPrompt
{
	/// <summary>CREDUIWIN_ENUMERATE_CURRENT_USER</summary>
	const int CREDUIWIN_ENUMERATE_CURRENT_USER = 0x00000200;
	/// <summary>CRED_PACK_PROTECTED_CREDENTIALS</summary>
	const int CRED_PACK_PROTECTED_CREDENTIALS = 0x0001;
	/// <summary>LOGON32_LOGON_INTERACTIVE</summary>
	const int LOGON32_LOGON_INTERACTIVE = 2;
	/// <summary>ERROR_CANCELLED</summary>
	const int ERROR_CANCELLED = 1223;
	/// <summary>CredUIPromptForWindowsCredentials (credui.dll) — the prompt, without admin elevation.</summary>
	[DllImport("credui.dll", CharSet = CharSet.Unicode)]
	private static extern int
		/// <summary>CredUIPromptForWindowsCredentials</summary>
		CredUIPromptForWindowsCredentials(ref CredUiInfo info, int authError, ref uint authPackage, nint inAuthBuffer, uint inAuthBufferSize, out nint outAuthBuffer, out uint outAuthBufferSize, ref bool save, int flags);
	/// <summary>CredUnPackAuthenticationBuffer (credui.dll)</summary>
	[DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern bool
		/// <summary>CredUnPackAuthenticationBuffer</summary>
		CredUnPackAuthenticationBuffer(int flags, nint authBuffer, uint authBufferSize, System.Text.StringBuilder userName, ref int userMax, System.Text.StringBuilder domain, ref int domainMax, System.Text.StringBuilder password, ref int passMax);
	/// <summary>LogonUser (advapi32.dll)</summary>
	[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	private static extern bool
		/// <summary>LogonUser</summary>
		LogonUser(string user, string domain, string password, int type, int provider, out nint handle);
	/// <summary>CoTaskMemFree (ole32.dll) — releasing the prompt's output authentication buffer.</summary>
	[DllImport("ole32.dll")]
	private static extern void
		/// <summary>CoTaskMemFree</summary>
		CoTaskMemFree(nint p);
	/// <summary>CloseHandle (kernel32.dll)</summary>
	[DllImport("kernel32.dll")]
	private static extern bool
		/// <summary>CloseHandle</summary>
		CloseHandle(nint handle);

	/// <summary>
	/// CREDUI_INFO: the prompt's owner window, message, caption and banner.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct CredUiInfo
	{
		/// <summary>cbSize</summary>
		public int cbSize;
		/// <summary>hwndParent</summary>
		public nint hwndParent;
		/// <summary>pszMessageText</summary>
		public string pszMessageText;
		/// <summary>pszCaptionText</summary>
		public string pszCaptionText;
		/// <summary>hbmBanner</summary>
		public nint hbmBanner;
	}

	/// <summary>
	/// Whether <paramref name="id"/> is the running process's own identity.
	/// </summary>
	static bool IsProcessUser(SecurityIdentifier? id) => id is not null && id == WindowsIdentity.GetCurrent().User;
	/// <summary>
	/// Whether <paramref name="account"/> in <paramref name="domain"/> (the local machine when empty) is the account running this process.
	/// </summary>
	internal static bool IsCurrentUserAccount(string account, string domain)
	{
		// Translate throws for an unknown account. Any failure counts as not the current user.
		try
		{
			// An empty domain, or the one matching this string-table value, is replaced by the
			// machine name.
			return IsProcessUser((SecurityIdentifier?)new NTAccount(domain.Length == 0 || domain == StringTable.CachedString3() ? Environment.MachineName + StringTable.CachedString1642() + account : domain + StringTable.CachedString1642() + account).Translate(typeof(SecurityIdentifier)));
		}
		catch { return false; }
	}
	/// <summary>Whether the user re-entered their own password; up to three attempts, false on cancel.</summary>
	public static unsafe Task<bool> PromptForCredentialsAsync(nint owner, string message) => Task.Run(() =>
	{
		var info = new CredUiInfo { cbSize = Marshal.SizeOf<CredUiInfo>(), hwndParent = owner, pszCaptionText = StringTable.CachedString356(), pszMessageText = message };
		// The increment sits in the condition, so the body sees i = 1, 2, 3. From the second
		// prompt on, the dialog shows a logon failure.
		for(var i = 0; i++ < 3;)
		{
			uint pkg = 0;
			bool save = false;
			var rc = CredUIPromptForWindowsCredentials(ref info, i > 1 ? 1326/* ERROR_LOGON_FAILURE */ : 0, ref pkg,
				0, 0, out var outBuf, out var outLen, ref save, CREDUIWIN_ENUMERATE_CURRENT_USER);
			// Any nonzero result, cancel included, ends the whole check with false and no retry.
			if(rc == ERROR_CANCELLED || rc != 0)
				return false;
			var user = new System.Text.StringBuilder(256);
			var domain = new System.Text.StringBuilder(256);
			var password = new System.Text.StringBuilder(256);
			var cu = 256;
			var cd = 256;
			var cp = 256;
			try
			{
				// A failed unpack still uses up one of the three attempts.
				if(!CredUnPackAuthenticationBuffer(CRED_PACK_PROTECTED_CREDENTIALS, outBuf, outLen, user, ref cu, domain, ref cd, password, ref cp))
					continue;
				// The domain may come back empty with the account given as domain\user.
				var account = user.ToString();
				var scope = domain.ToString();
				if(scope.Length == 0 && account.Contains('\\'))
				{
					scope = account[..account.IndexOf('\\')];
					account = account[(account.IndexOf('\\') + 1)..];
				}
				// A successful LogonUser returns a token that must be closed.
				var verify = LogonUser(account, scope.Length == 0 ? StringTable.CachedString3() : scope, password.ToString(), LOGON32_LOGON_INTERACTIVE, 0, out var token);
				if(verify)
				{
					bool mine;
					try
					{
						// WindowsIdentity duplicates the token, so the handle is closed in finally
						// even if this throws.
						using var id = new WindowsIdentity(token);
						mine = IsProcessUser(id.User);
					}
					finally { CloseHandle(token); }
					// A correct password for another account counts as a failed attempt.
					if(mine)
						return true;
					Logger.WriteLine(StringTable.CachedString1999());
					continue;
				}
				// 1327/ERROR_ACCOUNT_RESTRICTION: policy refused an interactive logon behind a correct password.
				else if(Marshal.GetLastWin32Error() == 1327)
				{
					// With no token to inspect, the typed account name is matched against the
					// running user's SID instead.
					if(IsCurrentUserAccount(account, scope))
					{
						Logger.WriteLine(StringTable.CachedString2000());
						return true;
					}
					Logger.WriteLine(StringTable.CachedString2001());
				}
			}
			finally
			{
				// The entered password: scrub before dropping the buffer.
				password.Clear();
				// Appending Capacity NULs overwrites every slot of the current buffer before it is
				// cleared.
				for(var j = 0; j < password.Capacity; password.Append((char)0), ++j);
				password.Clear();
				if(outBuf != 0)
				{
					// This finally also runs on continue and return, so the output buffer is
					// always zeroed and freed.
					new Span<byte>((void*)outBuf, (int)outLen).Clear();
					CoTaskMemFree(outBuf);
				}
			}
		}
		// All three attempts failed.
		return false;
	});
}
