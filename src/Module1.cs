using System;

namespace FilterTemplate
{
    public static class Module1
    {
        /// <summary>
        /// The plug-in's start, the one call the host makes. fs holds the host's image (sourcescan0,
        /// sourcestride), the saved settings and imageformat; progress is told rows done and rows
        /// in all. Returns whether the filter was applied; the chosen settings stay in fs.
        /// </summary>
        public static unsafe bool Start(int width, int height, filtersettings* fs, Action<int, int> progress)
        {
            using (SettingsForm form = new SettingsForm(width, height, fs))
            {
                form.ShowDialog();
                if (form.FilterCancelled)
                {
                    return false;
                }
            }
            fs->scan0 = fs->sourcescan0;
            fs->stride = fs->sourcestride;
            FilterCore(fs, 0, 0, width, height, progress);
            return true;
        }

        /// <summary>
        /// Writes the region (x, y, width, height) of the host's image, adjusted, to scan0 at 0,0.
        /// Per channel, in this order and only where its colorchannel bit is set: brightness,
        /// contrast, gamma, each clamped to 0..255. Bytes are blue, green, red, whose bits are 64,
        /// 8, 1 shifted left by the byte's index; a grey level (imageformat 1) takes all three.
        /// </summary>
        public static unsafe void FilterCore(filtersettings* fs, int x, int y, int width, int height, Action<int, int> progress)
        {
            int bpp = fs->imageformat == 1 ? 1 : 3;
            int channel = bpp == 1 ? 511 : fs->colorchannel;
            double exponent = Math.Pow(2, -fs->gamma / 100.0);
            byte[][] tables = new byte[bpp][];
            for (int i = 0; i < bpp; i++)
            {
                tables[i] = new byte[256];
                for (int v = 0; v <= 255; v++)
                {
                    int c = v;
                    if (((channel >> (6 + i)) & 1) != 0)
                    {
                        c = Clamp(c + fs->brightness);
                    }
                    if (((channel >> (3 + i)) & 1) != 0)
                    {
                        c = Clamp(128 + (c - 128) * (127 + fs->contrast) / 127);
                    }
                    if (((channel >> i) & 1) != 0)
                    {
                        c = (int)Math.Round(255 * Math.Pow(c / 255.0, exponent));
                    }
                    tables[i][v] = (byte)c;
                }
            }

            for (int row = 0; row < height; row++)
            {
                byte* source = (byte*)fs->sourcescan0 + (long)(y + row) * fs->sourcestride + x * bpp;
                byte* destination = (byte*)fs->scan0 + (long)row * fs->stride;
                for (int n = 0; n < width * bpp; n++)
                {
                    destination[n] = tables[n % bpp][source[n]];
                }
                if (progress != null)
                {
                    progress(row + 1, height);
                }
            }
        }

        private static int Clamp(int value)
        {
            return Math.Max(0, Math.Min(255, value));
        }
    }
}
