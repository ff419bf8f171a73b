/*
 * Wraps a stream with a few write helpers: byte arrays and single bytes pass straight through, and
 * 16-bit values are written high byte first.
 */
namespace FluxJpeg.Core.IO
{
    using System;
    using System.IO;

    internal class BinaryWriter
    {
        private Stream _stream;

        internal BinaryWriter(Stream stream)
        {
            _stream = stream;
        }

        internal void Write(byte[] val)
        {
            _stream.Write(val, 0, val.Length);
        }

        internal void Write(byte[] val, int offset, int count)
        {
            _stream.Write(val, offset, count);
        }

        /// <summary>
        /// Big-endian order, so 0x1234 is written as 0x12 and then 0x34.
        /// </summary>
        internal void Write(Int16 val)
        {
            _stream.WriteByte((byte)((val >> 8) & 0xff));
            _stream.WriteByte((byte)((val >> 0) & 0xff));
        }

        internal void Write(byte val)
        {
            _stream.WriteByte(val);
        }
    }
}
