/*
 * Extension helpers that convert between packed 32-bit pixels, 2D grayscale byte and float arrays,
 * flat arrays and image brushes. Arrays are indexed [row, column], so dimension 0 is the height
 * and dimension 1 is the width. Float arrays are min-max scaled to 0..1 before they are drawn, and
 * bitmaps are reduced to gray by averaging the three colour channels.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;


namespace MIRELOR.FaceAuthentication
{
    public static class Extensions
    {
        /// <summary>
        /// Treats the low 24 bits as 0xRRGGBB, ignores the top byte and forces full alpha, so
        /// 0x123456 gives R=0x12, G=0x34 and B=0x56.
        /// </summary>
        public static Color ToColor(this int x)
        {
            byte b = (byte)x;
            byte g = (byte)(x >> 8);
            byte r = (byte)(x >> 16);

            return Color.FromArgb(255, r, g, b);
        }

        /// <summary>
        /// GetUpperBound returns the last index, so one is added; a [3,4] array gives a height of
        /// 3.
        /// </summary>
        public static int GetHeight(this float[,] array)
        {
            return array.GetUpperBound(0) + 1;
        }
        public static int GetWidth(this float[,] array)
        {
            return array.GetUpperBound(1) + 1;
        }

        public static int GetHeight(this byte[,] array)
        {
            return array.GetUpperBound(0) + 1;
        }
        public static int GetWidth(this byte[,] array)
        {
            return array.GetUpperBound(1) + 1;
        }


        /// <summary>
        /// Flattens row by row: element [y, x] goes to index y * w + x, so in an array two columns
        /// wide, [1,0] goes to index 2.
        /// </summary>
        public static byte[] ToArray1d(this byte[,] a)
        {
            int w = a.GetWidth();
            int h = a.GetHeight();

            var result = new byte[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    result[y * w + x] = a[y, x];
                }
            }
            return result;
        }
        public static ImageBrush ToBrush(this float[,] array)
        {
            int height = array.GetUpperBound(0) + 1;
            int width = array.GetUpperBound(1) + 1;
            // A normalized copy leaves the caller's array unchanged; a normalized 1 maps to 255
            // and a 0 maps to 0.
            var copy = array.CopyAndNormalize();

            WriteableBitmap bitmap = new WriteableBitmap(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    byte value = (byte)(copy[y, x] * 255);
                    // Repeats the gray value in red, green and blue and sets alpha to 0xff; the
                    // unchecked cast lets the high-bit constant fit in an int.
                    bitmap.Pixels[x + y * width] = value << 16 | value << 8 | value | unchecked((int)0xff000000);
                }

            var ib = new ImageBrush();
            ib.ImageSource = bitmap;
            return ib;
        }

        public static ImageBrush ToBrush(this byte[,] array)
        {
            int height = array.GetUpperBound(0) + 1;
            int width = array.GetUpperBound(1) + 1;

            WriteableBitmap bitmap = new WriteableBitmap(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    // Byte values stay within 0..255, so each shift fills exactly one channel.
                    int value = array[y, x];
                    bitmap.Pixels[x + y * width] = value << 16 | value << 8 | value | unchecked((int)0xff000000);
                }

            var ib = new ImageBrush();
            ib.ImageSource = bitmap;
            return ib;
        }

        /// <summary>
        /// Seeds min and max from the first element, so an empty array throws. One pass finds the
        /// bounds and a second rescales the values, so 2, 4 and 6 become 0, 0.5 and 1. The else-if
        /// cannot miss a maximum because min never exceeds max.
        /// </summary>
        static void Normalize(float[,] a, int w, int h)
        {
            float min = a[0, 0];
            float max = a[0, 0];

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    float val = a[y, x];
                    if (val < min)
                        min = val;
                    else if (val > max)
                        max = val;
                }
            }

            // A constant array would divide by zero, so every element is set to 0 instead.
            if (max != min)
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        a[y, x] = (a[y, x] - min) / (max - min);
                    }
                }
            }
            else
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        a[y, x] = 0;
                    }
                }
            }
        }

        public static float[,] CopyAndNormalize(this float[,] array)
        {
            int width = array.GetUpperBound(1) + 1;
            int height = array.GetUpperBound(0) + 1;

            var newArray = new float[height, width];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    newArray[y, x] = array[y, x];
                }
            }
            Normalize(newArray, width, height);

            return newArray;
        }

        /// <summary>
        /// Uses the same normalization as the 2D version, and an empty array likewise throws when
        /// its first element is read.
        /// </summary>
        public static float[] CopyAndNormalize(this float[] array)
        {
            int width = array.Length;
            var newArray = new float[width];
            for (int i = 0; i < width; i++)
            {
                newArray[i] = array[i];
            }


            float min = newArray[0];
            float max = newArray[0];

            for (int x = 0; x < width; x++)
            {
                float val = newArray[x];
                if (val < min)
                    min = val;
                else if (val > max)
                    max = val;
            }

            if (max != min)
            {
                for (int x = 0; x < width; x++)
                {
                    newArray[x] = (newArray[x] - min) / (max - min);
                }
            }
            else
            {
                for (int x = 0; x < width; x++)
                {
                    newArray[x] = 0;
                }
            }
            return newArray;
        }




        public static float[,] ToFloatArray2d(this byte[,] image)
        {
            int w = image.GetWidth();
            int h = image.GetHeight();


            var result = new float[h, w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Dividing by 256 puts results in 0..255/256, so they never reach 1; 128
                    // becomes 0.5.
                    result[y, x] = image[y, x] / 256.0f;
                }
            }

            return result;
        }






        /// <summary>
        /// Copies element by element into a new array of the same shape.
        /// </summary>
        public static byte[,] Copy(this byte[,] image)
        {
            int w = image.GetWidth();
            int h = image.GetHeight();

            var result = new byte[h, w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    result[y, x] = image[y, x];
                }
            }

            return result;
        }

        /// <summary>
        /// Reads Pixels row by row with the same y * width + x layout that ToBrush writes.
        /// </summary>
        public static byte[,] ToByteArray2d(this WriteableBitmap bitmap)
        {
            var result = new byte[bitmap.PixelHeight, bitmap.PixelWidth];

            for (int y = 0; y < bitmap.PixelHeight; y++)
            {
                for (int x = 0; x < bitmap.PixelWidth; x++)
                {
                    int rgb = bitmap.Pixels[y * bitmap.PixelWidth + x];

                    // convert to grayscale
                    int b = (byte)rgb;
                    int g = (byte)(rgb >> 8);
                    int r = (byte)(rgb >> 16);

                    // Takes the unweighted mean of the three channels with integer division and
                    // ignores alpha, so 10, 20 and 31 give 61 / 3 = 20.
                    result[y, x] = (byte)((b + g + r) / 3);
                }
            }

            return result;
        }
    }
}
