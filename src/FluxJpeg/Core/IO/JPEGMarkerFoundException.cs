/*
 * Exception that carries one marker byte in its public Marker field.
 */
using System;

namespace FluxJpeg.Core.IO
{

    class JPEGMarkerFoundException : Exception
    {
        public byte Marker;
        public JPEGMarkerFoundException(byte marker)
        {
            this.Marker = marker;
        }
    }
}
