/*
 * A PictureBox that clips its window Region to the pixels that differ from a key colour, and swaps
 * between a resting, hover, pressed and disabled picture. Every swap goes through the Image
 * setter. The setter rebuilds the Region with RefreshTransparentBmpRgn, which asks MatchColor
 * whether each pixel is close enough to the key on every channel. The setter also records the
 * resting picture in m_ThisImage, and the mouse and enabled-state handlers fall back to it.
 * Changing TransParentColor or IsCarve rebuilds the outline for the current picture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TransParentHotPictureBox
{
    /// <summary>
    /// The toolbox shows the PictureBox icon for this control, and the control is offered in the
    /// designer toolbox.
    /// </summary>
    [ToolboxBitmap(typeof(PictureBox))]
    [ToolboxItem(true)]
    public class TransParentHotPictureBox : PictureBox
    {
        #region Eevents
        /// <summary>
        /// Backing delegate for CarveChanged. The custom add and remove accessors are marked
        /// Synchronized, so on this instance method they lock the control object while handlers are
        /// combined or removed.
        /// </summary>
        private EventHandler carveChanged;

        public event EventHandler CarveChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Combine with a null list returns the new handler alone. Removing the last
                // handler sets the field back to null, which OnCarveChanged checks for.
                carveChanged = (EventHandler)Delegate.Combine(carveChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                carveChanged = (EventHandler)Delegate.Remove(carveChanged, value);
            }
        }
        #endregion
        /// <summary>
        /// Owns the ToolTip, so disposing the control also releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #region Protecteds
        protected Image m_DisabledImage = null;
        protected Image m_HotImage = null;
        protected Image m_MouseDownImage = null;
        /// <summary>
        /// The resting picture. Only the Image setter writes it, and the mouse and enabled handlers
        /// return to it.
        /// </summary>
        protected Image m_ThisImage = null;
        /// <summary>
        /// Defaults to Color.Empty, and RefreshTransparentBmpRgn returns null for an empty key, so
        /// nothing is carved until a key is set.
        /// </summary>
        protected Color m_TransParentColor;
        private ToolTip m_tip = null;
        private string m_ToolTip = string.Empty;
        protected bool m_IsCarve = true;
        /// <summary>
        /// Per-channel tolerances, applied inclusively. With 0 a channel must match exactly. With
        /// key R=255 and RColorDifference=10, red values from 245 to 255 count as transparent.
        /// </summary>
        protected byte m_RColorDifference = 0;
        protected byte m_GColorDifference = 0;
        protected byte m_BColorDifferencre = 0;
        private bool first = true;
        protected IDictionary<Image, Region> ImageRegion=new Dictionary<Image,Region>();
        #endregion
        #region 构造函数
        public TransParentHotPictureBox()
        {
            InitializeComponent();
            // Painting goes to an off-screen buffer first, which limits flicker from the repaint
            // after each picture swap.
            this.DoubleBuffered = true;
            // Registered with components so Dispose releases it.
            m_tip = new ToolTip(this.components);
        }

        /// <summary>
        /// Stays false until the first non-null picture is assigned. Until then, any picture
        /// becomes the resting one.
        /// </summary>
        private bool Initialized = false;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #region 属性
        public bool IsCarve
        {
            get
            {
                return m_IsCarve;
            }
            set
            {
                // The event is raised only when the value actually changes. The outline is rebuilt
                // at once, so turning carving off shows the whole control.
                if (m_IsCarve != value)
                {
                    m_IsCarve = value;
                    this.RefreshRegion();
                    this.OnCarveChanged(EventArgs.Empty);
                }
            }
        }

        public Color TransParentColor
        {
            get
            {
                return m_TransParentColor;
            }
            set
            {
                // The Region is rebuilt at once from the current picture, using the new key.
                if (m_TransParentColor != value)
                {
                    m_TransParentColor = value;
                    this.Region = this.RefreshTransparentBmpRgn((Bitmap)this.Image, m_TransParentColor);
                    first = true;
                    this.ImageRegion.Clear();
                }
            }
        }
        [Bindable(true), Localizable(true)]
        public virtual Image HotImage
        {
            get { return m_HotImage; }
            set { m_HotImage = value; }
        }

        [Bindable(true), Localizable(true)]
        public virtual Image MouseDownImage
        {
            get { return m_MouseDownImage; }
            set { m_MouseDownImage = value; }
        }

        [Bindable(true), Localizable(true)]
        public virtual Image DisabledImage
        {
            get
            {
                // If no disabled picture is set, the pressed picture stands in for it.
                // OnMouseEnter and UpdateDisplayImage both see this fallback.
                if (m_DisabledImage == null)
                {
                    return m_MouseDownImage;
                }
                return m_DisabledImage;
            }
            set { m_DisabledImage = value; }
        }

        [Bindable(true), Localizable(true)]
        public virtual new Image Image
        {
            get { return base.Image; }
            set
            {
                try
                {
                    base.Image = value;
                    // A null picture leaves the current Region in place.
                    if (value != null)
                    {
                         this.Region = this.RefreshTransparentBmpRgn((Bitmap)value, m_TransParentColor);
                         // The first non-null image, and any later one other than the hot,
                         // pressed and disabled pictures, becomes the resting picture in
                         // m_ThisImage. The hover, press and disabled swaps also go through this
                         // setter, but they must not replace it.
                         if (!Initialized || (value != m_HotImage && value != m_MouseDownImage
                             && value != m_DisabledImage))
                         {
                             m_ThisImage = base.Image;
                             Initialized = true;
                         }
                    }
                }
                finally
                {
                    // The finally block repaints even if building the Region throws.
                    this.Refresh();
                }
            }
        }

        public string ToolTip
        {
            get
            {
                return m_ToolTip;
            }
            set
            {
                // Any exception from SetToolTip is swallowed, but m_ToolTip keeps the new text and
                // is applied again on the next mouse enter.
                if (m_ToolTip != value)
                {
                    try
                    {
                        m_ToolTip = value;
                        m_tip.SetToolTip(this, m_ToolTip);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The tolerances are only read during the next Region build. Changing them does not
        /// re-carve the outline until RefreshRegion runs or a picture is assigned.
        /// </summary>
        public byte RColorDifference
        {
            get
            {
                return m_RColorDifference;
            }
            set
            {
                m_RColorDifference = value;
            }
        }

        public byte GColorDifference
        {
            get
            {
                return m_GColorDifference;
            }
            set
            {
                m_GColorDifference = value;
            }
        }

        public byte BColorDifferencre
        {
            get
            {
                return m_BColorDifferencre;
            }
            set
            {
                m_BColorDifferencre = value;
            }
        }
        #endregion
        #region 公有方法
        /// <summary>
        /// Recomputes the outline for the current picture. Call it after changing the colour
        /// tolerances.
        /// </summary>
        public void RefreshRegion()
        {
            this.Region = this.RefreshTransparentBmpRgn((Bitmap)this.Image, m_TransParentColor);
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// Alpha is ignored, so only R, G and B are compared. For example, with all tolerances at 2
        /// and key (0,255,0), the pixel (1,253,0) matches.
        /// </summary>
        private bool MatchColor(Color curColor, Color TransParentColor)
        {
            try
            {
                // The byte channels are promoted to int, so the difference may be negative before
                // Abs. The result falls between 0 and 255.
                int varR = Math.Abs(curColor.R - TransParentColor.R);
                int varG = Math.Abs(curColor.G - TransParentColor.G);
                int varB = Math.Abs(curColor.B - TransParentColor.B);
                return ((varR <= m_RColorDifference) && (varG <= m_GColorDifference) && (varB <= m_BColorDifferencre));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the control outline from one-pixel-high rectangles, one for each horizontal run
        /// of pixels that do not match the key colour. For example, if pixels 2 to 5 of row 7
        /// differ from the key and pixel 6 matches, the rectangle is X=2, Y=7, width 4. If the
        /// picture is null, or reading it throws, the current Region is returned unchanged. With
        /// IsCarve off or no key colour set, null is returned, so nothing is carved.
        /// </summary>
        private Region RefreshTransparentBmpRgn(Bitmap Picture, Color TransparentColor)
        {
            try
            {
                // A null Region makes the whole client rectangle visible.
                if (!m_IsCarve || TransparentColor.IsEmpty)
                {
                    return null;
                }
                if (Picture != null)
                {
                    int Width = Picture.Width;
                    int Height = Picture.Height;
                    // A new Region covers an infinite area. MakeEmpty must run before the unions,
                    // or the result would be the whole plane.
                    Region tempRgn = new Region();
                    tempRgn.MakeEmpty();
                    bool match;
                    Color color;
                    // X and Y keep the start of the open run across loop iterations, and Height
                    // stays 1 for every union.
                    Rectangle tmpRect = new Rectangle();
                    tmpRect.Height = 1;
                    int i, j;
                    for (j = 0; j < Height; j++)
                    {
                        // Each row starts in the matched state, so a differing pixel at column 0
                        // opens a run.
                        match = true;
                        for (i = 0; i <= Width; i++)
                        {
                            // GetPixel is called once for every pixel, so the cost grows with
                            // width times height. This scan runs again on every Image assignment,
                            // including the hover and press swaps.
                            // One step past the row's end stands in for the key colour, so a run
                            // that reaches the end closes there with its last pixel.
                            color = (i < Width) ? Picture.GetPixel(i, j) : TransparentColor;

                            bool curMatch = MatchColor(color, TransparentColor);
                            // A run closes at the first matching pixel.
                            if (curMatch)
                            {
                                if (!match)
                                {
                                    tmpRect.Width = i - tmpRect.X;
                                    tempRgn.Union(tmpRect);
                                }
                            }
                            else
                            {
                                if (match)
                                {
                                    // Opening a run records only its start. The width is set when
                                    // the run closes.
                                    tmpRect.X = i;
                                    tmpRect.Y = j;
                                }
                            }
                            match = curMatch;
                        }
                    }
                    return tempRgn;
                }
                else
                {
                    // With no picture, the existing Region is returned, so the last outline
                    // persists.
                    return this.Region;
                }
            }
            catch
            {
                return this.Region;
            }
        }
        #endregion
        #region 重写的方法
        /// <summary>
        /// While enabled, the hot picture is shown if the control holds mouse capture, and the
        /// resting picture is shown otherwise. While disabled, the disabled picture (or its
        /// pressed-picture fallback) is shown.
        /// </summary>
        private void UpdateDisplayImage()
        {
            if (this.Enabled)
            {
                this.Image = this.Capture ? m_HotImage : m_ThisImage;
            }
            else
            {
                // With neither a disabled nor a pressed picture, the resting picture stays.
                this.Image = this.DisabledImage ?? m_ThisImage;
            }
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            try
            {
                // Compared by reference, so while the disabled picture is shown, hovering does not
                // replace it. If no disabled picture is set, DisabledImage returns the pressed
                // picture, so a pressed picture that is still showing also blocks the hover swap.
                if (!object.ReferenceEquals(this.Image, this.DisabledImage))
                {
                    this.Image = this.HotImage ?? m_ThisImage;
                }
                // The tip is set again on each enter, because OnMouseLeave clears it.
                m_tip.SetToolTip(this, m_ToolTip);
            }
            finally
            {
                base.OnMouseEnter(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                this.UpdateDisplayImage();
                // Clearing the tip stops it from showing after the pointer has left.
                this.m_tip.SetToolTip(this, string.Empty);
            }
            finally
            {
                base.OnMouseLeave(e);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);
            }
            catch
            {
            }
        }
        
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The pressed picture is preferred, then the hot one, then the resting one, so a
            // control with only a resting picture keeps it.
            this.Image = this.m_MouseDownImage ?? this.m_HotImage ?? m_ThisImage;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The hot picture is shown if capture is still held, and the resting one otherwise. A
            // null hot picture also falls back to the resting one.
            this.Image = ((this.Capture) ? this.m_HotImage : this.m_ThisImage) ?? this.m_ThisImage;
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The picture is updated before the event is raised, so handlers see the picture that
            // matches the new state.
            this.UpdateDisplayImage();
            base.OnEnabledChanged(e);
        }

        protected virtual void OnCarveChanged(EventArgs e)
        {
            // The handler list is copied to a local first, so a handler removed between the null
            // check and the call cannot cause a call on null.
            EventHandler eh = carveChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }
        #endregion
    }
}
