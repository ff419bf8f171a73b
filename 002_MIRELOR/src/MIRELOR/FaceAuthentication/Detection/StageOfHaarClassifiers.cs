/*
 * Groups weak classifiers into one stage of the cascade. DetectObject scores a region by adding
 * the alpha of each weak classifier whose feature value passes its own threshold, and
 * HaarClassifier compares that score with this stage's Threshold. Changing Threshold raises
 * PropertyChanged and then the owning classifier's Updated event. The owner passed to the
 * constructor must therefore not be null before Threshold is set, including during XML loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class StageOfHaarClassifiers : INotifyPropertyChanged
    {
        /// <summary>
        /// Saved and loaded as the patternWidth attribute.
        /// </summary>
        public readonly int patternSize;
        public string Name
        {
            get { return name; }
        }
        public readonly string name;

        private double threshold;
        public double Threshold
        {
            get
            {
                return threshold;
            }
            set
            {
                threshold = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Threshold"));
                }
                classifier.RaiseUpdated();
            }
        }

        /// <summary>
        /// The score DetectObject returns when every weak classifier fires; alphas 0.5, 0.3 and 0.2
        /// give 1.0.
        /// </summary>
        public double MaxThreshold
        {
            get
            {
                double thres = 0;
                foreach (WeakHaarClassifier weakClassifier in weakClassifiers)
                {
                    thres += weakClassifier.alpha;
                }
                return thres;
            }
        }

        public readonly List<WeakHaarClassifier> weakClassifiers;
        private readonly HaarClassifier classifier;

        public StageOfHaarClassifiers(HaarClassifier classifier, string name, List<WeakHaarClassifier> weakClassifiers, int patternSize)
        {
            this.classifier = classifier;
            this.name = name;
            this.patternSize = patternSize;
            this.weakClassifiers = weakClassifiers;
        }

        public void AssertIsEqual(StageOfHaarClassifiers other)
        {
            if (name != other.name) throw new Exception();
            // Thresholds are compared with exact double equality.
            if (Threshold != other.Threshold) throw new Exception();
            if (patternSize != other.patternSize) throw new Exception();
            if (weakClassifiers.Count != other.weakClassifiers.Count) throw new Exception();
            for (int i = 0; i < weakClassifiers.Count; i++) weakClassifiers[i].AssertIsEqual(other.weakClassifiers[i]);
        }

        #region ToFrom Xml

        public XElement SaveToXml()
        {
            XElement classifierElements = new XElement("stageOfHaarClassifiers",
                new XAttribute("threshold", Threshold),
                new XAttribute("name", name),
                new XAttribute("patternWidth", patternSize),
                new XAttribute("weakClassifiersCount", weakClassifiers.Count));

            foreach (WeakHaarClassifier weakClassifier in weakClassifiers)
            {
                classifierElements.Add(weakClassifier.SaveToXml());
            }

            return classifierElements;
        }

        /// <summary>
        /// Reads every stageOfHaarClassifiers child in document order; Threshold is set through the
        /// property, so each loaded stage calls the owner's RaiseUpdated.
        /// </summary>
        public static List<StageOfHaarClassifiers> LoadFromXml(HaarClassifier classifier, XElement parentElement)
        {
            List<StageOfHaarClassifiers> list = new List<StageOfHaarClassifiers>();

            foreach (XElement stageElement in parentElement.Elements("stageOfHaarClassifiers"))
            {
                list.Add(new StageOfHaarClassifiers(classifier, (string)stageElement.Attribute("name"), WeakHaarClassifier.LoadFromXml(stageElement), (int)stageElement.Attribute("patternWidth"))
                        { Threshold = (double)stageElement.Attribute("threshold") });
            }

            return list;
        }

        #endregion

        public override string ToString()
        {
            return name;
        }

        public double DetectObject(ImageRegion image)
        {
            return DetectObject(image.image, image.x, image.y, image.w, image.h);
        }

        /// <summary>
        /// Score = the sum of alphas of the weak classifiers that fire. Polarity ±1 flips the
        /// comparison. For example, polarity −1 fires when the value is at most the threshold.
        /// </summary>
        public double DetectObject(IntegralImage image, int x, int y, int w, int h)
        {
            double stageVal = 0;
            double classifierVal;

            foreach (WeakHaarClassifier weakClassifier in weakClassifiers)
            {
                // A new ImageRegion is built for every weak classifier; the feature scales itself
                // onto this w by h rectangle.
                classifierVal = weakClassifier.feature.Evaluate(new ImageRegion(image, x, y, w, h));
                // Example: value 0.7, threshold 0.5 and polarity 1 fire and add alpha; with
                // polarity -1 the test becomes -0.7 >= -0.5 and does not fire.
                if (weakClassifier.polarity * classifierVal >= weakClassifier.polarity * weakClassifier.threshold)
                    stageVal += weakClassifier.alpha;
            }

            return stageVal;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
