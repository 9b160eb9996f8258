namespace Shell;

using App.Resources;
using Board;
using Microsoft.UI.Windowing;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Windows.Graphics;
using CharSet=System.Runtime.InteropServices.CharSet;

/// Hover label: a non-activating layered pill drawn along the top edge of the window it names,
/// or beside a given rectangle. It never takes focus; a mouse-down on it runs the owner's
/// callback instead of reaching the window beneath.
sealed class PillWindow
{
	const uint
		/// <summary>WS_POPUP</summary>
		WS_POPUP = 0x80000000u;
	const uint
		/// <summary>WM_MOUSEACTIVATE</summary>
		WM_MOUSEACTIVATE = 0x0021u;
	const uint
		/// <summary>WM_LBUTTONDOWN</summary>
		WM_LBUTTONDOWN = 0x0201u;
	const uint
		/// <summary>WM_SETCURSOR</summary>
		WM_SETCURSOR = 0x0020u;
	const int
		/// <summary>MA_NOACTIVATE</summary>
		MA_NOACTIVATE = 0x0003;
	/// <summary>GW_HWNDPREV</summary>
	const uint GW_HWNDPREV = 3;
	/// <summary>SWP_NOSIZE | SWP_NOACTIVATE | SWP_SHOWWINDOW</summary>
	const uint SWP_SHOW_NOACTIVATE = 0x0051;
	[DllImport("user32.dll")] private static extern nint
		/// <summary>GetDC</summary>
		GetDC(nint hWnd);
	[DllImport("user32.dll")] private static extern int
		/// <summary>ReleaseDC</summary>
		ReleaseDC(nint hWnd, nint hDC);
	[DllImport("user32.dll")] private static extern nint
		/// <summary>LoadCursor</summary>
		LoadCursor(nint instance, nint cursor);
	[DllImport("user32.dll")] private static extern bool
		/// <summary>UpdateLayeredWindow</summary>
		UpdateLayeredWindow(nint hwnd, nint hdcDst, ref WindowPoint pptDst, ref WindowSize psize, nint hdcSrc, ref WindowPoint pptSrc, uint crKey, ref BlendOptions pblend, uint dwFlags);
	[DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int
		/// <summary>DrawText</summary>
		DrawText(nint hdc, string lpchText, int cchText, ref WindowInterop.WindowRect lpRect, uint format);
	[DllImport("gdi32.dll")] private static extern nint
		/// <summary>CreateCompatibleDC</summary>
		CreateCompatibleDC(nint hdc);
	[DllImport("gdi32.dll")] private static extern bool
		/// <summary>DeleteDC</summary>
		DeleteDC(nint hdc);
	[DllImport("gdi32.dll")] private static extern nint
		/// <summary>SelectObject</summary>
		SelectObject(nint hdc, nint h);
	[DllImport("gdi32.dll")] private static extern bool
		/// <summary>DeleteObject</summary>
		DeleteObject(nint h);
	[DllImport("gdi32.dll")] private static extern nint
		/// <summary>CreateDIBSection</summary>
		CreateDIBSection(nint hdc, ref BitmapInfoHeader pbmi, uint usage, out nint ppvBits, nint section, uint offset);
	[DllImport("gdi32.dll", CharSet = CharSet.Unicode)] private static extern nint
		/// <summary>CreateFont</summary>
		CreateFont(int cHeight, int cWidth, int cEscapement, int cOrientation, int cWeight, uint bItalic, uint bUnderline, uint bStrikeOut, uint iCharSet, uint iOutPrecision, uint iClipPrecision, uint iQuality, uint iPitchAndFamily, string pszFaceName);
	[DllImport("gdi32.dll")] private static extern int
		/// <summary>SetBkMode</summary>
		SetBkMode(nint hdc, int mode);
	[DllImport("gdi32.dll")] private static extern uint
		/// <summary>SetTextColor</summary>
		SetTextColor(nint hdc, uint color);
	[DllImport("gdi32.dll", CharSet = CharSet.Unicode)] private static extern bool
		/// <summary>GetTextExtentPoint32</summary>
		GetTextExtentPoint32(nint hdc, string text, int chars, out WindowSize size);
	[DllImport("user32.dll")] private static extern nint
		/// <summary>SetCursor</summary>
		SetCursor(nint cursor);
	static nint Hand;

	/// <summary>
	/// Never takes activation, keeps the hand cursor over the label and turns a mouse-down
	/// into the owner's callback.
	/// </summary>
	static nint WndProc(nint hWnd, uint msg, nint wParam, nint lParam)
	{
		switch(msg)
		{
			case WM_MOUSEACTIVATE:
				// MA_NOACTIVATE leaves focus and activation with the window beneath, while the
				// click still arrives here as WM_LBUTTONDOWN.
				return MA_NOACTIVATE;
			case WM_SETCURSOR:
				SetCursor(Hand);
				// Returning nonzero marks the message handled, so DefWindowProc never resets the
				// cursor.
				return 1;
			case WM_LBUTTONDOWN:
				// A handle removed by Close finds no label, so a late click does nothing.
				if(Live.TryGetValue(hWnd, out var label))
					label._onClick();
				// The click is consumed here and never reaches DefWindowProc.
				return 0;
			default:
				return WindowInterop.DefWindowProc(hWnd, msg, wParam, lParam);
		}
	}
	static bool Registered;
	/// <summary>All live labels, by hwnd — one wndproc serves the whole class.</summary>
	static readonly Dictionary<nint, PillWindow> Live = [];
	/// <summary>The window procedure, held in a field so its native callback stays rooted.</summary>
	static readonly WindowInterop.WindowProc Proc = WndProc;
	const string ClassName = "TackNotePill";
	readonly Action _onClick;
	/// <summary>The label's window handle.</summary>
	public nint Hwnd {get;}
	string _lastKey = StringTable.CachedString117();

	/// <summary>Creates the popup window; <paramref name="onClick"/> runs on each mouse-down.</summary>
	public PillWindow(Action onClick)
	{
		_onClick = onClick;
		// The class and its cursor are registered once and shared by every label.
		if(!Registered)
		{
			// With a null instance the id selects a system cursor. The same handle becomes the
			// class cursor.
			Hand = LoadCursor(0, new(32649));
			var windowClass = new WindowInterop.WindowClassEx
			{
				cbSize = (uint)Marshal.SizeOf<WindowInterop.WindowClassEx>(),
				lpfnWndProc = Marshal.GetFunctionPointerForDelegate(Proc),
				hInstance = WindowInterop.GetModuleHandle(null),
				hCursor = Hand,
				lpszClassName = ClassName
			};
			WindowInterop.RegisterClassEx(ref windowClass);
			Registered = true;
		}

		// Popup | layered | no-activate | tool window.
		Hwnd = WindowInterop.CreateWindowEx(0x08080080, ClassName, StringTable.CachedString1661(), WS_POPUP, 0, 0, 1, 1, 0, 0, WindowInterop.GetModuleHandle(null), 0);
		// This entry is how the shared window procedure finds the instance whose callback it runs.
		// Close removes it.
		Live[Hwnd] = this;
	}

	/// <summary>
	/// Paints <paramref name="text"/> on the top edge of <paramref name="targetHwnd"/>, right-aligned
	/// and kept left of its caption buttons. Hidden when the window is too narrow for it or
	/// under 60 px tall; moved inside the window when its top edge is above the work area.
	/// </summary>
	public void ShowPill(string text, string color, nint targetHwnd)
	{
		// After Close the handle is destroyed, so every show call does nothing.
		if(_closed) return;
		var bounds = WindowInterop.GetExtendedFrameBounds(targetHwnd);
		var dpi = WindowInterop.GetDpiScale(targetHwnd);
		var pad = (int)Math.Round(5 * dpi);
		var fontEm = (int)Math.Round(18 * dpi);
		// Redraws only when the text, colour or scale changed, or after a hide. Otherwise the last
		// size is reused.
		var size = PillKey(text, color, dpi) != _lastKey || !_visible
			? DrawLayered(text, color, dpi, pad, fontEm)
			: _lastSize;
		// This is the pill width without the shadow margin. At scale 1, text 40 px wide gives pad
		// 5, w 56, width 66, lw 56.
		var lw = size.Width - 2 * pad;
		var gap = (int)Math.Round(36 * dpi);
		// The 90 px and 60 px limits are not scaled by dpi. With lw 56 at scale 1, the window must
		// be at least 182 px wide.
		if(bounds.Right - bounds.Left < lw + gap + 90 || bounds.Bottom - bounds.Top < 60)
		{
			Hide();
			return;
		}
		// The pill's right end sits gap px in from the window's right edge.
		var x = bounds.Right - lw - gap;
		// Centres the pill on the top edge, 2 logical px lower. At scale 1 that is Top - 9 + 2 =
		// Top - 7.
		var y = bounds.Top - fontEm / 2 + (int)Math.Round(2 * dpi);
		// Keep clear of the caption buttons; without their bounds assume a fixed strip.
		var maxRight = bounds.Right - (int)Math.Round(138 * dpi);
		// A result of 0 is success. The button bounds are added to frame.Left, so they are taken
		// as relative to the window rect.
		if(WindowInterop.DwmGetWindowAttribute(targetHwnd, 5 /* DWMWA_CAPTION_BUTTON_BOUNDS */, out WindowInterop.WindowRect buttons, Marshal.SizeOf<WindowInterop.WindowRect>()) == 0
			&& buttons.Right > buttons.Left && WindowInterop.GetWindowRect(targetHwnd, out var frame))
			maxRight = frame.Left + buttons.Left;
		// Keeps the pill's right end at least 10 logical px left of the buttons.
		x = Math.Min(x, maxRight - lw - (int)Math.Round(10 * dpi));
		// Nearest still yields a work area for a window lying off every display.
		var wa = DisplayArea.GetFromRect(new(bounds.Left, bounds.Top, bounds.Right - bounds.Left, bounds.Bottom - bounds.Top), DisplayAreaFallback.Nearest).WorkArea;
		// A label centred on an edge above the work area would be clipped, so it moves 4 logical
		// px inside the window.
		if(y < wa.Y)
		{
			y = bounds.Top + (int)Math.Round(4 * dpi);
			// For this one window class the label moves a further 120 logical px left.
			if(WindowInterop.GetClassName(targetHwnd) == StringTable.CachedString1662())
				x -= (int)Math.Round(120 * dpi);
		}
		// Directly above the named window in Z-order, skipping other labels.
		var owner = WindowInterop.GetWindow(targetHwnd, GW_HWNDPREV);
		// Labels are skipped so that one label is never placed relative to another label.
		while(owner != 0 && Live.ContainsKey(owner))
			owner = WindowInterop.GetWindow(owner, GW_HWNDPREV);
		// Inserting after the window above puts the label directly over the named window. 0 is the
		// top of the Z-order. Subtracting pad offsets the shadow margin, and NOSIZE keeps the size
		// set by UpdateLayeredWindow.
		WindowInterop.SetWindowPos(Hwnd, owner == 0 ? 0 : owner, x - pad, y - pad, 0, 0, SWP_SHOW_NOACTIVATE);
		_visible = true;
	}

	/// <summary>Draws the anti-aliased rounded pill with a soft shadow plus the centred <paramref name="label"/> into the layered window, and remembers its key and size.</summary>
	WindowSize DrawLayered(string label, string colorHex, double dpi, int pad, int fontEm)
	{
		var screenDc = GetDC(0);
		var dc = CreateCompatibleDC(screenDc);
		// A negative height requests character height in pixels: 11.5 logical px at weight 600.
		var font = CreateFont(-(int)Math.Round(11.5 * dpi), 0, 0, 0, 600, 0, 0, 0, 1 /* DEFAULT_CHARSET */, 0, 0, 4 /* ANTIALIASED_QUALITY */, 0, StringTable.CachedString1019());
		var oldFont = SelectObject(dc, font);
		// Measured with the label font selected, so the width matches what DrawText draws.
		GetTextExtentPoint32(dc, label, label.Length, out var textSize);
		var pillPad = (int)Math.Round(8 * dpi);
		// Never narrower than the pill is tall, so the rounded ends fit (Rrect needs a width of 2r).
		var w = Math.Max(textSize.Width + 2 * pillPad, fontEm);
		// At scale 1 with text 40 px wide: w 56, width 66, height 18 + 10 = 28.
		var width = w + 2 * pad;
		var height = fontEm + 2 * pad;
		// Size 40 is the header size. A negative height makes the DIB top-down, so row py starts
		// at py * width * 4, as buf expects.
		var bmi = new BitmapInfoHeader
		{
			Size = 40,
			Width = width,
			Height = -height,
			Planes = 1,
			Bits = 32
		};
		var dib = CreateDIBSection(dc, ref bmi, 0, out var bits, 0, 0);
		var oldBmp = SelectObject(dc, dib);

		var (red, green, blue) = Hex(colorHex);
		// Four bytes per pixel. 32-bit rows need no padding.
		var buf = new byte[width * height * 4];
		// Fully rounded ends; the shadow sits 1.2 logical px lower and fades out over most of the padding.
		var r = fontEm / 2.0;
		var (x0, y0, x1, y1) = (pad, pad, pad + w, pad + fontEm);
		const double dx = 0;
		var dy = 1.2 * dpi;
		// The shadow reaches zero 0.9 × pad outside the shape.
		var sh = pad * 0.9;
		for(var py = 0; py < height; py++)
			for(var px = 0; px < width; px++)
			{
				var x = px + 0.5;
				var y = py + 0.5;
				var d = Rrect(x, y, x0, y0, x1, y1, r);
				// Coverage is 1 from half a pixel inside, 0 from half a pixel outside, and linear
				// in between: a one-pixel anti-aliased edge.
				var c = Math.Clamp(0.5 - d, 0.0, 1.0);
				// Shadow from the same shape, offset; 28% peak with a squared falloff.
				var ds = Rrect(x - dx, y - dy, x0, y0, x1, y1, r);
				// On the outline ds is 0, so f is 0.28, and after squaring 0.0784, about alpha 20.
				var f = 0.28 * Math.Clamp(1 - Math.Max(ds, 0) / sh, 0.0, 1.0);
				f *= f;
				// The pill is composited over its shadow.
				var ao = c + f * (1 - c);
				int i = (py * width + px) * 4;
				// Premultiplied BGRA.
				buf[i] = (byte)Math.Round(blue * c);
				buf[i + 1] = (byte)Math.Round(green * c);
				buf[i + 2] = (byte)Math.Round(red * c);
				buf[i + 3] = (byte)Math.Round(255 * ao);
			}
		Marshal.Copy(buf, 0, bits, buf.Length);

		SetBkMode(dc, 1);
		// COLORREF is ordered 0x00BBGGRR.
		SetTextColor(dc, 0x00141719);
		// Trimming the bottom by 0.5 logical px lifts the vertically centred text slightly.
		var rc = new WindowInterop.WindowRect { Left = pad, Top = pad, Right = pad + w, Bottom = pad + fontEm - (int)Math.Round(0.5 * dpi) };
		// 0x25 is DT_CENTER | DT_VCENTER | DT_SINGLELINE. DT_VCENTER works only with
		// DT_SINGLELINE.
		DrawText(dc, label, label.Length, ref rc, 0x25);
		// Reads back GDI's pixels so the alpha repair below works on the drawn text.
		Marshal.Copy(bits, buf, 0, buf.Length);
		// GDI text clears the alpha of the pixels it touches: restore full coverage inside the pill.
		for(var py = pad; py < pad + fontEm; py++)
			for(var px = pad; px < pad + w; px++)
				if(Rrect(px + 0.5, py + 0.5, x0, y0, x1, y1, r) <= -0.5)
					buf[(py * width + px) * 4 + 3] = 0xff;
		Marshal.Copy(buf, 0, bits, buf.Length);

		WindowPoint winPos = default, srcPos = default;
		WindowSize size = new() { Width = width, Height = height };
		// Format 1 (AC_SRC_ALPHA) uses the per-pixel premultiplied alpha. Alpha 255 adds no
		// overall fade.
		BlendOptions blend = new() { Op = 0, Flags = 0, Alpha = 255, Format = 1 };
		// Keeps the window where it is. Placement happens afterwards in SetWindowPos.
		WindowInterop.GetWindowRect(Hwnd, out var winRect);
		winPos.X = winRect.Left; winPos.Y = winRect.Top;
		// Flag 2 is ULW_ALPHA.
		UpdateLayeredWindow(Hwnd, screenDc, ref winPos, ref size, dc, ref srcPos, 0, ref blend, 2);

		// The original objects are selected back first, because GDI will not delete an object
		// still selected into a DC.
		SelectObject(dc, oldBmp);
		DeleteObject(dib);
		SelectObject(dc, oldFont);
		DeleteObject(font);
		DeleteDC(dc);
		ReleaseDC(0, screenDc);
		// The key is recorded only after a completed draw.
		_lastKey = PillKey(label, colorHex, dpi);
		_lastSize = size;
		return size;
	}

	/// <summary>Signed distance from a point to a rounded rectangle.</summary>
	static double Rrect(double x, double y, double x0, double y0, double x1, double y1, double r)
	{
		// The point is clamped onto the rectangle shrunk by r. Math.Clamp throws when its min
		// exceeds its max, so x1 - x0 and y1 - y0 must be at least 2r.
		var qx = Math.Clamp(x, x0 + r, x1 - r);
		var qy = Math.Clamp(y, y0 + r, y1 - r);
		// Negative inside, 0 on the outline. For the box (5,5)-(61,23) with r 9: (33,14) gives -9,
		// and (2,14) gives 12 - 9 = 3.
		return Math.Sqrt((x - qx) * (x - qx) + (y - qy) * (y - qy)) - r;
	}
	/// <summary>The key of a drawn pill: its text, colour and scale.</summary>
	static string PillKey(string text, string color, double dpi) => $"{text}{StringTable.CachedString480()}{color}{StringTable.CachedString480()}{dpi}";

	/// <summary>Toggles click-through (WS_EX_TRANSPARENT) on the label.</summary>
	public bool ClickThrough {set
	{
		var ex = WindowInterop.GetWindowLongPtrW(Hwnd, -20).ToInt64();   // GWL_EXSTYLE
		// Read-modify-write keeps the layered, no-activate and tool-window bits.
		WindowInterop.SetWindowLongPtrW(Hwnd, -20, new(value ? ex | 0x00000020 /* WS_EX_TRANSPARENT */ : ex & ~0x00000020));
	}}

	/// <summary>Paints <paramref name="text"/> just right of <paramref name="rect"/>, centred vertically on it.</summary>
	public void ShowPillBeside(string text, string color, nint targetHwnd, WindowInterop.WindowRect rect)
	{
		if(_closed) return;
		var dpi = WindowInterop.GetDpiScale(targetHwnd);
		var pad = (int)Math.Round(5 * dpi);
		var fontEm = (int)Math.Round(18 * dpi);
		if(PillKey(text, color, dpi) != _lastKey || !_visible)
			DrawLayered(text, color, dpi, pad, fontEm);
		// 8 logical px right of the rectangle. Unlike ShowPill, there is no size or work-area
		// check.
		var x = rect.Right + (int)Math.Round(8 * dpi);
		var y = (rect.Top + rect.Bottom) / 2 - fontEm / 2;
		var owner = WindowInterop.GetWindow(targetHwnd, GW_HWNDPREV);
		while(owner != 0 && Live.ContainsKey(owner))
			owner = WindowInterop.GetWindow(owner, GW_HWNDPREV);
		WindowInterop.SetWindowPos(Hwnd, owner == 0 ? 0 : owner, x - pad, y - pad, 0, 0, SWP_SHOW_NOACTIVATE);
		_visible = true;
	}

	bool _visible;

	/// <summary>Hides the label if it is shown.</summary>
	public void Hide()
	{
		// Repeated calls, and calls after Close, do nothing.
		if(!_closed && _visible)
		{
			WindowInterop.ShowWindow(Hwnd, 0);
			// A cleared flag forces a redraw on the next show.
			_visible = false;
		}
	}

	bool _closed;
	/// <summary>The last drawn pill size (including the padding on every side), reused while the key is unchanged.</summary>
	WindowSize _lastSize;

	/// <summary>Destroys the window and stops this label reacting to clicks.</summary>
	public void Close()
	{
		if(_closed) return;
		_closed = true;
		// Removed before destruction, so the window procedure no longer maps this handle to a
		// label.
		Live.Remove(Hwnd);
		WindowInterop.DestroyWindow(Hwnd);
	}

	/// <summary>#rrggbb → bytes; a fallback yellow when the text isn't six hex digits.</summary>
	static (byte, byte, byte) Hex(string hex)
	{
		// TrimStart drops every leading '#'. For example "#3a7bd5" gives (0x3a, 0x7b, 0xd5).
		var v = hex.TrimStart('#');
		return v.Length == 6 && uint.TryParse(v, System.Globalization.NumberStyles.HexNumber, null, out var n)
			? ((byte)(n >> 16), (byte)(n >> 8), (byte)n)
			: ((byte)0xff, (byte)0xea, (byte)0x75);
	}

	/// <summary>POINT</summary>
	struct WindowPoint
	{
		public int X;
		public int Y;
	}

	/// <summary>BLENDFUNCTION</summary>
	struct BlendOptions
	{
		public byte Op;
		public byte Flags;
		public byte Alpha;
		public byte Format;
	}

	/// <summary>SIZE</summary>
	struct WindowSize
	{
		public int Width;
		public int Height;
	}

	/// <summary>BITMAPINFO with one colour entry.</summary>
	struct BitmapInfoHeader
	{
		public uint Size;
		public int Width;
		public int Height;
		public ushort Planes;
		public ushort Bits;
		public uint Compression;
		public uint ImageSize;
		public int XPels;
		public int YPels;
		public uint Used;
		public uint Important;
		public uint Colors;
	}
}
