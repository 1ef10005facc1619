// Stand-in for the program's native side, compiled into NativeUtilities: the DirectShow renderers,
// capture and tuner cards, IR blasters and Win32 calls that NativeUtilities wraps don't exist on this
// machine. Each call does the plain work its name says on state of its own, which stays readable,
// so a run shows what the project's code handed it. A pointer to a type that the project only hands
// on is the GCHandle of the stand-in object behind it.
#nullable disable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace NativeUtilities
{
    public struct HWND__ { }
    public struct HBITMAP__ { }
    public struct HINSTANCE__ { }
    public struct IFilterGraph2 { }
    public struct IBaseFilter { }
    public struct ITuningSpace { }
    public struct IBDA_SignalStatistics { }
    public struct IUnknown { }
    public struct _AMMediaType { }
    public struct EEPROM { }
    public struct DirectPreview { }
    public struct DirectShowDVD { }
    public struct DirectShowHelperBase { }
    public struct Mpeg2SectionParser { }
    public struct FilterPropertiesNative { }

    public unsafe struct command
    {
        public command* next;
    }

    public struct RING_BUFFER_CTRL
    {
        public long headStreamPosition;
        public long headFilePosition;
        public long fileSize;
        public long tailPosition;
        public long maximumRingBufferSize;
    }

    public unsafe struct DirectShowPlayerBase
    {
        public void sendDvdMouseMove() { fixed (DirectShowPlayerBase* p = &this) NativeDefs.target<NativeDefs.DvdPlayer>(p).calls.Add("mouse move"); }
        public void sendDvdMouseClick()
        {
            fixed (DirectShowPlayerBase* p = &this)
            {
                // A click on the menu's button starts the title.
                NativeDefs.DvdPlayer player = NativeDefs.target<NativeDefs.DvdPlayer>(p);
                player.calls.Add("mouse click");
                player.inMainMenu = false;
            }
        }
        public bool isViewingMainMenu() { fixed (DirectShowPlayerBase* p = &this) return NativeDefs.target<NativeDefs.DvdPlayer>(p).inMainMenu; }
        public void DVDToggleSubtitles() { fixed (DirectShowPlayerBase* p = &this) NativeDefs.target<NativeDefs.DvdPlayer>(p).calls.Add("subtitles"); }
    }

    public unsafe struct DirectShowHelperXCard
    {
        public void sendDvdKeystrokePassthrough(int keycode) { fixed (DirectShowHelperXCard* p = &this) NativeDefs.target<NativeDefs.DvdPlayer>(p).calls.Add("key " + keycode); }
        public void DVDToggleSubtitles() { fixed (DirectShowHelperXCard* p = &this) NativeDefs.target<NativeDefs.DvdPlayer>(p).calls.Add("subtitles"); }
    }

    public static unsafe class NativeDefs
    {
        public class Preview
        {
            public IntPtr window;
            public int channel;
            public Bitmap overlay;
            public uint colorKey = 0x00100010;
        }

        public class DvdPlayer
        {
            public int rendererType;
            public string path;
            public bool inMainMenu = true;
            public List<string> calls = new List<string>();
        }

        public class Graph
        {
            public string cardType;
            public string tuning;
            public StreamWriter recording;
        }

        public class FilterProperties
        {
            public bool stored;
        }

        public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        public const uint ES_DISPLAY_REQUIRED = 0x00000002;

        public static bool configRead;
        public static int abortIndicator;
        public static void* myHandle;

        // What the project's code handed the stand-in, for a run to show.
        public static Preview preview;
        public static DvdPlayer dvdPlayer;
        public static FilterProperties filterProperties;
        public static List<Bitmap> osdImages = new List<Bitmap>();
        public static List<string> irCodesSent = new List<string>();
        public static List<uint> executionStates = new List<uint>();

        private static Dictionary<IntPtr, MemoryMappedViewAccessor> views = new Dictionary<IntPtr, MemoryMappedViewAccessor>();

        private static void* handle(object o)
        {
            return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(o));
        }

        public static T target<T>(void* p)
        {
            return (T)GCHandle.FromIntPtr((IntPtr)p).Target;
        }

        public static DirectPreview* new_DirectPreview(HWND__* window, int input, int countryCode, int tuningType, int channel)
        {
            preview = new Preview { window = (IntPtr)window, channel = channel };
            return (DirectPreview*)handle(preview);
        }

        public static void delete_DirectPreview(DirectPreview* p)
        {
            // The preview stops showing in its window and its object is freed.
            GCHandle handle = GCHandle.FromIntPtr((IntPtr)p);
            ((Preview)handle.Target).window = IntPtr.Zero;
            handle.Free();
        }

        public static void useOverlayBitmap(DirectPreview* p, HWND__* window, HBITMAP__* bitmap)
        {
            target<Preview>(p).overlay = Image.FromHbitmap((IntPtr)bitmap);
        }

        public static void DirectPreviewRestoreCurrentDisplayMode(DirectPreview* p)
        {
            target<Preview>(p).overlay = null;
        }

        public static void DirectPreviewSetChannel(DirectPreview* p, int channel)
        {
            target<Preview>(p).channel = channel;
        }

        public static uint DirectPreviewGetTransparencyColor(DirectPreview* p)
        {
            return target<Preview>(p).colorKey;
        }

        public static void SetOSDBitmap(int rendererType, HBITMAP__* bitmap, int transparency, bool hide)
        {
            lock (osdImages)
            {
                osdImages.Add(hide ? null : Image.FromHbitmap((IntPtr)bitmap));
            }
        }

        public static DirectShowHelperBase* new_DirectShowDVD(int rendererType, string path)
        {
            dvdPlayer = new DvdPlayer { rendererType = rendererType, path = path };
            return (DirectShowHelperBase*)handle(dvdPlayer);
        }

        public static FilterPropertiesNative* LoadFilterProperties()
        {
            filterProperties = new FilterProperties();
            return (FilterPropertiesNative*)handle(filterProperties);
        }

        public static void SaveFilterProperties(FilterPropertiesNative* p)
        {
            target<FilterProperties>(p).stored = true;
        }

        /// <summary>
        /// The codes file holds a line "key=code" a key; each key goes repeatCount times.
        /// </summary>
        public static void SendIR200ChannelNumber(int comPort, string channelNumber, string filename, int repeatCount, int buttonDelay, bool sendEnter)
        {
            Dictionary<string, string> codes = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(filename))
            {
                codes[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            }
            List<string> keys = new List<string>();
            foreach (char digit in channelNumber)
            {
                keys.Add(digit.ToString());
            }
            if (sendEnter)
            {
                keys.Add("Enter");
            }
            foreach (string key in keys)
            {
                for (int i = 0; i < repeatCount; i++)
                {
                    irCodesSent.Add(codes[key]);
                    Thread.Sleep(buttonDelay);
                }
            }
        }

        public static IFilterGraph2* BuildGraph(string cardType, int board)
        {
            return (IFilterGraph2*)handle(new Graph { cardType = cardType + " " + board });
        }

        public static int TuneGraph(IFilterGraph2* graph, string tuning)
        {
            Graph g = target<Graph>(graph);
            g.tuning = tuning;
            if (g.recording != null)
            {
                g.recording.WriteLine("tuned " + tuning);
            }
            return 0;
        }

        /// <summary>
        /// Writes the graph's stream into filename: what it was tuned to, and each retune.
        /// </summary>
        public static int RunGraph(IFilterGraph2* graph, string filename)
        {
            Graph g = target<Graph>(graph);
            if (filename != null)
            {
                g.recording = new StreamWriter(filename) { AutoFlush = true };
                g.recording.WriteLine("stream from " + g.cardType);
                if (g.tuning != null)
                {
                    g.recording.WriteLine("tuned " + g.tuning);
                }
            }
            return 0;
        }

        public static Mpeg2SectionParser* new_Mpeg2SectionParser(IFilterGraph2* graph)
        {
            return (Mpeg2SectionParser*)handle(target<Graph>(graph));
        }

        /// <summary>
        /// Counts the events of the stand-in broadcast (broadcast.txt, a line an event, the
        /// transponder first) on the transponder that the parser's graph is tuned to.
        /// </summary>
        public static int libraryMPEG2EPGPtrGetDataFieldsSize(Mpeg2SectionParser* parser)
        {
            string transponder = target<Graph>(parser).tuning.Split(' ')[0];
            int count = 0;
            using (StreamReader broadcast = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("broadcast.txt")))
            {
                for (string line = broadcast.ReadLine(); line != null; line = broadcast.ReadLine())
                {
                    if (line.Split(' ')[0] == transponder)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// A port or other file by name: a file of that name in this machine's temporary folder.
        /// </summary>
        public static void* CreateFile(string name)
        {
            // Win32 CreateFile opens or creates according to its arguments, for example an
            // existing COM port. This one always creates or empties a file in the temporary folder
            // and returns a GCHandle, not a kernel handle. A failure throws here instead of
            // returning INVALID_HANDLE_VALUE.
            return handle(new FileStream(Path.Combine(Path.GetTempPath(), name), FileMode.Create));
        }

        public static int WriteFile(void* h, int count, byte* data)
        {
            // Win32 WriteFile reports the bytes written and returns zero on failure; this one
            // always returns 1 and lets any exception escape.
            byte[] buffer = new byte[count];
            Marshal.Copy((IntPtr)data, buffer, 0, count);
            Stream port = target<Stream>(h);
            port.Write(buffer, 0, count);
            port.Flush();
            return 1;
        }

        public static int CloseHandle(void* h)
        {
            // Win32 CloseHandle returns zero for a bad handle, where this one throws.
            GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)h);
            ((IDisposable)gcHandle.Target).Dispose();
            gcHandle.Free();
            return 1;
        }

        public static void SetThreadExecutionState(uint esFlags)
        {
            // Win32 SetThreadExecutionState returns the previous state and changes how the system
            // idles; this one only records the flags.
            executionStates.Add(esFlags);
        }

        public static void* OpenFileMapping(string name)
        {
            // Win32 OpenFileMapping opens an existing named mapping object. This one maps the file
            // of that name in the temporary folder and throws if no such file exists.
            return handle(MemoryMappedFile.CreateFromFile(Path.Combine(Path.GetTempPath(), name), FileMode.Open));
        }

        public static void* MapViewOfFile(void* mapping)
        {
            // The whole file is mapped read-write, where Win32 MapViewOfFile takes the access,
            // offset and size.
            MemoryMappedViewAccessor view = target<MemoryMappedFile>(mapping).CreateViewAccessor();
            byte* p = null;
            view.SafeMemoryMappedViewHandle.AcquirePointer(ref p);
            views[(IntPtr)p] = view;
            return p;
        }

        public static int UnmapViewOfFile(void* p)
        {
            MemoryMappedViewAccessor view = views[(IntPtr)p];
            view.SafeMemoryMappedViewHandle.ReleasePointer();
            view.Dispose();
            views.Remove((IntPtr)p);
            return 1;
        }

        public static void* OpenMutex(string name)
        {
            // Win32 OpenMutex fails when no mutex of that name exists; this one creates the mutex
            // instead.
            return handle(new Mutex(false, name));
        }

        public static int WaitForSingleObject(void* h, int milliseconds)
        {
            // An abandoned mutex throws AbandonedMutexException here, where Win32 returns a wait
            // code.
            return target<Mutex>(h).WaitOne(milliseconds) ? 0 : 0x102;
        }

        public static int ReleaseMutex(void* h)
        {
            // This throws ApplicationException when the calling thread does not own the mutex,
            // where Win32 ReleaseMutex returns zero.
            target<Mutex>(h).ReleaseMutex();
            return 1;
        }
    }
}
