/*
 * Test helpers that write a small PNG to disk and compare two images pixel by pixel.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Program.Tests
{
    public static class Pictures
    {
        /// <summary>Writes a PNG of the given width and returns its path.</summary>
        public static string Png(string path, int width)
        {
            using (var bmp = new Bitmap(width, 3))
            {
                // One red corner pixel keeps the picture from being a single flat colour.
                bmp.SetPixel(0, 0, Color.Red);
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        public static void AssertSame(Image expected, Image actual)
        {
            // Both images are copied into Bitmaps so GetPixel works whatever Image subclass was
            // passed. The sizes must match before each pixel's ARGB value is compared.
            var a = new Bitmap(expected);
            var b = new Bitmap(actual);
            Assert.Equal(a.Size, b.Size);
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    Assert.Equal(a.GetPixel(x, y).ToArgb(), b.GetPixel(x, y).ToArgb());
        }
    }
}
