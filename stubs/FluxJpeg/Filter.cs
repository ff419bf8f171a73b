// Replaces a missing part of the FluxJpeg library: the base of the resizing filters, and
// nearest-neighbour resizing. Bands are byte[,] indexed [x, y].
namespace FluxJpeg.Core.Filtering
{
    internal abstract class Filter
    {
        protected byte[][,] _sourceData;
        protected byte[][,] _destinationData;
        protected int _newWidth;
        protected int _newHeight;

        protected abstract void ApplyFilter();

        public byte[][,] Apply(byte[][,] imageData, int newWidth, int newHeight)
        {
            _sourceData = imageData;
            _newWidth = newWidth;
            _newHeight = newHeight;
            _destinationData = new byte[imageData.Length][,];
            ApplyFilter();
            return _destinationData;
        }
    }

    internal class NNResize : Filter
    {
        protected override void ApplyFilter()
        {
            for (int band = 0; band < _sourceData.Length; band++)
            {
                byte[,] source = _sourceData[band];
                int width = source.GetLength(0);
                int height = source.GetLength(1);
                var destination = new byte[_newWidth, _newHeight];
                for (int x = 0; x < _newWidth; x++)
                    for (int y = 0; y < _newHeight; y++)
                        destination[x, y] = source[x * width / _newWidth, y * height / _newHeight];
                _destinationData[band] = destination;
            }
        }
    }
}
