using System;
using System.Drawing;
using System.Windows.Forms;

namespace GoW2Launcher {
// Scale, palette, fonts and drawing helpers shared by the launcher's hand-painted controls.
internal static class Ui {
    public static float Scale = 1f;
    public static Size Window;      // the launcher's client size, the design size times Scale
    public static Font Body, Title;
    public static readonly Color Back = Color.FromArgb(18, 14, 12);
    public static readonly Color Red = Color.FromArgb(150, 22, 18);
    public static readonly Color RedHot = Color.FromArgb(196, 34, 26);
    public static readonly Color Gold = Color.FromArgb(214, 172, 88);
    public static readonly Color Text = Color.FromArgb(238, 230, 216);
    public static readonly Color Faint = Color.FromArgb(128, 120, 110);

    public static void Setup(float designWidth, float designHeight) {
        float dpi;
        using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) dpi = g.DpiX;
        Rectangle work = Screen.PrimaryScreen.WorkingArea;
        // A high DPI on a small screen would push the window past its edges.
        Scale = Math.Min(dpi / 96f, Math.Min(work.Width / designWidth, work.Height / designHeight));
        Window = new Size((int)Math.Round(designWidth * Scale), (int)Math.Round(designHeight * Scale));
        Body = new Font(FontFamily.GenericSansSerif, 15 * Scale, GraphicsUnit.Pixel);
        Title = new Font(FontFamily.GenericSansSerif, 40 * Scale, FontStyle.Bold, GraphicsUnit.Pixel);
    }

    public static int S(int units) {
        return (int)Math.Round(units * Scale);
    }

    public static Color Alpha(int alpha, Color color) {
        return Color.FromArgb(alpha, color);
    }

    public static void Fill(Graphics g, Color color, Rectangle area) {
        using (var brush = new SolidBrush(color)) g.FillRectangle(brush, area);
    }

    public static void Frame(Graphics g, Color color, Rectangle area) {
        // DrawRectangle covers one pixel more than its size, so shrink to stay inside.
        using (var pen = new Pen(color)) g.DrawRectangle(pen, area.X, area.Y, area.Width - 1, area.Height - 1);
    }

    public static void Chevron(Graphics g, Color color, float x, float y, float size, bool right) {
        float d = right ? -size / 2 : size / 2;
        using (var pen = new Pen(color, Math.Max(1f, 1.5f * Scale)))
            g.DrawLines(pen, new PointF[] { new PointF(x + d, y - size), new PointF(x - d, y), new PointF(x + d, y + size) });
    }

    public static void Write(Graphics g, string text, Font font, Color color, Rectangle area, TextFormatFlags flags) {
        TextRenderer.DrawText(g, text, font, area, color, flags);
    }
}
} // namespace GoW2Launcher
