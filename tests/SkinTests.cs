/*
 * Renders and reads back skin content through SkinHelper: composite images drawn from named
 * elements, fonts, brushes, colours and sizes, fallback from the active skin to the standard one,
 * translation with its optional log, and resetting the FPU control word before fonts are used.
 * Images are checked pixel by pixel with Drawn and InkedWidth. The translation test changes the
 * working directory and a registry value, and the FPU test turns on a static mode, restoring each
 * in a finally block so other tests run unaffected.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Threading;
using CALRILOR.Backend.Common;
using CALRILOR.Public;
using Microsoft.Win32;
using Xunit;

public class SkinTests
{
    public SkinTests()
    {
        Host.Start();
    }

    /// <summary>
    /// Supplies the values that image elements fill in: a label text, a 10x10 red icon and a false
    /// flag.
    /// </summary>
    private static Hashtable Parameters()
    {
        Bitmap icon = new Bitmap(10, 10);
        Graphics.FromImage(icon).Clear(Color.Red);
        return new Hashtable { { "@label", "Hello" }, { "@icon", icon }, { "@hidden", false } };
    }

    /// <summary>
    /// True when any pixel in the half-open box from left to right and top to bottom has non-zero
    /// alpha; for example 12, 2, 18, 8 tests columns 12 to 17 and rows 2 to 7.
    /// </summary>
    private static bool Drawn(Bitmap image, int left, int top, int right, int bottom)
    {
        for (int x = left; x < right; x++)
        {
            for (int y = top; y < bottom; y++)
            {
                if (image.GetPixel(x, y).A != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Drops fully transparent columns from the right and returns how many are left, so an 80-wide
    /// image with ink only up to column 39 gives 40, and a blank one gives 0.
    /// </summary>
    private static int InkedWidth(Bitmap image)
    {
        int width = image.Width;
        while (width > 0 && !Drawn(image, width - 1, 0, width, image.Height))
        {
            width--;
        }
        return width;
    }

    [Fact]
    public void RendersEachElementOfACompositeImageWithBaseSkinFallbacks()
    {
        SkinHelper skin = new SkinHelper("Plugin", "skin.xml", "2");
        Bitmap image = (Bitmap)skin.getNamedImage("All", Parameters());
        Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(5, 5).ToArgb());
        Assert.True(Drawn(image, 12, 2, 18, 8));
        Assert.Equal(Color.Red.ToArgb(), image.GetPixel(25, 5).ToArgb());
        Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(35, 5).ToArgb());
        Assert.Equal(Color.Red.ToArgb(), image.GetPixel(45, 5).ToArgb());
        Assert.True(Drawn(image, 50, 0, 80, 10));
        Assert.True(Drawn(image, 0, 10, 30, 20));
        Assert.Equal(Color.Red.ToArgb(), image.GetPixel(35, 15).ToArgb());
        // Dot comes from the active BaseSkin, its colour Sea from the standard one.
        Assert.Equal(255, image.GetPixel(45, 15).B);
        Assert.InRange(image.GetPixel(45, 15).A, 100, 160);
        Assert.Equal(0, image.GetPixel(75, 15).A);
        // A second request with equal parameters returns the same cached bitmap rather than
        // drawing again.
        Assert.Same(image, skin.getNamedImage("All", Parameters()));
        // An outline over 4 pixels wide is drawn as a path, and its text is as big as DrawText's.
        int textWidth = InkedWidth((Bitmap)skin.getNamedImage("Text"));
        Assert.InRange(InkedWidth((Bitmap)skin.getNamedImage("Outlined")), textWidth, textWidth + 5);
        // The clock is redrawn when the short time changes, here each second.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // A short time pattern with seconds makes the clock text change every second, and the 1100
        // ms sleep guarantees such a change.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB") { DateTimeFormat = { ShortTimePattern = "HH:mm:ss" } };
        try
        {
            Image clock = skin.getNamedImage("Clock");
            Thread.Sleep(1100);
            Assert.NotSame(clock, skin.getNamedImage("Clock"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SkinFileFallsBackToTheStandardSkin()
    {
        // With the third argument "9" the file read carries Version 3, while an empty argument
        // gives the file with Version 2.
        Assert.Equal("3", new SkinHelper("Plugin", "skin.xml", "9").getNode("/settings/Version").InnerText);
        Assert.Equal("2", new SkinHelper("Plugin", "skin.xml", "").getNode("/settings/Version").InnerText);
        // A plugin with no folder of its own gets a resource directory under the standard skin,
        // while "None" has no skin file anywhere and throws.
        Assert.EndsWith(@"Standard\Missing\", new SkinHelper("Missing", "skin.xml").getResourceDirectory());
        Assert.Throws<Exception>(() => new SkinHelper("None", "skin.xml"));
        // An image that isn't defined is drawn at 20x20, though getNamedImageSize reports 100x100
        // for the same name.
        Assert.Equal(new Size(20, 20), new SkinHelper("Plugin", "skin.xml").getNamedImage("Nothing").Size);
    }

    [Fact]
    public void NamedStylesColoursAndSizes()
    {
        SkinHelper skin = new SkinHelper("Plugin", "skin.xml");
        Font big = skin.getNamedFont("Big");
        Assert.Equal(12, big.Size);
        Assert.Equal(FontStyle.Italic, big.Style);
        Assert.Equal(FontStyle.Bold, skin.getNamedFont("Plain").Style);
        Assert.Equal(Color.Blue.ToArgb(), ((SolidBrush)skin.getNamedFontBrush("Big")).Color.ToArgb());
        Assert.Equal(Color.Red.ToArgb(), ((SolidBrush)skin.getNamedFontBrush("Plain")).Color.ToArgb());
        Assert.IsType<LinearGradientBrush>(skin.getNamedBrush("Fade", new Rectangle(0, 0, 10, 10)));
        Assert.Equal(Color.Yellow.ToArgb(), ((LinearGradientBrush)skin.getNamedBrush("Bell", new Rectangle(0, 0, 10, 10))).LinearColors[1].ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), ((SolidBrush)skin.getNamedBrush("Sky")).Color.ToArgb());
        Assert.Same(Brushes.Green, skin.getNamedBrush("Unknown", Brushes.Green));
        // Six hex digits give an opaque colour and eight put alpha first, so #80102030 has alpha
        // 128; an unknown name gives White.
        Assert.Equal(Color.FromArgb(16, 32, 48), skin.getNamedColor("#102030"));
        Assert.Equal(Color.FromArgb(128, 16, 32, 48), skin.getNamedColor("#80102030"));
        Assert.Equal(Color.Red, skin.getNamedColor("Red"));
        Assert.Equal(Color.Lime, skin.getNamedColor("Alias"));
        Assert.Equal(Color.FromArgb(128, 0, 255, 255), skin.getNamedColor("Sea"));
        Assert.Equal(Color.White, skin.getNamedColor("Unknown"));
        Assert.Equal(new Size(80, 20), skin.getNamedImageSize("All"));
        Assert.Equal(new Size(100, 100), skin.getNamedImageSize("Nothing"));
        Assert.Equal(new Rectangle(50, 0, 30, 20), skin.getNamedImageElementRect("All", "title"));
        Assert.Equal(new Rectangle(50, 0, 30, 20), skin.getNamedImageElementRects("All")["title"]);
        Assert.Equal(new Rectangle(2, 2, 6, 6), skin.getNamedImageElementRects("Dot")["centre"]);
    }

    [Fact]
    public void TranslatesFromLanguageFileAndLogsNewTexts()
    {
        string workingDirectory = Environment.CurrentDirectory;
        // The LogTranslations value under this key turns the translation log on and is set back to
        // 0 afterwards.
        RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\solridor");
        Directory.SetCurrentDirectory(Host.Data(""));
        // The translation log goes to c:\translate.txt, which MONO_IOMAP finds in the folder "c:".
        Directory.CreateDirectory("c:");
        key.SetValue("LogTranslations", 1);
        try
        {
            SkinHelper skin = new SkinHelper("Plugin", "skin.xml");
            Assert.Equal("Bonjour", skin.getTranslation("Hello"));
            // "Other" is asked for twice but written to the log once, and "Hello" is logged even
            // though it has a translation.
            Assert.Equal("Broken", skin.getTranslation("Broken"));
            Assert.Equal("Other", skin.getTranslation("Other"));
            Assert.Equal("Other", skin.getTranslation("Other"));
            using (StreamReader log = new StreamReader(new FileStream(@"c:\translate.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Equal("\"Hello\"\n\"Broken\"\n\"Other\"\n", log.ReadToEnd());
            }
        }
        finally
        {
            key.SetValue("LogTranslations", 0);
            Directory.SetCurrentDirectory(workingDirectory);
        }
    }

    [Fact]
    public void SkinConfigurationReadsEachTasksSkinFile()
    {
        SkinConfiguration configuration = new SkinConfiguration(Host.Data("skin/Active"), Host.Data("skin/Standard"));
        Assert.Equal("2", configuration.getValue("Plugin", "/settings/Version"));
        // A path with no node in the skin file throws rather than returning null.
        Assert.Throws<NullReferenceException>(() => configuration.getValue("Plugin", "/settings/Nothing"));
    }

    [Fact]
    public void FixFPUResetsTheControlWordBeforeEachFont()
    {
        // A mask of 0xfffff with a zero value clears every control bit, and a zero mask only reads
        // the word back.
        FixFPU._controlfp(0, 0xfffff);
        FixFPU.ResetFPU();
        Assert.Equal(FixFPU._CW_DEFAULT, FixFPU._controlfp(0, 0));
        FixFPU._controlfp(0, 0xfffff);
        // The mode is static, so it is switched off in the finally block to keep later tests from
        // running with it.
        SkinHelper.setFixFPUMode(true);
        try
        {
            Assert.True(Drawn((Bitmap)new SkinHelper("Plugin", "skin.xml").getNamedImage("All", Parameters()), 50, 0, 80, 10));
            Assert.Equal(FixFPU._CW_DEFAULT, FixFPU._controlfp(0, 0));
        }
        finally
        {
            SkinHelper.setFixFPUMode(false);
        }
    }
}
