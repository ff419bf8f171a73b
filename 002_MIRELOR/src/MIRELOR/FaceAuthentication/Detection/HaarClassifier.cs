/*
 * Holds a cascade of stages and decides whether an image region contains the object. It runs the
 * region through the stages in list order and rejects it at the first stage whose score falls
 * below that stage's Threshold. Each stage holds a reference back to this classifier, so changing
 * any stage Threshold raises Updated. Saving writes the name, a stage count and each stage element
 * in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class HaarClassifier
    {
        /// <summary>
        /// Raised through RaiseUpdated, which each stage's Threshold setter calls; with no
        /// subscribers the call does nothing.
        /// </summary>
        public event Action Updated;
        public void RaiseUpdated()
        {
            if (Updated != null) Updated();
        }

        /// <summary>
        /// Returns the backing list itself, so adding or removing stages through it changes this
        /// classifier.
        /// </summary>
        public List<StageOfHaarClassifiers> Stages
        {
            get { return stages; }
        }
        public readonly List<StageOfHaarClassifiers> stages;

        public readonly string name;

        public int TotalWeakClassifiersCount
        {
            get
            {
                int sum = 0;
                foreach (StageOfHaarClassifiers stage in stages)
                {
                    sum += stage.weakClassifiers.Count;
                }
                return sum;
            }
        }

        public HaarClassifier(string name, List<StageOfHaarClassifiers> stages)
        {
            this.name = name;
            this.stages = stages;
        }

        public override string ToString()
        {
            return name;
        }

        public void AssertIsEqual(HaarClassifier other)
        {
            if (stages.Count != other.stages.Count) throw new Exception();
            if (name != other.name) throw new Exception();
            for (int i = 0; i < stages.Count; i++) stages[i].AssertIsEqual(other.stages[i]);
        }

        #region toFromXmlMethods

        /// <summary>
        /// The classifier is created with an empty list before the stages are read because each
        /// stage is built with a reference to it, and setting a stage's Threshold during loading
        /// calls RaiseUpdated on that reference.
        /// </summary>
        public static HaarClassifier LoadFromXml2(XElement haarClassifierElement)
        {
            HaarClassifier classifier = new HaarClassifier(
                (string)haarClassifierElement.Attribute("name"),
                new List<StageOfHaarClassifiers>());
            var stages = StageOfHaarClassifiers.LoadFromXml(classifier, haarClassifierElement);

            foreach (var stage in stages)
            {
                classifier.stages.Add(stage);
            }
            return classifier;
        }

        public static HaarClassifier LoadFromXml2(XDocument doc)
        {
            return LoadFromXml2(doc.Root);
        }

        public XElement SaveToXml(string elementName)
        {
            XElement haarClassifierElement = new XElement(elementName,
                        new XAttribute("name", name),
                        new XAttribute("stagesCount", stages.Count));

            foreach (StageOfHaarClassifiers stage in stages)
            {
                haarClassifierElement.Add(stage.SaveToXml());
            }

            return haarClassifierElement;
        }

        #endregion

        #region detection

        /// <summary>
        /// Taken from the first stage only; with no stages the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int PatternSize
        {
            get { return stages[0].patternSize; }
        }
       

        public bool DetectObject(ImageRegion imageRegion)
        {
            bool result = true;

            // Example: stage scores 3.2 and 1.1 against thresholds 2.0 and 1.5 pass the first
            // stage and reject at the second. A score equal to the threshold passes, and an empty
            // stage list returns true.
            foreach (StageOfHaarClassifiers stage in stages)
            {
                if (stage.DetectObject(imageRegion) < stage.Threshold)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        #endregion
    }
}
