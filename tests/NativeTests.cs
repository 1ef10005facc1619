using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CALRILOR.Public;
using NativeUtilities;
using Xunit;

public class NativeTests
{
    private static Bitmap Solid(Color colour)
    {
        Bitmap image = new Bitmap(8, 8);
        Graphics.FromImage(image).Clear(colour);
        return image;
    }

    private static void WaitForOsdImages(int count)
    {
        // The images may arrive after overlayBitmap returns, so this polls up to 200 times at 50
        // ms, about 10 seconds, before asserting the count.
        for (int i = 0; i < 200 && NativeDefs.osdImages.Count < count; i++)
        {
            Thread.Sleep(50);
        }
        Assert.Equal(count, NativeDefs.osdImages.Count);
    }

    [Fact]
    public void PreviewShowsOnTheFormSwitchesChannelAndOverlays()
    {
        using (Form form = new Form())
        {
            DirectPreviewHelper preview = new DirectPreviewHelper(44, 1, 5);
            preview.ShowLiveTvPreview(form);
            Assert.Equal(form.Handle, NativeDefs.preview.window);
            preview.SwitchToChannel(7);
            Assert.Equal(7, NativeDefs.preview.channel);
            preview.overlayBitmap(Solid(Color.Red));
            Assert.Equal(Color.Red.ToArgb(), NativeDefs.preview.overlay.GetPixel(4, 4).ToArgb());
            preview.removeOverlay();
            Assert.Null(NativeDefs.preview.overlay);
            Assert.Equal(Color.FromArgb(0x10, 0x00, 0x10), preview.getTransparencyColor());
            preview.Dispose();
            Assert.Equal(IntPtr.Zero, NativeDefs.preview.window);
        }
    }

