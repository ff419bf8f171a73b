/*
 * Holds one weak classifier made of a Haar feature, a threshold, a polarity and a weight alpha.
 * Instances are rebuilt from and written to "weakHaarClassifier" XML elements, and the feature
 * handles its own part of that XML. Evaluate turns the feature's response on an image region into
 * a yes/no vote, with polarity choosing which side of the threshold counts as a pass.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class WeakHaarClassifier
    {
        public HaarFeature feature;

        public double polarity;

        public double threshold { get; set; }

        public double alpha { get; set; }

        public readonly string name;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public WeakHaarClassifier(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Stops at the first mismatch with a plain Exception. The doubles are compared with exact
        /// equality, so values that went through a lossy round trip fail.
        /// </summary>
        public void AssertIsEqual(WeakHaarClassifier other)
        {
            if (this.threshold != other.threshold) throw new Exception();
            if (this.polarity != other.polarity) throw new Exception();
            if (this.alpha != other.alpha) throw new Exception();
            if (this.name != other.name) throw new Exception();
            feature.AssertIsEqual(other.feature);
        }

        /// <summary>
        /// Reads only direct children of parentElement. The explicit double casts throw if an
        /// attribute is missing, while a missing name becomes null.
        /// </summary>
        public static List<WeakHaarClassifier> LoadFromXml(XElement parentElement)
        {
            var ret = new List<WeakHaarClassifier>();

            foreach (var element in parentElement.Elements("weakHaarClassifier"))
            {
                ret.Add(new WeakHaarClassifier((string)element.Attribute("name"))
                {
                    alpha = (double)element.Attribute("alpha"),
                    polarity = (double)element.Attribute("polarity"),
                    threshold = (double)element.Attribute("threshold"),
                    feature = HaarFeature.LoadFromXml(element)
                });
            }

            return ret;
        }

        public XElement SaveToXml()
        {
            XElement element = new XElement("weakHaarClassifier",
                new XAttribute("name", name),
                new XAttribute("threshold", threshold),
                new XAttribute("polarity", polarity),
                new XAttribute("alpha", alpha),

                feature.SaveToXml()
            );

            return element;
        }

        public override string ToString()
        {
            return string.Format("{0} feature [{1}] threshold = {2} polarity = {3} alpha = {4}",
                name, feature, threshold, polarity, alpha);
        }

        /// <summary>
        /// Polarity scales both sides, so it sets the direction of the test. With feature 5 and
        /// threshold 3, polarity 1 gives 5 &gt;= 3 (true) and polarity -1 gives -5 &gt;= -3
        /// (false). A polarity of 0 makes every region pass.
        /// </summary>
        public bool Evaluate(ImageRegion region)
        {
            return polarity * feature.Evaluate(region) >= polarity * threshold;
        }
    }
}
