/*
 * Static helpers that build WPF bitmaps from file paths, GDI+ bitmaps and other bitmap sources.
 * The path loaders and the resizing helper log any exception and return null, so callers must
 * handle a null result. BitmapToImageSource returns null only for a null input, and it lets
 * conversion errors propagate after freeing the GDI handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Mascot_TX
{
    public class ImageHelper
    {
        public static BitmapImage BitmapImage_IgnoreImageCache(String imagePath)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // IgnoreImageCache makes WPF decode the file again instead of reusing an image
                // cached for the same URI, so changes to the file on disk show up.
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                // The path must form an absolute URI; otherwise the Uri constructor throws and the
                // method returns null.
                image.UriSource = new Uri(imagePath);
                image.EndInit();
                return image;
            }
            catch (Exception ex)
            {
                Mascot_TX.Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());

                return null;
            }
        }

        public static BitmapImage OpenBitmapImage(String imagePath)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the file is not held open
                // after the call returns.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(imagePath);
                image.EndInit();
                return image;
            }
            catch (Exception ex)
            {
                Mascot_TX.Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());

                return null;
            }
        }

        public static BitmapSource BitmapToImageSource(Bitmap bmp)
        {
            if (bmp is null)
            {
                return null;
            }
            // GetHbitmap allocates a GDI bitmap that the garbage collector does not track, which
            // is why DeleteObject runs in the finally block even when conversion throws.
            IntPtr hbitmap = bmp.GetHbitmap();

            try
            {
                // The empty rectangle and the default size options copy the whole bitmap at its
                // own size.
                return Imaging.CreateBitmapSourceFromHBitmap(
                            hbitmap,
                            IntPtr.Zero,
                            Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {//释放GDI dispose the bitmap
                WinApiHelper.DeleteObject(hbitmap);
            }
        }

        public static BitmapImage BitmapSource2BitmapImage(BitmapSource bitmapSource, System.Drawing.Size size)
        {
            try
            {
                // The source is encoded as PNG into memory and decoded again, which lets the
                // decode pixel size below set the output size.
                using (var ms = new MemoryStream())
                {
                    var encoder = new PngBitmapEncoder();
                    var bitmapImage = new BitmapImage();
                    encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                    encoder.Save(ms);
                    ms.Position = 0;
                    bitmapImage.BeginInit();
                    // OnLoad reads the stream fully in EndInit, so disposing the MemoryStream at
                    // the end of the using block leaves the image intact.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = ms;
                    // When both height and width are set, the image is scaled to exactly that size
                    // without keeping its aspect ratio. A zero leaves that axis to follow the
                    // other one.
                    bitmapImage.DecodePixelHeight = size.Height;
                    bitmapImage.DecodePixelWidth = size.Width;
                    bitmapImage.EndInit();
                    // Freezing makes the image read-only so it can be used from other threads.
                    bitmapImage.Freeze();
                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                Mascot_TX.Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());

                return null;
            }
        }
    }
}
