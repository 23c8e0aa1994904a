/*
 * Recolours an image while keeping its shape. OverlayImage copies the raw pixels, paints every
 * pixel that is not fully transparent with one colour, and writes them into a WriteableBitmap.
 * ConvertWriteableBitmapToBitmapImage then re-encodes the result through an in-memory PNG into a
 * frozen BitmapImage.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using MediaColor = System.Windows.Media.Color;

namespace lanlevex.BO
{
    public class BitmapHelper
    {
        public static BitmapImage ConvertWriteableBitmapToBitmapImage(WriteableBitmap wbm)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(wbm));
                encoder.Save(stream);

                image.BeginInit();
                // OnLoad decodes the whole PNG during EndInit, so the image stays valid after the
                // using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that built it.
                image.Freeze();
            }

            return image;
        }
        public static BitmapImage OverlayImage(BitmapImage original, MediaColor color)
        {
            BitmapSource bs = original;
            // Each pixel is treated as four bytes with alpha last. For width 3 the stride is 12,
            // so pixel (x=2, y=1) starts at 1*12+8=20 and its alpha is byte 23.
            int stride = bs.PixelWidth * 4;
            int size = bs.PixelHeight * stride;
            byte[] pixels = new byte[size];
            bs.CopyPixels(pixels, stride, 0);
            WriteableBitmap final = new WriteableBitmap(original);


            final.Lock();
            for (int y = 0; y < bs.PixelHeight; y++)
            {
                for (int x = 0; x < bs.PixelWidth; x++)
                {
                    // Calculate the index of the pixel in the raw pixel array.
                    int index = y * stride + 4 * x;
                    byte alpha = pixels[index + 3];
                    // Only colour bytes change and alpha is kept, so semi-transparent edges keep
                    // their softness while fully transparent pixels stay untouched.
                    if (alpha != 0)
                    {
                        // Bytes are written in blue, green, red order to match the four-byte
                        // layout read above.
                        pixels[index] = color.B;
                        pixels[index + 1] = color.G;
                        pixels[index + 2] = color.R;
                    }
                }
            }

            // copy the data into the writable bitmap.
            Int32Rect rect = new Int32Rect(0, 0, bs.PixelWidth, bs.PixelHeight);
            final.WritePixels(rect, pixels, stride, 0);
            final.Unlock();
            return ConvertWriteableBitmapToBitmapImage(final);
        }
    }
}
