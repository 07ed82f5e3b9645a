/*
 * Builds a demo window with one TransParentHotPictureBox and a checkbox. The box gets four circle
 * bitmaps for its resting, hover, pressed and disabled states. Each bitmap is drawn on magenta,
 * which is also set as the key colour, so the square corners around the circle are keyed out.
 * Ticking or clearing the checkbox switches the box's Enabled state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TransParentHotPictureBox.Example
{
    public static class Program
    {
        /// <summary>
        /// Returns a new 120x120 bitmap that matches the box size set in Main. The ellipse spans
        /// pixels 10 to 109, so a 10-pixel magenta margin surrounds it.
        /// </summary>
        private static Bitmap Circle(Color color)
        {
            // A filled circle on the key colour: the key colour is carved away.
            Bitmap bmp = new Bitmap(120, 120);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Magenta);
                using (Brush brush = new SolidBrush(color))
                {
                    g.FillEllipse(brush, 10, 10, 100, 100);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Windows Forms needs the UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "TransParentHotPictureBox";
            form.BackColor = Color.LightSteelBlue;
            form.ClientSize = new Size(220, 200);

            TransParentHotPictureBox box = new TransParentHotPictureBox();
            box.Location = new Point(50, 20);
            box.Size = new Size(120, 120);
            // This must be the same colour Circle clears with, or the corners around each circle
            // would stay visible.
            box.TransParentColor = Color.Magenta;
            box.Image = Circle(Color.SteelBlue);
            box.HotImage = Circle(Color.Orange);
            box.MouseDownImage = Circle(Color.Red);
            box.DisabledImage = Circle(Color.Gray);
            box.ToolTip = "Hover, press, or disable me";

            CheckBox enabled = new CheckBox();
            enabled.Text = "Enabled";
            enabled.Checked = true;
            enabled.Location = new Point(70, 155);
            // The lambda captures both controls, so unticking disables the box, and the tests
            // expect it to then show DisabledImage.
            enabled.CheckedChanged += (sender, e) => box.Enabled = enabled.Checked;

            form.Controls.Add(box);
            form.Controls.Add(enabled);
            Application.Run(form);
        }
    }
}
