/*
 * Holds the face classifier, one classifier per feature-point type and the three scan parameters
 * the detection procedures read, and converts them to and from XML using matching element and
 * attribute names. It also gives, for each feature type, the part of a face where that feature is
 * searched and the window size to use, both as fractions of the face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class FaceAndFeaturePointsDetectionSettings
    {
        public readonly HaarClassifier faceClassifier;
        /// <summary>
        /// There is at most one classifier per type, so loading a second element of the same type
        /// makes Dictionary.Add throw.
        /// </summary>
        public readonly Dictionary<DetectionObjectType, HaarClassifier> featurePointsClassifiers = new Dictionary<DetectionObjectType, HaarClassifier>();
        /// <summary>
        /// Factor by which window size and step grow from one scan round to the next.
        /// </summary>
        public double scaleIncrement = 1.3;
        /// <summary>
        /// Smallest window scanned, as a fraction of image width.
        /// </summary>
        public double minFaceSize = 0.17;
        /// <summary>
        /// Scan step as a fraction of the current window size.
        /// </summary>
        public double scanStep = 0.01;

        public FaceAndFeaturePointsDetectionSettings(HaarClassifier faceClassifier)
        {
            this.faceClassifier = faceClassifier;
        }

        /// <summary>
        /// Reads the layout SaveToXml writes; the root element's own name is not checked.
        /// </summary>
        public static FaceAndFeaturePointsDetectionSettings LoadFromXml(XElement faceAndFeaturePointsDetectionSettingsElement)
        {

            var faceClassifierElement = faceAndFeaturePointsDetectionSettingsElement.Element("faceClassifier");
            if (faceClassifierElement == null)
            {
                throw new Exception("'faceClassifier' element was not found");
            }
            // Casting an XAttribute to double throws when the attribute is missing, so all three
            // attributes are required.
            var settings = new FaceAndFeaturePointsDetectionSettings(HaarClassifier.LoadFromXml2(faceClassifierElement)) 
            { 
                minFaceSize = (double)faceAndFeaturePointsDetectionSettingsElement.Attribute("minFaceSize"), 
                scaleIncrement = (double)faceAndFeaturePointsDetectionSettingsElement.Attribute("scaleIncrement"),
                scanStep = (double)faceAndFeaturePointsDetectionSettingsElement.Attribute("scanStep")
            };
            foreach (var ftElement in faceAndFeaturePointsDetectionSettingsElement.Elements("featurePointClassifier"))
            {
                // Type names are matched ignoring case, and an unknown name makes Enum.Parse
                // throw.
                var detectionObjectType = (DetectionObjectType)Enum.Parse(typeof(DetectionObjectType), (string)ftElement.Attribute("detectionObjectType"), true);
                settings.featurePointsClassifiers.Add(
                    detectionObjectType,
                    HaarClassifier.LoadFromXml2(ftElement));                
            }
            return settings;
        }

        public XElement SaveToXml()
        {
            var xml = new XElement(XName.Get("faceAndFeaturePointsDetectionSettings"),
                new XAttribute("scaleIncrement", scaleIncrement),
                new XAttribute("minFaceSize", minFaceSize),
                new XAttribute("scanStep",scanStep)
                );
            // Each classifier is written as a child element, and each feature classifier also gets
            // its type as an attribute.
            xml.Add(faceClassifier.SaveToXml("faceClassifier"));
            foreach (var kvp in featurePointsClassifiers)
            {
                XElement element = kvp.Value.SaveToXml("featurePointClassifier");
                element.Add(new XAttribute("detectionObjectType", kvp.Key.ToString()));
                xml.Add(element);
            }
            return xml;
        }


        /// <summary>
        /// Regions are given in a unit square over the face, as fractions of its side; types not
        /// listed throw NotImplementedException.
        /// </summary>
        private Rect GetPossibleLocation(DetectionObjectType objectType)
        {
            switch (objectType)
            {
                case DetectionObjectType.EyeLeftCenter:
                    return new Rect(0, 0.2, 0.5, 0.3); 
                case DetectionObjectType.EyeRightCenter:
                    return new Rect(0.5, 0.2, 0.5, 0.3);
                case DetectionObjectType.EyebrowLeftInnerCorner:
                    return new Rect(0.2, 0.1, 0.4, 0.2);
                case DetectionObjectType.EyebrowLeftOuterCorner:
                    return new Rect(0, 0.1, 0.4, 0.2);
                case DetectionObjectType.EyebrowRightInnerCorner:
                    return new Rect(0.5, 0.2, 0.3, 0.2);
                case DetectionObjectType.EyebrowRightOuterCorner:
                    return new Rect(0.7, 0.2, 0.3, 0.2);
                case DetectionObjectType.MouthLeftCorner:
                    return new Rect(0.2, 0.6, 0.3, 0.4);
                case DetectionObjectType.MouthRightCorner:
                    return new Rect(0.5, 0.6, 0.3, 0.4);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Scales the unit-square region onto a square whose side is min(width, height), centered
        /// on the face. For example, face (100,50,200,240) gives side 200 and corner (100,70), so
        /// EyeLeftCenter becomes (100,110,100,60).
        /// </summary>
        public Rect GetPossibleLocation(DetectionObjectType objectType, Rect facePosition)
        {
            double windowSize = Math.Min(facePosition.Height, facePosition.Width);

            double centerX = facePosition.Left + facePosition.Width / 2;
            double centerY = facePosition.Top + facePosition.Height / 2;

            double left = centerX - windowSize / 2;
            double top = centerY - windowSize / 2;           

            var location = GetPossibleLocation(objectType);

            double x = left + location.Left * windowSize;
            double y = top + location.Top * windowSize;
            return new Rect(x, y, location.Width * windowSize, location.Height * windowSize);

        }

        /// <summary>
        /// Returns 0.3 for every type; DetectFeaturePoints multiplies it by the face width to get
        /// the window side.
        /// </summary>
        public double GetWindowWidthAndHeight(DetectionObjectType objectType)
        {
            switch (objectType)
            {
                case DetectionObjectType.EyeLeftCenter:
                case DetectionObjectType.EyeRightCenter:
                case DetectionObjectType.EyebrowLeftInnerCorner:
                case DetectionObjectType.EyebrowLeftOuterCorner:
                case DetectionObjectType.EyebrowRightInnerCorner:
                case DetectionObjectType.EyebrowRightOuterCorner:
                case DetectionObjectType.MouthLeftCorner:
                case DetectionObjectType.MouthRightCorner:
                default:
                    return 0.3;                
            }            
        }           
    }
}
