/*
 * Tests FilterCore's lookup tables directly, without the dialog. Each case fills a HostImage,
 * filters it in place and compares its bytes with values worked out by hand from the brightness,
 * contrast and gamma formulas.
 */
using FilterTemplate;
using Xunit;

namespace FilterTests
{
    public unsafe class FilterCoreTests
    {
        private static void FilterInPlace(HostImage image)
        {
            // Pointing the output at the input, as Start does on Apply, makes FilterCore overwrite
            // the image it reads. That works because each output byte depends only on the input
            // byte at the same offset. Progress is null, which FilterCore skips.
            image.Settings->scan0 = image.Settings->sourcescan0;
            image.Settings->stride = image.Settings->sourcestride;
            Module1.FilterCore(image.Settings, 0, 0, image.Width, image.Height, null);
        }

        // A grey row of 0, 64, 128, 200, 255, with colorchannel 0: the grey level takes all three
        // steps whatever the bits.
        [Theory]
        [InlineData(0, 0, 0, new[] { 0, 64, 128, 200, 255 })]
        [InlineData(100, 0, 0, new[] { 100, 164, 228, 255, 255 })]
        [InlineData(-100, 0, 0, new[] { 0, 0, 28, 100, 155 })]
        [InlineData(0, 127, 0, new[] { 0, 0, 128, 255, 255 })]
        [InlineData(0, -127, 0, new[] { 128, 128, 128, 128, 128 })]
        [InlineData(0, 0, 100, new[] { 0, 128, 181, 226, 255 })]
        [InlineData(0, 0, -100, new[] { 0, 16, 64, 157, 255 })]
        [InlineData(50, 127, 0, new[] { 0, 100, 228, 255, 255 })]
        public void GreyLevelTakesBrightnessContrastGammaInOrderClamped(int brightness, int contrast, int gamma, int[] expected)
        {
            int[] levels = { 0, 64, 128, 200, 255 };
            // Width 5, one row, imageformat 1. Colorchannel 0 has no effect, because FilterCore
            // uses 511 when there is one byte per pixel. For brightness 50 and contrast 127, 200
            // becomes 250, then 128 + (250 - 128) * 254 / 127 = 372, clamped to 255.
            using (HostImage image = new HostImage(levels.Length, 1, 1, brightness, contrast, gamma, 0))
            {
                for (int x = 0; x < levels.Length; x++)
                {
                    image[x, 0, 0] = (byte)levels[x];
                }
                FilterInPlace(image);
                for (int x = 0; x < levels.Length; x++)
                {
                    Assert.Equal(expected[x], image[x, 0, 0]);
                }
            }
        }

        // One pixel, blue 10, green 20, red 30: each bit moves only its own channel and step.
        [Theory]
        [InlineData(256, 10, 20, 130)]
        [InlineData(128, 10, 120, 30)]
        [InlineData(64, 110, 20, 30)]
        [InlineData(32, 10, 20, 0)]
        [InlineData(8, 0, 20, 30)]
        [InlineData(2, 10, 71, 30)]
        [InlineData(0, 10, 20, 30)]
        public void ChannelBitsChooseChannelAndStep(int colorchannel, int blue, int green, int red)
        {
            // A colour image with brightness 100, contrast 127 and gamma 100, so each bit's step
            // visibly moves its byte. For bit 2 (green gamma) the exponent is 2^-1, giving 255 *
            // sqrt(20 / 255) ≈ 71.4, rounded to 71.
            using (HostImage image = new HostImage(1, 1, 0, 100, 127, 100, colorchannel))
            {
                image[0, 0, 0] = 10;
                image[0, 0, 1] = 20;
                image[0, 0, 2] = 30;
                FilterInPlace(image);
                Assert.Equal(new byte[] { (byte)blue, (byte)green, (byte)red }, new[] { image[0, 0, 0], image[0, 0, 1], image[0, 0, 2] });
            }
        }
    }
}
