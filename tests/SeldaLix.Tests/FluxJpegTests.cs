/*
 * Checks three pieces of the FluxJpeg code on small made-up inputs. A scan must keep its
 * components and the largest sampling factors. The lowpass resize must spread a lone bright pixel
 * before shrinking an image. The big-endian binary writer and reader must round-trip a short, a
 * byte and part of an array, and throw at end of stream.
 */
using System;
using System.IO;
using FluxJpeg.Core.Decoder;
using FluxJpeg.Core.Filtering;
using Xunit;

namespace SeldaLix.Tests
{
    public class FluxJpegTests
    {
        [Fact]
        public void ScanKeepsItsComponentsAndSamplingMaxima()
        {
            var scan = new JpegScan();
            // The first argument is the id that GetComponentById matches. The next two give the
            // horizontal and vertical maxima: 2 from the first component and 3 from the second.
            scan.AddComponent(1, 2, 1, 0, 0);
            scan.AddComponent(2, 1, 3, 1, 0);
            scan.AddComponent(1, 1, 1, 1, 0);

            Assert.Equal((2, 3), (scan.MaxH, scan.MaxV));
            Assert.Equal(3, scan.Components.Count);
            Assert.Same(scan.Components[0], scan.GetComponentById(1));
            // An id that no component has throws rather than returning null.
            Assert.Throws<InvalidOperationException>(() => scan.GetComponentById(9));
        }

        [Fact]
        public void LowpassResizeSpreadsALoneBrightPixelBeforeShrinking()
        {
            var bands = new[] { new byte[8, 8], new byte[8, 8] };
            // The bright pixel sits at odd coordinates, which plain halving would skip.
            bands[0][5, 5] = 255;

            var resized = new LowpassResize().Apply(bands, 4, 4);

            Assert.Equal(2, resized.Length);
            Assert.Equal((4, 4), (resized[0].GetLength(0), resized[0].GetLength(1)));
            // Nearest-neighbour alone would keep only even pixels and lose the bright one.
            Assert.InRange(resized[0][2, 2], 1, 254);
            Assert.InRange(resized[0][3, 3], 1, 254);
            Assert.Equal(0, resized[0][0, 0]);
            // The bands are filtered separately, so the dark second band stays 0.
            Assert.All(new[] { resized[1][2, 2], resized[1][3, 3] }, value => Assert.Equal(0, value));
        }

        [Fact]
        public void BinaryWriterAndReaderAreBigEndian()
        {
            // The writer stores the high byte first, so 0x1234 becomes 0x12, 0x34. Write(buffer,
            // 1, 2) takes the 2 bytes starting at index 1.
            var stream = new MemoryStream();
            var writer = new FluxJpeg.Core.IO.BinaryWriter(stream);
            writer.Write((short)0x1234);
            writer.Write((byte)0xAB);
            writer.Write(new byte[] { 1, 2, 3 }, 1, 2);

            Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 2, 3 }, stream.ToArray());
            var reader = new FluxJpeg.Core.IO.BinaryReader(stream.ToArray());
            Assert.Equal(0x1234, reader.ReadShort());
            Assert.Equal(0xAB, reader.ReadByte());
            var rest = new byte[2];
            Assert.Equal(2, reader.Read(rest, 0, 2));
            Assert.Equal(new byte[] { 2, 3 }, rest);
            // Reading past the end throws, as does reading a two-byte short when only one byte is
            // left.
            Assert.Throws<EndOfStreamException>(() => reader.ReadByte());
            Assert.Throws<EndOfStreamException>(() => new FluxJpeg.Core.IO.BinaryReader(new byte[] { 0x12 }).ReadShort());
        }
    }
}
