/*
 * Checks the array, bitmap and colour extension helpers with small hand-made inputs. They cover
 * grey conversion, scaling to floats, copying, min-max normalization, grey brushes and colour
 * conversion, and compare each result against values worked out by hand.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MIRELOR.FaceAuthentication;
using Xunit;

namespace SeldaLix.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void BitmapBecomesGreyBytesAndFloats()
        {
            var bitmap = new WriteableBitmap(2, 1);
            // 0xff1e3c5a has red 30, green 60 and blue 90. The expected grey 60 equals both the
            // green channel and the mean of the three.
            bitmap.Pixels[0] = unchecked((int)0xff1e3c5a);
            bitmap.Pixels[1] = unchecked((int)0xffffffff);

            var grey = bitmap.ToByteArray2d();

            Assert.Equal(new byte[,] { { 60, 255 } }, grey);
            // Bytes are divided by 256, so 255 becomes 255/256, just below 1.
            Assert.Equal(new float[,] { { 60 / 256f, 255 / 256f } }, grey.ToFloatArray2d());
        }

        [Fact]
        public void CopiesLeaveTheSourceAlone()
        {
            var bytes = new byte[,] { { 1, 2, 3, 4 }, { 5, 6, 7, 8 }, { 9, 10, 11, 12 } };
            var copy = bytes.Copy();
            copy[0, 0] = 99;
            Assert.Equal(1, bytes[0, 0]);
            // ToArray1d flattens row by row; index 9 is row 2, column 1, which holds 10.
            Assert.Equal(10, bytes.ToArray1d()[9]);

            var floats = new float[,] { { 2, 4 }, { 6, 10 } };
            // Min-max normalization maps {2,4,6,10} through (v−2)/8 and {3,5,7} through (v−3)/4;
            // the source array keeps its values.
            Assert.Equal(new float[,] { { 0, 0.25f }, { 0.5f, 1 } }, floats.CopyAndNormalize());
            Assert.Equal(2, floats[0, 0]);
            Assert.Equal(new float[] { 0, 0.5f, 1 }, new float[] { 3, 5, 7 }.CopyAndNormalize());
        }

        [Fact]
        public void ConstantInputNormalizesToZeros()
        {
            // With equal minimum and maximum the range is zero, and the result must be zeros
            // rather than NaN.
            Assert.Equal(new float[,] { { 0, 0 } }, new float[,] { { 5, 5 } }.CopyAndNormalize());
            Assert.Equal(new float[] { 0, 0 }, new float[] { 5, 5 }.CopyAndNormalize());
        }

        [Fact]
        public void BrushesShowOpaqueGrey()
        {
            // Bytes appear as opaque grey, with 128 becoming 0x80 in each channel.
            var fromBytes = (WriteableBitmap)new byte[,] { { 0, 128 } }.ToBrush().ImageSource;
            // Two rows of one value give a bitmap 1 wide and 2 tall. The floats are normalized
            // first, so 1 becomes black and 3 becomes white.
            var fromFloats = (WriteableBitmap)new float[,] { { 1 }, { 3 } }.ToBrush().ImageSource;

            Assert.Equal(new[] { unchecked((int)0xff000000), unchecked((int)0xff808080) }, fromBytes.Pixels);
            Assert.Equal((1, 2), (fromFloats.PixelWidth, fromFloats.PixelHeight));
            Assert.Equal(new[] { unchecked((int)0xff000000), unchecked((int)0xffffffff) }, fromFloats.Pixels);
        }

        [Fact]
        public void ToColorKeepsRedGreenAndBlue()
        {
            // The int is read as 0xRRGGBB, and alpha is always 255.
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), 0xFF0000.ToColor());
            Assert.Equal(Color.FromArgb(255, 0x12, 0x34, 0x56), 0x123456.ToColor());
        }
    }
}
