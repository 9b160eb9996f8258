/*
 * Shared building blocks for the WinUI shell. They cover icon glyph constants for the Segoe Fluent
 * Icons font, factories for icon buttons and flyout menu items, colour parsing and scaling, combo
 * box theme overrides, grid shortcuts and date formatting. One method converts an element's bounds
 * into physical screen pixels. The default ink colour and icon font are shared values reused by
 * the icon helpers and ApplyThemeResources. SetIconGlyph and SetIconColor act only on buttons
 * whose content is a FontIcon, as the create methods here produce.
 */
using Board;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Windows.UI;

namespace Shell;

/// Small UI helpers.
static class UiHelpers
{
    /// <summary>
    /// Opaque near-black, used by ApplyThemeResources when no colour is passed.
    /// </summary>
    public static Color InkColor { get; } = Color.FromArgb(0xFF, 0x1F, 0x1F, 0x1F);
    /// <summary>
    /// A single instance reused by every FontIcon created here, so the glyph constants below render
    /// in this font.
    /// </summary>
    public static FontFamily IconFont { get; } = new("Segoe Fluent Icons");

    /// The element's current bounds in physical screen pixels, or null if it has no usable size or is hidden.
    public static WindowInterop.WindowRect? GetScreenBounds(FrameworkElement el, nint target)
    {
        // XamlRoot is needed for the rasterization scale; a zero size or a non-Visible element
        // gives null, and only the element's own Visibility is checked.
        if (el.XamlRoot == null || el.ActualWidth <= 0 || el.ActualHeight <= 0 || el.Visibility != Visibility.Visible) return null;
        // A null target transforms to the XAML root, giving bounds in device-independent pixels
        // relative to the window content.
        var b = el.TransformToVisual(null).TransformBounds(new Windows.Foundation.Rect(0, 0, el.ActualWidth, el.ActualHeight));
        // RasterizationScale converts those pixels to physical ones, for example 1.5 at 150%
        // display scaling.
        double s = el.XamlRoot.RasterizationScale;
        var o = default(WindowInterop.ScreenPoint);
        // Adding the target window's client-area origin turns content coordinates into screen
        // coordinates. Example: b.X 10, width 100, scale 1.5 and origin X 200 give Left 200+15=215
        // and Right 200+round(165)=365. Each edge is rounded separately.
        WindowInterop.GetClientOrigin(target, ref o);
        return new WindowInterop.WindowRect { Left = o.X + (int)System.Math.Round(b.X * s), Top = o.Y + (int)System.Math.Round(b.Y * s),
                           Right = o.X + (int)System.Math.Round((b.X + b.Width) * s), Bottom = o.Y + (int)System.Math.Round((b.Y + b.Height) * s) };
    }

    /// <summary>
    /// Private-use code points, so they show as intended only when rendered with IconFont.
    /// </summary>
    public const string GMinimize = "\uE921";
    public const string GNotes = "\uE8A5";
    public const string GTodo = "\uE762";
    public const string GSplit = "\uE89A";
    public const string GSketch = "\uE76D";
    public const string GFont = "\uE8D2";
    public const string GColor = "\uE790";
    public const string GBell = "\uEA8F";
    public const string MicGlyph = "\uE720";
    public const string GCapture = "\uE7A8";
    public const string GLock = "\uE72E";
    public const string GUnlock = "\uE785";
    public const string GFolder = "\uE8B7";
    public const string GDelete = "\uE74D";
    public const string GFlag = "\uE7C1";
    public const string GPin = "\uE718";
    public const string GLink = "\uE71B";
    public const string GMore = "\uE712";
    public const string GClose = "\uE711";
    public const string GAdd = "\uE710";
    public const string GSearch = "\uE721";
    public const string GErase = "\uE75C";
    public const string GUndo = "\uE7A7";
    public const string GBold = "\uE8DD";
    public const string GItalic = "\uE8DB";
    public const string GUnderline = "\uE8DC";
    public const string GFontColor = "\uE8D3";
    public const string GRestore = "\uE777";
    public const string GExpand = "\uE740";
    public const string GStack = "\uE8F1";
    public const string GClock = "\uE823";
    public const string GImage = "\uEB9F";
    public const string GHome = "\uE80F";
    public const string IconBack = "\uE72B";
    public const string IconForward = "\uE72A";

    // MARK: Buttons & icons

    public static Button CreateIconButton(string glyph, string tip, double size = 26, double iconSize = 13)
    {
        // Zero padding and zero minimum sizes let the button shrink to exactly size by size;
        // transparent background and no border keep it flat.
        var b = new Button
        {
            Content = new FontIcon { Glyph = glyph, FontSize = iconSize, FontFamily = IconFont },
            Width = size, Height = size, Padding = new Thickness(0), MinWidth = 0, MinHeight = 0,
            Background = new SolidColorBrush(Colors.Transparent), BorderThickness = new Thickness(0),
            CornerRadius = new CornerRadius(5),
        };
        // The tip doubles as the automation name, giving screen readers a label for an icon-only
        // button.
        ToolTipService.SetToolTip(b, tip);
        AutomationProperties.SetName(b, tip);
        return b;
    }

