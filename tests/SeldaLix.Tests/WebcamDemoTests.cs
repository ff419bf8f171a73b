/*
 * Runs the whole webcam demo. Each test creates an App, raises its startup and records every
 * FirstFaceDetectedPositionChanged value from the root WebcamControl. A frame is fed in by writing
 * a drawn image to a PGM file, showing it on the default capture device and running two queued
 * dispatcher items. The tests then read the overlay grid's face border and eye crosses and the
 * recorded positions. They check tracking between nearby frames, the loss of a face that jumps,
 * and where the bottom control is placed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Xunit;

namespace SeldaLix.Tests
{
    public class WebcamDemoTests
    {
        /// <summary>
        /// Frames shown on this device reach the control that the App creates.
        /// </summary>
        readonly VideoCaptureDevice camera = CaptureDeviceConfiguration.GetDefaultVideoCaptureDevice();
        /// <summary>
        /// A null entry records a frame in which no face was found.
        /// </summary>
        readonly List<Rect?> firstFacePositions = new List<Rect?>();
        readonly WebcamControl webcam;

        public WebcamDemoTests()
        {
            var app = new App();
            app.RaiseStartup();
            webcam = (WebcamControl)app.RootVisual;
            webcam.FirstFaceDetectedPositionChanged += firstFacePositions.Add;
        }

        Grid Overlay => (Grid)webcam.FindName("detectedFacesGrid");

        void PressStart() => ((HyperlinkButton)webcam.FindName("startButton")).PerformClick();

        /// <summary>
        /// The frame's capture completes and is processed, then the next frame is asked for.
        /// </summary>
        void ShowFrame(byte[,] image)
        {
            camera.Show(Drawing.Pgm(image));
            // Each RunNext must find a queued item, so a frame that queues nothing fails here.
            Assert.True(webcam.Dispatcher.RunNext());
            Assert.True(webcam.Dispatcher.RunNext());
        }

        [Fact]
        public void StartedDemoDrawsTheFaceAndItsEyesThenClearsThem()
        {
            PressStart();
            ShowFrame(Drawing.Face(200, 100, 80));

            // The face shows as a single red Border whose margin and size give its rectangle.
            var box = Assert.Single(Overlay.Children.OfType<Border>());
            Drawing.AssertFace(new Rect(box.Margin.Left, box.Margin.Top, box.Width, box.Height), 200, 100, 80);
            Assert.Equal(Colors.Red, ((SolidColorBrush)box.BorderBrush).Color);
            // Only vertical lines (X1 == X2) are kept; sorted by X, the first belongs to the left
            // eye, and its Y is the middle of the line.
            var crosses = Overlay.Children.OfType<Line>().Where(line => line.X1 == line.X2).OrderBy(line => line.X1).ToList();
            Assert.Equal(2, crosses.Count);
            Drawing.AssertEye(new Point(crosses[0].X1, (crosses[0].Y1 + crosses[0].Y2) / 2), true, 200, 100, 80);
            Drawing.AssertEye(new Point(crosses[1].X1, (crosses[1].Y1 + crosses[1].Y2) / 2), false, 200, 100, 80);
            // The event fires once, with exactly the drawn box's rectangle.
            Assert.Equal(new Rect(box.Margin.Left, box.Margin.Top, box.Width, box.Height), Assert.Single(firstFacePositions));

            ShowFrame(Drawing.Flat(100));

            // A frame without a face clears the overlay and reports a null position.
            Assert.Empty(Overlay.Children);
            Assert.Null(firstFacePositions.Last());
        }

        [Fact]
        public void CaptureBeforeStartDoesNothing()
        {
            bool called = false;
            webcam.BeginCaptureImage(frame => called = true);

            // Before Start nothing is queued, so RunNext finds no work and the callback never
            // runs.
            Assert.False(webcam.Dispatcher.RunNext());
            Assert.False(called);
        }

        [Fact]
        public void KnownFaceIsTrackedNearbyAndLostWhenItJumpsAway()
        {
            PressStart();
            ShowFrame(Drawing.Face(200, 100, 80));
            // A shift of 10 right and 8 down is small enough to be tracked.
            ShowFrame(Drawing.Face(200, 110, 88));
            Drawing.AssertFace(firstFacePositions.Last().Value, 200, 110, 88);

            // Tracking only searches around the last place, so a jump is missed once, then the
            // full scan finds it again.
            ShowFrame(Drawing.Face(200, 400, 250));
            Assert.Null(firstFacePositions.Last());
            ShowFrame(Drawing.Face(200, 400, 250));
            Drawing.AssertFace(firstFacePositions.Last().Value, 200, 400, 250);
        }

        [Fact]
        public void BottomControlGoesUnderTheVideo()
        {
            var bottom = new UserControl();
            webcam.Initialize("Go", bottom);

            // The control is placed in row 1 of rootGrid, and the text becomes the start button's
            // content.
            Assert.Equal(1, bottom.GetValue(Grid.RowProperty));
            Assert.Contains(bottom, ((Grid)webcam.FindName("rootGrid")).Children);
            Assert.Equal("Go", ((HyperlinkButton)webcam.FindName("startButton")).Content);
        }
    }
}
