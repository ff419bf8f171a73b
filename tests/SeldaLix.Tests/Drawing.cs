/*
 * Builds the 640x480 grey byte images that the tests feed to detection, in two forms: integral
 * images for the library calls and temporary PGM files for the webcam. It also loads the detection
 * settings embedded in the FaceDetector assembly. AssertFace and AssertEye judge found rectangles
 * and points against the drawn geometry, allowing a tolerance proportional to the face size. The
 * assembly attribute turns off parallel test runs for the whole test project.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using MIRELOR.FaceAuthentication;
using MIRELOR.FaceAuthentication.Detection;
using SeldaLix;
using Xunit;

// The webcam, the dispatcher and the events client are the host's and the program's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaLix.Tests
{
    /// <summary>
    /// A drawn face on a 640x480 grey image (a bright square with two dark eyes and a dark mouth),
    /// and what the tests do with it.
    /// </summary>
    static class Drawing
    {
        /// <summary>
        /// Nothing is clipped, so left + size must stay within 640 and top + size within 480, or
        /// the array index throws.
        /// </summary>
        public static byte[,] Face(int size, int left, int top)
        {
            var image = Flat(100);
            for (int y = top; y < top + size; y++)
                for (int x = left; x < left + size; x++)
                {
                    // u and v give the pixel's position in the face as fractions in [0, 1).
                    double u = (double)(x - left) / size, v = (double)(y - top) / size;
                    // Each eye is a square 0.2 of the face wide, centred at u 0.3 or 0.7 and v
                    // 0.38. For a 200 face the left eye covers x 40 to 80 and y 56 to 96 from the
                    // face corner.
                    bool eye = (Math.Abs(u - 0.3) < 0.1 || Math.Abs(u - 0.7) < 0.1) && Math.Abs(v - 0.38) < 0.1;
                    // For a 200 face the mouth covers x 60 to 140 and y 144 to 160 from the face
                    // corner.
                    bool mouth = u >= 0.3 && u < 0.7 && v >= 0.72 && v < 0.8;
                    // Eyes and mouth are 40, the face is 190 and the background left by Flat is
                    // 100.
                    image[y, x] = (byte)(eye || mouth ? 40 : 190);
                }
            return image;
        }

        public static byte[,] Flat(byte level)
        {
            var image = new byte[480, 640];
            for (int y = 0; y < 480; y++)
                for (int x = 0; x < 640; x++)
                    image[y, x] = level;
            return image;
        }

        public static IntegralImage Integral(byte[,] image) => new IntegralImage(image.ToFloatArray2d(), Guid.Empty, null, null, false);

        public static FaceAndFeaturePointsDetectionSettings ShippedSettings()
        {
            // The resource stream is disposed once XElement.Load has read it.
            using (var stream = typeof(FaceDetector).Assembly.GetManifestResourceStream("FaceAndFeaturePointsDetectionSettings.xml"))
                return FaceAndFeaturePointsDetectionSettings.LoadFromXml(XElement.Load(stream));
        }

        /// <summary>
        /// The P5 header declares binary 640x480 with maximum 255, followed by the raw bytes row by
        /// row. Only the first 640x480 cells of the array are written, and the caller receives the
        /// temporary file's path.
        /// </summary>
        public static string Pgm(byte[,] image)
        {
            string path = Path.GetTempFileName();
            using (var file = File.Create(path))
            {
                file.Write(System.Text.Encoding.ASCII.GetBytes("P5\n640 480\n255\n"));
                for (int y = 0; y < 480; y++)
                    for (int x = 0; x < 640; x++)
                        file.WriteByte(image[y, x]);
            }
            return path;
        }

        public static void AssertFace(Rect found, int size, int left, int top)
        {
            // Each edge may be off by 15% of the size. For a 200 face at left 100, Left must lie
            // in [70, 130] and Right in [270, 330].
            Assert.InRange(found.Left, left - 0.15 * size, left + 0.15 * size);
            Assert.InRange(found.Top, top - 0.15 * size, top + 0.15 * size);
            Assert.InRange(found.Right, left + 0.85 * size, left + 1.15 * size);
            Assert.InRange(found.Bottom, top + 0.85 * size, top + 1.15 * size);
        }

        /// <summary>
        /// Left eye centre at (0.3, 0.38) of the face, right at (0.7, 0.38), within 0.1 of its side.
        /// </summary>
        public static void AssertEye(Point found, bool leftEye, int size, int left, int top)
        {
            // For a 200 face at (100, 80), the left eye's X must lie in [140, 180] and its Y in
            // [136, 176].
            Assert.InRange(found.X, left + (leftEye ? 0.2 : 0.6) * size, left + (leftEye ? 0.4 : 0.8) * size);
            Assert.InRange(found.Y, top + 0.28 * size, top + 0.48 * size);
        }
    }
}
