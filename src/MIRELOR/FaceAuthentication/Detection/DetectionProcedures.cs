/*
 * Finds faces and facial feature points by sliding square windows over an integral image and
 * asking a Haar classifier about each window. DetectFacesAndFeaturePoints calls DetectFaces and
 * then, for each face, runs DetectFeaturePoints once per feature classifier in the settings,
 * searching only the region the settings derive from the face. Each scanner collects positive
 * windows and passes them to GroupDetectionResults, which merges windows with close edges into
 * averaged rectangles; feature-point groups are then reduced to their centers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using MIRELOR.FaceAuthentication;
using FluxJpeg.Core;


namespace MIRELOR.FaceAuthentication.Detection
{
    public static class DetectionProcedures
    {
        public static List<Point> DetectFeaturePoints(IntegralImage img, HaarClassifier featurePointClassifier, DetectionObjectType objectType, Rect facePosition, FaceAndFeaturePointsDetectionSettings fpds)
        {
            // The window side is a fraction of the face width; with a fraction of 0.3 and a
            // 200-pixel face, it is 60.
            int patternSize = (int)(fpds.GetWindowWidthAndHeight(objectType) * facePosition.Width);

            // A window smaller than the classifier's pattern size is not tried, and no points are
            // returned.
            if (patternSize < featurePointClassifier.PatternSize)
                return new List<Point>();

            Rect possibleLocation = fpds.GetPossibleLocation(objectType, facePosition);

            int stepX = 1;
            int stepY = 1;

            List<Rect> windows = new List<Rect>();

                // Starting half a window before the region's edges makes the window centers, not
                // the corners, range over the region.
                for (int x = (int)possibleLocation.Left  - patternSize / 2; x < (int)possibleLocation.Right - patternSize / 2; x += stepX)
                {
                    for (int y = (int)possibleLocation.Top - patternSize / 2; y < (int)possibleLocation.Bottom - patternSize / 2; y += stepY)
                    {
                        // Windows partly outside the image are skipped, and the strict comparison
                        // also skips a window that ends exactly at the right or bottom edge.
                        if (x >= 0 && y >= 0 && x < img.width - patternSize && y < img.height - patternSize)
                            if (featurePointClassifier.DetectObject(img, x, y, patternSize, patternSize))
                            {
                                // A hit found when more than 100 windows are already stored stops
                                // the scan, so at most 101 windows are grouped.
                                if (windows.Count > 100)
                                    return RectsToPoints(GroupDetectionResults(windows));
                                windows.Add(new Rect(x, y, patternSize, patternSize));
                            }
                    }
                }
                return RectsToPoints(GroupDetectionResults(windows));
        }

        private static List<Point> RectsToPoints(List<Rect> rects)
        {
            return rects.Select(x => new Point(x.Left + x.Width / 2, x.Top + x.Height / 2)).ToList();
        }

        /// <summary>
        /// Maps each grouped face rectangle to the points found for each feature type; a type with
        /// no hits still gets an empty list.
        /// </summary>
        public static Dictionary<Rect, Dictionary<DetectionObjectType, List<Point>>> DetectFacesAndFeaturePoints(IntegralImage img, FaceAndFeaturePointsDetectionSettings settings, List<int> windowSizes, Rect? previousFacePosition, int? pixelsForTracking, int? trackingStep)
        {
            var allResults = new Dictionary<Rect, Dictionary<DetectionObjectType, List<Point>>>();

            List<Rect> faces = DetectFaces(img, settings, windowSizes, previousFacePosition, pixelsForTracking, trackingStep);

            foreach (var face in faces)
            {
                // Dictionary.Add throws ArgumentException if two grouped faces are equal
                // rectangles.
                allResults.Add(face, new Dictionary<DetectionObjectType, List<Point>>());

                foreach (var kvp in settings.featurePointsClassifiers)
                {               
                    Rect possibleLocation = settings.GetPossibleLocation(kvp.Key, face);

                    List<Point> result = DetectFeaturePoints(img, kvp.Value, kvp.Key, face, settings);

                    allResults[face].Add(kvp.Key, new List<Point>());
                    foreach (var point in result)
                        allResults[face][kvp.Key].Add(point);
                }
            }
            return allResults;
        }

        /// <summary>
        /// With windowSizes null, the whole image is scanned at growing scales; otherwise the scan
        /// tracks near previousFacePosition using only the given sizes.
        /// </summary>
        public static List<Rect> DetectFaces(IntegralImage img, FaceAndFeaturePointsDetectionSettings settings, List<int> windowSizes, Rect? previousFacePosition, int? pixelsForTracking, int? trackingStep)
        {
            List<Rect> windows = new List<Rect>();
            var currentScale = settings.scaleIncrement;
            if (windowSizes == null)
            {
                // The window starts at the classifier's pattern size and the step at scanStep
                // times that; both grow by scaleIncrement each round until the window no longer
                // fits the image.
                double patternSize = settings.faceClassifier.PatternSize;
                double step = patternSize * settings.scanStep;

                double minPatternSize = img.width * settings.minFaceSize;

                while (patternSize < img.width && patternSize < img.height)
                {
                    // A size below minFaceSize of the image width, or one whose step truncates to
                    // 0, is grown but not scanned. For example, a pattern of 24 with step 0.24 and
                    // increment 1.3 first gets an integer step of 1 after six growths, at about
                    // 115.8 pixels.
                    if (patternSize < minPatternSize || (int)step < 1)
                    {
                        patternSize *= currentScale;
                        step *= currentScale;
                        continue;
                    }
                    for (int x = 0; x < img.width - (int)patternSize; x += (int)step)
                    {
                        for (int y = 0; y < img.height - (int)patternSize; y += (int)step)
                        {
                            if (settings.faceClassifier.DetectObject(img, x, y, (int)patternSize, (int)patternSize))
                            {
                                // The hit cap here works as in DetectFeaturePoints.
                                if (windows.Count > 100)
                                    return GroupDetectionResults(windows);
                                windows.Add(new Rect(x, y, (int)patternSize, (int)patternSize));
                            }
                        }
                    }
                    patternSize *= currentScale;
                    step *= currentScale;
                }
            }
            else
            {
                // Tracking needs all three values, and each check throws without naming the
                // parameter.
                if (pixelsForTracking == null)
                    throw new ArgumentNullException();
                if (previousFacePosition == null)
                    throw new ArgumentNullException();
                if (trackingStep == null)
                    throw new ArgumentNullException();

                foreach (var patternSize in windowSizes)
                {
                    // Top-left corners within pixelsForTracking of the previous face's corner are
                    // tried, clamped to 0 and to image size minus window size; previous Left 50,
                    // 30 pixels, width 320 and size 100 give x from 20 up to 79.
                    for (int x = Math.Max(0, (int)previousFacePosition.Value.Left - pixelsForTracking.Value); x < Math.Min(
                        img.width - patternSize, (int)previousFacePosition.Value.Left + pixelsForTracking.Value); x += trackingStep.Value)
                    {
                        for (int y = Math.Max(0, (int)previousFacePosition.Value.Top - pixelsForTracking.Value); y < Math.Min(
                            img.height - patternSize, (int)previousFacePosition.Value.Top + pixelsForTracking.Value); y += trackingStep.Value)
                        {
                            if (settings.faceClassifier.DetectObject(img, x, y, patternSize, patternSize))
                            {
                                if (windows.Count > 100)
                                    return GroupDetectionResults(windows);
                                windows.Add(new Rect(x, y, patternSize, patternSize));
                            }                                
                        }
                    }
                }
            }
            return GroupDetectionResults(windows);
        }

        /// <summary>
        /// Merges each unprocessed rectangle with every other unprocessed one whose four edges all
        /// lie within 0.6 times the larger width, then averages the group's edges. For example,
        /// 100-wide squares at x 0 and 50 give a limit of 60 and gaps of 50, so they merge into
        /// left 25 and right 125.
        /// </summary>
        private static List<Rect> GroupDetectionResults(List<Rect> results)
        {
            
            List<Rect> groupedResults = new List<Rect>();

            List<Rect> processedRects = new List<Rect>();
            foreach (var r1 in results)
            {
                // A rectangle already absorbed into an earlier group does not start a group of its
                // own.
                if (!processedRects.Contains(r1))
                {
                    List<Rect> adjacent = new List<Rect>();

                    adjacent.Add(r1);
                    foreach (var r2 in results)
                    {
                        var diff = Math.Max(r1.Width, r2.Width) * 0.6;
                        if (!processedRects.Contains(r2) &&
                            r2 != r1 &&
                            !(Math.Abs(r1.Left - r2.Left) > diff) &&
                            !(Math.Abs(r1.Top - r2.Top) > diff) &&
                            !(Math.Abs(r1.Right - r2.Right) > diff) &&
                            !(Math.Abs(r1.Bottom - r2.Bottom) > diff))
                        {
                            adjacent.Add(r2);
                            processedRects.Add(r2);
                        }
                    }

                    double left = 0;
                    double top = 0;
                    double right = 0;
                    double bottom = 0;

                    foreach (var r in adjacent)
                    {
                        left += r.Left;
                        top += r.Top;
                        right += r.Right;
                        bottom += r.Bottom;
                    }

                    left /= adjacent.Count;
                    top /= adjacent.Count;
                    right /= adjacent.Count;
                    bottom /= adjacent.Count;

                    groupedResults.Add(new Rect(left, top, right - left, bottom - top));
                }
            }
            return groupedResults;
        }
    }
}
