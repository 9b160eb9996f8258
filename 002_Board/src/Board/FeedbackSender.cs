/*
 * Runs one feedback round: it prompts the user, saves the reply address when a reply is wanted,
 * posts the form as JSON and shows a toast with the outcome. A static flag stops a second prompt
 * from opening while one is pending. A failed post offers a retry that reopens the prompt with the
 * same text and category.
 */
using System.Net.Http.Json;
using App.Resources;
using TackNote;
namespace Board;
static class FeedbackSender
{
    const string Endpoint = "https://feedback.example/feedback";
    static bool _open;
    /// <summary>
    /// One client is shared by every post. A request that runs past 15 seconds throws, and
    /// PostFeedback turns that into false.
    /// </summary>
    static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };

    // kind preselects the category; the reply address defaults to the one saved last time.
    public static async Task SendFeedback(string draft = "", int kind = 0)
    {
        // A call made while the dialog or upload is pending returns at once. The finally block
        // clears the flag on every exit, including cancel.
        if (_open) return;
        _open = true;
        try
        {
            var form = await DialogPrompts.FeedbackPrompt(draft, Prefs.Current.FeedbackEmail ?? StringTable.CachedString117(), kind);
            if (form == null) return;
            if (form.WantsReply)
            {
                Prefs.Current.FeedbackEmail = form.Email;
                Prefs.Current.Save();
            }
            bool ok = await PostFeedback(form);
            Logger.WriteLine(StringTable.CachedString1806() + form.Kind + StringTable.CachedString1807() + ok);
            if (ok)
                ToastPopup.Show(Loc.Localize(StringTable.CachedString1808()), null, null, 4);
            else
                ToastPopup.Show(Loc.Localize(StringTable.CachedString1809()), Loc.Localize(StringTable.CachedString1810()), () =>
                {
                    // The retry maps the category string back to its index. Array.IndexOf gives -1
                    // if the kind is none of these three. The call is not awaited.
                    string[] kinds = { StringTable.CachedString1798(), StringTable.CachedString1799(), StringTable.CachedString1800() };
                    SendFeedback(form.Text, Array.IndexOf(kinds, form.Kind));
                }, 10);
        }
        finally
        {
            _open = false;
        }
    }

    static async Task<bool> PostFeedback(DialogPrompts.FeedbackRequest f)
    {
        try
        {
            string ver = typeof(FeedbackSender).Assembly.GetName().Version?.ToString(3) ?? StringTable.CachedString251();
            string os = StringTable.CachedString556() + Environment.OSVersion.Version;
            var resp = await Http.PostAsJsonAsync(StringTable.CachedString1778(), new
            {
                category = f.Kind, text = f.Text, appVersion = ver + StringTable.CachedString555(),
                os, email = f.WantsReply ? f.Email : StringTable.CachedString117(), replyRequested = f.WantsReply
            });
            try { return resp.IsSuccessStatusCode; }
            finally { resp.Dispose(); }
        }
        catch (Exception ex)
        {
            // Any failure, timeouts included, is logged by exception type only and reported as
            // false.
            Logger.WriteLine(StringTable.CachedString1811() + ex.GetType().Name + StringTable.CachedString124());
            return false;
        }
    }
}
