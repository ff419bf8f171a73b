using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using MIRELOR.FaceAuthentication;
using MIRELOR.FaceAuthentication.Detection;

namespace SeldaLix
{
    /// <summary>
    /// Finds faces and their feature points in each frame the webcam control captures, and shows
    /// them there. While a face is known, only the area around the first one is searched.
    /// </summary>
    public class FaceDetector
    {
        public class DetectedFaceState
        {
            public Rect FacePosition { get; set; }

            /// <summary>
            /// Each point as a rectangle of no size.
            /// </summary>
            public Dictionary<DetectionObjectType, List<Rect>> DetectedFeaturePoints { get; set; }
        }

        /// <summary>
        /// The shipped classifiers, read once.
        /// </summary>
        static readonly Lazy<FaceAndFeaturePointsDetectionSettings> settings = new Lazy<FaceAndFeaturePointsDetectionSettings>(() =>
        {
            using (var stream = typeof(FaceDetector).Assembly.GetManifestResourceStream("FaceAndFeaturePointsDetectionSettings.xml"))
                return FaceAndFeaturePointsDetectionSettings.LoadFromXml(XElement.Load(stream));
        });

        private const int PixelsForTracking = 16;

        private const int TrackingStep = 2;

        private readonly WebcamControl webcam;

        private Rect? firstFacePosition;

        /// <summary>
        /// Raised when the first face's rectangle changes; null when no face is found.
        /// </summary>
        public event Action<Rect?> FirstFaceDetectedPositionChanged;

        public FaceDetector(WebcamControl webcam)
        {
            this.webcam = webcam;
            webcam.BeginCaptureImage(ProcessFrame);
        }

        private void ProcessFrame(WriteableBitmap frame)
        {
            var image = new IntegralImage(frame.ToByteArray2d().ToFloatArray2d(), Guid.Empty, null, null, false);

            Dictionary<Rect, Dictionary<DetectionObjectType, List<Point>>> faces;
            if (firstFacePosition == null)
            {
                faces = DetectionProcedures.DetectFacesAndFeaturePoints(image, settings.Value, null, null, null, null);
            }
            else
            {
                int width = (int)firstFacePosition.Value.Width;
                var windowSizes = new List<int> { width * 9 / 10, width, width * 11 / 10 };
                faces = DetectionProcedures.DetectFacesAndFeaturePoints(image, settings.Value, windowSizes, firstFacePosition, PixelsForTracking, TrackingStep);
            }

            webcam.DisplayDetectedFaceAndFeaturePoints(faces.Select(face => new DetectedFaceState
            {
                FacePosition = face.Key,
                DetectedFeaturePoints = face.Value.ToDictionary(points => points.Key, points => points.Value.Select(p => new Rect(p.X, p.Y, 0, 0)).ToList())
            }).ToList());

            Rect? firstFace = faces.Count > 0 ? faces.Keys.First() : (Rect?)null;
            if (firstFace != firstFacePosition)
            {
                firstFacePosition = firstFace;
                if (FirstFaceDetectedPositionChanged != null)
                    FirstFaceDetectedPositionChanged(firstFace);
            }

            // Asked for from the dispatcher: a request made inside the capture's callback would be
            // answered with this same frame.
            webcam.Dispatcher.BeginInvoke(() => webcam.BeginCaptureImage(ProcessFrame));
        }
    }
}
