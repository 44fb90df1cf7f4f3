using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GoW2Launcher
{
    // ----- Widget --------------------------------------------------------
    //
    // The base of the launcher's controls: painted by the subclass, over
    // the form's own background.
    internal abstract class Widget : Control
    {
        protected bool hot;     // the mouse is over it

        protected Widget()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable
                | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            TabStop = true;
        }

        void SetHot(bool value)
        {
            if (hot == value) return;
            hot = value;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            SetHot(true);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetHot(false);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A click focuses, so the arrow keys then work on what was clicked.
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space) Activate();
            base.OnKeyDown(e);
        }

        protected virtual void Activate()
        {
            OnClick(EventArgs.Empty);
        }

        protected Graphics Smooth(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            return e.Graphics;
        }
    }

    // ----- LauncherButton ------------------------------------------------
    //
    // A push button; its Click, from the mouse, Enter or Space, is the
    // launcher's action.
    internal sealed class LauncherButton : Widget
    {
        readonly ButtonKind kind;

        public LauncherButton(string text, ButtonKind kind)
        {
            Text = text;
            this.kind = kind;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = Smooth(e);
            var area = ClientRectangle;
            if (kind == ButtonKind.Secondary)
                Ui.Fill(g, Color.FromArgb(hot ? 30 : 10, 255, 255, 255), area);
            else
                Ui.Fill(g, hot ? Ui.RedHot : Ui.Red, area);
            // Play's gold frame sets it apart; focus shows as a brighter frame.
            Ui.Frame(g, kind == ButtonKind.Play ? Ui.Alpha(Focused ? 255 : 170, Ui.Gold)
                : Color.FromArgb(Focused ? 200 : (hot ? 110 : 60), 255, 255, 255), area);
            Ui.Write(g, Text, kind == ButtonKind.Play ? Ui.Title : Ui.Body, Ui.Text, area,
                TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }
    }
}
