/*
 * Shows a live webcam feed and overlays face detections on it. The start button asks for device
 * access, picks a 640x480 format, starts capture and creates a FaceDetector bound to this control,
 * whose first-face event is re-raised to outside listeners. Callers ask for still frames through
 * BeginCaptureImage; their callbacks wait in a queue until the capture source reports a finished
 * image. DisplayDetectedFaceAndFeaturePoints redraws red face rectangles and feature-point
 * crosses, scaling them from capture pixels to the size shown on screen.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;

namespace SeldaLix
{
    public partial class WebcamControl : UserControl
    {
        #region Constants

        /// <summary>
        /// Capture-pixel space for incoming face and feature rectangles. startButton_Click's First
        /// call throws if the device offers no format of exactly this size.
        /// </summary>
        private const int CaptureVideoWidth = 640;

        private const int CaptureVideoHeight = 480;

        #endregion


        #region Private fields

        private CaptureSource captureSource;

        private FaceDetector detector;

        #endregion

        /// <summary>
        /// Re-raised from the detector, so it only fires after the start button has succeeded.
        /// </summary>
        public event Action<Rect?> FirstFaceDetectedPositionChanged;

        public WebcamControl()
        {
            InitializeComponent();
            captureSource = new CaptureSource();
            textboxVersion.Text = AssemblyVersion;
        }

        /// <summary>
        /// A supplied control goes into row 1 of rootGrid, below whatever occupies row 0.
        /// </summary>
        public void Initialize(string startButtonText, UserControl bottomControl = null)
        {
            startButton.Content = startButtonText;

            if (bottomControl != null)
            {
                bottomControl.SetValue(Grid.RowProperty, 1);
                rootGrid.Children.Add(bottomControl);
            }
        }

        /// <summary>
        /// Takes the second comma-separated part of the assembly's full name, e.g. "
        /// Version=a.b.c.d", and returns the trimmed text after '='.
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                string fullName = Assembly.GetExecutingAssembly().FullName;
                string[] nameSections = fullName.Split(new char[] { ',' });
                string versionName = nameSections[1];
                string[] versionSections = versionName.Split(new char[] { '=' });
                return versionSections[1].Trim();
            }
        }

        /// <summary>
        /// Every queued callback receives the same image, including ones queued by several requests
        /// made before this completion. A later completion finds the queue already empty.
        /// </summary>
        private void captureSource_CaptureImageCompleted(object sender, CaptureImageCompletedEventArgs e)
        {
            while (captureImageCallbacks.Count > 0)
            {
                captureImageCallbacks.Dequeue()(e.Result);
            }
        }

        readonly Queue<Action<WriteableBitmap>> captureImageCallbacks = new Queue<Action<WriteableBitmap>>();
        /// <summary>
        /// When capture has not started, the callback is dropped and never called.
        /// </summary>
        public void BeginCaptureImage(Action<WriteableBitmap> cb)
        {
            if (captureSource != null && captureSource.State == CaptureState.Started)
            {
                captureSource.CaptureImageAsync();
                captureImageCallbacks.Enqueue(cb);
            }
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            // The || short-circuits, so access is only requested when it has not already been
            // granted.
            if (CaptureDeviceConfiguration.AllowedDeviceAccess || CaptureDeviceConfiguration.RequestDeviceAccess())
            {
                captureSource.VideoCaptureDevice.DesiredFormat = captureSource.VideoCaptureDevice.SupportedFormats.First(x => x.PixelWidth == CaptureVideoWidth && x.PixelHeight == CaptureVideoHeight);
                VideoBrush videoBrush = new VideoBrush();
                videoBrush.Stretch = Stretch.UniformToFill;
                videoBrush.SetSource(captureSource);

                webcamDisplayRectangle.Fill = videoBrush;
                // Overlay grid and video rectangle both take the capture size, so overlay
                // coordinates line up with the video.
                detectedFacesGrid.Width = webcamDisplayRectangle.Width = captureSource.VideoCaptureDevice.DesiredFormat.PixelWidth;
                detectedFacesGrid.Height = webcamDisplayRectangle.Height = captureSource.VideoCaptureDevice.DesiredFormat.PixelHeight;

                captureSource.Start();
                // Hiding the button stops a second click, which would attach this handler twice
                // and start another detector.
                captureSource.CaptureImageCompleted += captureSource_CaptureImageCompleted;
                startButton.Visibility = Visibility.Collapsed;

                detector = new FaceDetector(this);
                detector.FirstFaceDetectedPositionChanged += rect =>
                {
                    // The null check skips raising the event when no outside listener is
                    // subscribed.
                    if (FirstFaceDetectedPositionChanged != null)
                        FirstFaceDetectedPositionChanged(rect);
                };
                detectedFacesGrid.Width = webcamDisplayRectangle.Width;
                detectedFacesGrid.Height = webcamDisplayRectangle.Height;
            }
        }

        public void DisplayDetectedFaceAndFeaturePoints(List<FaceDetector.DetectedFaceState> detectedFacesAndFeaturePoints)
        {
            // Overlays from the previous call are removed, so each call replaces the whole
            // drawing.
            detectedFacesGrid.Children.Clear();

            foreach (var faceDetectionState in detectedFacesAndFeaturePoints)
            {
                Rect faceRectangle = faceDetectionState.FacePosition;
                Border faceBorder = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.Red),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Colors.Transparent),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                faceBorder.Visibility = Visibility.Visible;

                // Converts to fractions of the capture frame and then to displayed size. With X
                // 160 and width 320 in a 640-wide frame shown 320 wide, the margin is 0.25*320 =
                // 80 and the width is 0.5*320 = 160.
                double leftPercentageOfFaceRectScope = faceRectangle.X / CaptureVideoWidth;
                double widthPercentageOfFaceRectScope = faceRectangle.Width / CaptureVideoWidth;
                double topPercentageOfFaceRectScope = faceRectangle.Y / CaptureVideoHeight;
                double heightPercentageOfFaceRectScope = faceRectangle.Height / CaptureVideoHeight;
                faceBorder.Margin = new Thickness(leftPercentageOfFaceRectScope * webcamDisplayRectangle.ActualWidth, topPercentageOfFaceRectScope * webcamDisplayRectangle.ActualHeight, 0, 0);
                faceBorder.Width = widthPercentageOfFaceRectScope * webcamDisplayRectangle.ActualWidth;
                faceBorder.Height = heightPercentageOfFaceRectScope * webcamDisplayRectangle.ActualHeight;

                detectedFacesGrid.Children.Add(faceBorder);

                foreach (var detectedPoints in faceDetectionState.DetectedFeaturePoints)
                {
                    // Each rectangle in each entry's value list is drawn as a cross at its centre.
                    foreach (var featurePointRectangle in detectedPoints.Value)
                    {
                        AddCrossToGrid(featurePointRectangle);
                    }
                }
            }
        }

        private void AddCrossToGrid(Rect featurePointRectangle)
        {
            // Scales by the assigned Width and Height rather than the Actual sizes used for face
            // borders. A rect with left 100 and width 20 has centre 110, which stays 110 when the
            // display is 640 wide.
            double middleX = (featurePointRectangle.Left + featurePointRectangle.Width / 2) / CaptureVideoWidth * webcamDisplayRectangle.Width;
            double middleY = (featurePointRectangle.Top + featurePointRectangle.Height / 2) / CaptureVideoHeight * webcamDisplayRectangle.Height;

            // Each arm extends 3 units either side of the centre, 6 in total.
            int crossHalfDimension = 3;

            Line verticalLine = new Line()
            {
                X1 = middleX,
                Y1 = middleY - crossHalfDimension,
                X2 = middleX,
                Y2 = middleY + crossHalfDimension,
                Stroke = new SolidColorBrush(Colors.Red),
                StrokeThickness = 1,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            Line horizontalLine = new Line()
            {
                X1 = middleX - crossHalfDimension,
                Y1 = middleY,
                X2 = middleX + crossHalfDimension,
                Y2 = middleY,
                Stroke = new SolidColorBrush(Colors.Red),
                StrokeThickness = 1,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            detectedFacesGrid.Children.Add(verticalLine);
            detectedFacesGrid.Children.Add(horizontalLine);
        }
    }
}
