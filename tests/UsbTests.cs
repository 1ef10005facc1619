/*
 * Checks DriverWrapper against device descriptions in data/devices, which the static constructor
 * points to before any test runs.
 */
using System;
using System.IO;
using ObvaRo.USB;
using Xunit;

public class UsbTests
{
    static UsbTests()
    {
        Environment.SetEnvironmentVariable("OBVARO_USB_DEVICES", Path.GetFullPath("data/devices"));
    }

    [Fact]
    public void FindDeviceOpensPresentAndRefusesAbsent()
    {
        DriverWrapper.FindDevice("Blaster");
        Exception e = Assert.Throws<Exception>(() => DriverWrapper.FindDevice("Nothing"));
        Assert.Contains("Nothing", e.Message);
    }

    [Fact]
    public void StringDescriptorsStopAtFirstMissing()
    {
        DriverWrapper wrapper = new DriverWrapper("Blaster");
        // Descriptors are read in order up to the count and stop at the first missing one, so
        // asking for 3 returns the 2 present.
        Assert.Equal(new object[] { "Obvaro", "USB-UIRT" }, wrapper.GetStringDescriptors(3));
        Assert.Empty(wrapper.GetStringDescriptors(0));
        Assert.Equal("Blaster", wrapper.GetDeviceName());
        wrapper.__dtor();
    }
}
