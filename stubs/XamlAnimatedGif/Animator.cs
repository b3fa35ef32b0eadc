// Stand-in for the Animator of XamlAnimatedGif.dll, an outside library no package registry serves.
// It decodes a GIF with GifBitmapDecoder (frame position, delay and disposal from the frame
// metadata), composes the frames on a WriteableBitmap the Image shows, steps through them with a
// DispatcherTimer and plays them once; then it raises AnimationBehavior.AnimationCompleted.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace XamlAnimatedGif
{
    /// <summary>
    /// Plays the frames of one GIF in one Image.
    /// </summary>
    public class Animator : IDisposable
    {
        private class Frame
        {
            public Int32Rect Rect;
            public byte[] Pixels;
            public TimeSpan Delay;
            public int Disposal;
        }

        private const int DisposalRestoreBackground = 2;
        private const int DisposalRestorePrevious = 3;

        private readonly Image image;
        private readonly List<Frame> frames = new List<Frame>();
        private readonly WriteableBitmap canvas;
        private readonly byte[] canvasPixels;
        private readonly int canvasStride;
        private byte[] savedPixels;
        private DispatcherTimer timer;
        private int frameIndex = 0;
        private bool isCompleted = false;
        private bool isDisposed = false;

        internal Animator(Image image, Uri uri)
        {
            this.image = image;
            GifBitmapDecoder decoder = new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            foreach (BitmapFrame bitmapFrame in decoder.Frames)
            {
                BitmapMetadata metadata = bitmapFrame.Metadata as BitmapMetadata;
                // The delay is in 1/100 s; like browsers, a delay under 20 ms plays as 100 ms.
                int delay = Query(metadata, "/grctlext/Delay", 0);
                Frame frame = new Frame
                {
                    Rect = new Int32Rect(Query(metadata, "/imgdesc/Left", 0), Query(metadata, "/imgdesc/Top", 0), bitmapFrame.PixelWidth, bitmapFrame.PixelHeight),
                    Delay = TimeSpan.FromMilliseconds(delay < 2 ? 100 : delay * 10),
                    Disposal = Query(metadata, "/grctlext/Disposal", 0),
                    Pixels = new byte[bitmapFrame.PixelWidth * bitmapFrame.PixelHeight * 4]
                };
                new FormatConvertedBitmap(bitmapFrame, PixelFormats.Bgra32, null, 0).CopyPixels(frame.Pixels, bitmapFrame.PixelWidth * 4, 0);
                frames.Add(frame);
            }

            BitmapMetadata gifMetadata = null;
            try
            {
                gifMetadata = decoder.Metadata;
            }
            catch (Exception)
            {
                // No container metadata: the first frame gives the size.
            }
            int width = Query(gifMetadata, "/logscrdesc/Width", 0);
            int height = Query(gifMetadata, "/logscrdesc/Height", 0);
            if (width <= 0 || height <= 0)
            {
                width = decoder.Frames[0].PixelWidth;
                height = decoder.Frames[0].PixelHeight;
            }
            canvas = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            canvasStride = width * 4;
            canvasPixels = new byte[canvasStride * height];
            ShowFrame();
            image.Source = canvas;
        }

        internal int FrameCount
        {
            get { return frames.Count; }
        }

        /// <summary>
        /// Plays from the current frame, or from the first once the animation has completed.
        /// </summary>
        public void Play()
        {
            if (isDisposed)
            {
                return;
            }
            if (timer == null)
            {
                timer = new DispatcherTimer(DispatcherPriority.Render, image.Dispatcher);
                timer.Tick += Timer_Tick;
            }
            if (isCompleted)
            {
                isCompleted = false;
                frameIndex = 0;
                savedPixels = null;
                Array.Clear(canvasPixels, 0, canvasPixels.Length);
                ShowFrame();
            }
            timer.Interval = frames[frameIndex].Delay;
            timer.Start();
        }

        /// <summary>
        /// Stops at the current frame.
        /// </summary>
        public void Pause()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Stops for good and releases the frames; the Image keeps the frame it shows.
        /// </summary>
        public void Dispose()
        {
            Pause();
            isDisposed = true;
            frames.Clear();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (isDisposed)
            {
                return;
            }
            if (frameIndex >= frames.Count - 1)
            {
                // The last frame has had its delay and stays on screen. The handler may dispose
                // this animator.
                timer.Stop();
                isCompleted = true;
                image.RaiseEvent(new AnimationCompletedEventArgs(image));
                return;
            }
            DisposeFrame(frames[frameIndex]);
            frameIndex++;
            ShowFrame();
            timer.Interval = frames[frameIndex].Delay;
        }

        /// <summary>
        /// Draws the current frame over the canvas: its transparent pixels leave the canvas as it
        /// is.
        /// </summary>
        private void ShowFrame()
        {
            Frame frame = frames[frameIndex];
            if (frame.Disposal == DisposalRestorePrevious)
            {
                savedPixels = (byte[])canvasPixels.Clone();
            }
            int canvasWidth = canvasStride / 4;
            int canvasHeight = canvasPixels.Length / canvasStride;
            for (int y = 0; y < frame.Rect.Height && frame.Rect.Y + y < canvasHeight; y++)
            {
                for (int x = 0; x < frame.Rect.Width && frame.Rect.X + x < canvasWidth; x++)
                {
                    int source = (y * frame.Rect.Width + x) * 4;
                    if (frame.Pixels[source + 3] != 0)
                    {
                        Buffer.BlockCopy(frame.Pixels, source, canvasPixels, (frame.Rect.Y + y) * canvasStride + (frame.Rect.X + x) * 4, 4);
                    }
                }
            }
            canvas.WritePixels(new Int32Rect(0, 0, canvasWidth, canvasHeight), canvasPixels, canvasStride, 0);
        }

        /// <summary>
        /// Applies the GIF disposal method of a frame that is being replaced by the next one.
        /// </summary>
        private void DisposeFrame(Frame frame)
        {
            if (frame.Disposal == DisposalRestoreBackground)
            {
                int canvasWidth = canvasStride / 4;
                int canvasHeight = canvasPixels.Length / canvasStride;
                for (int y = frame.Rect.Y; y < frame.Rect.Y + frame.Rect.Height && y < canvasHeight; y++)
                {
                    int width = Math.Min(frame.Rect.Width, canvasWidth - frame.Rect.X);
                    if (width > 0)
                    {
                        Array.Clear(canvasPixels, y * canvasStride + frame.Rect.X * 4, width * 4);
                    }
                }
            }
            else if (frame.Disposal == DisposalRestorePrevious && savedPixels != null)
            {
                Buffer.BlockCopy(savedPixels, 0, canvasPixels, 0, canvasPixels.Length);
            }
        }

        /// <summary>
        /// A numeric metadata value, or the default when it is missing or unreadable.
        /// </summary>
        private static int Query(BitmapMetadata metadata, string query, int defaultValue)
        {
            try
            {
                object value = metadata == null ? null : metadata.GetQuery(query);
                return value == null ? defaultValue : Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
