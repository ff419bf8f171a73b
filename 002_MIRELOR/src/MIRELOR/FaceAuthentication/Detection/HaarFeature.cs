/*
 * Describes one rectangular Haar-like feature on a fixed pattern grid and scales it onto any
 * region of an IntegralImage. It returns the difference between its rectangle sums as a per-pixel
 * mean, divided by the region's standard deviation. Corner lookups in the summed-area tables treat
 * any corner above row 0 or left of column 0 as zero. GenerateFeatures enumerates every position
 * and size of the five feature types on a pattern grid. The XML methods write and read the same
 * seven attributes, so a saved feature loads back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class HaarFeature
    {
        /// <summary>
        /// x, y, w and h are in pattern-grid units, not pixels; Evaluate rescales them by the
        /// region size over patternWidth and patternHeight.
        /// </summary>
        public int x { get; set; }
        public int y { get; set; }
        public int w { get; set; }
        public int h { get; set; }
        public int patternWidth { get; private set; }
        public int patternHeight { get; private set; }
        public HaarFeatureType type { get; set; }

        public override string ToString()
        {
            return string.Format("x={0} y={1} w={2} h={3} type={4}", x, y, w, h, type);
        }

        public HaarFeature(HaarFeatureType type, int x, int y, int w, int h, int patternW, int patternH)
        {
            this.type = type;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.patternWidth = patternW;
            this.patternHeight = patternH;
        }

        /// <summary>
        /// Throws a plain Exception at the first differing field and returns normally when all
        /// seven match.
        /// </summary>
        public void AssertIsEqual(HaarFeature other)
        {
            if (type != other.type) throw new Exception();
            if (x != other.x) throw new Exception();
            if (y != other.y) throw new Exception();
            if (w != other.w) throw new Exception();
            if (h != other.h) throw new Exception();
            if (patternWidth != other.patternWidth) throw new Exception();
            if (patternHeight != other.patternHeight) throw new Exception();
        }

        #region ToFrom Xml

        /// <summary>
        /// Reads the first haarFeature child of the given element, not the element itself. The type
        /// name is parsed case-insensitively, and a missing child element or attribute throws.
        /// </summary>
        public static HaarFeature LoadFromXml(XElement parentElement)
        {
            XElement featureElement = parentElement.Element("haarFeature");
            return new HaarFeature(
                (HaarFeatureType)Enum.Parse(typeof(HaarFeatureType), (string)featureElement.Attribute("type"), true),
                (int)featureElement.Attribute("x"),
                (int)featureElement.Attribute("y"),
                (int)featureElement.Attribute("w"),
                (int)featureElement.Attribute("h"),
                (int)featureElement.Attribute("patternWidth"),
                (int)featureElement.Attribute("patternHeight"));
        }

        public XElement SaveToXml()
        {
            return new XElement("haarFeature",
                new XAttribute("type", type.ToString()),
                new XAttribute("x", x),
                new XAttribute("y", y),
                new XAttribute("w", w),
                new XAttribute("h", h),
                new XAttribute("patternWidth", patternWidth),
                new XAttribute("patternHeight", patternHeight));
        }

        #endregion

        #region evaluate feature

        /// <summary>
        /// calculate the f(x) for this feature (how much the boundaries follows the haar feature pattern)
        /// </summary>
        public double Evaluate(ImageRegion region)
        {
            double result = Evaluate(region.image, region.x, region.y, region.w, region.h);
            // A NaN score is turned into an exception here instead of being summed into a stage
            // score, where every comparison against it would be false.
            if (Double.IsNaN(result)) throw new Exception();
            return result;
        }

        public double Evaluate(IntegralImage image)
        {
            // Treats the whole image as the region, so the feature is scaled to the full width and
            // height.
            return Evaluate(image, 0, 0, image.width, image.height);
        }

        public double Evaluate(IntegralImage image, int offsetX, int offsetY, int regionW, int regionH)
        {
            // Scaling truncates toward zero. Example: pattern width 24, regionW 48, x 3 and w 5
            // give X = 6 + offsetX and W = 10.
            int X = (int)(x * (double)regionW / patternWidth) + offsetX;
            int Y = (int)(y * (double)regionH / patternHeight) + offsetY;
            int W = (int)(w * (double)regionW / patternWidth);
            int H = (int)(h * (double)regionH / patternHeight);

            double IDown = 0;
            double IMiddleUp = 0;
            double IMiddleDown = 0;
            double IUp = 0;
            double IRight = 0;
            double IRightDown = 0;
            double ILeftDown = 0;
            double ILeftUp = 0;
            double ILeftMiddleDown = 0;
            double IMiddleMiddleUp = 0;
            double IMiddleMiddleDown = 0;
            double IMiddleLeftDown = 0;
            double ILeftBottom = 0;
            double IMiddleLeft = 0;
            double IMiddleMiddle = 0;
            double IMiddleRight = 0;
            double IRightMiddle = 0;
            double IRightBottom = 0;
            double result = 0;


            switch (type)
            {
                case HaarFeatureType.TwoRectangularVertical:
                    // Rounded down to an even width, at least 2, so the two halves are equal; 7
                    // becomes 6 and 1 becomes 2.
                    W -= W % 2;
                    if (W < 2)
                        W = 2;

                    // When the scaled rectangle would run past the last column, it is shifted left
                    // instead of being shrunk. This keeps W, and so the divisor at the end,
                    // unchanged.
                    if (X + W > image.width)
                        X = image.width - W;

                    // Rows are clamped the same way, moving Y up and keeping H.
                    if (Y + H > image.height)
                        Y = image.height - H;

                    if (Y != 0)
                    {
                        IMiddleUp = image.integralData[Y - 1, X + W / 2 - 1];
                        IUp = image.integralData[Y - 1, X + W - 1];
                    }

                    if (X != 0)
                    {
                        IDown = image.integralData[Y + H - 1, X - 1];

                    }

                    if (Y != 0 && X != 0)
                    {
                        ILeftUp = image.integralData[Y - 1, X - 1];
                    }

                    ILeftMiddleDown = image.integralData[Y + H - 1, X + W / 2 - 1];
                    IRightDown = image.integralData[Y + H - 1, X + W - 1];

                    // Left half sum minus right half sum, each formed from four corners as
                    // bottom-right + top-left - top-right - bottom-left. The column X + W/2 - 1 is
                    // the last column of the left half.
                    result = ILeftMiddleDown + ILeftUp - (IMiddleUp + IDown) - (IMiddleUp + IRightDown - (ILeftMiddleDown + IUp));
                    break;

                case HaarFeatureType.TwoRectangularHorizontal:
                    // Here the split is by rows, so H is rounded down to even, at least 2.
                    H -= H % 2;
                    if (H < 2)
                        H = 2;

                    if (X + W > image.width)
                        X = image.width - W;

                    if (Y + H > image.height)
                        Y = image.height - H;

                    if (X != 0)
                    {
                        IRight = image.integralData[Y + H / 2 - 1, X - 1];
                        ILeftDown = image.integralData[Y + H - 1, X - 1];
                    }

                    if (Y != 0)
                    {
                        IMiddleUp = image.integralData[Y - 1, X + W - 1];
                    }

                    if (Y != 0 && X != 0)
                    {
                        ILeftUp = image.integralData[Y - 1, X - 1];
                    }

                    IMiddleDown = image.integralData[Y + H / 2 - 1, X + W - 1];
                    IRightDown = image.integralData[Y + H - 1, X + W - 1];

                    // Top half sum minus bottom half sum; IRight and IMiddleDown are the corners
                    // on the last row of the top half, Y + H/2 - 1.
                    result = ILeftUp + IMiddleDown - (IMiddleUp + IRight) - (IRight + IRightDown - (IMiddleDown + ILeftDown));
                    break;

                case HaarFeatureType.ThreeRectangularVertical:
                    // W is rounded down to a multiple of 3, at least 3, giving three equal column
                    // bands; 10 becomes 9.
                    W -= W % 3;
                    if (W < 3)
                        W = 3;

                    if (X + W > image.width)
                        X = image.width - W;

                    if (Y + H > image.height)
                        Y = image.height - H;

                    if (X != 0)
                    {
                        ILeftDown = image.integralData[Y + H - 1, X - 1];
                    }

                    if (Y != 0)
                    {
                        IMiddleUp = image.integralData[Y - 1, X + W / 3 - 1];
                        IMiddleMiddleUp = image.integralData[Y - 1, X + 2 * (W / 3) - 1];
                        IUp = image.integralData[Y - 1, X + W - 1];
                    }

                    if (X != 0 && Y != 0)
                    {
                        ILeftUp = image.integralData[Y - 1, X - 1];
                    }

                    IMiddleMiddleDown = image.integralData[Y + H - 1, X + W / 3 - 1];
                    IMiddleDown = image.integralData[Y + H - 1, X + 2 * (W / 3) - 1];
                    IRightDown = image.integralData[Y + H - 1, X + W - 1];


                    // Left third plus right third minus middle third. IMiddleMiddleDown and
                    // IMiddleUp mark the end of the first band, and IMiddleDown and
                    // IMiddleMiddleUp the end of the second.
                    result = IMiddleMiddleDown + ILeftUp - (IMiddleUp + ILeftDown) - (IMiddleDown + IMiddleUp - (IMiddleMiddleDown + IMiddleMiddleUp)) + IRightDown + IMiddleMiddleUp - (IUp + IMiddleDown);
                    break;

                case HaarFeatureType.ThreeRectangularHorizontal:
                    // Same as the three-column case but on rows: H becomes a multiple of 3, at
                    // least 3.
                    H -= H % 3;
                    if (H < 3)
                        H = 3;

                    if (X + W > image.width)
                        X = image.width - W;

                    if (Y + H > image.height)
                        Y = image.height - H;

                    if (X != 0)
                    {
                        IMiddleLeftDown = image.integralData[Y + H / 3 - 1, X - 1];
                        ILeftDown = image.integralData[Y + 2 * (H / 3) - 1, X - 1];
                        ILeftBottom = image.integralData[Y + H - 1, X - 1];
                    }

                    if (Y != 0)
                    {
                        IUp = image.integralData[Y - 1, X + W - 1];
                    }

                    if (X != 0 && Y != 0)
                    {
                        ILeftUp = image.integralData[Y - 1, X - 1];
                    }

                    IMiddleUp = image.integralData[Y + H / 3 - 1, X + W - 1];
                    IMiddleDown = image.integralData[Y + 2 * (H / 3) - 1, X + W - 1];
                    IDown = image.integralData[Y + H - 1, X + W - 1];

                    // Top third plus bottom third minus middle third, with row bands ending at Y +
                    // H/3 - 1, Y + 2*(H/3) - 1 and Y + H - 1.
                    result = ILeftUp + IMiddleUp - (IMiddleLeftDown + IUp) - (IMiddleLeftDown + IMiddleDown - (ILeftDown + IMiddleUp)) + ILeftDown + IDown - (IMiddleDown + ILeftBottom);
                    break;

                case HaarFeatureType.FourRectangular:
                    // Both sides are rounded down to even, at least 2, so the four quadrants are
                    // equal.
                    W -= W % 2;
                    if (W < 2)
                        W = 2;

                    H -= H % 2;
                    if (H < 2)
                        H = 2;

                    if (X + W > image.width)
                        X = image.width - W;

                    if (Y + H > image.height)
                        Y = image.height - H;

                    if (X != 0)
                    {
                        IMiddleLeft = image.integralData[Y + H / 2 - 1, X - 1];
                        ILeftBottom = image.integralData[Y + H - 1, X - 1];
                    }

                    if (Y != 0)
                    {
                        IMiddleUp = image.integralData[Y - 1, X + W / 2 - 1];
                        IUp = image.integralData[Y - 1, X + W - 1];
                    }

                    if (X != 0 && Y != 0)
                    {
                        ILeftUp = image.integralData[Y - 1, X - 1];
                    }

                    IMiddleMiddle = image.integralData[Y + H / 2 - 1, X + W / 2 - 1];
                    IMiddleRight = image.integralData[Y + H / 2 - 1, X + W - 1];
                    IRightMiddle = image.integralData[Y + H - 1, X + W / 2 - 1];
                    IRightBottom = image.integralData[Y + H - 1, X + W - 1];

                    // Top-left plus bottom-right quadrant sums minus top-right plus bottom-left;
                    // IMiddleMiddle, the corner shared by all four quadrants, appears in each
                    // quadrant's sum.
                    result = IMiddleMiddle + ILeftUp - (IMiddleUp + IMiddleLeft) + IMiddleMiddle + IRightBottom - (IMiddleRight + IRightMiddle) - (IMiddleUp + IMiddleRight - (IUp + IMiddleMiddle) + IMiddleLeft + IRightMiddle - (IMiddleMiddle + ILeftBottom));
                    break;

                // Any other type leaves result at 0, which the division and normalization below
                // keep at 0.
                default:
                    break;
            }

            // Dividing by the rounded W*H, not the scaled size, turns the rectangle difference
            // into a per-pixel mean; when W or H is 0 the feature scores 0.
            if (W != 0 && H != 0)
            {
                result /= (W * H);
                // Region pixel sum from the four corners; a corner above row 0 or left of column 0
                // stands for an empty sum, as in the feature sums.
                double regionSum = (image.integralData[offsetY + regionH - 1, offsetX + regionW - 1] + (offsetY != 0 && offsetX != 0 ? image.integralData[offsetY - 1, offsetX - 1] : 0)) - (offsetY != 0 ? image.integralData[offsetY - 1, offsetX + regionW - 1] : 0) - (offsetX != 0 ? image.integralData[offsetY + regionH - 1, offsetX - 1] : 0);
                double regionMean = regionSum / (regionW * regionH);

                double regionSumSquared = (image.integralSquareData[offsetY + regionH - 1, offsetX + regionW - 1] + (offsetY != 0 && offsetX != 0 ? image.integralSquareData[offsetY - 1, offsetX - 1] : 0)) - (offsetY != 0 ? image.integralSquareData[offsetY - 1, offsetX + regionW - 1] : 0) - (offsetX != 0 ? image.integralSquareData[offsetY + regionH - 1, offsetX - 1] : 0);

                // The deviation is sqrt(E[p²] - mean²) over the whole region, not just the feature
                // rectangle. Example: a 2x2 region of pixels 1, 2, 3, 4 has sum 10, mean 2.5 and
                // squared sum 30, so sqrt(7.5 - 6.25) ≈ 1.118.
                double normalizationFactor = Math.Sqrt(regionSumSquared / (regionW * regionH) - regionMean * regionMean);

                // A flat region has zero deviation, and rounding can push the difference slightly
                // below zero so that Math.Sqrt gives NaN; both cases score 0 instead of dividing.
                if (normalizationFactor != 0 && !Double.IsNaN(normalizationFactor))
                {
                    return result / normalizationFactor;
                }
                return 0;
            }


            return 0;
        }

        #endregion

        #region generate all features

        /// <summary>
        /// Widths step by 2 or 3 when a feature is split along its width, and heights likewise when
        /// split along its height, so every generated feature divides evenly on the pattern grid.
        /// Example: a 4x1 pattern gives four TwoRectangularVertical features (w 2 at x 0, 1, 2 and
        /// w 4 at x 0) and two ThreeRectangularVertical ones (w 3 at x 0, 1). The other three types
        /// need at least height 2 or 3 and give none.
        /// </summary>
        public static List<HaarFeature> GenerateFeatures(int patternWidth, int patternHeight)
        {
            // Features are appended grouped by type in the order of the five loops below, then by
            // h, w, y and x.
            List<HaarFeature> allHaarFeatures = new List<HaarFeature>();

            for (int h = 1; h <= patternHeight; ++h)
            {
                for (int w = 2; w <= patternWidth; w += 2)
                {
                    for (int y = 0; y <= (patternHeight - h); ++y)
                    {
                        for (int x = 0; x <= (patternWidth - w); ++x)
                        {
                            allHaarFeatures.Add(new HaarFeature(HaarFeatureType.TwoRectangularVertical, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }

            for (int h = 2; h <= patternHeight; h += 2)
            {
                for (int w = 1; w <= patternWidth; ++w)
                {
                    for (int y = 0; y <= (patternHeight - h); ++y)
                    {
                        for (int x = 0; x <= (patternWidth - w); ++x)
                        {
                            allHaarFeatures.Add(new HaarFeature(HaarFeatureType.TwoRectangularHorizontal, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }

            for (int h = 1; h <= patternHeight; ++h)
            {
                for (int w = 3; w <= patternWidth; w += 3)
                {
                    for (int y = 0; y <= (patternHeight - h); ++y)
                    {
                        for (int x = 0; x <= (patternWidth - w); ++x)
                        {
                            allHaarFeatures.Add(new HaarFeature(HaarFeatureType.ThreeRectangularVertical, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }

            for (int h = 3; h <= patternHeight; h += 3)
            {
                for (int w = 1; w <= patternWidth; ++w)
                {
                    for (int y = 0; y <= (patternHeight - h); ++y)
                    {
                        for (int x = 0; x <= (patternWidth - w); ++x)
                        {
                            allHaarFeatures.Add(new HaarFeature(HaarFeatureType.ThreeRectangularHorizontal, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }

            for (int h = 2; h <= patternHeight; h += 2)
            {
                for (int w = 2; w <= patternWidth; w += 2)
                {
                    for (int y = 0; y <= (patternHeight - h); ++y)
                    {
                        for (int x = 0; x <= (patternWidth - w); ++x)
                        {
                            allHaarFeatures.Add(new HaarFeature(HaarFeatureType.FourRectangular, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }

            return allHaarFeatures;
        }

        #endregion
    }
}
