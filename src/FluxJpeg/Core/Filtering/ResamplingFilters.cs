namespace FluxJpeg.Core.Filtering {
	/// <summary>
	/// Downsampling filter type
	/// </summary>
	public enum ResamplingFilters { 
		/// <summary>
		/// Nearest neighbor point sampling.
		/// </summary>
		NearestNeighbor = 0,
		/// <summary>
		/// Pointwise interpolation with lowpass anti-aliasing filter.
		/// </summary>
		LowpassAntiAlias = 1
	}
}
