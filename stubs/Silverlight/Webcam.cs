// Stand-in of the Silverlight runtime's webcam: the camera shows the binary PGM or PPM images it
// is given, one a capture, the last one repeating.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;

namespace System.Windows.Media
{
    public enum CaptureState { Stopped, Started, Failed }

    public class VideoFormat
    {
        public VideoFormat(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
        }

        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }
    }

    public class VideoCaptureDevice
    {
        readonly Queue<WriteableBitmap> frames = new Queue<WriteableBitmap>();
        WriteableBitmap lastFrame;

        /// <summary>
        /// A fixed list here; in Silverlight it lists the formats the actual device reports.
        /// </summary>
        public ReadOnlyCollection<VideoFormat> SupportedFormats { get; } = new List<VideoFormat> { new VideoFormat(320, 240), new VideoFormat(640, 480) }.AsReadOnly();

        public VideoFormat DesiredFormat { get; set; }

        /// <summary>
        /// Queues a binary PGM (P5) or PPM (P6) image with 255 as its largest value.
        /// </summary>
        public void Show(string path)
        {
            byte[] file = File.ReadAllBytes(path);
            int at = 0;
            string[] header = Enumerable.Range(0, 4).Select(_ => ReadToken(file, ref at)).ToArray();
            if ((header[0] != "P5" && header[0] != "P6") || header[3] != "255")
                throw new InvalidDataException(path + " is not a binary PGM or PPM image of 8-bit values");
            int channels = header[0] == "P5" ? 1 : 3;
            var bitmap = new WriteableBitmap(int.Parse(header[1]), int.Parse(header[2]));
            for (int i = 0; i < bitmap.Pixels.Length; i++)
            {
                // A PGM's one grey value stands for red, green and blue alike.
                int p = at + 1 + i * channels;
                int r = file[p], g = file[p + channels / 3], b = file[p + 2 * (channels / 3)];
                bitmap.Pixels[i] = unchecked((int)0xff000000) | r << 16 | g << 8 | b;
            }
            lock (frames)
                frames.Enqueue(bitmap);
        }

        static string ReadToken(byte[] file, ref int at)
        {
            while (char.IsWhiteSpace((char)file[at])) at++;
            int start = at;
            while (!char.IsWhiteSpace((char)file[at])) at++;
            return Encoding.ASCII.GetString(file, start, at - start);
        }

        internal WriteableBitmap NextFrame()
        {
            lock (frames)
            {
                if (frames.Count > 0)
                    lastFrame = frames.Dequeue();
                return lastFrame ?? new WriteableBitmap(DesiredFormat.PixelWidth, DesiredFormat.PixelHeight);
            }
        }
    }

    /// <summary>
    /// Access is granted.
    /// </summary>
    public static class CaptureDeviceConfiguration
    {
        static readonly VideoCaptureDevice defaultDevice = new VideoCaptureDevice();

        /// <summary>
        /// Both are fixed to true here. In Silverlight, AllowedDeviceAccess reflects the user's
        /// earlier choice, and RequestDeviceAccess shows a consent prompt and works only from a
        /// user-initiated event.
        /// </summary>
        public static bool AllowedDeviceAccess => true;
        public static bool RequestDeviceAccess() => true;
        public static VideoCaptureDevice GetDefaultVideoCaptureDevice() => defaultDevice;
    }

    public class CaptureImageCompletedEventArgs : EventArgs
    {
        public CaptureImageCompletedEventArgs(WriteableBitmap result) { Result = result; }
        public WriteableBitmap Result { get; private set; }
    }

    public class CaptureSource : DependencyObject
    {
        public VideoCaptureDevice VideoCaptureDevice { get; set; } = CaptureDeviceConfiguration.GetDefaultVideoCaptureDevice();
        public CaptureState State { get; private set; }
        public event EventHandler<CaptureImageCompletedEventArgs> CaptureImageCompleted;

        public void Start() => State = CaptureState.Started;

        /// <summary>
        /// Completes later on the dispatcher with the camera's frame of that moment.
        /// </summary>
        public void CaptureImageAsync()
        {
            if (State != CaptureState.Started)
                throw new InvalidOperationException("Capture has not started");
            Dispatcher.BeginInvoke(() => CaptureImageCompleted?.Invoke(this, new CaptureImageCompletedEventArgs(VideoCaptureDevice.NextFrame())));
        }
    }
}
