// Stand-in for XNA's Video and VideoPlayer: MonoGame's DesktopGL types throw
// NotImplementedException, and the video itself is missing art. It is compiled into the game so
// that it wins over MonoGame's types. Video holds what its content file gives; VideoPlayer keeps
// its state and volume, and while it plays GetTexture gives a blank frame of the video's size.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal GraphicsDevice GraphicsDevice;
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public TimeSpan Duration { get; internal set; }
    }

    public sealed class VideoPlayer
    {
        Video video;
        Texture2D frame;

        public float Volume { get; set; } = 1f;

        public MediaState State { get; private set; } = MediaState.Stopped;

        public void Play(Video video)
        {
            this.video = video;
            State = MediaState.Playing;
        }

        public void Stop()
        {
            State = MediaState.Stopped;
        }

        public Texture2D GetTexture()
        {
            if (frame == null)
            {
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                Color[] black = new Color[video.Width * video.Height];
                Array.Fill(black, Color.Black);
                frame.SetData(black);
            }
            return frame;
        }
    }

    /// <summary>
    /// Reads video.xnb: the width, the height and the duration in milliseconds, as 32-bit integers.
    /// </summary>
    class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video
            {
                GraphicsDevice = graphics.GraphicsDevice,
                Width = input.ReadInt32(),
                Height = input.ReadInt32(),
                Duration = TimeSpan.FromMilliseconds(input.ReadInt32())
            };
        }
    }
}
