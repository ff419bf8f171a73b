namespace FluxJpeg.Core.Decoder {
    /// <summary>
    /// An upsampling strategy
    /// </summary>
    public enum BlockUpsamplingMode {
        /// <summary>
        /// Simple aliased box filter. Weak for downsampling ratios more than 1:2
        /// </summary>
        BoxFilter = 0,
        /// <summary>
        /// Linear interpolation. Good but could be better.
        /// </summary>
        Interpolate = 1
    }
}
