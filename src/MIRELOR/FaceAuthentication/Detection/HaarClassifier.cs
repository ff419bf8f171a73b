/*
 * Holds a named cascade of stages and decides whether a window contains the object by running the
 * stages in order, rejecting at the first stage whose score falls below its threshold. Loading
 * creates the classifier first and passes it to the stage loader before filling the classifier's
 * list. Saving writes the name, the stage count and each stage's element. Callers can raise the
 * Updated event through RaiseUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class HaarClassifier
    {
        public readonly List<StageOfHaarClassifiers> stages;
        public readonly string name;

        public event Action Updated;

        public void RaiseUpdated()
        {
            if (Updated != null)
                Updated();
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
            #region Checks
            // Throws a bare Exception on the first mismatch of stage count or name, then compares
            // stages pairwise, so it returns normally only when everything matches.
            if (stages.Count != other.stages.Count)
                throw new Exception();

            if (name != other.name)
                throw new Exception();
            #endregion
            for (int i = 0; i < stages.Count; i++)
            {
                stages[i].AssertIsEqual(other.stages[i]);
            }
        }

        public static HaarClassifier LoadFromXml2(XElement haarClassifierElement)
        {
            // The classifier starts with an empty list so that the stage loader receives this
            // instance before its stages exist; the loaded stages are appended afterward.
            var result = new HaarClassifier((string)haarClassifierElement.Attribute("name"), new List<StageOfHaarClassifiers>());

            var stages = StageOfHaarClassifiers.LoadFromXml(result, haarClassifierElement);

            foreach (var stage in stages)
                result.stages.Add(stage);

            return result;
        }

        public static HaarClassifier LoadFromXml2(XDocument doc)
        {
            return LoadFromXml2(doc.Root);
        }

        public XElement SaveToXml(string elementName)
        {
            var classifierElement = new XElement(elementName, new XAttribute("name", name), new XAttribute("stagesCount", stages.Count));

            foreach (var stage in stages)
            {
                classifierElement.Add(stage.SaveToXml());
            }
            return classifierElement;
        }

        public List<StageOfHaarClassifiers> Stages
        {
            get { return stages; }
        }

        /// <summary>
        /// Sums the weak classifiers over all stages, giving zero when there are no stages.
        /// </summary>
        public int TotalWeakClassifiersCount
        {
            get
            {
                int total = 0;
                foreach (var s in stages)
                {
                    total += s.weakClassifiers.Count;
                }
                return total;
            }
        }

        public int PatternSize
        {
            // Read from the first stage only, so it throws when the stage list is empty.
            get { return stages[0].patternSize; }
        }

        /// <summary>
        /// Assume image coordinates are already inside image (no boundary check possible at this point)
        /// </summary>
        public bool DetectObject(IntegralImage img, int x, int y, int w, int h)
        {
            // Stops at the first stage that scores below its threshold; with no stages the result
            // is true.
            bool detected = true;
            foreach (var s in stages)
            {
                if (s.DetectObject(img, x, y, w, h) < s.Threshold)
                {
                    detected = false;
                    break;
                }
            }

            return detected;
        }

        public bool DetectObject(ImageRegion region)
        {
            bool detected = true;
            foreach (var s in stages)
            {
                if (s.DetectObject(region) < s.Threshold)
                {
                    detected = false;
                    break;
                }
            }

            return detected;
        }
    }
}
