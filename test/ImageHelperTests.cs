/*
 * Tests ImageHelper.MakeThumbnail on PNGs drawn in memory. DrawPng paints equal vertical colour
 * bands, and Load decodes the thumbnail bytes back into an image. The test then checks sizes, the
 * output format and pixel colours.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using Zalvotia.Abp.Upload.Uploads;

namespace Zalvotia.Abp.Upload.Tests;

public class ImageHelperTests
{
    [Fact]
    public void MakeThumbnail_ScalesCropsOrStretchesByMode()
    {
        var photo = DrawPng(640, 480, Color.Gray);
        // With "W" the width is fixed: 640×480 into 100 wide gives a height of 480*100/640 = 75,
        // whatever the requested height.
        Assert.Equal(new Size(100, 75), Load(ImageHelper.MakeThumbnail(photo, 100, 100, "W")).Size);
        // With "H" the height is fixed: 60 high gives a width of 640*60/480 = 80.
        Assert.Equal(new Size(80, 60), Load(ImageHelper.MakeThumbnail(photo, 100, 60, "H")).Size);
        var stretched = Load(ImageHelper.MakeThumbnail(photo, 50, 70, "HW"));
        Assert.Equal(new Size(50, 70), stretched.Size);
        // "HW" stretches to exactly 50×70 with no regard for the aspect ratio, and its bytes
        // decode as BMP rather than PNG.
        Assert.Equal(ImageFormat.Bmp, stretched.RawFormat);

        // Left quarter red, middle half green, right quarter blue: "Cut" keeps only the middle.
        var cut = (Bitmap)Load(ImageHelper.MakeThumbnail(DrawPng(400, 200, Color.Red, Color.Lime, Color.Lime, Color.Blue), 100, 100, "Cut"));
        Assert.Equal(new Size(100, 100), cut.Size);
        // The central 200×200 square of the 400×200 source spans x 100 to 300, all lime. Pixels
        // near both edges of the 100-pixel result must therefore be lime, which shows no red or
        // blue band was kept.
        foreach (var x in new[] { 3, 50, 96 })
        {
            Assert.Equal(Color.Lime.ToArgb(), cut.GetPixel(x, 50).ToArgb());
        }
    }

    private static Image Load(byte[] bytes)
    {
        return Image.FromStream(new MemoryStream(bytes));
    }

    private static byte[] DrawPng(int width, int height, params Color[] bands)
    {
        using var bitmap = new Bitmap(width, height);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            // The width is divided with integer division, so when it is not a multiple of the band
            // count, the rightmost leftover columns stay unpainted.
            var bandWidth = width / bands.Length;
            for (var i = 0; i < bands.Length; i++)
            {
                graphics.FillRectangle(new SolidBrush(bands[i]), i * bandWidth, 0, bandWidth, height);
            }
        }
        using var stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Png);
        return stream.ToArray();
    }
}
