/*
 * Runs a brightness, contrast and gamma dialog that edits a caller-supplied filtersettings struct
 * through a pointer and shows a live preview. The constructor seeds the scroll bars and check
 * boxes from the struct and creates a preview bitmap the size of the picture box. It also picks a
 * destination rectangle that either centres a small image or fills the box with a pannable window
 * onto a larger one. Scroll and check-box changes write back to the struct and call
 * RefreshPreview, which locks the bitmap, stores its stride and scan pointer in the struct, and
 * runs FilterCore or ClipImage over SourceRect. Dragging refreshes with ClipImage, and releasing
 * the button reapplies FilterCore. FilterCancelled stays true unless Apply closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace FilterTemplate
{
    public class SettingsForm : Form
    {
        /// <summary>
        /// Starts true in the constructor; only ButtonApply_Click clears it, so closing by any
        /// other route counts as a cancel.
        /// </summary>
        public bool FilterCancelled;
        public Rectangle DestinationRect;
        /// <summary>
        /// Set to 1 while the constructor seeds controls, so that CheckedChanged and Scroll events
        /// fired by those assignments skip Scroll_Change and do not write to the struct or refresh
        /// early.
        /// </summary>
        public int init;
        public int LastX;
        public int LastY;
        public bool MouseButtonDown;
        public PixelFormat pFormat;
        public Bitmap PreviewBitmap;
        /// <summary>
        /// The form reads its starting values from this struct and writes every change back to it,
        /// so the pointer must stay valid for the form's lifetime.
        /// </summary>
        public unsafe filtersettings* FilterSetting;
        public int SHeight;
        /// <summary>
        /// X and Y are the pan offset into the full image; Width and Height always equal
        /// DestinationRect's size.
        /// </summary>
        public Rectangle SourceRect;
        public int SWidth;
        private Button ButtonApply;
        private Button ButtonCancel;
        private CheckBox CheckBoxBrightnessB;
        private CheckBox CheckBoxBrightnessG;
        private CheckBox CheckBoxBrightnessR;
        private CheckBox CheckBoxContrastB;
        private CheckBox CheckBoxContrastG;
        private CheckBox CheckBoxContrastR;
        private CheckBox CheckBoxGammaB;
        private CheckBox CheckBoxGammaG;
        private CheckBox CheckBoxGammaR;
        private System.ComponentModel.IContainer components = null;
        private HScrollBar BrightnessScrollBar;
        private Label BrightnessLabel;
        private Label ContrastLabel;
        private HScrollBar ContrastScrollBar;
        private Label GammaLabel;
        private Label label1;
        private Label label2;
        private Label label3;
        private HScrollBar GammaScrollBar;
        private Label label4;
        private PictureBox Preview;

        public unsafe SettingsForm(int width, int height, filtersettings* fs)
        {
            init = 1;

            InitializeComponent();

            FilterSetting = fs;

            // The designer sets Minimum equal to Maximum, so negating it gives a symmetric range:
            // brightness -255..255, contrast -127..127, and gamma -100..100 from the HScrollBar
            // default Maximum of 100. Minimum must be set before Value, or an out-of-range Value
            // throws.
            BrightnessScrollBar.Minimum = -BrightnessScrollBar.Maximum;
            BrightnessScrollBar.Value = FilterSetting->brightness;

            ContrastScrollBar.Minimum = -ContrastScrollBar.Maximum;
            ContrastScrollBar.Value = FilterSetting->contrast;

            GammaScrollBar.Minimum = -GammaScrollBar.Maximum;
            GammaScrollBar.Value = FilterSetting->gamma;


            SWidth = width;
            SHeight = height;

            FilterCancelled = true;

            // For format 1 the preview is 8-bit indexed with a grey ramp palette. The form is
            // narrowed to 475 pixels, which hides the RGB check boxes placed at x = 475 and
            // beyond.
            if (FilterSetting->imageformat == 1)
            {
                pFormat = PixelFormat.Format8bppIndexed;
                PreviewBitmap = new Bitmap(Preview.ClientSize.Width, Preview.ClientSize.Height, PixelFormat.Format8bppIndexed);
                ColorPalette palette = PreviewBitmap.Palette;
                for (int n = 0; n <= 255; n++)
                {
                    palette.Entries[n] = Color.FromArgb(n, n, n);
                }
                PreviewBitmap.Palette = palette;
                Width = 475;
            }
            else
            {
                pFormat = PixelFormat.Format24bppRgb;
                PreviewBitmap = new Bitmap(Preview.ClientSize.Width, Preview.ClientSize.Height, PixelFormat.Format24bppRgb);
            }


            // With a client width of 150, an image 100 wide gives X = 25 and Width = 100 (centred,
            // no panning). An image 400 wide gives X = 0 and Width = 150, and that axis can then
            // be panned.
            if (width < Preview.ClientSize.Width)
            {
                DestinationRect.X = (Preview.ClientSize.Width - width) / 2;
            }
            else
            {
                DestinationRect.X = 0;
            }

            if (height < Preview.ClientSize.Height)
            {
                DestinationRect.Y = (Preview.ClientSize.Height - height) / 2;
            }
            else
            {
                DestinationRect.Y = 0;
            }
            // A non-zero offset here marks an axis where the image is smaller than the box and is
            // drawn at its own size.
            if (DestinationRect.X != 0)
            {
                DestinationRect.Width = width;
            }
            else
            {
                DestinationRect.Width = Preview.ClientSize.Width;
            }

            if (DestinationRect.Y != 0)
            {
                DestinationRect.Height = height;
            }
            else
            {
                DestinationRect.Height = Preview.ClientSize.Height;
            }

            SourceRect = new Rectangle(0, 0, DestinationRect.Width, DestinationRect.Height);
            MouseButtonDown = false;

            // Bits 8 to 6 are brightness R, G, B, bits 5 to 3 contrast, and bits 2 to 0 gamma, the
            // same layout Scroll_Change packs. For example, 0x1C0 checks only the three brightness
            // boxes.
            int channel = FilterSetting->colorchannel;
            CheckBoxBrightnessR.Checked = ((channel >> 8) & 1) != 0;
            CheckBoxBrightnessG.Checked = ((channel >> 7) & 1) != 0;
            CheckBoxBrightnessB.Checked = ((channel >> 6) & 1) != 0;
            CheckBoxContrastR.Checked = ((channel >> 5) & 1) != 0;
            CheckBoxContrastG.Checked = ((channel >> 4) & 1) != 0;
            CheckBoxContrastB.Checked = ((channel >> 3) & 1) != 0;
            CheckBoxGammaR.Checked = ((channel >> 2) & 1) != 0;
            CheckBoxGammaG.Checked = ((channel >> 1) & 1) != 0;
            CheckBoxGammaB.Checked = ((channel >> 0) & 1) != 0;

            init = 0;
            // With init cleared, this single call writes all control values to the struct and
            // draws the first filtered preview.
            Scroll_Change(null, null);

        }
        /// <summary>
        /// The form owns PreviewBitmap, so it is released here along with the designer components.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            if (PreviewBitmap != null)
            {
                PreviewBitmap.Dispose();
            }
        }
        /// <summary>
        /// Managed resources are freed only when disposing; the finally block makes sure the base
        /// class is disposed even if freeing them throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            Preview = new PictureBox();
            ButtonApply = new Button();
            ButtonCancel = new Button();
            BrightnessScrollBar = new HScrollBar();
            ContrastScrollBar = new HScrollBar();
            GammaScrollBar = new HScrollBar();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            BrightnessLabel = new Label();
            ContrastLabel = new Label();
            GammaLabel = new Label();
            CheckBoxBrightnessR = new CheckBox();
            CheckBoxBrightnessG = new CheckBox();
            CheckBoxBrightnessB = new CheckBox();
            CheckBoxContrastR = new CheckBox();
            CheckBoxContrastG = new CheckBox();
            CheckBoxContrastB = new CheckBox();
            CheckBoxGammaR = new CheckBox();
            CheckBoxGammaG = new CheckBox();
            CheckBoxGammaB = new CheckBox();
            label4 = new Label();
            ((System.ComponentModel.ISupportInitialize)Preview).BeginInit();
            SuspendLayout();
            // 
            // Preview
            // 
            Preview.BorderStyle = BorderStyle.Fixed3D;
            Preview.Cursor = Cursors.NoMove2D;
            Preview.Location = new Point(12, 12);
            Preview.Name = "Preview";
            Preview.Size = new Size(154, 154);
            Preview.TabIndex = 0;
            Preview.TabStop = false;
            Preview.MouseMove += Preview_MouseMove;
            Preview.MouseDown += Preview_MouseDown;
            Preview.Paint += Preview_OnPaint;
            Preview.MouseUp += Preview_MouseUp;
            // 
            // ButtonApply
            // 
            ButtonApply.Location = new Point(183, 143);
            ButtonApply.Name = "ButtonApply";
            ButtonApply.Size = new Size(75, 23);
            ButtonApply.TabIndex = 2;
            ButtonApply.Text = "Apply";
            ButtonApply.UseVisualStyleBackColor = true;
            ButtonApply.Click += ButtonApply_Click;
            // 
            // ButtonCancel
            // 
            ButtonCancel.Location = new Point(264, 143);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 23);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            ButtonCancel.Click += ButtonCancel_Click;
            // 
            // BrightnessScrollBar
            // 
            BrightnessScrollBar.LargeChange = 1;
            BrightnessScrollBar.Location = new Point(183, 26);
            BrightnessScrollBar.Maximum = 255;
            BrightnessScrollBar.Minimum = 255;
            BrightnessScrollBar.Name = "BrightnessScrollBar";
            BrightnessScrollBar.Size = new Size(250, 17);
            BrightnessScrollBar.TabIndex = 7;
            BrightnessScrollBar.Value = 255;
            BrightnessScrollBar.Scroll += Scroll_Change;
            // 
            // ContrastScrollBar
            // 
            ContrastScrollBar.LargeChange = 1;
            ContrastScrollBar.Location = new Point(183, 67);
            ContrastScrollBar.Maximum = 127;
            ContrastScrollBar.Minimum = 127;
            ContrastScrollBar.Name = "ContrastScrollBar";
            ContrastScrollBar.Size = new Size(250, 17);
            ContrastScrollBar.TabIndex = 8;
            ContrastScrollBar.Value = 127;
            ContrastScrollBar.Scroll += Scroll_Change;
            // 
            // GammaScrollBar
            // 
            GammaScrollBar.LargeChange = 1;
            GammaScrollBar.Location = new Point(183, 107);
            GammaScrollBar.Minimum = 100;
            GammaScrollBar.Name = "GammaScrollBar";
            GammaScrollBar.Size = new Size(250, 17);
            GammaScrollBar.TabIndex = 9;
            GammaScrollBar.Value = 100;
            GammaScrollBar.Scroll += Scroll_Change;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.ForeColor = Color.White;
            label1.Location = new Point(180, 12);
            label1.Name = "label1";
            label1.Size = new Size(56, 13);
            label1.TabIndex = 10;
            label1.Text = "Brightness";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.ForeColor = Color.White;
            label2.Location = new Point(180, 52);
            label2.Name = "label2";
            label2.Size = new Size(46, 13);
            label2.TabIndex = 11;
            label2.Text = "Contrast";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.ForeColor = Color.White;
            label3.Location = new Point(180, 92);
            label3.Name = "label3";
            label3.Size = new Size(43, 13);
            label3.TabIndex = 12;
            label3.Text = "Gamma";
            // 
            // BrightnessLabel
            // 
            BrightnessLabel.AutoSize = true;
            BrightnessLabel.ForeColor = Color.White;
            BrightnessLabel.Location = new Point(436, 30);
            BrightnessLabel.Name = "BrightnessLabel";
            BrightnessLabel.Size = new Size(21, 13);
            BrightnessLabel.TabIndex = 13;
            BrightnessLabel.Text = "0%";
            // 
            // ContrastLabel
            // 
            ContrastLabel.AutoSize = true;
            ContrastLabel.ForeColor = Color.White;
            ContrastLabel.Location = new Point(436, 71);
            ContrastLabel.Name = "ContrastLabel";
            ContrastLabel.Size = new Size(21, 13);
            ContrastLabel.TabIndex = 14;
            ContrastLabel.Text = "0%";
            // 
            // GammaLabel
            // 
            GammaLabel.AutoSize = true;
            GammaLabel.ForeColor = Color.White;
            GammaLabel.Location = new Point(436, 111);
            GammaLabel.Name = "GammaLabel";
            GammaLabel.Size = new Size(21, 13);
            GammaLabel.TabIndex = 15;
            GammaLabel.Text = "0%";
            // 
            // CheckBoxBrightnessR
            // 
            CheckBoxBrightnessR.BackColor = Color.Red;
            CheckBoxBrightnessR.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxBrightnessR.Checked = true;
            CheckBoxBrightnessR.CheckState = CheckState.Checked;
            CheckBoxBrightnessR.FlatStyle = FlatStyle.Flat;
            CheckBoxBrightnessR.Location = new Point(475, 26);
            CheckBoxBrightnessR.Name = "CheckBoxBrightnessR";
            CheckBoxBrightnessR.Size = new Size(17, 17);
            CheckBoxBrightnessR.TabIndex = 16;
            CheckBoxBrightnessR.UseVisualStyleBackColor = false;
            CheckBoxBrightnessR.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxBrightnessG
            // 
            CheckBoxBrightnessG.BackColor = Color.Lime;
            CheckBoxBrightnessG.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxBrightnessG.Checked = true;
            CheckBoxBrightnessG.CheckState = CheckState.Checked;
            CheckBoxBrightnessG.FlatStyle = FlatStyle.Flat;
            CheckBoxBrightnessG.Location = new Point(496, 26);
            CheckBoxBrightnessG.Name = "CheckBoxBrightnessG";
            CheckBoxBrightnessG.Size = new Size(17, 17);
            CheckBoxBrightnessG.TabIndex = 17;
            CheckBoxBrightnessG.UseVisualStyleBackColor = false;
            CheckBoxBrightnessG.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxBrightnessB
            // 
            CheckBoxBrightnessB.BackColor = Color.Blue;
            CheckBoxBrightnessB.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxBrightnessB.Checked = true;
            CheckBoxBrightnessB.CheckState = CheckState.Checked;
            CheckBoxBrightnessB.FlatStyle = FlatStyle.Flat;
            CheckBoxBrightnessB.Location = new Point(517, 26);
            CheckBoxBrightnessB.Name = "CheckBoxBrightnessB";
            CheckBoxBrightnessB.Size = new Size(17, 17);
            CheckBoxBrightnessB.TabIndex = 18;
            CheckBoxBrightnessB.UseVisualStyleBackColor = false;
            CheckBoxBrightnessB.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxContrastR
            // 
            CheckBoxContrastR.BackColor = Color.Red;
            CheckBoxContrastR.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxContrastR.Checked = true;
            CheckBoxContrastR.CheckState = CheckState.Checked;
            CheckBoxContrastR.FlatStyle = FlatStyle.Flat;
            CheckBoxContrastR.Location = new Point(475, 67);
            CheckBoxContrastR.Name = "CheckBoxContrastR";
            CheckBoxContrastR.Size = new Size(17, 17);
            CheckBoxContrastR.TabIndex = 19;
            CheckBoxContrastR.UseVisualStyleBackColor = false;
            CheckBoxContrastR.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxContrastG
            // 
            CheckBoxContrastG.BackColor = Color.Lime;
            CheckBoxContrastG.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxContrastG.Checked = true;
            CheckBoxContrastG.CheckState = CheckState.Checked;
            CheckBoxContrastG.FlatStyle = FlatStyle.Flat;
            CheckBoxContrastG.Location = new Point(496, 67);
            CheckBoxContrastG.Name = "CheckBoxContrastG";
            CheckBoxContrastG.Size = new Size(17, 17);
            CheckBoxContrastG.TabIndex = 20;
            CheckBoxContrastG.UseVisualStyleBackColor = false;
            CheckBoxContrastG.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxContrastB
            // 
            CheckBoxContrastB.BackColor = Color.Blue;
            CheckBoxContrastB.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxContrastB.Checked = true;
            CheckBoxContrastB.CheckState = CheckState.Checked;
            CheckBoxContrastB.FlatStyle = FlatStyle.Flat;
            CheckBoxContrastB.Location = new Point(517, 67);
            CheckBoxContrastB.Name = "CheckBoxContrastB";
            CheckBoxContrastB.Size = new Size(17, 17);
            CheckBoxContrastB.TabIndex = 21;
            CheckBoxContrastB.UseVisualStyleBackColor = false;
            CheckBoxContrastB.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxGammaR
            // 
            CheckBoxGammaR.BackColor = Color.Red;
            CheckBoxGammaR.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxGammaR.Checked = true;
            CheckBoxGammaR.CheckState = CheckState.Checked;
            CheckBoxGammaR.FlatStyle = FlatStyle.Flat;
            CheckBoxGammaR.Location = new Point(475, 107);
            CheckBoxGammaR.Name = "CheckBoxGammaR";
            CheckBoxGammaR.Size = new Size(17, 17);
            CheckBoxGammaR.TabIndex = 22;
            CheckBoxGammaR.UseVisualStyleBackColor = false;
            CheckBoxGammaR.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxGammaG
            // 
            CheckBoxGammaG.BackColor = Color.Lime;
            CheckBoxGammaG.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxGammaG.Checked = true;
            CheckBoxGammaG.CheckState = CheckState.Checked;
            CheckBoxGammaG.FlatStyle = FlatStyle.Flat;
            CheckBoxGammaG.Location = new Point(496, 107);
            CheckBoxGammaG.Name = "CheckBoxGammaG";
            CheckBoxGammaG.Size = new Size(17, 17);
            CheckBoxGammaG.TabIndex = 23;
            CheckBoxGammaG.UseVisualStyleBackColor = false;
            CheckBoxGammaG.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // CheckBoxGammaB
            // 
            CheckBoxGammaB.BackColor = Color.Blue;
            CheckBoxGammaB.CheckAlign = ContentAlignment.MiddleCenter;
            CheckBoxGammaB.Checked = true;
            CheckBoxGammaB.CheckState = CheckState.Checked;
            CheckBoxGammaB.FlatStyle = FlatStyle.Flat;
            CheckBoxGammaB.Location = new Point(517, 107);
            CheckBoxGammaB.Name = "CheckBoxGammaB";
            CheckBoxGammaB.Size = new Size(17, 17);
            CheckBoxGammaB.TabIndex = 24;
            CheckBoxGammaB.UseVisualStyleBackColor = false;
            CheckBoxGammaB.CheckedChanged += CheckBoxBCG_CheckedChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.ForeColor = Color.White;
            label4.Location = new Point(472, 10);
            label4.Name = "label4";
            label4.Size = new Size(60, 13);
            label4.TabIndex = 25;
            label4.Text = " R     G    B";
            // 
            // SettingsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.SteelBlue;
            ClientSize = new Size(554, 178);
            Controls.Add(label4);
            Controls.Add(CheckBoxGammaB);
            Controls.Add(CheckBoxGammaG);
            Controls.Add(CheckBoxGammaR);
            Controls.Add(CheckBoxContrastB);
            Controls.Add(CheckBoxContrastG);
            Controls.Add(CheckBoxContrastR);
            Controls.Add(CheckBoxBrightnessB);
            Controls.Add(CheckBoxBrightnessG);
            Controls.Add(CheckBoxBrightnessR);
            Controls.Add(GammaLabel);
            Controls.Add(ContrastLabel);
            Controls.Add(BrightnessLabel);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(GammaScrollBar);
            Controls.Add(ContrastScrollBar);
            Controls.Add(BrightnessScrollBar);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonApply);
            Controls.Add(Preview);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SettingsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Brightness/Contrast/Gamma Adjust";
            ((System.ComponentModel.ISupportInitialize)Preview).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The stride and scan pointer are valid only while the bitmap is locked, so FilterCore or
        /// ClipImage must run between LockBits and UnlockBits. Refresh then repaints the form,
        /// which leads to Preview_OnPaint.
        /// </summary>
        public unsafe void RefreshPreview(bool applyfilter)
        {
            BitmapData PreviewLockBitmap = PreviewBitmap.LockBits(new Rectangle(0, 0, PreviewBitmap.Width, PreviewBitmap.Height), ImageLockMode.ReadWrite, pFormat);

            // This sets all the required parameters for the filter
            // Stride, scan pointer addresses, byte depth

            FilterSetting->stride = PreviewLockBitmap.Stride;
            FilterSetting->scan0 = PreviewLockBitmap.Scan0;

            if (applyfilter)
            {
                Module1.FilterCore(FilterSetting, SourceRect.X, SourceRect.Y, SourceRect.Width, SourceRect.Height, null);
            }
            else
            {
                FilterSpace.ImageFilterBase.ClipImage(FilterSetting, SourceRect.X, SourceRect.Y, SourceRect.Width, SourceRect.Height);
            }


            PreviewBitmap.UnlockBits(PreviewLockBitmap);
            Refresh();


        }
        private void ButtonApply_Click(object sender, EventArgs e)
        {
            FilterCancelled = false;
            Close();

        }
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// A left press starts a drag and switches the preview to ClipImage, which keeps panning
        /// responsive.
        /// </summary>
        private void Preview_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                MouseButtonDown = true;
                LastX = e.X;
                LastY = e.Y;
                RefreshPreview(false);
            }
        }
        /// <summary>
        /// The offset moves opposite to the mouse so the image follows the cursor, and it is
        /// clamped to 0..(image size - window size). With SWidth 400 and window 150, maxwidth is
        /// 250, so X = 240 dragged 20 pixels left becomes 260 and is clamped to 250. An axis is
        /// panned only when the image fills the box on that axis.
        /// </summary>
        private void Preview_MouseMove(object sender, MouseEventArgs e)
        {

            if (MouseButtonDown)
            {
                int maxwidth = SWidth - DestinationRect.Width;
                int maxheight = SHeight - DestinationRect.Height;
                if (DestinationRect.X == 0)
                {
                    SourceRect.X = SourceRect.X - e.X + LastX;
                    if (SourceRect.X < 0)
                    {
                        SourceRect.X = 0;
                    }
                    if (SourceRect.X >= maxwidth)
                    {
                        SourceRect.X = maxwidth;
                    }
                }
                if (DestinationRect.Y == 0)
                {
                    SourceRect.Y = SourceRect.Y - e.Y + LastY;
                    if (SourceRect.Y < 0)
                    {
                        SourceRect.Y = 0;
                    }

                    if (SourceRect.Y >= maxheight)
                    {
                        SourceRect.Y = maxheight;
                    }
                }

                RefreshPreview(false);
                // The last position is updated after each step, so the next move adds only the new
                // delta.
                LastX = e.X;
                LastY = e.Y;
            }

        }
        /// <summary>
        /// FilterCore runs whenever no left drag is active after a release, including the release
        /// of another button when no drag was in progress.
        /// </summary>
        private void Preview_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                MouseButtonDown = false;
            }

            if (!MouseButtonDown)
            {
                RefreshPreview(true);
            }
        }
        private void Preview_OnPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The filter output always starts at the bitmap origin, so only the top-left
            // window-sized region is copied to DestinationRect.
            Rectangle sourceclipRect = new Rectangle(0, 0, DestinationRect.Width, DestinationRect.Height);

            g.DrawImage(PreviewBitmap, DestinationRect, sourceclipRect, GraphicsUnit.Pixel);
        }
        /// <summary>
        /// The labels use integer division. Brightness 128 shows 128*100/255 = 50%, contrast -64
        /// shows -6400/127 = -50% (truncated toward zero), and gamma shows its raw value.
        /// </summary>
        private unsafe void Scroll_Change(object sender, ScrollEventArgs e)
        {
            if (init == 0)
            {
                int channel = (CheckBoxBrightnessR.Checked ? 256 : 0) | (CheckBoxBrightnessG.Checked ? 128 : 0) | (CheckBoxBrightnessB.Checked ? 64 : 0) | (CheckBoxContrastR.Checked ? 32 : 0)
                    | (CheckBoxContrastG.Checked ? 16 : 0) | (CheckBoxContrastB.Checked ? 8 : 0) | (CheckBoxGammaR.Checked ? 4 : 0) | (CheckBoxGammaG.Checked ? 2 : 0)
                    | (CheckBoxGammaB.Checked ? 1 : 0);

                FilterSetting->brightness = BrightnessScrollBar.Value;
                FilterSetting->contrast = ContrastScrollBar.Value;
                FilterSetting->gamma = GammaScrollBar.Value;

                FilterSetting->colorchannel = channel;

                BrightnessLabel.Text = (BrightnessScrollBar.Value * 100) / 255 + "%";
                ContrastLabel.Text = (ContrastScrollBar.Value * 100) / 127 + "%";
                GammaLabel.Text = GammaScrollBar.Value + "%";
                RefreshPreview(true);
            }
        }
        /// <summary>
        /// Every check box change goes through the same path as the scroll bars; Scroll_Change
        /// never reads its arguments, so nulls are fine.
        /// </summary>
        private void CheckBoxBCG_CheckedChanged(object sender, EventArgs e)
        {
            Scroll_Change(null, null);
        }
    }
}