    public static ToggleButton CreateIconToggleButton(string glyph, string tip, double size = 26, double iconSize = 13)
    {
        // Same appearance as CreateIconButton, but as a ToggleButton that keeps a checked state.
        var t = new ToggleButton
        {
            Content = new FontIcon { Glyph = glyph, FontSize = iconSize, FontFamily = IconFont },
            Width = size, Height = size, Padding = new Thickness(0), MinWidth = 0, MinHeight = 0,
            Background = new SolidColorBrush(Colors.Transparent), BorderThickness = new Thickness(0),
            CornerRadius = new CornerRadius(5),
        };
        ToolTipService.SetToolTip(t, tip);
        AutomationProperties.SetName(t, tip);
        return t;
    }

    /// Replaces a button's glyph in place.
    public static void SetIconGlyph(ContentControl btn, string glyph)
    {
        // No effect unless the content is a FontIcon, as made by the factories above.
        if (btn.Content is FontIcon icon) icon.Glyph = glyph;
    }

    /// Tints the icon glyph. A null colour restores the theme default.
    public static void SetIconColor(ContentControl btn, Color? color)
    {
        if (btn.Content is not FontIcon icon) return;
        // ClearValue, rather than assigning a brush, lets the icon inherit the theme foreground
        // again.
        if (color is Color c) icon.Foreground = new SolidColorBrush(c);
        else icon.ClearValue(IconElement.ForegroundProperty);
    }

    // MARK: Colours

