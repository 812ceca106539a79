using System;
using System.Runtime.InteropServices;

namespace FilterTemplate
{
    /// <summary>
    /// Settings shared with the host. stride and scan0 say where the filter writes (the preview
    /// while the dialog is open, the host's image on Apply); sourcestride and sourcescan0 are the
    /// host's image that the filter reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct filtersettings
    {
        public int brightness;
        public int contrast;
        public int gamma;
        public int colorchannel;
        public int imageformat;
        public int stride;
        public IntPtr scan0;
        public int sourcestride;
        public IntPtr sourcescan0;
    }
}
