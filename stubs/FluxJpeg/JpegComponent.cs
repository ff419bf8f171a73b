// Replaces a missing part of the FluxJpeg library: the component of a scan, as JpegScan uses it.
namespace FluxJpeg.Core.Decoder
{
    internal class JpegComponent
    {
        public readonly byte component_id;
        public readonly byte factorH;
        public readonly byte factorV;

        public JpegComponent(JpegScan parent, byte id, byte factorHorizontal, byte factorVertical, byte quantizationID, byte colorMode)
        {
            this.component_id = id;
            this.factorH = factorHorizontal;
            this.factorV = factorVertical;
        }
    }
}
