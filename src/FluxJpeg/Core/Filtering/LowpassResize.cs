using System;

using System.Windows;
using FluxJpeg.Core.Decoder;
using FluxJpeg.Core;
using FluxJpeg.Core.Filtering;




namespace FluxJpeg.Core.Filtering
{
    /// <summary>
    /// A smoothing downscaler using a gaussian filter for low-pass filtering
    /// </summary>
    class LowpassResize : Filter
    {

        /// <summary>
        /// Blurs every band before nearest-neighbour downscaling, so detail finer than the target
        /// grid is smoothed instead of aliased.
        /// </summary>
        protected override void ApplyFilter()
        {   
            //Apply a gaussian 'pre-efter'
            int width = this._sourceData[0].GetLength(0);
            int height = this._sourceData[0].GetLength(1);
            int bands = this._sourceData.Length;

            //Apply a gaussian filter to quench over-sampling effects while downsizing
            //We want the cut-off frequency at half the target resolution
            double s2 = (width) / (_newWidth) * 0.5;

            //Apply the filter to all image bands
            for (int i = 0; i < bands; i++)
            {
                //Get the band image
                GrayImage edges = new GrayImage(this._sourceData[i]);
                // The filter parameter is half the shrink factor; e.g. 640 down to 320 pixels
                // gives 1.0.
                edges = Convolution.Instance.GaussianConv(edges, s2);
                //Convert to byte array and store
                this._sourceData[i] = edges.ToByteArray2D();
            }

            //Resize the sampled image, nearest-neighbour interpolation
            NNResize resizer = new NNResize();
            // Resizes the filtered bands, because the loop above overwrote _sourceData in place.
            this._destinationData = resizer.Apply(this._sourceData, _newWidth, _newHeight);
        }
    }
}
