/*
 * Renders still frames from a video file with a muted WPF MediaPlayer and stacks them into a
 * vertical PNG strip. SetSource must be called first: it opens the file and leaves the player
 * paused. GetThumbnail then seeks to a time, waits, and draws the current frame at the video's
 * natural size. GenerateThumbnailStrips samples evenly spaced frames over the whole duration and
 * passes them to GenerateStrip for cropping and stacking. It then returns the bytes of the written
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TALVEVO.TourManager.Classes
{
    public class ThumbnailRenderer
    {
        private readonly MediaPlayer player;
        /// <summary>
        /// Reset when a new source is opened and set once opening succeeds or fails.
        /// </summary>
        private readonly ManualResetEvent loadEvent;

        public ThumbnailRenderer()
        {
            loadEvent = new ManualResetEvent(false);
            player = new MediaPlayer();
            player.Volume = 0;
            // With scrubbing enabled, a paused player updates its frame when Position changes,
            // which the thumbnail capture depends on.
            player.ScrubbingEnabled = true;
            player.BufferingStarted += player_BufferingStarted;
            player.BufferingEnded += player_BufferingEnded;
            player.MediaOpened += player_MediaOpened;
            player.MediaFailed += player_MediaFailed;
        }

        void player_BufferingEnded(object sender, EventArgs e)
        {
        }

        void player_BufferingStarted(object sender, EventArgs e)
        {
        }

        void player_MediaFailed(object sender, ExceptionEventArgs e)
        {
            loadEvent.Set();
        }

        void player_MediaOpened(object sender, EventArgs e)
        {
            loadEvent.Set();
        }

        public void SetSource(string path)
        {
            loadEvent.Reset();
            player.Open(new Uri(path));
            // Play followed by Pause puts the freshly opened media into the paused state without
            // audible playback.
            player.Play();
            player.Pause();
        }

        public BitmapFrame GetThumbnail(double seconds)
        {
            return GetThumbnail(TimeSpan.FromSeconds(seconds));
        }

        public BitmapFrame GetThumbnail(TimeSpan time)
        {
            //Make sure we have set a position inside the video for the thumbnail render process.
            player.Position = time;

            // Blocks the calling thread for one second per frame, giving the player time to seek
            // and decode before the frame is drawn.
            Thread.Sleep(1000);
            var videoWidth = player.NaturalVideoWidth;
            var videoHeight = player.NaturalVideoHeight;
            var target = new RenderTargetBitmap(videoWidth, videoHeight, 96.0, 96.0, PixelFormats.Pbgra32);

            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
            {
                context.DrawVideo(player, new Rect(0, 0,
                    videoWidth, videoHeight));
            }
            target.Render(drawingVisual);
            // A frozen copy is independent of the render target and can be read from other
            // threads.
            return BitmapFrame.Create(target).GetCurrentValueAsFrozen() as BitmapFrame;
        }

        //Generate a single image
        public byte[] GenerateThumbnailStrips(int strips, string path)
        {
            var frames = new List<BitmapFrame>(strips);
            // Dividing by strips - 1 puts the first frame at zero and the last at the full
            // duration: a 60 s video with 5 strips gives 0, 15, 30, 45 and 60 s. At least two
            // strips are needed, and the media must be open so that NaturalDuration has a time
            // span.
            var timeStep = (player.NaturalDuration.TimeSpan.TotalSeconds) / (strips - 1);

            for (var i = 0; i < strips; i++)
            {
                frames.Add(GetThumbnail(timeStep * i));
            }

            // The strip is written to path with ".png" appended, replacing any existing file, and
            // then read back as the return value.
            GenerateStrip(frames, true, path + ".png");
            return File.ReadAllBytes(path + ".png");
        }

        //Image is a strip
        void GenerateStrip(List<BitmapFrame> frames, bool forward, string filename)
        {
            // Copied so that reversing for a backward strip leaves the caller's list untouched.
            var frameCopy = new List<BitmapFrame>(frames);
            if (!forward)
                frameCopy.Reverse();

            // Each frame takes an 84 x 53 pixel cell, stacked from top to bottom.
            var target = new RenderTargetBitmap(84, 53 * frameCopy.Count, 96.0, 96.0, PixelFormats.Pbgra32);

            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
            {
                RenderOptions.SetBitmapScalingMode(drawingVisual, BitmapScalingMode.HighQuality);
                for (var i = 0; i < frameCopy.Count; i++)
                {
                    // Forward cells scale the frame to 168 x 53 whatever its aspect ratio and
                    // shift it 42 px left, so the middle 84 px (42 to 126 of the scaled frame)
                    // fill the cell.
                    if (forward)
                        context.DrawImage(frameCopy[i],
                            new Rect(new Point(-42, (i * 53)), new Size(168, 53)));
                    else
                    {
                        // Backward cells swap the outer quarters: drawn at -126, the rightmost 42
                        // px land in cell columns 0-42, and the second draw at +42 puts the
                        // leftmost 42 px in columns 42-84.
                        context.DrawImage(frameCopy[i],
                            new Rect(new Point(-126, (i * 53)),
                                new Size(168, 53)));

                        context.DrawImage(frameCopy[i],
                            new Rect(new Point(42, (i * 53)), new Size(168, 53)));
                    }
                }
            }

            target.Render(drawingVisual);
            var bitmapFrame = BitmapFrame.Create(target).GetCurrentValueAsFrozen() as BitmapFrame;
            var png = new PngBitmapEncoder();
			png.Frames.Add(bitmapFrame);
            using (var fileStream = new FileStream(filename, FileMode.Create))
                png.Save(fileStream);
		}
    }
}
