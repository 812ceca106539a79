/*
 * Builds an image that the filter reads as the host's: unmanaged pixel rows plus a filtersettings
 * block that points at them, filled with a known pattern. The indexer reads and writes through the
 * settings' own pointer and stride, so it shows whatever the filter has written in place.
 */
using System;
using System.Runtime.InteropServices;
using FilterTemplate;

namespace FilterTests
{
    /// <summary>
    /// The host's side of a test: an image in unmanaged memory with padded rows, and the
    /// filtersettings that point at it.
    /// </summary>
    public unsafe sealed class HostImage : IDisposable
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int Bpp;
        public readonly filtersettings* Settings;

        public HostImage(int width, int height, int imageformat, int brightness, int contrast, int gamma, int colorchannel)
        {
            Width = width;
            Height = height;
            Bpp = imageformat == 1 ? 1 : 3;
            // scan0 and stride stay zero until the caller points them at the output. Each row is
            // padded five bytes past width * Bpp, so code that steps rows by width * Bpp instead
            // of the stride reads the wrong bytes.
            Settings = (filtersettings*)Marshal.AllocHGlobal(sizeof(filtersettings));
            *Settings = new filtersettings
            {
                brightness = brightness,
                contrast = contrast,
                gamma = gamma,
                colorchannel = colorchannel,
                imageformat = imageformat,
                sourcestride = width * Bpp + 5,
                sourcescan0 = Marshal.AllocHGlobal((width * Bpp + 5) * height)
            };
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int c = 0; c < Bpp; c++)
                    {
                        // The pattern wraps through the byte cast; in a colour image, pixel (7, 9)
                        // holds 66, 126, 186.
                        this[x, y, c] = (byte)(x * 3 + y * 5 + c * 60);
                    }
                }
            }
        }

        public byte this[int x, int y, int channel]
        {
            get { return ((byte*)Settings->sourcescan0)[y * Settings->sourcestride + x * Bpp + channel]; }
            set { ((byte*)Settings->sourcescan0)[y * Settings->sourcestride + x * Bpp + channel] = value; }
        }

        public void Dispose()
        {
            // The pixel pointer is read from Settings, so the pixels must be freed before Settings
            // itself.
            Marshal.FreeHGlobal(Settings->sourcescan0);
            Marshal.FreeHGlobal((IntPtr)Settings);
        }
    }
}
