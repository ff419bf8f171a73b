using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{

    #region StageOfHaarClassifiers

    // данный класс представляет собой 
    // один из этапов каскада Хаара
    // на каждом этапе рассматривается множество
    // слабых кассификаторов HaarFeatures, построенных на методе
    // бустинга
    public class StageOfHaarClassifiers : INotifyPropertyChanged
    {
        /// <summary>
        /// Side of the square detection window, saved and loaded under the XML name "patternWidth".
        /// </summary>
        public readonly int patternSize; // ширина и высота прямоугольной прикрывающей области (окна детектирования)

        public string Name { get { return name; } }
        public readonly string name;         // имя этапа

        double threshold;
        /// <summary>
        /// Also calls RaiseUpdated on the owning classifier, so the classifier passed to the
        /// constructor must be non-null before Threshold is set, including inside LoadFromXml's
        /// object initializer.
        /// </summary>
        public double Threshold { get { return threshold; } set { this.threshold = value; if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("Threshold")); classifier.RaiseUpdated(); } }   // порог срабатывания этапа классификатора


        /// <summary>
        /// Sum of all weak-classifier alphas, which is the score DetectObject returns when every
        /// weak classifier passes. An empty list gives 0.
        /// </summary>
        public double MaxThreshold
        {
            get
            {

                double sum = 0;
                foreach (var wclass in this.weakClassifiers)
                {
                    sum += wclass.alpha;
                }

                return sum;
            }
        }


        /// <summary>
        /// The list is kept, not copied, so later changes by the caller show up in this stage.
        /// </summary>
        public readonly List<WeakHaarClassifier> weakClassifiers; // множество слабых классификаторов


        readonly HaarClassifier classifier;

        public StageOfHaarClassifiers(HaarClassifier classifier, string name, List<WeakHaarClassifier> weakClassifiers, int patternSize)
        {
            this.classifier = classifier;
            this.name = name;
            this.patternSize = patternSize;
            this.weakClassifiers = weakClassifiers;
        }


        /// <summary>
        /// Throws a plain Exception on the first difference. Thresholds are compared exactly as
        /// doubles, and weak classifiers are compared pairwise in list order.
        /// </summary>
        public void AssertIsEqual(StageOfHaarClassifiers other)
        {
            if (this.name != other.name)
                throw new Exception();

            if (this.Threshold != other.Threshold)
                throw new Exception();

            if (this.patternSize != other.patternSize)
                throw new Exception();

            if (this.weakClassifiers.Count != other.weakClassifiers.Count)
                throw new Exception();

            for (int i = 0; i < this.weakClassifiers.Count; i++)
            {
                this.weakClassifiers[i].AssertIsEqual(other.weakClassifiers[i]);
            }
        }


        /// <summary>
        /// The stage threshold and patternSize are written as attributes. Each weak classifier
        /// follows as a child element, in list order.
        /// </summary>
        public XElement SaveToXml()
        {
            var result = new XElement("stageOfHaarClassifiers",
                new XAttribute("threshold", this.Threshold),
                new XAttribute("name", this.name),
                new XAttribute("patternWidth", this.patternSize),
                new XAttribute("weakClassifiersCount", this.weakClassifiers.Count)
                );

            foreach (var weakClassifier in this.weakClassifiers)
            {
                result.Add(weakClassifier.SaveToXml());
            }

            return result;
        }

        /// <summary>
        /// Reads every "stageOfHaarClassifiers" child in document order. The int and double casts
        /// throw if an attribute is missing, while a missing "name" gives null.
        /// </summary>
        public static List<StageOfHaarClassifiers> LoadFromXml(HaarClassifier classifier, XElement parentElement)
        {
            var result = new List<StageOfHaarClassifiers>();

            foreach (var stageElement in parentElement.Elements("stageOfHaarClassifiers"))
            {
                // The Threshold initializer runs after the constructor, so it raises
                // PropertyChanged and calls RaiseUpdated on the classifier passed in.
                result.Add(new StageOfHaarClassifiers(classifier, (String)stageElement.Attribute("name"), WeakHaarClassifier.LoadFromXml(stageElement), (int)stageElement.Attribute("patternWidth")) { Threshold = (double)stageElement.Attribute("threshold") });
            }
            return result;
        }


        public override string ToString()
        {
            return this.name;
        }

        // функция детектирования объкта на подобласти изобрадения
        // image - подобласть на интегральном изображении
        // на выходе - вещественное число, характеризующее некоторое подобие
        // данному каскаду Хаара
        // чем больше вещественное число, тем больше сходства 
        // данной подобласти с Хаар-изображением
        public double DetectObject(ImageRegion image)
        {
            // Score is the sum of alphas of the weak classifiers that pass. Multiplying both sides
            // by polarity turns a polarity of -1 into a "feature <= threshold" test. A value equal
            // to the threshold passes, as in WeakHaarClassifier.Evaluate.
            double alpha = 0;

            foreach (var classifier in this.weakClassifiers)
            {
                double featureValue;

                featureValue = classifier.feature.Evaluate(image);

                // With polarity 1 and threshold 0.5, a feature value of 0.5 or 0.7 adds alpha, while
                // 0.4 does not.
                if (classifier.polarity * featureValue >= classifier.polarity * classifier.threshold)
                {
                    alpha += classifier.alpha;
                }

            }

            return alpha;


        }

        /// <summary>
        /// Same scoring as the ImageRegion overload, but features are read straight from the full
        /// integral image at the given offset and size.
        /// </summary>
        public double DetectObject(IntegralImage image, int x, int y, int w, int h)
        {
            double alpha = 0;

            foreach (var classifier in this.weakClassifiers)
            {
                double featureValue;

                featureValue = classifier.feature.Evaluate(image,x,y,w,h);

                if (classifier.polarity * featureValue >= classifier.polarity * classifier.threshold)
                {
                    alpha += classifier.alpha;
                }

            }

            return alpha;


        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

    #endregion
}
