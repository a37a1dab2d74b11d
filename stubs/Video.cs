// Stand-in for video playback: MonoGame DesktopGL throws NotImplementedException for Video and
// VideoPlayer, and no served package plays video here. It replaces both for this program with
// the members TitleScreen uses. The clip is never decoded: Play keeps the player Playing for the
// clip's length, and GetTexture gives a blank frame of the clip's size. VideoReader builds the
// Video from the .xnb that MGCB's VideoProcessor writes; a module initializer registers it
// under the reader name that file carries. MGCB 3.8.3 writes 0 for the clip's length and size,
// so those are then read from the .mp4 header of the clip that it copies beside the .xnb.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(GraphicsDevice graphicsDevice, TimeSpan duration, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Duration = duration;
            Width = width;
            Height = height;
        }

        internal GraphicsDevice GraphicsDevice { get; }
        public TimeSpan Duration { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class VideoPlayer
    {
        readonly Stopwatch clock = new Stopwatch();
        Video video;
        Texture2D frame;

        public float Volume { get; set; }

        /// <summary>Playing from Play until the clip's length has passed or Stop is called.</summary>
        public MediaState State
        {
            get
            {
                if (clock.IsRunning && clock.Elapsed >= video.Duration)
                    clock.Reset();
                return clock.IsRunning ? MediaState.Playing : MediaState.Stopped;
            }
        }

        public void Play(Video videoIn)
        {
            if (video != videoIn)
            {
                video = videoIn;
                frame = null;
            }
            clock.Restart();
        }

        public void Stop()
        {
            clock.Reset();
        }

        /// <summary>A blank frame of the clip's size.</summary>
        public Texture2D GetTexture()
        {
            if (frame == null)
            {
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                var black = new Color[video.Width * video.Height];
                Array.Fill(black, Color.Black);
                frame.SetData(black);
            }
            return frame;
        }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    class VideoReader : ContentTypeReader<Video>
    {
        [ModuleInitializer]
        internal static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.VideoReader", () => new VideoReader());
        }

        /// <summary>Fields as the VideoProcessor writes them: file name, duration in ms, width,
        /// height, frames per second, soundtrack type.</summary>
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            string fileName = input.ReadObject<string>();
            double durationMs = input.ReadObject<int>();
            int width = input.ReadObject<int>();
            int height = input.ReadObject<int>();
            input.ReadObject<float>();
            input.ReadObject<int>();
            if (durationMs == 0 || width == 0 || height == 0)
            {
                string folder = Path.GetDirectoryName(input.AssetName.Replace('\\', '/'));
                using (Stream clip = TitleContainer.OpenStream(Path.Combine(input.ContentManager.RootDirectory, folder, fileName)))
                    ReadMp4Header(clip, ref durationMs, ref width, ref height);
            }
            var graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video(graphics.GraphicsDevice, TimeSpan.FromMilliseconds(durationMs), width, height);
        }

        /// <summary>Length from the 'mvhd' box, size from the first 'tkhd' box with a width.</summary>
        static void ReadMp4Header(Stream clip, ref double durationMs, ref int width, ref int height)
        {
            var bytes = new MemoryStream();
            clip.CopyTo(bytes);
            byte[] data = bytes.ToArray();
            for (int i = 4; i + 4 < data.Length; i++)
            {
                string box = System.Text.Encoding.ASCII.GetString(data, i, 4);
                bool wide = data[i + 4] == 1;
                if (box == "mvhd" && durationMs == 0)
                {
                    int at = i + 8 + (wide ? 16 : 8);
                    double scale = BigEndian(data, at, 4);
                    durationMs = BigEndian(data, at + 4, wide ? 8 : 4) * 1000 / scale;
                }
                else if (box == "tkhd" && (width == 0 || height == 0))
                {
                    int at = i + 8 + (wide ? 32 : 20) + 52;
                    width = (int)(BigEndian(data, at, 4) >> 16);
                    height = (int)(BigEndian(data, at + 4, 4) >> 16);
                }
            }
        }

        static long BigEndian(byte[] data, int at, int count)
        {
            long value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[at + i];
            return value;
        }
    }
}
