/*
 * Drives SettingsForm in two ways. One builds it straight from a HostImage's settings to check its
 * controls, rectangles and preview. The other shows it modally through Module1.Start, where a
 * timer acts on the open dialog and the test then checks the returned flag, the saved settings and
 * the host pixels. Controls are found by name and their events raised by reflection. With contrast
 * and gamma at 0, only brightness moves a byte, which gives the expected values. Parallel runs are
 * off, so only one dialog is open when Start looks it up by name.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using FilterTemplate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FilterTests
{
    public unsafe class SettingsFormTests
    {
        // Raises a control's event as Windows Forms would, through its protected On... method.
        private static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        private static void Drag(SettingsForm form, Point from, Point to, bool release)
        {
            // Presses at from, makes one move to to, and releases only when asked. An unreleased
            // drag leaves the form mid-pan.
            Control preview = form.Controls["Preview"];
            Raise(preview, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            Raise(preview, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            if (release)
            {
                Raise(preview, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
        }

        private static int[] PreviewPixel(SettingsForm form, int x, int y)
        {
            Color c = form.PreviewBitmap.GetPixel(x, y);
            // Blue, green, red order matches the host's byte order, so the result compares
            // directly with HostPixel.
            return new int[] { c.B, c.G, c.R };
        }

        private static int[] HostPixel(HostImage image, int x, int y, Func<int, int> step)
        {
            // Reads three bytes per pixel, so this suits only colour images.
            return new int[] { step(image[x, y, 0]), step(image[x, y, 1]), step(image[x, y, 2]) };
        }

        // Shows the dialog through the plug-in's start and lets act press its buttons once it is open.
        private static bool Start(HostImage image, Action<SettingsForm> act, Action<int, int> progress)
        {
            // A Windows Forms timer ticks on the message loop that ShowDialog keeps running, so
            // act runs while the dialog is open. Stopping the timer first limits it to one call.
            // act must close the dialog, or Start never returns.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    act((SettingsForm)Application.OpenForms["SettingsForm"]);
                };
                timer.Start();
                return Module1.Start(image.Width, image.Height, image.Settings, progress);
            }
        }

        [Fact]
        public void OpenLoadsSavedSettingsAndFiltersTopLeftCorner()
        {
            // Colorchannel 448 is 64 + 128 + 256, the brightness bits of blue, green and red. The
            // expected label matches -40 * 100 / 255 truncated toward zero, -15. Pixel (7, 9)
            // holds 66, 126, 186, so the preview should show 26, 86, 146.
            using (HostImage image = new HostImage(400, 300, 0, -40, 0, 0, 448))
            using (SettingsForm form = new SettingsForm(image.Width, image.Height, image.Settings))
            {
                Assert.Equal(-40, ((ScrollBar)form.Controls["BrightnessScrollBar"]).Value);
                Assert.True(((CheckBox)form.Controls["CheckBoxBrightnessR"]).Checked);
                Assert.False(((CheckBox)form.Controls["CheckBoxContrastR"]).Checked);
                Assert.Equal(448, image.Settings->colorchannel);
                Assert.Equal("-15%", form.Controls["BrightnessLabel"].Text);
                Rectangle view = form.DestinationRect;
                Assert.Equal(new Rectangle(0, 0, view.Width, view.Height), form.SourceRect);
                Assert.Equal(HostPixel(image, 7, 9, v => Math.Max(0, v - 40)), PreviewPixel(form, 7, 9));
            }
        }

        [Fact]
        public void AdjustStoresSettingsAndRedrawsPreview()
        {
            using (HostImage image = new HostImage(400, 300, 0, 0, 0, 0, 511))
            using (SettingsForm form = new SettingsForm(image.Width, image.Height, image.Settings))
            {
                ScrollBar brightness = (ScrollBar)form.Controls["BrightnessScrollBar"];
                // Setting Value does not raise Scroll, so OnScroll is raised by hand. The form
                // must then write brightness into the settings at once. Pixel (3, 2) goes from 19,
                // 79, 139 to 70, 130, 190.
                brightness.Value = 51;
                Raise(brightness, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbPosition, 51));
                Assert.Equal(51, image.Settings->brightness);
                Assert.Equal("20%", form.Controls["BrightnessLabel"].Text);
                Assert.Equal(HostPixel(image, 3, 2, v => Math.Min(255, v + 51)), PreviewPixel(form, 3, 2));

                ((CheckBox)form.Controls["CheckBoxBrightnessB"]).Checked = false;
                // Setting Checked raises CheckedChanged by itself. Clearing bit 64 turns off
                // blue's brightness, so the preview's blue byte returns to the unfiltered 19.
                Assert.Equal(511 - 64, image.Settings->colorchannel);
                Assert.Equal(image[3, 2, 0], PreviewPixel(form, 3, 2)[0]);
            }
        }

        [Fact]
        public void DragPansUnfilteredAndFiltersOnRelease()
        {
            using (HostImage image = new HostImage(400, 300, 0, 30, 0, 0, 511))
            using (SettingsForm form = new SettingsForm(image.Width, image.Height, image.Settings))
            {
                Rectangle view = form.DestinationRect;
                // Moving from (50, 50) to (20, 10) shifts the source corner by the pointer's
                // travel reversed, to (30, 40). While the button is down, the preview shows raw
                // host bytes even though brightness is 30.
                Drag(form, new Point(50, 50), new Point(20, 10), false);
                Assert.Equal(new Rectangle(30, 40, view.Width, view.Height), form.SourceRect);
                Assert.Equal(HostPixel(image, 30, 40, v => v), PreviewPixel(form, 0, 0));

                Raise(form.Controls["Preview"], "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 20, 10, 0));
                Assert.Equal(HostPixel(image, 30, 40, v => Math.Min(255, v + 30)), PreviewPixel(form, 0, 0));
            }
        }

        [Fact]
        public void DragStopsAtImageEdges()
        {
            using (HostImage image = new HostImage(400, 300, 0, 0, 0, 0, 511))
            using (SettingsForm form = new SettingsForm(image.Width, image.Height, image.Settings))
            {
                Rectangle view = form.DestinationRect;
                // A 1100-pixel drag would overshoot, so the source corner stops at the image size
                // minus the view size, and the reverse drag stops at the origin.
                Drag(form, new Point(100, 100), new Point(-1000, -1000), true);
                Assert.Equal(new Rectangle(400 - view.Width, 300 - view.Height, view.Width, view.Height), form.SourceRect);
                Assert.Equal(HostPixel(image, 399, 299, v => v), PreviewPixel(form, view.Width - 1, view.Height - 1));

                Drag(form, new Point(0, 0), new Point(1000, 1000), true);
                Assert.Equal(new Rectangle(0, 0, view.Width, view.Height), form.SourceRect);
            }
        }

        [Fact]
        public void ImageSmallerThanPreviewIsCentredAndDoesNotPanThatAxis()
        {
            using (HostImage image = new HostImage(40, 300, 0, 0, 0, 0, 511))
            using (SettingsForm form = new SettingsForm(image.Width, image.Height, image.Settings))
            {
                Size client = form.Controls["Preview"].ClientSize;
                // At 40 wide the image is narrower than the preview, so it is centred across and
                // only vertical panning moves it. PreviewBitmap is indexed from the source corner,
                // so its (39, 0) is host (39, 50).
                Assert.Equal(new Rectangle((client.Width - 40) / 2, 0, 40, client.Height), form.DestinationRect);

                Drag(form, new Point(100, 100), new Point(50, 50), true);
                Assert.Equal(new Rectangle(0, 50, 40, client.Height), form.SourceRect);
                Assert.Equal(HostPixel(image, 39, 50, v => v), PreviewPixel(form, 39, 0));
            }
        }

        [Fact]
        public void ApplyFiltersWholeImageAndKeepsSettings()
        {
            using (HostImage image = new HostImage(300, 200, 0, 0, 0, 0, 511))
            {
                int[] first = HostPixel(image, 0, 0, v => Math.Min(255, v + 60));
                int[] last = HostPixel(image, 299, 199, v => Math.Min(255, v + 60));
                int rowsDone = 0;
                // Expected pixels are taken before Start, since Apply overwrites the image in
                // place. rowsDone follows done only while calls arrive as 1, 2, 3… with a total of
                // 200. Any other call sets -1, which no later call can undo, so a final 200 shows
                // every row was reported in order.
                bool applied = Start(image, form =>
                {
                    ScrollBar brightness = (ScrollBar)form.Controls["BrightnessScrollBar"];
                    brightness.Value = 60;
                    Raise(brightness, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbPosition, 60));
                    ((Button)form.Controls["ButtonApply"]).PerformClick();
                }, (done, all) => rowsDone = done == rowsDone + 1 && all == 200 ? done : -1);

                Assert.True(applied);
                Assert.Equal(60, image.Settings->brightness);
                Assert.Equal(200, rowsDone);
                Assert.Equal(first, HostPixel(image, 0, 0, v => v));
                Assert.Equal(last, HostPixel(image, 299, 199, v => v));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CancelOrClosingLeavesImageUntouched(bool cancelButton)
        {
            using (HostImage image = new HostImage(300, 200, 0, 80, 0, 0, 511))
            {
                // Brightness 80 is saved, but neither Cancel nor closing the window may apply it.
                int[] last = HostPixel(image, 299, 199, v => v);
                bool applied = Start(image, form =>
                {
                    if (cancelButton)
                    {
                        ((Button)form.Controls["ButtonCancel"]).PerformClick();
                    }
                    else
                    {
                        form.Close();
                    }
                }, null);

                Assert.False(applied);
                Assert.Equal(last, HostPixel(image, 299, 199, v => v));
            }
        }

        [Fact]
        public void GreyImageHasGreyPreviewNarrowDialogAndFiltersGreyLevels()
        {
            using (HostImage image = new HostImage(300, 200, 1, -20, 0, 0, 0))
            {
                // A grey image; colorchannel 0 is ignored for grey. Host (5, 6) holds 45 and (299,
                // 199) holds 1892 mod 256 = 100, so brightness -20 gives 25 and 80. Values are
                // captured inside act and asserted after Start returns.
                int level = Math.Max(0, image[5, 6, 0] - 20);
                int last = Math.Max(0, image[299, 199, 0] - 20);
                PixelFormat format = PixelFormat.Undefined;
                int width = 0;
                int previewLevel = -1;
                bool applied = Start(image, form =>
                {
                    format = form.PreviewBitmap.PixelFormat;
                    width = form.Width;
                    previewLevel = form.PreviewBitmap.GetPixel(5, 6).R;
                    ((Button)form.Controls["ButtonApply"]).PerformClick();
                }, null);

                Assert.True(applied);
                Assert.Equal(PixelFormat.Format8bppIndexed, format);
                Assert.Equal(475, width);
                Assert.Equal(level, previewLevel);
                Assert.Equal(last, image[299, 199, 0]);
            }
        }
    }
}
