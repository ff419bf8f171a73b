namespace FluxJpeg.Core {
    /// <summary>
    /// The encoded colorspace
    /// </summary>
    public enum ColorSpace { 
        /// <summary>
        /// Grayscale.
        /// </summary>
        Gray = 0,
        /// <summary>
        /// YCbCr color space.
        /// </summary>
        YCbCr = 1,
        /// <summary>
        /// RGB
        /// </summary>
        RGB = 2		
    }

    /// <summary>
    /// Encoded image color model
    /// </summary>
    public struct ColorModel {
        /// <summary>
        /// The color space of image encoding
        /// </summary>
        public ColorSpace colorspace;
        /// <summary>
        /// If true, image encoded with alpha channel
        /// </summary>
        public bool Opaque;
    }

}
