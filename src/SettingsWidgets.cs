/*
 * Three owner-drawn settings controls built on Widget: Stepper cycles through value/label pairs,
 * Toggle flips a boolean, and Slider maps a horizontal position or arrow keys to a clamped
 * integer. Every state change calls Invalidate, and OnPaint redraws from that state through the Ui
 * helpers, with sizes multiplied by Ui.Scale. The inherited hot and Focused flags only change
 * colours. Stepper raises Changed on user steps and Toggle raises CheckedChanged on any real
 * change; Slider raises no event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GoW2Launcher
{
    // ----- Stepper -------------------------------------------------------
    //
    // A settings row that walks an ordered list of choices, one click per
    // step.
    internal sealed class Stepper : Widget
    {
        /// <summary>
        /// Parallel lists: values[i] is what Value returns and labels[i] is what is drawn, so both
        /// must always grow together through Add.
        /// </summary>
        readonly List<string> values = new List<string>();
        readonly List<string> labels = new List<string>();
        /// <summary>
        /// Shared index into both lists. Reading Value or calling Step needs at least one pair,
        /// since Step divides by values.Count.
        /// </summary>
        int index;
        int hotSide;     // -1 left chevron, 1 right, 0 none

        public event EventHandler Changed;

        public Stepper(params string[] valueThenLabel)
        {
            // Arguments are read two at a time, so a trailing odd argument is ignored: five
            // strings give two stops.
            for (int i = 0; i + 1 < valueThenLabel.Length; i += 2)
                Add(valueThenLabel[i], valueThenLabel[i + 1]);
        }

        void Add(string value, string label)
        {
            values.Add(value);
            labels.Add(label);
        }

        public string Value
        {
            get { return values[index]; }
            set
            {
                // Matching ignores case, so "HIGH" selects a stored "high".
                int at = values.FindIndex(delegate(string v)
                {
                    return string.Equals(v, value, StringComparison.OrdinalIgnoreCase);
                });
                if (at < 0 && !string.IsNullOrEmpty(value))
                {
                    // A custom value becomes a stop of its own rather than
                    // being squeezed into a neighbour.
                    Add(value, value.Replace("x", " x ") + " (custom)");
                    at = values.Count - 1;
                }
                // A null or empty value with no match leaves at at -1, which clamps to the first
                // stop.
                index = Math.Max(0, at);
                Invalidate();
            }
        }

        void Step(int delta)
        {
            // Adding Count keeps the left side non-negative, so stepping back from 0 with three
            // stops gives (0 - 1 + 3) % 3 = 2 and wraps to the last.
            index = (index + delta + values.Count) % values.Count;
            Invalidate();
            // Only user steps raise Changed; assigning Value does not.
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        protected override bool IsInputKey(Keys key)
        {
            // Declaring the arrows as input keys makes them reach OnKeyDown instead of being used
            // for focus navigation.
            return key == Keys.Left || key == Keys.Right || base.IsInputKey(key);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left) Step(-1);
            else if (e.KeyCode == Keys.Right) Step(1);
            base.OnKeyDown(e);
        }

        protected override void Activate()
        {
            // Activation always moves forward and wraps from the last stop to the first.
            Step(1);
        }

        // Clicking the left or right half steps that way, so the two
        // chevrons are not the only targets.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Repaint only when the pointer crosses the midline, not on every move.
            int side = e.X < Width / 2 ? -1 : 1;
            if (side != hotSide) { hotSide = side; Invalidate(); }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hotSide = 0;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
                Step(e.X < Width / 2 ? -1 : 1);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // A positive wheel delta, scrolling up, steps back; scrolling down steps forward.
            Step(e.Delta > 0 ? -1 : 1);
            base.OnMouseWheel(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = Smooth(e);
            var area = ClientRectangle;
            Ui.Fill(g, Color.FromArgb(hot ? 30 : 16, 255, 255, 255), area);
            Ui.Frame(g, Color.FromArgb(Focused ? 140 : (hot ? 80 : 44), 255, 255, 255), area);

            float chev = 4 * Ui.Scale, inset = 14 * Ui.Scale;
            Ui.Chevron(g, (hot && hotSide < 0) ? Ui.Gold : Ui.Faint, inset, Height / 2f, chev, false);
            Ui.Chevron(g, (hot && hotSide > 0) ? Ui.Gold : Ui.Faint, Width - inset, Height / 2f, chev, true);

            // The label area is inset 26 scaled pixels on each side so centred text clears the
            // chevrons drawn 14 pixels in.
            var inner = Rectangle.Inflate(area, -Ui.S(26), 0);
            Ui.Write(g, labels[index], Ui.Body,
                Enabled ? Ui.Text : Ui.Faint, inner,
                TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter
                | TextFormatFlags.EndEllipsis);
        }
    }

    // ----- Toggle --------------------------------------------------------
    //
    // A switch: red when on.
    internal sealed class Toggle : Widget
    {
        bool on;

        public event EventHandler CheckedChanged;

        public Toggle(string text)
        {
            Text = text;
        }

        public bool Checked
        {
            get { return on; }
            set
            {
                // The early return means CheckedChanged fires only on a real change, whether from
                // a click or from code.
                if (on == value) return;
                on = value;
                Invalidate();
                if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = Smooth(e);
            float w = 38 * Ui.Scale, h = 20 * Ui.Scale;
            // Centre the switch on the row rather than letting a tall row
            // stretch it vertically.
            float top = (Height - h) / 2f;
            using (var track = new GraphicsPath())
            {
                // Two half-circle arcs of diameter h joined by CloseFigure form a pill; at Scale 1
                // it spans 38 by 20 pixels.
                track.AddArc(0.5f, top, h, h, 90, 180);
                track.AddArc(w - h - 0.5f, top, h, h, 270, 180);
                track.CloseFigure();
                using (var fill = new SolidBrush(on
                    ? (hot ? Ui.RedHot : Ui.Red)
                    : Color.FromArgb(hot ? 60 : 38, 255, 255, 255)))
                    g.FillPath(fill, track);
                using (var pen = new Pen(on ? Ui.Alpha(Focused ? 255 : 150, Ui.Gold)
                    : Color.FromArgb(Focused ? 150 : 70, 255, 255, 255)))
                    g.DrawPath(pen, track);
            }
            // The knob is 6 scaled pixels smaller than the track, leaving 3 on each side. At Scale
            // 1 when on, x = 21 and the 14-pixel knob ends at 35, 3 short of 38.
            float knob = h - 6 * Ui.Scale;
            float x = on ? w - h + 3 * Ui.Scale : 3 * Ui.Scale;
            using (var knobBrush = new SolidBrush(on ? Color.White : Color.FromArgb(200, 196, 188)))
                g.FillEllipse(knobBrush, x, top + 3 * Ui.Scale, knob, knob);

            // The caption starts 10 scaled pixels past the switch.
            if (Text.Length > 0)
                Ui.Write(g, Text, Ui.Body, Enabled ? Ui.Text : Ui.Faint,
                    new Rectangle((int)(w + 10 * Ui.Scale), 0, Width - (int)(w + 10 * Ui.Scale), Height),
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    // ----- Slider --------------------------------------------------------
    //
    // A slider: a track, a fill tracking the value, and a knob with the
    // figure beside it. Drag, or arrow through it from the keyboard.
    internal sealed class Slider : Widget
    {
        int value;
        bool dragging;

        /// <summary>
        /// Public fields: changing them does not re-clamp the current value until Value is next
        /// set.
        /// </summary>
        public int Minimum = 0;
        public int Maximum = 100;
        public delegate string Describe(int value);
        /// <summary>
        /// Turns the value into the figure drawn to the right of the track; when null, no figure is
        /// drawn.
        /// </summary>
        public Describe Label;

        public int Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(Minimum, Math.Min(Maximum, value));
                Invalidate();
            }
        }

        float TrackLeft { get { return 8 * Ui.Scale; } }
        /// <summary>
        /// The track stops 62 scaled pixels short of the right edge to leave room for the figure.
        /// </summary>
        float TrackRight { get { return Width - 62 * Ui.Scale; } }

        void SetFromX(int x)
        {
            // Math.Max keeps the divisor at least 1 on a very narrow control. With Width 270 at
            // Scale 1 the track is 8 to 208, so x = 108 gives t = 0.5 and, for 0 to 100, Value 50.
            float t = (x - TrackLeft) / Math.Max(1, TrackRight - TrackLeft);
            Value = Minimum + (int)Math.Round(Math.Max(0f, Math.Min(1f, t)) * (Maximum - Minimum));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // dragging keeps OnMouseMove updating the value until the button is released.
            if (e.Button == MouseButtons.Left) { dragging = true; SetFromX(e.X); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragging) SetFromX(e.X);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragging = false;
            base.OnMouseUp(e);
        }

        protected override bool IsInputKey(Keys key)
        {
            return key == Keys.Left || key == Keys.Right || base.IsInputKey(key);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Each arrow press moves by one, and the setter clamps it at either end.
            if (e.KeyCode == Keys.Left) Value -= 1;
            else if (e.KeyCode == Keys.Right) Value += 1;
            base.OnKeyDown(e);
        }

        protected override void Activate()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = Smooth(e);
            float mid = Height / 2f;
            float a = TrackLeft, b = TrackRight;
            // A zero-width range puts the knob at the left end instead of dividing by zero.
            float t = Maximum > Minimum ? (float)(value - Minimum) / (Maximum - Minimum) : 0;
            float kx = a + t * (b - a);
            // The track is never thinner than 2 pixels, even at small scales.
            float thick = Math.Max(2f, 3 * Ui.Scale);

            using (var track = new SolidBrush(Color.FromArgb(46, 255, 255, 255)))
                g.FillRectangle(track, a, mid - thick / 2, b - a, thick);
            using (var fill = new SolidBrush(hot || dragging ? Ui.RedHot : Ui.Red))
                g.FillRectangle(fill, a, mid - thick / 2, kx - a, thick);

            float kd = 13 * Ui.Scale;
            using (var knob = new SolidBrush(Color.White))
                g.FillEllipse(knob, kx - kd / 2, mid - kd / 2, kd, kd);
            using (var ring = new Pen(Focused || dragging ? Ui.Gold : Ui.Alpha(160, Ui.Red),
                Math.Max(1f, 1.5f * Ui.Scale)))
                g.DrawEllipse(ring, kx - kd / 2, mid - kd / 2, kd, kd);

            if (Label != null)
                Ui.Write(g, Label(value), Ui.Body, Ui.Text,
                    new Rectangle((int)(b + 12 * Ui.Scale), 0, Width - (int)(b + 12 * Ui.Scale), Height),
                    TextFormatFlags.VerticalCenter);
        }
    }
}
