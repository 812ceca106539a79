using System;
using FilterTemplate;

namespace FilterSpace
{
    public class ImageFilterBase
    {
        /// <summary>
        /// Copies the region (x, y, width, height) of the host's image, unchanged, to scan0 at 0,0.
        /// </summary>
        public static unsafe void ClipImage(filtersettings* fs, int x, int y, int width, int height)
        {
            int bpp = fs->imageformat == 1 ? 1 : 3;
            for (int row = 0; row < height; row++)
            {
                byte* source = (byte*)fs->sourcescan0 + (long)(y + row) * fs->sourcestride + x * bpp;
                byte* destination = (byte*)fs->scan0 + (long)row * fs->stride;
                Buffer.MemoryCopy(source, destination, width * bpp, width * bpp);
            }
        }
    }
}
