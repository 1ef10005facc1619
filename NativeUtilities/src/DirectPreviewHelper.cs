/*
 * Wraps one native live-TV preview object. ShowLiveTvPreview creates it on first use from the
 * form's window handle and the country, tuning type and channel stored by the constructor. The
 * overlay, display-mode, channel and color methods forward to it only while it exists, and do
 * nothing before then. Dispose deletes it and clears the pointer.
 */
#nullable disable

using System;
using System.Drawing;
using System.Windows.Forms;

namespace NativeUtilities
{
    public class DirectPreviewHelper
    {
        /// <summary>
        /// Null until ShowLiveTvPreview runs and again after Dispose; every forwarding method tests
        /// it first.
        /// </summary>
        private unsafe DirectPreview* pPreview = null;
        private unsafe HWND__* ownerWindow;

        private bool usePVR350Playback = false;
        private int countryCode = 0;
        private int tuningType = 0;
        private int channel = 0;

        public unsafe DirectPreviewHelper(int countryCode, int tuningType, int channel)
        {
            this.countryCode = countryCode;
            this.tuningType = tuningType;
            this.channel = channel;
        }

        public unsafe void ShowLiveTvPreview(Form form)
        {
            // Later calls keep the first window and channel; SwitchToChannel is the way to change
            // channel afterwards.
            if (pPreview == null)
            {
                ownerWindow = (HWND__*)form.Handle.ToPointer();
                pPreview = NativeDefs.new_DirectPreview(ownerWindow, 0, countryCode, tuningType, channel);
            }
        }

        public unsafe void overlayBitmap(Image image)
        {
            if (pPreview != null)
            {
                // The image must be a Bitmap, because any other Image type gives null here and the
                // call throws.
                HBITMAP__* hBitmap = (HBITMAP__*)(image as Bitmap).GetHbitmap().ToPointer();
                NativeDefs.useOverlayBitmap(pPreview, ownerWindow, hBitmap);
            }
        }

        public unsafe void removeOverlay()
        {
            if (pPreview != null)
            {
                NativeDefs.DirectPreviewRestoreCurrentDisplayMode(pPreview);
            }
        }

        public unsafe void SwitchToChannel(int channel)
        {
            if (pPreview != null)
            {
                NativeDefs.DirectPreviewSetChannel(pPreview, channel);
            }
        }

        public unsafe Color getTransparencyColor()
        {
            if (usePVR350Playback)
            {
                return Color.FromArgb(0, 255, 255, 255);
            }
            else
            {
                // With no preview this default is returned, which unpacks to RGB (0, 0, 1).
                uint result = 1;
                if (pPreview != null)
                {
                    result = NativeDefs.DirectPreviewGetTransparencyColor(pPreview);
                }
                // The low 24 bits are read as 0xRRGGBB; for example 0x00FF8040 gives red 255,
                // green 128, blue 64.
                return Color.FromArgb((int)((result >> 16) & 255), (int)((result >> 8) & 255), (int)(result & 255));
            }
        }

        public unsafe void Dispose()
        {
            if (pPreview != null)
            {
                NativeDefs.delete_DirectPreview(pPreview);
                // Clearing the pointer makes a second Dispose, or any later call, do nothing.
                pPreview = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