    [Fact]
    public void MediaHelperHandsOsdImagesToTheRendererInOrder()
    {
        Assert.True(MediaHelper.initializeRender("XCard").wantsMenuImages());
        MediaHelper media = MediaHelper.initializeRender("VMR9");
        Assert.False(media.wantsMenuImages());
        // Clearing here keeps out any images recorded before this point, so the indexes below
        // count only this test's calls.
        NativeDefs.osdImages.Clear();
        media.overlayBitmap(Solid(Color.Red));
        media.overlayBitmap(Solid(Color.Lime));
        media.overlayBitmap(Solid(Color.Blue));
        media.overlayBitmap(Solid(Color.Blue), false);
        WaitForOsdImages(4);
        Assert.Equal(Color.Red.ToArgb(), NativeDefs.osdImages[0].GetPixel(4, 4).ToArgb());
        Assert.Equal(Color.Lime.ToArgb(), NativeDefs.osdImages[1].GetPixel(4, 4).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), NativeDefs.osdImages[2].GetPixel(4, 4).ToArgb());
        Assert.Null(NativeDefs.osdImages[3]);
        media.renderDesktopToOverlay();
        WaitForOsdImages(5);
        // renderDesktopToOverlay must send a capture the size of the primary screen as the fifth
        // image.
        Assert.Equal(Screen.PrimaryScreen.Bounds.Size, NativeDefs.osdImages[4].Size);
        NativeDefs.configRead = true;
        media.forceConfigReload();
        Assert.False(NativeDefs.configRead);
    }

    [Fact]
    public void DvdNavigationReachesTheRendererOfItsType()
    {
        MediaHelper xcard = MediaHelper.initializeRender("XCard");
        Assert.False(xcard.isPlayingDVD());
        xcard.playDVD("/media/dvd");
        Assert.True(xcard.isPlayingDVD());
        xcard.sendDvdKeystrokePassthrough(13);
        xcard.sendDvdMouseMove();
        xcard.DVDToggleSubtitles();
        Assert.False(xcard.DVDIsViewingMainTitle());
        // XCard has no mouse-move path to the player, and DVDIsViewingMainTitle reads false here,
        // so only the keystroke and the subtitles toggle are recorded.
        Assert.Equal(new[] { "key 13", "subtitles" }, NativeDefs.dvdPlayer.calls);
        MediaHelper vmr9 = MediaHelper.initializeRender("VMR9");
        vmr9.playDVD("/media/dvd");
        vmr9.sendDvdKeystrokePassthrough(13);
        vmr9.sendDvdMouseMove();
        Assert.True(vmr9.DVDIsViewingMainTitle());
        vmr9.sendDvdMouseClick();
        Assert.False(vmr9.DVDIsViewingMainTitle());
        vmr9.DVDToggleSubtitles();
        Assert.Equal(new[] { "mouse move", "mouse click", "subtitles" }, NativeDefs.dvdPlayer.calls);
    }

    [Fact]
    public void BdaRecordingTunesRecordsAndCountsTheTranspondersEpg()
    {
        string file = Path.GetTempFileName();
        BDARecorder recorder = new BDARecorder();
        Assert.Equal(0, recorder.EpgListingCount());
        // The tuning text T:506000,4164:>BBC ONE reaches the graph as 506000 4164, without the
        // name after :>. broadcast.txt holds three events for transponder 506000.
        Assert.Equal(file, recorder.StartRecording("DVB-T", 0, file, IntPtr.Zero, new ChannelTuning(0, "T:506000,4164:>BBC ONE"), 0, 0, 0, 0, false));
        Assert.Equal(3, recorder.EpgListingCount());
        // Retuning adds a line to the same file, and the EPG count then follows the new
        // transponder, 530000, which has one event.
        Assert.Equal(0, recorder.SubmitTuningRequest("T:530000,8261"));
        Assert.Equal(1, recorder.EpgListingCount());
        Assert.Equal("stream from DVB-T 0\ntuned 506000 4164\ntuned 530000 8261\n", File.ReadAllText(file));
        // A non-numeric value after the comma must throw FormatException.
        Assert.Throws<FormatException>(() => recorder.SubmitTuningRequest("T:530000,BBC"));
        // A null file name runs the graph without a recording file, yet the EPG still counts the
        // events of the tuned transponder.
        recorder.StartRecording("DVB-T", 0, null, IntPtr.Zero, new ChannelTuning(0, "T:506000,4164"), 0, 0, 0, 0, false);
        Assert.Equal(3, recorder.EpgListingCount());
    }

    [Fact]
    public void Go7007RecordingTunesOnlyForTheTuner()
    {
        string file = Path.GetTempFileName();
        GO7007Recorder recorder = new GO7007Recorder();
        Assert.Equal(file, recorder.StartRecording("WIS TV403", (int)GoRecordSource.GO_RECORD_FORMAT_TUNER, "PAL", 0, 0, file, 5, 44, 1, false));
        // The fifth argument, the board, appears after the card name. With the tuner as source,
        // channel 5 is tuned after the stream starts.
        Assert.Equal("stream from WIS TV403 0\ntuned channel 5\n", File.ReadAllText(file));
        string svideo = Path.GetTempFileName();
        new GO7007Recorder().StartRecording("WIS TV403", (int)GoRecordSource.GO_RECORD_SOURCE_SVIDEO, "PAL", 0, 1, svideo, 5, 44, 1, false);
        // S-Video never tunes, so the file holds only the stream line.
        Assert.Equal("stream from WIS TV403 1\n", File.ReadAllText(svideo));
        string preview = Path.Combine(Path.GetTempPath(), "preview-only.mpg");
        new GO7007Recorder().StartRecording("WIS TV403", (int)GoRecordSource.GO_RECORD_FORMAT_TUNER, "PAL", 0, 0, preview, 5, 44, 1, false, true);
        // With the last argument true, no file must be created at the given path.
        Assert.False(File.Exists(preview));
    }

    [Fact]
    public void BlastersSendTheirCodes()
    {
        NativeDefs.irCodesSent.Clear();
        new IR200LHelper().SetChannel("123", Host.Data("ir200l.txt"), true, 2, 10);
        // Channel 123 with Enter and a repeat count of 2 sends each of the four keys twice, in the
        // order 1, 2, 3, Enter. The codes come from ir200l.txt.
        Assert.Equal(new[] { "0x10EF", "0x10EF", "0x906F", "0x906F", "0x50AF", "0x50AF", "0x22DD", "0x22DD" }, NativeDefs.irCodesSent);
        MyBlasterHelper blaster = new MyBlasterHelper();
        blaster.comPort = 3;
        blaster.Open();
        blaster.SendCode("AB");
        blaster.Close();
        string port = Path.Combine(Path.GetTempPath(), "COM3");
        // Opening with FileShare.None succeeds only if Close released the port file.
        File.Open(port, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        Assert.Equal("AB", File.ReadAllText(port));
        new USBUIRTHelper().CancelLearnKey();
        Assert.Equal(1, NativeDefs.abortIndicator);
    }

    [Fact]
    public void PowerManagementAsksForTheRightStates()
    {
        NativeDefs.executionStates.Clear();
        PowerManagementHelper.getInstance().SystemStillInUse();
        PowerManagementHelper.getInstance().DisplayStillInUse();
        // SystemStillInUse records one system flag, while DisplayStillInUse records the display
        // flag and then the system flag.
        Assert.Equal(new[] { NativeDefs.ES_SYSTEM_REQUIRED, NativeDefs.ES_DISPLAY_REQUIRED, NativeDefs.ES_SYSTEM_REQUIRED }, NativeDefs.executionStates);
    }

    [Fact]
    public void RingBufferReadsPositionsAndMovesTheTailUnderTheMutex()
    {
        string file = Path.Combine(Path.GetTempPath(), "RingBufferTest");
        using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
        {
            // These are five longs in RING_BUFFER_CTRL's field order: head stream position, head
            // file position, file size, tail, and maximum size.
            foreach (long value in new long[] { 100, 200, 300, 40, 500 })
            {
                writer.Write(value);
            }
        }
        using (Mutex recorderMutex = new Mutex(false, "RingBufferTestMutex"))
        {
            RingBufferHelper ring = new RingBufferHelper("RingBufferTest");
            Assert.Equal(100, ring.getHeadStreamPosition());
            Assert.Equal(200, ring.getHeadFilePosition());
            Assert.Equal(300, ring.getFileSize());
            Assert.Equal(40, ring.getTailPosition());
            Assert.Equal(500, ring.getMaximumRingBufferSize());
            ring.LockMutex();
            // The check runs on a pool thread because a Mutex is reentrant for its owner.
            // WaitOne(0) returning false shows that the helper now holds the mutex.
            Assert.False(Task.Run(() => recorderMutex.WaitOne(0)).Result);
            ring.setTailPosition(250);
            ring.ReleaseMutex();
            ring.ReleaseResources();
        }
        // The tail is the fourth long, at byte offset 3 * 8 = 24, and the 250 must have reached
        // the file once the view was released.
        Assert.Equal(250, BitConverter.ToInt64(File.ReadAllBytes(file), 24));
    }

    [Fact]
    public void FilterPropertiesSaveStoresTheNativeBlock()
    {
        new FilterPropertiesHelper().Save();
        Assert.True(NativeDefs.filterProperties.stored);
    }

    [Fact]
    public void CompactDatabaseLeavesTheCompactedCopyInPlace()
    {
        string database = Path.GetTempFileName();
        File.WriteAllBytes(database, new byte[] { 1, 2, 3, 0, 0, 0 });
        MDBCompactor.CompactDatabase(database);
        // The database must be left as a copy without the trailing zero bytes, and the .compacted
        // file must no longer exist.
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(database));
        Assert.False(File.Exists(database + ".compacted"));
    }
}
