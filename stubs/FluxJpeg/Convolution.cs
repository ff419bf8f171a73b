// Replaces a missing part of the FluxJpeg library: a grey image band, and the gaussian blur that
// LowpassResize applies to it.
using System;

namespace FluxJpeg.Core.Filtering
{
    internal class GrayImage
    {
        public readonly double[,] Scan0;

        public GrayImage(byte[,] data)
        {
            Scan0 = new double[data.GetLength(0), data.GetLength(1)];
            for (int x = 0; x < data.GetLength(0); x++)
                for (int y = 0; y < data.GetLength(1); y++)
                    Scan0[x, y] = data[x, y];
        }

        internal GrayImage(double[,] data) { Scan0 = data; }

        public byte[,] ToByteArray2D()
        {
            var result = new byte[Scan0.GetLength(0), Scan0.GetLength(1)];
            for (int x = 0; x < Scan0.GetLength(0); x++)
                for (int y = 0; y < Scan0.GetLength(1); y++)
                    result[x, y] = (byte)Math.Clamp(Math.Round(Scan0[x, y]), 0, 255);
            return result;
        }
    }

    internal class Convolution
    {
        public static readonly Convolution Instance = new Convolution();

        /// <summary>
        /// Blurs with a gaussian of standard deviation std, across then down; edge pixels repeat
        /// past the border.
        /// </summary>
        public GrayImage GaussianConv(GrayImage image, double std)
        {
            int radius = (int)Math.Ceiling(3 * std);
            var kernel = new double[2 * radius + 1];
            for (int i = -radius; i <= radius; i++)
                kernel[i + radius] = std > 0 ? Math.Exp(-i * i / (2 * std * std)) : 1;
            double total = 0;
            foreach (double k in kernel) total += k;

            double[,] across = Convolve(image.Scan0, kernel, total, 1, 0);
            return new GrayImage(Convolve(across, kernel, total, 0, 1));
        }

        static double[,] Convolve(double[,] source, double[] kernel, double total, int dx, int dy)
        {
            int width = source.GetLength(0), height = source.GetLength(1), radius = kernel.Length / 2;
            var result = new double[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    double sum = 0;
                    for (int i = -radius; i <= radius; i++)
                        sum += kernel[i + radius] * source[Math.Clamp(x + i * dx, 0, width - 1), Math.Clamp(y + i * dy, 0, height - 1)];
                    result[x, y] = sum / total;
                }
            return result;
        }
    }
}
