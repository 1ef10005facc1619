/*
 * Runs three unrelated jobs from the command line: it saves a named skin image as a PNG, prints a
 * device's string descriptors, and starts a DVB-T recording. The arguments are read by position
 * and none is checked, so with fewer than eight arguments an IndexOutOfRangeException is thrown.
 */
using System;
using System.Drawing.Imaging;
using CALRILOR.Public;
using NativeUtilities;
using ObvaRo.USB;

/// <summary>
/// Example: Example skinFolder plugin skinFile imageName image.png device channelTuningRequest recording
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string skinFolder = System.IO.Path.GetFullPath(args[0]);
        SkinHelper.setSkinDirectories(skinFolder, skinFolder);
        new SkinHelper(args[1], args[2]).getNamedImage(args[3]).Save(args[4], ImageFormat.Png);
        Console.WriteLine("Wrote " + args[4]);

        DriverWrapper.FindDevice(args[5]);
        foreach (object descriptor in new DriverWrapper(args[5]).GetStringDescriptors(8))
        {
            Console.WriteLine(args[5] + ": " + descriptor);
        }

        string recording = new BDARecorder().StartRecording("DVB-T", 0, args[7], IntPtr.Zero, new ChannelTuning(0, args[6]), 0, 0, 0, 0, false);
        Console.WriteLine("Recorded " + args[6] + " into " + recording);
        return 0;
    }
}