    /// "#RRGGBB"; falls back to the supplied colour on anything else.
    public static Color ParseHexColor(string? hex, Color fallback)
    {
        // All leading '#' characters are stripped and exactly six hex digits are required, so
        // "#FF8000" gives R 255, G 128, B 0 with full alpha, while three- or eight-digit forms
        // fall back.
        var h = (hex ?? "").TrimStart('#');
        if (h.Length == 6 && int.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out int v))
            return Color.FromArgb(0xFF, (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        return fallback;
    }

    /// <summary>
    /// Missing or malformed text yields yellow; CreateBrushFromHex relies on this too.
    /// </summary>
    public static Color ParseColor(string? hex) => ParseHexColor(hex, Colors.Yellow);

    /// <summary>
    /// Alpha is dropped, so a round trip through ParseHexColor always comes back opaque.
    /// </summary>
    public static string ToHexString(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";

    /// Scales a colour's RGB by a factor, keeping its alpha.
    public static Color ScaleColor(Color c, double f) => Color.FromArgb(
        c.A, (byte)Math.Clamp(c.R * f, 0, 255), (byte)Math.Clamp(c.G * f, 0, 255), (byte)Math.Clamp(c.B * f, 0, 255));

    /// <summary>
    /// Replaces the alpha rather than scaling it; opacity is clamped to 0..1, and 0.5 gives 127.5,
    /// which rounds to 128.
    /// </summary>
    public static Color WithOpacity(Color c, double opacity) =>
        Color.FromArgb((byte)Math.Round(Math.Clamp(opacity, 0, 1) * 255), c.R, c.G, c.B);

    public static SolidColorBrush CreateBrush(Color c) => new(c);
    public static SolidColorBrush CreateBrushFromHex(string? hex) => new(ParseColor(hex));

    /// A transparent, flat combo box in the note’s ink colour. Pass a nullable colour (default InkColor).
    public static void ApplyThemeResources(Control c, Color? color = null)
    {
        var transparent = new SolidColorBrush(Colors.Transparent);
        var ink = new SolidColorBrush(color ?? InkColor);
        var fade = new SolidColorBrush(WithOpacity(color ?? InkColor, 0.5));
        // The empty state gives the base key, such as ComboBoxBackground; the others give
        // per-state keys such as ComboBoxBackgroundPointerOver.
        foreach (var state in new[] { "", "PointerOver", "Pressed", "Disabled" })
        {
            c.Resources[$"ComboBoxBackground{state}"] = transparent;
            c.Resources[$"ComboBoxBackgroundEditable{state}"] = transparent;
            c.Resources[$"ComboBoxForeground{state}"] = ink;
            // Editable text is drawn in the ink colour at half opacity.
            c.Resources[$"ComboBoxForegroundEditable{state}"] = fade;
        }
        c.Resources["ComboBoxBorderThemeThickness"] = new Thickness(0);
        c.Resources["ComboBoxBorderThemeThicknessEditable"] = new Thickness(0);
        // Overrides go into this control's own Resources, so only this control's combo box styling
        // changes.
        c.Resources["ComboBoxDropDownGlyphForeground"] = ink;
    }

    // MARK: Flyout item factories

    /// An action item; `glyph` is an optional leading icon.
    public static MenuFlyoutItem CreateMenuItem(string text, Action onClick, string? glyph = null, bool enabled = true)
    {
        var item = new MenuFlyoutItem { Text = text, IsEnabled = enabled };
        if (glyph != null) item.Icon = new FontIcon { Glyph = glyph, FontFamily = IconFont };
        // Sender and arguments are ignored; the click just runs onClick.
        item.Click += (_, _) => onClick();
        return item;
    }

    public static ToggleMenuFlyoutItem CreateToggleMenuItem(string text, bool value, Action<bool> onChange)
    {
        var item = new ToggleMenuFlyoutItem { Text = text, IsChecked = value };
        item.Click += (_, _) => onChange(item.IsChecked);
        return item;
    }

    public static RadioMenuFlyoutItem CreateRadioMenuItem(string text, string group, bool selected, Action onPick)
    {
        // Items that share group are mutually exclusive, so onPick needs no argument.
        var item = new RadioMenuFlyoutItem { Text = text, GroupName = group, IsChecked = selected };
        item.Click += (_, _) => onPick();
        return item;
    }

    // MARK: Grid helpers

    public static void AddToGrid(this Grid grid, FrameworkElement el, int row = 0, int col = 0, int colSpan = 1, int rowSpan = 1)
    {
        Grid.SetRow(el, row);
        Grid.SetColumn(el, col);
        // Spans of 1 or less are left unset, keeping the default span of 1.
        if (colSpan > 1) Grid.SetColumnSpan(el, colSpan);
        if (rowSpan > 1) Grid.SetRowSpan(el, rowSpan);
        grid.Children.Add(el);
    }

    /// A grid with the given column widths - pass `UiHelpers.Star` or `UiHelpers.Auto` values.
    public static Grid CreateColumnGrid(params GridLength[] widths)
    {
        var g = new Grid();
        // Columns are added in argument order, so the first width passed is column 0.
        foreach (var w in widths) g.ColumnDefinitions.Add(new ColumnDefinition { Width = w });
        return g;
    }

    public static Grid CreateRowGrid(params GridLength[] heights)
    {
        var g = new Grid();
        foreach (var h in heights) g.RowDefinitions.Add(new RowDefinition { Height = h });
        return g;
    }

    /// <summary>
    /// GridLength is a struct, so each access yields its own one-star value.
    /// </summary>
    public static GridLength Star => new(1, GridUnitType.Star);
    public static GridLength Auto => GridLength.Auto;
    public static GridLength PixelLength(double v) => new(v);

    // MARK: Dates

    /// Date and time described relative to today.
    public static string FormatRelativeDate(DateTime value)
    {
        // ToLocalTime treats an Unspecified value as UTC, and the date is then compared with the
        // local calendar day.
        var date = value.ToLocalTime();
        var today = DateTime.Today;
        string time = TackNote.Loc.ShortTime(date);
        if (date.Date == today) return TackNote.Loc.Localize("loc_9a320ba8_d422_472d77b6", time);
        if (date.Date == today.AddDays(1)) return TackNote.Loc.Localize("loc_25d0b688_feb9_10fff329", time);
        // Only dates two to six days ahead reach this line, since today and tomorrow return above;
        // they show the weekday. Past dates and dates seven or more days ahead fall through to the
        // full date.
        if (date.Date > today && date.Date < today.AddDays(7)) return $"{TackNote.Loc.ShortWeekday(date)} · {time}";
        return FormatDate(date) + " · " + time;
    }

    /// Relative modification time: "just now", "5m ago", "2h ago", "3d ago", else as FormatDate.
    public static string FormatTimeAgo(DateTime? modified)
    {
        if (modified is null) return "";
        // modified is taken as UTC: its age is measured against UtcNow without conversion, and
        // only the fallback date is converted to local time.
        var age = DateTime.UtcNow - modified.Value;
        // A future time gives a negative age and is also reported here.
        if (age.TotalMinutes < 1) return TackNote.Loc.Localize("loc_f2a3af51_e6b0_a71361f4");
        if (age.TotalHours < 1) return TackNote.Loc.Localize("loc_0bee30d9_9f45_79bdd3af", (int)age.TotalMinutes);
        // Casts truncate, so 90 seconds shows as 1 minute and 1 h 59 min as 1 hour.
        if (age.TotalDays < 1) return TackNote.Loc.Localize("loc_269390f8_6fbb_6a72b8d1", (int)age.TotalHours);
        if (age.TotalDays < 7) return TackNote.Loc.Localize("loc_aa419dd6_432e_6a60417f", (int)age.TotalDays);
        return FormatDate(modified.Value.ToLocalTime());
    }

    /// <summary>
    /// Only zh-CN gets the dotted numeric form; every other language gets day, abbreviated month
    /// and year, named by the current culture.
    /// </summary>
    public static string FormatDate(DateTime d) => TackNote.Loc.Language == "zh-CN" ? d.ToString("yyyy.M.d") : d.ToString("d MMM yyyy");

    /// <summary>
    /// Same language switch as FormatDate, without the year.
    /// </summary>
    public static string FormatClock(DateTime d) => TackNote.Loc.Language == "zh-CN" ? d.ToString("M月d日") : d.ToString("d MMM");
}
