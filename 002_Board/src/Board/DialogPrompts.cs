/*
 * Builds small modal prompts. Each public prompt puts its own controls in a panel and hands it to
 * the generic Open, along with a result function and, optionally, a validation callback. Open
 * wraps the panel in a titled, top-most, non-resizable window with Cancel and confirm buttons,
 * places it near the cursor and returns a task. That task completes exactly once: with the result
 * function's value when the answer is accepted, or with default on Cancel, Escape or closing the
 * window. A failed validation keeps the window open and writes its reason into an error text
 * block, and OpenCount counts the windows across all prompts.
 */
using App.Resources;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using Windows.Foundation;
using Windows.Graphics;
using Windows.UI;

namespace Board;

/// <summary>Small modal prompts, each in a top-most window of its own placed near the cursor.</summary>
internal static class DialogPrompts
{
   /// <summary>How many dialog windows are open.</summary>
   public static int OpenCount
   {
       // Open raises this when it creates a window, and the window's Closed handler lowers it, so
       // it counts windows not yet closed, whether they were answered or not.
       get;
       private set;
   }

   /// <summary>
   /// Returns the box text on accept, or null on Cancel, Escape or close; with no validation an
   /// empty box comes back as an empty string, not null.
   /// </summary>
   public static Task<string?> TextPrompt(string title, string message, string initialText, string confirm)
   {
       TextBox box = new() { Text = initialText, PlaceholderText = title };
       StackPanel panel = new() { Spacing = 12 };

       panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
       panel.Children.Add(box);

       // The box is the focus control, so Enter accepts; 420x210 is only the starting size, since
       // Open refits the height to the content once it loads.
       return Open(title, panel, confirm, 420, 210, () => box.Text, box);
   }

   public static Task<string?> MultilineTextPrompt(string title, string message, string content, string confirm)
   {
       TextBox box = new() { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 230, FontSize = 12 };

       ScrollViewer.SetVerticalScrollBarVisibility(box, ScrollBarVisibility.Auto);

       // Line breaks are shown in the box as \r and turned back into \n by the result function, so
       // the caller gets \n-separated text in both directions.
       box.Text = content.Replace(StringTable.Fx(), StringTable.EC()).Replace('\n', '\r');

       StackPanel panel = new() { Spacing = 12 };

       panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
       panel.Children.Add(box);

       return Open(title, panel, confirm, 540, 420, () =>
       {
           // Read only at accept time, so it reflects the user's edits; for example, a box holding
           // "a\rb" yields "a\nb".
           return box.Text.Replace(StringTable.Fx(), StringTable.EC())
               .Replace('\r', '\n');
       }, box);
   }

   /// <summary>Asks for a password; with <paramref name="confirm"/> it must be typed twice.</summary>
   public static Task<string?> PasswordPrompt(string title, string message, bool confirm)
   {
       PasswordBox first = new()
       {
           PlaceholderText = TackNote.Loc.Localize(StringTable.FY()),
       };
       // Stays collapsed unless confirm is set; the validation below only compares it with the
       // first box in that case.
       PasswordBox second = new()
       {
           PlaceholderText = TackNote.Loc.Localize(StringTable.Fy()),
           Visibility = confirm ? Visibility.Visible : Visibility.Collapsed,
       };

       // Starts empty; the validation callback fills it with the reason an accept was refused.
       TextBlock error = new()
       {
           Foreground = new SolidColorBrush(Color.FromArgb(255, 196, 43, 28)),
           FontSize = 12,
       };
       StackPanel panel = new() { Spacing = 10 };

       panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
       panel.Children.Add(first);
       panel.Children.Add(second);
       panel.Children.Add(error);

       // The extra 50 px of height when confirm is set leaves room for the second box. Only the
       // first box's password is returned.
       return Open(title, panel, confirm ? TackNote.Loc.Localize(StringTable.Fz()) : TackNote.Loc.Localize(StringTable.FZ()), 460, confirm ? 330 : 280, () => first.Password, first,
           () =>
           {
               // An empty password is refused and the window stays open, so this prompt never
               // returns an empty string.
               if (first.Password.Length == 0)
               {
                   error.Text = TackNote.Loc.Localize(StringTable.Rr());

                   return false;
               }

               // A mismatch is checked only when a second entry was requested.
               if (confirm && first.Password != second.Password)
               {
                   error.Text = TackNote.Loc.Localize(StringTable.RS());

                   return false;
               }

               return true;
           });
   }

