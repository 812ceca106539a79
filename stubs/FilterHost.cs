// Stand-in for the host image editor, which cannot be had here. It loads an image, hands it and
// the settings to the plug-in's start, reports the progress it is told and saves the result.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using FilterTemplate;

static class FilterHost
{
    [STAThread]
    static unsafe int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: FilterHost IN OUT [brightness contrast gamma colorchannel [imageformat]]");
            return 2;
        }
        int[] values = { 0, 0, 0, 511, 0 };
        for (int i = 2; i < args.Length && i < 7; i++)
        {
            values[i - 2] = int.Parse(args[i]);
        }

        Bitmap image;
        using (Bitmap loaded = new Bitmap(args[0]))
        {
            image = loaded.Clone(new Rectangle(0, 0, loaded.Width, loaded.Height), PixelFormat.Format24bppRgb);
        }
        int width = image.Width;
        int height = image.Height;
        BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        byte* rows = (byte*)data.Scan0;
        byte[] grey = new byte[width * height];

        fixed (byte* greyRows = grey)
        {
            filtersettings fs = new filtersettings
            {
                brightness = values[0],
                contrast = values[1],
                gamma = values[2],
                colorchannel = values[3],
                imageformat = values[4],
                sourcescan0 = data.Scan0,
                sourcestride = data.Stride
            };
            if (fs.imageformat == 1)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte* p = rows + y * data.Stride + x * 3;
                        greyRows[y * width + x] = (byte)((p[0] + p[1] + p[2]) / 3);
                    }
                }
                fs.sourcescan0 = (IntPtr)greyRows;
                fs.sourcestride = width;
            }

            bool applied = Module1.Start(width, height, &fs, (done, all) => Console.Write("\rprogress {0}/{1}", done, all));
            Console.WriteLine();
            Console.WriteLine(applied ? "applied" : "cancelled");
            Console.WriteLine("brightness {0} contrast {1} gamma {2} colorchannel {3} imageformat {4}",
                fs.brightness, fs.contrast, fs.gamma, fs.colorchannel, fs.imageformat);
            if (!applied)
            {
                return 1;
            }

            if (fs.imageformat == 1)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte* p = rows + y * data.Stride + x * 3;
                        p[0] = p[1] = p[2] = greyRows[y * width + x];
                    }
                }
            }
        }
        image.UnlockBits(data);
        image.Save(args[1], ImageFormat.Png);
        return 0;
    }
}
