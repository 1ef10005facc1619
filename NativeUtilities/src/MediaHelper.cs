/*
 * Runs one renderer-specific media player with an on-screen-display thread. initializeRender
 * builds the shared instance, and the constructor maps the renderer name to a type and starts a
 * background thread. overlayBitmap queues images under a lock and pulses. The thread waits, copies
 * each image into a reused 32-bit ARGB bitmap and passes it, or a hide request for a null entry,
 * to the native OSD call. The DVD methods cast the one native helper pointer to the type that
 * matches rendererType, and most act only while playbackState is PLAYING_DVD.
 */
#nullable disable

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NativeUtilities
{
    public partial class MediaHelper
    {
        /// <summary>
        /// Holds one of the PLAYING_ constants and starts at 0 (PLAYING_NONE); in this class only
        /// playDVD changes it.
        /// </summary>
        private int playbackState;
        private Thread osdThread = null;
        /// <summary>
        /// Serves as both the work queue and the monitor; a null entry means hide the overlay.
        /// </summary>
        private Queue osdImageQueue = new Queue();
        /// <summary>
        /// Used only by the OSD thread and reused across frames; it is replaced only when an image
        /// of another size arrives.
        /// </summary>
        private Bitmap sizedBitmap = null;
        private int rendererType;
        /// <summary>
        /// Checked once per pass of the OSD loop, after an image has been handled, not while the
        /// thread waits.
        /// </summary>
        private bool running = true;
        private bool hideOverlay = false;
        private int lastKnownVolumeSetting = 0;
        private static MediaHelper singleton = null;
        /// <summary>
        /// The real native type behind this pointer depends on rendererType, so callers cast it
        /// before each use.
        /// </summary>
        private unsafe DirectShowHelperBase* directShowHelper;
        private unsafe DirectShowDVD* directShowDVD;
        private unsafe HWND__* ownerWindow;
        private bool usePVR350Playback = false;
        private bool pvr350FastMode = false;
        private int pvr350OffsetX = 0;
        private int pvr350OffsetY = 0;
        private int pvr350VisibleWidth = 0;
        private int pvr350VisibleHeight = 0;
        private int currentVolumneIndex = 0;
        Hashtable directShowExtensionHandler = new Hashtable();
        private int osdTransparency = 0;
        private bool liveTVMode = false;
        private unsafe void* secondardFileHandle;		//the 2nd file handle used for preventing FF or RWD to the end of recording in TS playback mode
        private int lastKnowDuration = -1;
        private int lastKnowDurationTimestamp = 0;
        private string mediaFileName;

        private const int RENDERER_VMR9 = 0;
        private const int RENDERER_VMR7 = 1;
        private const int RENDERER_OVERLAY = 2;
        private const int RENDERER_XCARD = 3;
        private const int RENDERER_PVR350 = 4;

        private const int PLAYING_NONE = 0;
        private const int PLAYING_VIDEO = 1;
        private const int PLAYING_MUSIC = 2;
        private const int PLAYING_DVD = 3;

        private MediaHelper(string renderer)
        {
            // ToUpper makes the match case-insensitive; "VMR9" and any unknown name select VMR9,
            // and a null name throws.
            switch (renderer.ToUpper())
            {
                case "VMR7":
                    rendererType = RENDERER_VMR7;
                    break;
                case "OVERLAY":
                    rendererType = RENDERER_OVERLAY;
                    break;
                case "XCARD":
                    rendererType = RENDERER_XCARD;
                    break;
                case "PVR350":
                    rendererType = RENDERER_PVR350;
                    break;
                default:
                    rendererType = RENDERER_VMR9;
                    break;
            }
            osdThread = new Thread(new ThreadStart(OSDUpdateThreadFunc));
            // As a background thread it does not keep the process alive when the application
            // exits.
            osdThread.IsBackground = true;
            osdThread.Start();
        }

        /// <summary>
        /// Creates the shared instance of the MediaHelper type for the given renderer
        /// </summary>
        public static MediaHelper initializeRender(string renderer)
        {
            // Each call builds a new instance, with its own OSD thread, and replaces the stored
            // one.
            singleton = new MediaHelper(renderer);
            return singleton;
        }

        public unsafe void sendDvdKeystrokePassthrough(int keycode)
        {
            // Keystrokes go only to the XCARD type, while the mouse methods below serve every
            // other type.
            if (playbackState == PLAYING_DVD && rendererType == RENDERER_XCARD)
            {
                ((DirectShowHelperXCard*)directShowHelper)->sendDvdKeystrokePassthrough(keycode);
            }
        }

        public unsafe void sendDvdMouseMove()
        {
            if (playbackState == PLAYING_DVD && rendererType != RENDERER_XCARD)
            {
                ((DirectShowPlayerBase*)directShowHelper)->sendDvdMouseMove();
            }
        }

        public unsafe void sendDvdMouseClick()
        {
            if (playbackState == PLAYING_DVD && rendererType != RENDERER_XCARD)
            {
                ((DirectShowPlayerBase*)directShowHelper)->sendDvdMouseClick();
            }
        }

        public void overlayBitmap(Image image)
        {
            overlayBitmap(image, true);
        }

        /// <summary>
        /// Queues the image for the OSD thread; show false queues a null, which hides the overlay.
        /// </summary>
        public void overlayBitmap(Image image, bool show)
        {
            lock (osdImageQueue)
            {
                osdImageQueue.Enqueue(show ? image : null);
                // Pulsing inside the lock wakes the OSD thread, which can only be waiting in
                // Monitor.Wait, so no wakeup is lost.
                Monitor.Pulse(osdImageQueue);
            }
        }

        /// <summary>
        /// Starts DVD playback on the renderer of this helper's type.
        /// </summary>
        public unsafe void playDVD(string dvdPath)
        {
            // Passing rendererType lets the native side build the matching player; any earlier
            // helper pointer is overwritten.
            directShowHelper = NativeDefs.new_DirectShowDVD(rendererType, dvdPath);
            playbackState = PLAYING_DVD;
        }

        public bool wantsMenuImages()
        {
            switch (rendererType)
            {
                case RENDERER_XCARD:
                    return true;
                case RENDERER_PVR350:
                    return true;
            }
            return false;
        }

        public bool isPlayingDVD()
        {
            if (playbackState == PLAYING_DVD)
            {
                return true;
            }
            return false;
        }

        // This is for DVDs only
        public unsafe bool DVDIsViewingMainTitle()
        {
            // XCARD and PVR350 return false without touching the native object.
            switch (rendererType)
            {
                case RENDERER_VMR7:
                case RENDERER_VMR9:
                case RENDERER_OVERLAY:
                    return ((DirectShowPlayerBase*)directShowHelper)->isViewingMainMenu();
            }
            return false;
        }

        public unsafe void DVDToggleSubtitles()
        {
            // PVR350 and unknown types fall through and do nothing.
            switch (rendererType)
            {
                case RENDERER_VMR7:
                case RENDERER_VMR9:
                case RENDERER_OVERLAY:
                    ((DirectShowPlayerBase*)directShowHelper)->DVDToggleSubtitles();
                    return;
                case RENDERER_XCARD:
                    ((DirectShowHelperXCard*)directShowHelper)->DVDToggleSubtitles();
                    break;
            }
        }

        public void renderDesktopToOverlay()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            // The bitmap is the primary screen's size; for example, a 1920x1080 display gives a
            // 1920x1080 capture.
            Bitmap desktop = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics graphics = Graphics.FromImage(desktop))
            {
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            overlayBitmap(desktop);
        }

        /// <summary>
        /// Hands each queued image to the renderer, as a 32-bit ARGB bitmap of the image's size.
        /// </summary>
        public unsafe void OSDUpdateThreadFunc()
        {
            while (running)
            {
                Image image;
                lock (osdImageQueue)
                {
                    // The loop checks the count again after each wake, so Dequeue never runs on an
                    // empty queue.
                    while (osdImageQueue.Count == 0)
                    {
                        Monitor.Wait(osdImageQueue);
                    }
                    image = (Image)osdImageQueue.Dequeue();
                }
                hideOverlay = image == null;
                if (!hideOverlay)
                {
                    // For example, a 640x480 frame followed by another 640x480 frame reuses one
                    // bitmap, and a following 800x600 frame allocates a new one.
                    if (sizedBitmap == null || sizedBitmap.Size != image.Size)
                    {
                        sizedBitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                    }
                    using (Graphics graphics = Graphics.FromImage(sizedBitmap))
                    {
                        // Clearing to transparent keeps pixels of the previous frame from showing
                        // through the transparent areas of the new one.
                        graphics.Clear(Color.Transparent);
                        graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    }
                }
                // This call runs outside the lock, so producers can keep queueing while the
                // renderer works; when hiding, null is passed and sizedBitmap is not read.
                NativeDefs.SetOSDBitmap(rendererType, hideOverlay ? null : (HBITMAP__*)sizedBitmap.GetHbitmap().ToPointer(), osdTransparency, hideOverlay);
            }
        }

        /// <summary>
        /// This function marks the configuration as unread so it gets reloaded on next run
        /// </summary>
        public void forceConfigReload()
        {
            // The flag is static, so it affects every user of NativeDefs, not just this instance.
            NativeDefs.configRead = false;
        }
    }
}
