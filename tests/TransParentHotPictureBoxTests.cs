/*
 * xUnit tests drive a TransParentHotPictureBox through its public properties. Through the MouseBox
 * subclass they also call its protected mouse handlers, with no window or real input. They then
 * check Region, Image, tooltip text and the CarveChanged count. Every test builds its own control
 * and bitmaps, so no state is shared between tests.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TransParentHotPictureBox.Tests
{
    public class TransParentHotPictureBoxTests
    {
        #region Helpers
        /// <summary>
        /// Calls the protected OnMouse handlers directly. Down and up use the left button, one
        /// click, position 0,0 and wheel delta 0.
        /// </summary>
        private class MouseBox : TransParentHotPictureBox
        {
            public void PointerEnter()
            {
                this.OnMouseEnter(EventArgs.Empty);
            }

            public void PointerLeave()
            {
                this.OnMouseLeave(EventArgs.Empty);
            }

            public void PointerDown()
            {
                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }

            public void PointerUp()
            {
                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
        }

        /// <summary>
        /// A solid 10x10 bitmap; the tests set single pixels on it where they need holes.
        /// </summary>
        private static Bitmap Filled(Color color)
        {
            Bitmap bmp = new Bitmap(10, 10);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
            }
            return bmp;
        }
        #endregion

        #region Features
        [Fact]
        public void ImageCarvesRegionByKeyColour()
        {
            Bitmap bmp = Filled(Color.Red);
            // The two white pixels become one-pixel holes once white is the key colour.
            bmp.SetPixel(3, 3, Color.White);
            bmp.SetPixel(8, 4, Color.White);
            TransParentHotPictureBox box = new TransParentHotPictureBox();
            // With no key colour set, nothing is carved, black included.
            box.Image = Filled(Color.Black);
            Assert.Null(box.Region);
            box.TransParentColor = Color.White;

            // The key colour is set before the image here, and the assertions expect the region to
            // be carved on assignment with no explicit refresh.
            box.Image = bmp;

            Assert.False(box.Region.IsVisible(3, 3));
            Assert.False(box.Region.IsVisible(8, 4));
            // The neighbours on either side of (3,3) stay visible, so the hole is exactly one
            // pixel wide.
            Assert.True(box.Region.IsVisible(2, 3));
            Assert.True(box.Region.IsVisible(4, 3));
            // The last pixel of a row that reaches the end, and a run made of the last pixel alone.
            Assert.True(box.Region.IsVisible(9, 0));
            Assert.True(box.Region.IsVisible(9, 4));

            // Changing the key colour re-carves: red is removed, so the white pixel at (3,3) is
            // now the visible part and red (0,0) is not.
            box.TransParentColor = Color.Red;

            Assert.True(box.Region.IsVisible(3, 3));
            Assert.False(box.Region.IsVisible(0, 0));
        }

        [Fact]
        public void MouseAndEnabledSwapPictures()
        {
            Bitmap rest = Filled(Color.Red);
            Bitmap hot = Filled(Color.Green);
            Bitmap down = Filled(Color.Blue);
            Bitmap disabled = Filled(Color.Gray);
            MouseBox box = new MouseBox();
            box.Image = rest;
            box.HotImage = hot;
            box.MouseDownImage = down;
            box.DisabledImage = disabled;

            box.PointerEnter();
            Assert.Same(hot, box.Image);
            box.PointerDown();
            Assert.Same(down, box.Image);
            // Releasing returns to the resting picture, not the hot one, even though no leave was
            // raised.
            box.PointerUp();
            Assert.Same(rest, box.Image);
            box.PointerEnter();
            box.PointerLeave();
            Assert.Same(rest, box.Image);

            box.Enabled = false;
            Assert.Same(disabled, box.Image);
            // While disabled, entering must not replace the disabled picture.
            box.PointerEnter();
            Assert.Same(disabled, box.Image);
            box.Enabled = true;
            Assert.Same(rest, box.Image);

            // A picture assigned later becomes the resting picture.
            Bitmap other = Filled(Color.Yellow);
            box.Image = other;
            box.PointerEnter();
            box.PointerLeave();
            Assert.Same(other, box.Image);
        }

        [Fact]
        public void ToolTipIsSetOnEnterAndClearedOnLeave()
        {
            MouseBox box = new MouseBox();
            // Reads the private m_tip field by reflection, so renaming or retyping that field
            // breaks this test.
            ToolTip tip = (ToolTip)typeof(TransParentHotPictureBox)
                .GetField("m_tip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.ToolTip = "Hello";
            // A leave before any enter yields empty text, so setting ToolTip alone does not attach
            // the text to the control.
            box.PointerLeave();
            Assert.Equal(string.Empty, tip.GetToolTip(box));

            box.PointerEnter();
            Assert.Equal("Hello", tip.GetToolTip(box));
            box.PointerLeave();
            Assert.Equal(string.Empty, tip.GetToolTip(box));
        }

        [Fact]
        public void CarveChangedIsRaisedOnlyWhenIsCarveChanges()
        {
            TransParentHotPictureBox box = new TransParentHotPictureBox();
            box.TransParentColor = Color.White;
            box.Image = Filled(Color.Red);
            int raised = 0;
            box.CarveChanged += (sender, e) => raised++;

            // No event is counted here, so IsCarve is already true at this point. The first false
            // then raises once and clears Region, and the repeated false raises nothing.
            box.IsCarve = true;
            Assert.Equal(0, raised);
            box.IsCarve = false;
            Assert.Null(box.Region);
            box.IsCarve = false;
            Assert.Equal(1, raised);
        }
        #endregion

        #region Fallbacks and tolerance
        [Fact]
        public void ToleranceIsPerChannelInclusiveAndIgnoresAlpha()
        {
            Bitmap bmp = new Bitmap(4, 1);
            // Key is (100,100,100). Red 105 differs by 5, within the inclusive tolerance, so it is
            // carved. Red 106 differs by 6 and stays.
            bmp.SetPixel(0, 0, Color.FromArgb(255, 105, 100, 100));
            bmp.SetPixel(1, 0, Color.FromArgb(255, 106, 100, 100));
            // Green differs by only 1, but only the red tolerance was raised, so this pixel stays.
            bmp.SetPixel(2, 0, Color.FromArgb(255, 100, 101, 100));
            // Same RGB as the key but alpha 128; it is carved, so alpha is not compared.
            bmp.SetPixel(3, 0, Color.FromArgb(128, 100, 100, 100));
            TransParentHotPictureBox box = new TransParentHotPictureBox();
            box.TransParentColor = Color.FromArgb(255, 100, 100, 100);
            box.Image = bmp;
            box.RColorDifference = 5;

            // The tolerance is changed after the image, and the test refreshes explicitly rather
            // than relying on the setter.
            box.RefreshRegion();

            Assert.False(box.Region.IsVisible(0, 0));
            Assert.True(box.Region.IsVisible(1, 0));
            Assert.True(box.Region.IsVisible(2, 0));
            Assert.False(box.Region.IsVisible(3, 0));
        }

        [Fact]
        public void RegionIsKeptWithoutImage()
        {
            TransParentHotPictureBox box = new TransParentHotPictureBox();
            Region region = new Region(new Rectangle(1, 1, 2, 2));
            box.Region = region;

            box.TransParentColor = Color.White;

            // With no image, a key colour change leaves the manually assigned region as the very
            // same instance.
            Assert.Same(region, box.Region);
        }

        [Fact]
        public void MissingPicturesFallBack()
        {
            Bitmap rest = Filled(Color.Red);
            Bitmap hot = Filled(Color.Green);
            Bitmap down = Filled(Color.Blue);
            MouseBox box = new MouseBox();
            box.Image = rest;

            box.PointerEnter();
            // With no HotImage, entering keeps the resting picture, and pressing does too.
            Assert.Same(rest, box.Image);
            box.PointerDown();
            Assert.Same(rest, box.Image);

            box.HotImage = hot;
            box.PointerDown();
            // With no MouseDownImage, pressing shows the hot picture once one exists.
            Assert.Same(hot, box.Image);
            box.Enabled = false;
            Assert.Same(rest, box.Image);
            box.Enabled = true;

            box.MouseDownImage = down;
            box.Enabled = false;
            // With no DisabledImage, disabling showed the resting picture earlier but shows the
            // pressed one once MouseDownImage is set.
            Assert.Same(down, box.Image);
        }
        #endregion
    }
}
