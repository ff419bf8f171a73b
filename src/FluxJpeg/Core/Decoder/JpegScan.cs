/*
 * Holds the components of one scan in the order they are added and recomputes the largest
 * horizontal and vertical sampling factors after each add, so MaxH and MaxV reflect every
 * component added so far.
 */
using System.Collections.Generic;
using System.Linq;
namespace FluxJpeg.Core.Decoder
{
    internal class JpegScan
    {
        //<summary>
        //Represents a read-only collection of all components for the current instance of this scan.
        //</summary>
        public System.Collections.Generic.IList<JpegComponent> Components
        {
            get { return this.components.AsReadOnly(); }
        }

        internal int MaxH
        {
            get { return this.maxH; }
        }

        internal int MaxV
        {
            get { return this.maxV; }
        }

        public void AddComponent(byte id, byte factorHorizontal, byte factorVertical, byte quantizationID, byte colorMode)
        {
            JpegComponent component = new JpegComponent(this, id, factorHorizontal, factorVertical, quantizationID, colorMode);

            this.components.Add(component);
            // Both maxima are taken over the whole list each time; for example, factors (2,2),
            // (1,1) and (1,1) give MaxH 2 and MaxV 2.
            maxH = components.Max(x => x.factorH);
            maxV = components.Max(x => x.factorV);
        }

        public JpegComponent GetComponentById(byte Id)
        {
            // First throws InvalidOperationException when no component has this id.
            return components.First(x => x.component_id == Id);
        }
      
        private List<JpegComponent> components = new List<JpegComponent>();
        private int maxV;
        private int maxH;

    }
    
}
