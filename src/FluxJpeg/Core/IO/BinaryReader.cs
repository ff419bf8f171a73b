/*
 * Reads single bytes and big-endian 16-bit values from a wrapped stream, and throws at end of
 * stream instead of returning -1.
 */
using System.IO;

namespace FluxJpeg.Core.IO
{
    /// <summary>
    /// Like BinaryReader, but reads big-endian
    /// </summary>
    class BinaryReader
    {
        private Stream _stream;
        private byte[] _buffer;

        public Stream BaseStream
        {
            get
            {
                return _stream;
            }
        }

        public BinaryReader(byte[] data) : this(new MemoryStream(data))
        {
        }
        public BinaryReader(Stream stream)
        {
            _stream = stream;
            _buffer = new byte[2];
        }

        public byte ReadByte()
        {
            int res = _stream.ReadByte();
            if (res == -1)
            {
                throw new EndOfStreamException();
            }
            return (byte)res;
        }

        public ushort ReadShort()
        {
            // The high byte comes first, so bytes 0x12 then 0x34 give 0x1234; either read can
            // throw EndOfStreamException.
            _buffer[0] = ReadByte();
            _buffer[1] = ReadByte();
            return (ushort)((_buffer[0] << 8) | (_buffer[1] & 0xFF));
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // Goes straight to the stream, so it may return fewer than count bytes and returns 0
            // at end instead of throwing.
            return _stream.Read(buffer, offset, count);
        }



    }
}