   /// <summary>Shows <paramref name="message"/> with the <paramref name="answers"/> as buttons
   /// stacked across the full width. The checkbox is for a remembered answer, see
   /// <paramref name="offerRemember"/>.</summary>
   public static async Task<(int Answer, bool Remember)?> ChoicePrompt(string title, string message, string[] answers, bool offerRemember)
   {
       CheckBox remember = new() { Content = TackNote.Loc.Localize(StringTable.Rs()), Visibility = offerRemember ? Visibility.Visible : Visibility.Collapsed };
       StackPanel panel = new() { Spacing = 12 };

       panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });

       StackPanel stack = new() { Spacing = 8 };

       // -1 means no answer was clicked; the result is built from this, not from Open's result
       // function.
       int picked = -1;
       // The click handlers capture this variable before it is assigned, which is why they use a
       // null-conditional call; it is set before the window opens.
       TaskCompletionSource<bool>? close = null;

       for (int i = 0; i < answers.Length; i++)
       {
           int index = i;

           Button button = new() { Content = answers[i], HorizontalAlignment = HorizontalAlignment.Stretch };

           // The first answer gets the same accent style that Open gives its confirm button.
           if (i == 0)
           {
               button.Style = (Style)Application.Current.Resources[StringTable.CachedString344()];
           }

           button.Click += (_, _) =>
           {
               // Records the answer and completes the close task, which Open turns into an
               // accepted close on the UI thread.
               picked = index;
               close?.TrySetResult(true);
           };
           stack.Children.Add(button);
       }

       panel.Children.Add(stack);
       panel.Children.Add(remember);

       close = new();

       // Passing a close task makes Open hide its confirm button, so only the answer buttons and
       // Cancel remain. Height example: three answers with the checkbox gives 200 + 132 + 30 =
       // 362.
       await Open(title, panel, TackNote.Loc.Localize(StringTable.fh()), 420, 200 + (44 * answers.Length) + (offerRemember ? 30 : 0), () => true, null, null, close.Task);

       // Cancel, Escape or closing the window leaves picked at -1 and gives null. The checkbox is
       // read after its window has closed, and its checked state is still available.
       return picked < 0 ? null : (picked, remember.IsChecked.GetValueOrDefault());
   }

   public static Task<DateTime?> DatePrompt(string title, DateTime initial)
   {
       CalendarView calendar = new()
       {
           SelectionMode = CalendarViewSelectionMode.Single,
           HorizontalAlignment = HorizontalAlignment.Center,
       };

       // Selects the initial day and scrolls the calendar to it.
       calendar.SelectedDates.Add(initial.Date);
       calendar.SetDisplayDate(initial.Date);

       TimePicker time = new()
       {
           Time = initial.TimeOfDay,
           MinuteIncrement = 5,
           HorizontalAlignment = HorizontalAlignment.Center,
       };
       StackPanel panel = new() { Spacing = 12 };

       panel.Children.Add(calendar);
       panel.Children.Add(time);

       // Combines the day with the picker's time: the selected day at midnight plus a picker time
       // of 14:30 gives 14:30 on that day. If the user clears the selection, the initial day is
       // used. No focus control is passed, so Enter does not accept.
       return Open<DateTime?>(title, panel, TackNote.Loc.Localize(StringTable.fA()), 400, 560, () => (calendar.SelectedDates.Count > 0 ? calendar.SelectedDates[0].Date : initial.Date) + time.Time, null);
   }

   public static Task<FeedbackRequest?> FeedbackPrompt(string initialText, string email, int kindIndex = 0)
   {
       RadioButtons kind = new() { MaxColumns = 3 };

       foreach (string label in new[] { TackNote.Loc.Localize(StringTable.fa()), TackNote.Loc.Localize(StringTable.fB()), TackNote.Loc.Localize(StringTable.fb()) })
       {
           kind.Items.Add(label);
       }

       // Clamps out-of-range indexes: 5 selects the third option and -1 selects the first.
       kind.SelectedIndex = Math.Clamp(kindIndex, 0, 2);

       TextBox text = new()
       {
           AcceptsReturn = true,
           TextWrapping = TextWrapping.Wrap,
           Height = 160,
           Text = initialText.Replace(StringTable.Fx(), StringTable.EC()).Replace('\n', '\r'),
           PlaceholderText = TackNote.Loc.Localize(StringTable.fC()),
       };
       CheckBox reply = new() { Content = TackNote.Loc.Localize(StringTable.fc()) };
       TextBox mail = new()
       {
           Text = email,
           PlaceholderText = TackNote.Loc.Localize(StringTable.fD()),
           Visibility = Visibility.Collapsed,
       };

       // The mail box is shown only while a reply is requested, but its text is returned either
       // way.
       reply.Checked += (_, _) =>
       {
           mail.Visibility = Visibility.Visible;
       };
       reply.Unchecked += (_, _) =>
       {
           mail.Visibility = Visibility.Collapsed;
       };

       TextBlock error = new()
       {
           Foreground = new SolidColorBrush(Color.FromArgb(255, 196, 43, 28)),
           FontSize = 12,
       };
       TextBlock hint = new()
       {
           Text = TackNote.Loc.Localize(StringTable.fd()),
           FontSize = 12,
           Opacity = 0.65,
           TextWrapping = TextWrapping.Wrap,
       };
       StackPanel panel = new() { Spacing = 10 };

       foreach (UIElement element in new UIElement[] { kind, text, reply, mail, hint, error })
       {
           panel.Children.Add(element);
       }

       // The kind is mapped by position to a fixed StringTable value rather than the shown label,
       // and Math.Max turns an index of -1 into 0. Text and email are trimmed, and line breaks
       // return to \n.
       return Open(TackNote.Loc.Localize(StringTable.fE()), panel, TackNote.Loc.Localize(StringTable.fe()), 480, 520,
           () => new FeedbackRequest(
               new[] { StringTable.RP(), StringTable.Rp(), StringTable.RQ() }[Math.Max(0, kind.SelectedIndex)],
               text.Text.Replace(StringTable.Fx(), StringTable.EC()).Replace('\r', '\n').Trim(),
               reply.IsChecked.GetValueOrDefault(),
               mail.Text.Trim()),
           text,
           () =>
           {
               // Text made only of whitespace counts as empty and is refused.
               if (text.Text.Trim().Length == 0)
               {
                   error.Text = TackNote.Loc.Localize(StringTable.Rq());

                   return false;
               }

               // The mail check is only for an '@' character, and only while a reply is requested.
               if (reply.IsChecked.GetValueOrDefault() && !mail.Text.Contains('@'))
               {
                   error.Text = TackNote.Loc.Localize(StringTable.RR());

                   return false;
               }

               return true;
           });
   }

   public static Task<BackupManager.BackupEntry?> BackupPrompt(IReadOnlyList<BackupManager.BackupEntry> all)
   {
       ListView list = new() { SelectionMode = ListViewSelectionMode.Single, Height = 300 };

       foreach (BackupManager.BackupEntry entry in all)
       {
           // Each row reads as local time, a separator, a tag label and a note count.
           string when = UiHelpers.FormatClock(entry.Meta.Date.ToLocalTime());
           // A negative note count shows a fixed string instead of a pluralized count.
           string count = entry.Meta.NoteCount < 0
               ? StringTable.CachedString117()
               : StringTable.Ei() + TackNote.Loc.Plural(StringTable.fF(), entry.Meta.NoteCount);
           string tag = entry.Meta.Tag;
           string label;

           // Three known tags are shown localized; any other tag is shown as stored.
           if (tag == StringTable.CachedString240())
           {
               label = TackNote.Loc.Localize(StringTable.CachedString240());
           }
           else if (tag == StringTable.CachedString242())
           {
               label = TackNote.Loc.Localize(StringTable.CachedString242());
           }
           else if (tag == StringTable.CachedString254())
           {
               label = TackNote.Loc.Localize(StringTable.CachedString254());
           }
           else
           {
               label = tag;
           }

           list.Items.Add(new TextBlock { Text = when + StringTable.du() + label + count, TextWrapping = TextWrapping.Wrap });
       }

       // Preselects the newest row, the first in the list, so Enter or accept works without a
       // click.
       if (all.Count > 0)
       {
           list.SelectedIndex = 0;
       }

       StackPanel panel = new() { Spacing = 10 };

       panel.Children.Add(new TextBlock
       {
           TextWrapping = TextWrapping.Wrap,
           Text = all.Count == 0 ? TackNote.Loc.Localize(StringTable.fG()) : TackNote.Loc.Localize(StringTable.ff()),
       });
       panel.Children.Add(list);

       // Gives null when nothing is selected. The validation refuses to accept an empty list or an
       // empty selection, so the confirm button does nothing until a row is chosen.
       return Open<BackupManager.BackupEntry>(TackNote.Loc.Localize(StringTable.fg()), panel, TackNote.Loc.Localize(StringTable.fH()), 520, 520,
           () => list.SelectedIndex < 0 || list.SelectedIndex >= all.Count ? null : all[list.SelectedIndex],
           null,
           () => all.Count > 0 && list.SelectedIndex >= 0);
   }

   /// <summary>
   /// Resolves to true on accept and false, the default for bool, on Cancel, Escape or close.
   /// </summary>
   public static Task<bool> ConfirmPrompt(string title, string message, string accept)
   {
       TextBlock text = new() { Text = message, TextWrapping = TextWrapping.Wrap };

       return Open(title, text, accept, 440, 220, () => true, null);
   }

   /// <param name="closeWhen">Completing this task closes the window as an accepted answer;
   /// the confirm button is then hidden.</param>
   private static Task<T?> Open<T>(string title, UIElement content, string confirm, int width, int height, Func<T?> result, Control? focus, Func<bool>? validate = null, Task? closeWhen = null)
   {
       // The only place a prompt's answer comes from; Finish and the Closed handler both complete
       // it, and the finished flag stops a second completion.
       TaskCompletionSource<T?> done = new();
       Window window = new() { Title = title };

       ++OpenCount;

       AppWindow app = window.AppWindow;

       if (app.Presenter is OverlappedPresenter presenter)
       {
           presenter.IsMaximizable = false;
           presenter.IsMinimizable = false;
           presenter.IsResizable = false;
           presenter.IsAlwaysOnTop = true;
       }

       app.IsShownInSwitchers = false;
       app.SetIcon(Path.Combine(AppContext.BaseDirectory, StringTable.CachedString318()));

       Button ok = new() { Content = confirm, Style = (Style)Application.Current.Resources[StringTable.CachedString344()], MinWidth = 96 };
       Button cancel = new() { Content = TackNote.Loc.Localize(StringTable.fh()), MinWidth = 96 };
       StackPanel buttons = new() { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };

       // Cancel is added first so that the confirm button ends up at the trailing edge.
       buttons.Children.Add(cancel);
       buttons.Children.Add(ok);

       // Three auto-height rows hold the title, the content and the buttons, so the measured
       // height in Loaded is the sum of these.
       Grid root = UiHelpers.CreateRowGrid([UiHelpers.Auto, UiHelpers.Auto, UiHelpers.Auto]);

       root.Padding = new Thickness(20);
       root.RowSpacing = 14;

       UiHelpers.AddToGrid(root, new TextBlock { Text = title, FontSize = 18, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold }, 0, 0, 1, 1);
       // The content must be a FrameworkElement, or this cast throws.
       UiHelpers.AddToGrid(root, (FrameworkElement)content, 1, 0, 1, 1);
       UiHelpers.AddToGrid(root, buttons, 2, 0, 1, 1);
       root.FlowDirection = TackNote.Loc.Flow;

       window.Content = root;

       bool finished = false;

       // Reads the result before closing the window, so the controls still hold what the user
       // entered; a cancel completes with default.
       void Finish(bool ok)
       {
           if (finished)
           {
               return;
           }

           finished = true;
           done.TrySetResult(ok ? result() : default);
           window.Close();
       }

       ok.Click += (_, _) =>
       {
           if (validate is null || validate.Invoke())
           {
               Finish(true);
           }
       };
       cancel.Click += (_, _) =>
       {
           Finish(false);
       };
       // Escape always cancels. Enter accepts only when the prompt's focus control is a TextBox or
       // PasswordBox, and it is still subject to validation.
       root.KeyDown += (_, e) =>
       {
           if (e.Key == Windows.System.VirtualKey.Escape)
           {
               Finish(false);
               return;
           }

           bool enter = e.Key == Windows.System.VirtualKey.Enter && focus is TextBox or PasswordBox;

           if (enter)
           {
               if (validate is null || validate.Invoke())
               {
                   Finish(true);
               }
           }
       };

       // Runs for every close, including those made by Finish; a close from the title bar
       // completes the task with default.
       window.Closed += (_, _) =>
       {
           --OpenCount;

           if (!finished)
           {
               finished = true;
               done.TrySetResult(default);
           }
       };

       // ContinueWith runs off the UI thread, so Finish is queued to the window's dispatcher, and
       // the finished flag ignores it if the window has already closed.
       if (closeWhen is not null)
       {
           ok.Visibility = Visibility.Collapsed;
           _ = closeWhen.ContinueWith(_ => window.DispatcherQueue.TryEnqueue(() => Finish(true)));
       }

       // AppWindow sizes are physical pixels, so the logical size is scaled.
       nint hWnd = WinRT.Interop.WindowNative.GetWindowHandle(window);
       double scale = WindowInterop.GetDpiScale(hWnd);
       WindowInterop.ScreenPoint cursor;

       WindowInterop.GetCursorPos(out cursor);

       // For example, a width of 420 at a scale of 1.5 becomes 630 physical pixels.
       int w = (int)(width * scale);
       int h = (int)(height * scale);

       // While it is not yet sized the window is too small to work out where its own centre
       // belongs, so the cursor does that instead.
       DisplayArea area = DisplayArea.GetFromPoint(new PointInt32(cursor.X, cursor.Y), DisplayAreaFallback.Nearest);
       RectInt32 work = area.WorkArea;

       // Keeps the rectangle inside the work area. Math.Max pins a rectangle wider than the work
       // area to its left or top edge. Example: a work area at X 0 with width 1920 and w 630
       // clamps x 1700 to 1290.
       RectInt32 Fit(int x, int y, int width, int height) => new(Math.Clamp(x, work.X, Math.Max(work.X, work.X + work.Width - width)), Math.Clamp(y, work.Y, Math.Max(work.Y, work.Y + work.Height - height)), width, height);

       // Centers the window horizontally on the cursor, with the cursor a third of the way down
       // it.
       app.MoveAndResize(Fit(cursor.X - (w / 2), cursor.Y - (h / 3), w, h));

       // The size the window actually gets, measured from the panel it holds.
       root.Loaded += (_, _) =>
       {
           // Measures at the logical width with unlimited height, then converts the result to
           // physical pixels and adds an 8-logical-pixel margin.
           root.Measure(new Size(width, double.PositiveInfinity));
           int client = (int)Math.Ceiling(root.DesiredSize.Height * scale) + (int)(8 * scale);

           // Keeps at least 120 logical pixels of client height. The position is then refit,
           // because the new outer size may cross the work area's edge.
           app.ResizeClient(new SizeInt32(w, Math.Max(client, (int)(120 * scale))));
           app.Move(new PointInt32(Fit(app.Position.X, app.Position.Y, app.Size.Width, app.Size.Height).X, Fit(app.Position.X, app.Position.Y, app.Size.Width, app.Size.Height).Y));
       };

       window.Activate();

       WindowInterop.ForceForeground(hWnd);

       if (focus is not null)
       {
           // Focus is set on Loaded because a control that is not yet in the visual tree cannot
           // take focus.
           focus.Loaded += (_, _) =>
           {
               focus.Focus(FocusState.Programmatic);
           };
       }

       return done.Task;
   }

   /// <summary>
   /// Kind holds one of the three fixed StringTable values chosen by the radio index, not the
   /// localized label.
   /// </summary>
   public sealed record FeedbackRequest(string Kind, string Text, bool WantsReply, string Email);
}
