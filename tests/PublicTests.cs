/*
 * Exercises the CALRILOR.Public API end to end: the logger's level filtering and rollover, the
 * folder browser, key mappings, channel and programme data, and the text forms of settings. Each
 * test builds its objects from scratch, but Logger, Programme and ScheduledRecording keep static
 * state (log level, file size limit, demand loader) that later calls in the same process see.
 * Host.Start runs before every test through the constructor.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CALRILOR.Public;
using Xunit;

public class PublicTests
{
    /// <summary>
    /// Reports what the last folder browse was given: the title is copied into the buffer, the
    /// owner window comes back through the out parameter, and the return value is compared with an
    /// expected value for each set of options.
    /// </summary>
    [DllImport("shell32.dll")]
    private static extern int StubLastBrowse(StringBuilder title, int size, out IntPtr owner);

    public PublicTests()
    {
        Host.Start();
    }

    /// <summary>
    /// Reads the log that sits beside the assembly holding Logger, named after the app domain plus
    /// the suffix (".log" or "-1.log" for the rolled-over copy); FileShare.ReadWrite lets the file
    /// be opened while the logger still holds it for writing.
    /// </summary>
    private static string LogText(string suffix)
    {
        string log = Path.Combine(Path.GetDirectoryName(typeof(Logger).Assembly.Location), AppDomain.CurrentDomain.FriendlyName + suffix);
        using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            return reader.ReadToEnd();
        }
    }

    [Fact]
    public void LoggerWritesLevelledLinesBesideTheAssemblyAndRollsOver()
    {
        // Called before any line is written, because each batch below is read straight back from
        // the file.
        Logger.ActivelyFlushLog();
        Logger.SetLogLevel("debug");
        Logger.Info("info line");
        Logger.Error("error line");
        Logger.Warning("warning line");
        Logger.Verbose("verbose line");
        string log = LogText(".log");
        // Single throws if no line or more than one line ends with the message, so a duplicated or
        // lost line fails here; the level sits between tab characters.
        Assert.Contains("\tINFO\t", log.Split('\n').Single(line => line.EndsWith("info line")));
        Assert.Contains("\tERROR\t", log.Split('\n').Single(line => line.EndsWith("error line")));
        Assert.Contains("\tWARNING\t", log.Split('\n').Single(line => line.EndsWith("warning line")));
        Assert.Contains("\tVERBOSE\t", log.Split('\n').Single(line => line.EndsWith("verbose line")));
        Logger.SetLogLevel("info");
        Logger.Verbose("hidden verbose");
        Logger.Info("shown info");
        Logger.SetLogLevel("error");
        Logger.Warning("hidden warning");
        Logger.Error("shown error");
        Logger.SetLogLevel("debug");
        log = LogText(".log");
        // Only "hidden verbose" under level info and "hidden warning" under level error contain
        // "hidden", so both must have been filtered out.
        Assert.DoesNotContain("hidden", log);
        Assert.Contains("shown info", log);
        Assert.Contains("shown error", log);
        // A one-byte limit makes the next write roll the file over; the limit goes back to 0
        // before the file is read, so later writes use that setting again.
        Logger.SetMaxLogfileSize(1);
        Logger.Info("before rollover");
        Logger.SetMaxLogfileSize(0);
        Assert.Contains("Rolling over log file", LogText("-1.log"));
        Assert.Contains("Rollover complete...", LogText(".log"));
    }

    [Fact]
    public void FolderBrowserReturnsFileSystemFoldersAndCancelsVirtualOnes()
    {
        FolderBrowser browser = new FolderBrowser();
        browser.StartLocation = FolderBrowser.FolderID.MyDocuments;
        browser.ShowTextBox = true;
        browser.Description = "Pick recordings";
        // MyDocuments resolves to $HOME/Documents on this host.
        Assert.Equal(DialogResult.OK, browser.ShowDialog());
        Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents"), browser.DirectoryPath);
        StringBuilder title = new StringBuilder(260);
        IntPtr owner;
        Assert.Equal(0x13, StubLastBrowse(title, title.Capacity, out owner));
        Assert.Equal("Pick recordings", title.ToString());
        using (Form form = new Form())
        {
            browser.StartLocation = FolderBrowser.FolderID.Desktop;
            browser.ShowNetworkFolders = true;
            Assert.Equal(DialogResult.OK, browser.ShowDialog(form));
            Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Desktop"), browser.DirectoryPath);
            // ShowDialog(form) passes the form's handle as the owner window, which the next
            // assertion checks.
            Assert.Equal(0x11, StubLastBrowse(title, title.Capacity, out owner));
            Assert.Equal(form.Handle, owner);
        }
        browser.StartLocation = FolderBrowser.FolderID.MyComputer;
        // MyComputer is not a file-system folder, so the dialog cancels, and still cancels once
        // OnlyFilesystem is false; DirectoryPath keeps the Desktop path from the last successful
        // browse.
        Assert.Equal(DialogResult.Cancel, browser.ShowDialog());
        browser.OnlyFilesystem = false;
        Assert.Equal(DialogResult.Cancel, browser.ShowDialog());
        Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Desktop"), browser.DirectoryPath);
    }

    [Fact]
    public void KeyMappingsComeFromInstallFolderFirstAndCarryModifiers()
    {
        // A bare file name is looked up in the install folder first, where P maps to Play; the
        // copy under Host.Data maps P to Pause, and a file that can't be found yields null for
        // every key.
        KeyCommandHelper keys = new KeyCommandHelper("keys.xml");
        Assert.Equal("Play", keys.KeyMapping(new KeyEventArgs(Keys.P)));
        Assert.Equal("Ok", keys.KeyMapping(new KeyEventArgs(Keys.Enter)));
        Assert.Equal("Guide", keys.KeyMapping(new KeyEventArgs(Keys.G | Keys.Control | Keys.Alt)));
        // P with Shift still resolves to Play, while X has no mapping and gives null.
        Assert.Equal("Play", keys.KeyMapping(new KeyEventArgs(Keys.P | Keys.Shift)));
        Assert.Null(keys.KeyMapping(new KeyEventArgs(Keys.X)));
        Assert.Equal("Pause", new KeyCommandHelper(Host.Data("keys/keys.xml")).KeyMapping(new KeyEventArgs(Keys.P)));
        Assert.Null(new KeyCommandHelper("none.xml").KeyMapping(new KeyEventArgs(Keys.P)));
    }

    [Fact]
    public void ChannelKeepsDataForEachCaptureSource()
    {
        // Each property reads or writes the data of the current capture source, which follows the
        // last added source or the last hint given.
        Channel channel = new Channel();
        channel.setName("BBC ONE");
        Assert.True(channel.channelEnabled);
        channel.addChannelSourceSpecifics(7, new Channel.ChannelSource());
        // A request without a prefix is stored with "T:" in front; the display puts the name after
        // ">" first, then four spaces and the request in brackets, and shows just the request when
        // that name is empty.
        channel.channelTuningRequest = "506000,4164:>BBC ONE";
        Assert.Equal("T:506000,4164:>BBC ONE", channel.channelTuningRequest);
        Assert.Equal("BBC ONE    (T:506000,4164:>BBC ONE)", channel.channelTuningRequestDisplay);
        channel.channelTuningRequest = "714000:>";
        Assert.Equal("T:714000:>", channel.channelTuningRequestDisplay);
        // The page text is read as hex, so "888" gives 0x888; text that can't be parsed gives 0.
        channel.channelSourceSubtitlePage = "888";
        Assert.Equal(0x888, channel.getChannelSourceSpecifics(7).subtitlePage);
        channel.channelSourceSubtitlePage = "zz";
        Assert.Equal("0", channel.channelSourceSubtitlePage);
        channel.addChannelSourceSpecifics(8, new Channel.ChannelSource { enabled = true, tuningRequest = "T:5" });
        Assert.True(channel.channelEnabled);
        Assert.Equal("T:5", channel.channelTuningRequestDisplay);
        // Hint 7 switches back to the default source, which is disabled; hint 9 matches no source,
        // so the request reads as null and the source number throws.
        channel.setLastCaptureSourceHint(7);
        Assert.False(channel.channelEnabled);
        channel.setLastCaptureSourceHint(9);
        Assert.Null(channel.channelTuningRequest);
        Assert.Throws<NullReferenceException>(() => channel.channelSourceNumber);
        Assert.Equal("BBC ONE", channel.channelName);
        channel.setDisplayName("One");
        Assert.Equal("One", channel.channelName);
        channel.addProgramme(new Programme());
        Assert.Single(channel.getProgrammeList());
    }

    /// <summary>
    /// Counts every load so the test can check that each value is loaded once and then kept.
    /// </summary>
    private class Loader : IDemandLoader
    {
        public int loads;

        public Programme LoadProgramme(int oid)
        {
            loads++;
            Programme programme = new Programme();
            programme.setOID(oid);
            return programme;
        }

        public ArrayList LoadGenreListForProgramme(int oid)
        {
            loads++;
            return new ArrayList { "Genre of " + oid };
        }
    }

    [Fact]
    public void ProgrammesAndSchedulesLoadOnDemand()
    {
        Loader loader = new Loader();
        Programme.setDemandLoader(loader);
        ScheduledRecording.setDemandLoader(loader);
        Programme programme = new Programme();
        programme.setOID(12);
        // The genre list is loaded on first use and kept, so the second call adds no load.
        Assert.Equal(new ArrayList { "Genre of 12" }, programme.getGenreList());
        programme.getGenreList();
        ScheduledRecording recording = new ScheduledRecording();
        // With no programme OID set, null comes back without calling the loader; the two counted
        // loads are the genre list and programme 12.
        Assert.Null(recording.getProgramme());
        recording.setProgrammeOID(12);
        Assert.Equal(12, recording.getProgramme().getOID());
        recording.getProgramme();
        Assert.Equal(2, loader.loads);
        ReoccuringRecordingExtras extras = new ReoccuringRecordingExtras();
        extras.setDayMask(ReoccuringRecordingExtras.DAY_SUNDAY | ReoccuringRecordingExtras.DAY_SATURDAY);
        Assert.True(extras.recordOnSunday() && extras.recordOnSaturday());
        Assert.False(extras.recordOnMonday() || extras.recordOnTuesday() || extras.recordOnWednesday() || extras.recordOnThursday() || extras.recordOnFriday());
    }

    [Fact]
    public void SettingsTextForms()
    {
        Assert.Equal("True", new SettingTrueFalse("a", "", true).ToString());
        Assert.Equal("Disabled", new SettingEnabledDisabled("b", "", false).ToString());
        Assert.Equal("42", new SettingInt("c", "", 42).ToString());
        Assert.Equal("VMR9", new SettingStringSelect("d", "", "VMR9", new[] { "VMR7", "VMR9" }).ToString());
        // A custom setting built with null values throws when turned into text.
        Assert.Throws<NullReferenceException>(() => new SettingCustom("e", "", null, null).ToString());
    }
}
