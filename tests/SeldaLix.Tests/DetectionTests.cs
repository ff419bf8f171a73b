/*
 * Checks the detection library against drawn images and hand-built integral images. The shipped
 * settings come from Drawing and are round-tripped through XML. Full scans, tracking scans and eye
 * searches then run over drawn faces, a flat image and seeded noise, and their results are judged
 * with Drawing's tolerance asserts rather than exact rectangles. The lower-level test scores a
 * Haar feature, two weak classifiers, one stage and a one-stage cascade against values worked out
 * by hand. The last test counts the features generated for a 3x3 pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using MIRELOR.FaceAuthentication;
using MIRELOR.FaceAuthentication.Detection;
using Xunit;

namespace SeldaLix.Tests
{
    public class DetectionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test loads its own copy of the
        /// embedded settings and cannot change another test's copy.
        /// </summary>
        readonly FaceAndFeaturePointsDetectionSettings settings = Drawing.ShippedSettings();

        [Fact]
        public void SettingsSavedAsXmlLoadBackEqual()
        {
            // Saving, printing to text and parsing again makes the round trip pass through the
            // serialized string, not only the in-memory XElement.
            var loaded = FaceAndFeaturePointsDetectionSettings.LoadFromXml(XElement.Parse(settings.SaveToXml().ToString()));

            loaded.faceClassifier.AssertIsEqual(settings.faceClassifier);
            // The key sequence is compared in order, so the loaded settings must hold exactly
            // these two eye-centre classifiers and no other feature point types.
            Assert.Equal(new[] { DetectionObjectType.EyeLeftCenter, DetectionObjectType.EyeRightCenter }, loaded.featurePointsClassifiers.Keys);
            foreach (var kvp in settings.featurePointsClassifiers)
                loaded.featurePointsClassifiers[kvp.Key].AssertIsEqual(kvp.Value);
            Assert.Equal((settings.scaleIncrement, settings.minFaceSize, settings.scanStep), (loaded.scaleIncrement, loaded.minFaceSize, loaded.scanStep));
        }

        [Fact]
        public void SettingsWithoutFaceClassifierAreRefused()
        {
            // Assert.Throws requires the exact type, so this also fixes that the loader throws a
            // plain Exception rather than a subclass.
            var error = Assert.Throws<Exception>(() => FaceAndFeaturePointsDetectionSettings.LoadFromXml(new XElement("faceAndFeaturePointsDetectionSettings")));
            Assert.Equal("'faceClassifier' element was not found", error.Message);
        }

        /// <summary>
        /// The cases cover a face at the top-left corner and a 384 face at (256, 96) whose edges
        /// reach 640 and 480, the right and bottom borders of the image.
        /// </summary>
        [Theory]
        [InlineData(128, 0, 0)]
        [InlineData(200, 300, 150)]
        [InlineData(384, 256, 96)]
        public void FullScanFindsTheDrawnFaceOnce(int size, int left, int top)
        {
            // With the last four arguments null the whole image is scanned; the tracking tests
            // below fill them in.
            var faces = DetectionProcedures.DetectFaces(Drawing.Integral(Drawing.Face(size, left, top)), settings, null, null, null, null);

            Drawing.AssertFace(Assert.Single(faces), size, left, top);
        }

        [Fact]
        public void FullScanFindsNothingInFlatImageOrNoise()
        {
            // A fixed seed makes the noise image, and so the test result, the same on every run.
            var random = new Random(7);
            var noise = new byte[480, 640];
            for (int y = 0; y < 480; y++)
                for (int x = 0; x < 640; x++)
                    noise[y, x] = (byte)random.Next(256);

            Assert.Empty(DetectionProcedures.DetectFaces(Drawing.Integral(Drawing.Flat(100)), settings, null, null, null, null));
            Assert.Empty(DetectionProcedures.DetectFaces(Drawing.Integral(noise), settings, null, null, null, null));
        }

        [Fact]
        public void TrackingFindsTheFaceNearItsPreviousPlace()
        {
            var image = Drawing.Integral(Drawing.Face(200, 112, 90));

            // The face is drawn 12 pixels right of and 10 below the previous rectangle (100, 80),
            // and its size 200 is one of the three candidate sizes.
            var faces = DetectionProcedures.DetectFaces(image, settings, new List<int> { 180, 200, 220 }, new Rect(100, 80, 200, 200), 16, 2);

            Drawing.AssertFace(Assert.Single(faces), 200, 112, 90);
        }

        [Fact]
        public void TrackingNeedsPositionRangeAndStep()
        {
            var image = Drawing.Integral(Drawing.Face(200, 100, 80));
            var sizes = new List<int> { 200 };

            // Once a size list is given, a missing previous rectangle, 16 or 2 each raises
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => DetectionProcedures.DetectFaces(image, settings, sizes, null, 16, 2));
            Assert.Throws<ArgumentNullException>(() => DetectionProcedures.DetectFaces(image, settings, sizes, new Rect(100, 80, 200, 200), null, 2));
            Assert.Throws<ArgumentNullException>(() => DetectionProcedures.DetectFaces(image, settings, sizes, new Rect(100, 80, 200, 200), 16, null));
        }

        [Fact]
        public void EyesAreFoundInsideTheFace()
        {
            // A 240 face at (320, 200) ends at 560 and 440, inside the 640x480 image.
            var found = DetectionProcedures.DetectFacesAndFeaturePoints(Drawing.Integral(Drawing.Face(240, 320, 200)), settings, null, null, null, null);

            var face = Assert.Single(found);
            Drawing.AssertFace(face.Key, 240, 320, 200);
            // Results are keyed by face rectangle, and each face maps each feature type to its
            // points; one point per eye is expected here.
            Drawing.AssertEye(Assert.Single(face.Value[DetectionObjectType.EyeLeftCenter]), true, 240, 320, 200);
            Drawing.AssertEye(Assert.Single(face.Value[DetectionObjectType.EyeRightCenter]), false, 240, 320, 200);
        }

        [Fact]
        public void FeaturePointsAreNotSearchedInAFaceTooSmallForTheClassifier()
        {
            var image = Drawing.Integral(Drawing.Face(200, 100, 80));

            // The image does hold a 200 face at (100, 80), so the empty result comes from the 30
            // by 30 rectangle given as the face.
            Assert.Empty(DetectionProcedures.DetectFeaturePoints(image, settings.featurePointsClassifiers[DetectionObjectType.EyeLeftCenter], DetectionObjectType.EyeLeftCenter, new Rect(100, 80, 30, 30), settings));
        }

        [Fact]
        public void PossibleLocationIsMappedOntoTheFaceSquare()
        {
            var face = new Rect(100, 50, 200, 240);

            // The face is 200 wide and 240 tall. The expected boxes split the width into two
            // halves of 100 and share one 60-high band starting at y 110.
            Assert.Equal(new Rect(100, 110, 100, 60), settings.GetPossibleLocation(DetectionObjectType.EyeLeftCenter, face));
            Assert.Equal(new Rect(200, 110, 100, 60), settings.GetPossibleLocation(DetectionObjectType.EyeRightCenter, face));
            // Only the two eye types have a location; any other type, such as NoseTip, throws.
            Assert.Throws<NotImplementedException>(() => settings.GetPossibleLocation(DetectionObjectType.NoseTip, face));
        }

        [Fact]
        public void RegionIsCutFromTheIntegralImageAndScored()
        {
            // Worked sums: the integral of {1,2},{3,4} is 1, 1+2=3, 1+3=4 and 1+2+3+4=10. The
            // squared integral is 1, 1+4=5, 1+9=10 and 1+4+9+16=30.
            var small = new IntegralImage(new float[,] { { 1, 2 }, { 3, 4 } }, Guid.Empty, null, null, false);
            Assert.Equal(new float[,] { { 1, 3 }, { 4, 10 } }, small.integralData);
            Assert.Equal(new float[,] { { 1, 5 }, { 10, 30 } }, small.integralSquareData);

            // Left half dark (40) and right half bright (200), so left minus right is strongly
            // negative.
            var pixels = new byte[24, 24];
            for (int y = 0; y < 24; y++)
                for (int x = 0; x < 24; x++)
                    pixels[y, x] = (byte)(x < 12 ? 40 : 200);
            // ToFloatArray2d divides by 256, so the stored values are 40/256 and 200/256.
            var image = new IntegralImage(pixels.ToFloatArray2d(), Guid.NewGuid(), "halves.pgm", "person", false);
            var region = new ImageRegion(image, 0, 0, 24, 24);
            Assert.Equal(image.integralData, region.integralData);
            // This region runs from 20 to 28, past the 24-pixel edge. Its cell (5, 5) lies at 25,
            // outside the image, and reads 0.
            Assert.Equal(0, new ImageRegion(image, 20, 20, 8, 8).integralData[5, 5]);

            var leftMinusRight = new HaarFeature(HaarFeatureType.TwoRectangularVertical, 0, 0, 24, 24, 24, 24);
            // The two weak classifiers share the feature but have opposite polarity and threshold,
            // so exactly one of them fires on the half-dark region.
            var darkLeft = new WeakHaarClassifier("darkLeft") { feature = leftMinusRight, polarity = -1, threshold = -0.5, alpha = 2 };
            var brightLeft = new WeakHaarClassifier("brightLeft") { feature = leftMinusRight, polarity = 1, threshold = 0.5, alpha = 3 };
            Assert.True(leftMinusRight.Evaluate(region) < -0.5);
            Assert.True(darkLeft.Evaluate(region));
            Assert.False(brightLeft.Evaluate(region));

            var classifier = new HaarClassifier("test", new List<StageOfHaarClassifiers>());
            // The stage threshold 2 equals darkLeft's alpha, so darkLeft firing alone is just
            // enough to pass.
            var stage = new StageOfHaarClassifiers(classifier, "stage", new List<WeakHaarClassifier> { darkLeft, brightLeft }, 24) { Threshold = 2 };
            classifier.stages.Add(stage);
            // The maximum is the sum of all alphas: 2 + 3 = 5.
            Assert.Equal(5, stage.MaxThreshold);
            // The score is the alpha of the only classifier that fires, darkLeft's 2; scoring from
            // the image plus coordinates gives the same value.
            Assert.Equal(2, stage.DetectObject(region));
            Assert.Equal(2, stage.DetectObject(image, 0, 0, 24, 24));
            // The contrast is normalised by the deviation of the region itself.
            var middleLeftMinusRight = new HaarFeature(HaarFeatureType.TwoRectangularVertical, 6, 0, 12, 12, 24, 24);
            // The window holds 72 pixels at 40 and 72 at 200, with a deviation of 80. The expected
            // -1 matches 72·(40−200) divided by the area 144 times 80, with the /256 scaling
            // cancelling.
            Assert.Equal(-1, middleLeftMinusRight.Evaluate(image, 6, 0, 12, 12), 5);
            // A score of 2 passes a threshold of 2, but fails once the threshold is raised to 2.5.
            Assert.True(classifier.DetectObject(region));
            stage.Threshold = 2.5;
            Assert.False(classifier.DetectObject(region));

            var xml = region.SaveToXml();
            Assert.Equal(new[] { "0", "0", "24", "24", image.databaseId.ToString() }, new[] { "x", "y", "w", "h", "id" }.Select(name => (string)xml.Attribute(name)));
            // The small image was made with a null file name, which is written as an empty
            // attribute.
            Assert.Equal("", (string)new ImageRegion(small, 0, 0, 2, 2).SaveToXml().Attribute("originalFileName"));
        }

        [Fact]
        public void EveryFeatureOfAPatternIsListed()
        {
            var features = HaarFeature.GenerateFeatures(3, 3);

            // 12 two-rectangle features of each direction, 6 three-rectangle ones of each, 4 four-rectangle.
            Assert.Equal(40, features.Count);
            // The counts follow the declaration order of HaarFeatureType, which Enum.GetValues
            // returns.
            Assert.Equal(new[] { 12, 12, 6, 6, 4 }, Enum.GetValues<HaarFeatureType>().Select(t => features.Count(f => f.type == t)));
            // Every generated feature must fit inside the 3x3 pattern.
            Assert.All(features, f => Assert.True(f.x + f.w <= 3 && f.y + f.h <= 3));
        }
    }
}
