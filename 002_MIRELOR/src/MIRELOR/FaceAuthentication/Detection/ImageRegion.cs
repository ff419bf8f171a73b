/*
 * Names a rectangle within an IntegralImage, in pixels, together with a mutable weight; feature
 * and stage evaluation read the image and rectangle from it.
 */
using System;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class ImageRegion
    {
        public readonly IntegralImage image;
        public readonly int x;
        public readonly int y;
        public readonly int w;
        public readonly int h;
        public double weight;

        public ImageRegion(IntegralImage image, int x, int y, int w, int h)
        {
            this.image = image;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }

        /// <summary>
        /// Compares the rectangle and the image's databaseId only; weight and pixel data are not
        /// checked.
        /// </summary>
        public void AssertIsEqual(ImageRegion other)
        {
            if (x != other.x) throw new Exception();
            if (y != other.y) throw new Exception();
            if (w != other.w) throw new Exception();
            if (h != other.h) throw new Exception();
            if (image.databaseId != other.image.databaseId) throw new Exception();
        }
        #region toFromXmlMethods
        /// <summary>
        /// Writes the rectangle, weight and the image's identifying fields but no pixel data, with
        /// a null file name or person id stored as an empty string.
        /// </summary>
        public XElement SaveToXml()
        {
            return new XElement("imageRegion",
                new XAttribute("x", x),
                new XAttribute("y", y),
                new XAttribute("w", w),
                new XAttribute("h", h),
                new XAttribute("weight", weight),
                new XAttribute("id", image.databaseId),
                new XAttribute("mirrored", image.mirrored),
                new XAttribute("originalFileName", image.originalFileName ?? ""),
                new XAttribute("personId", image.personId ?? "")
                );
        }
        #endregion
    }
}
