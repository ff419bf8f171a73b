/*
 * Describes one Haar-like contrast feature and scores it on an image window. The feature is a
 * rectangle in detection-window coordinates, split into two, three or four equal parts. Each
 * Evaluate overload first rescales the rectangle to the window. It then reads each part's sum from
 * an integral image using four corner lookups and combines the parts with alternating signs.
 * Finally it divides by the rectangle area and by the window's standard deviation, taken from the
 * squared integral image. One overload works on a window inside a full IntegralImage, the other on
 * an ImageRegion's copied arrays. GenerateFeatures lists every size and position of every type for
 * a given window, and SaveToXml and LoadFromXml share attribute names so a feature can be written
 * out and read back.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace MIRELOR.FaceAuthentication.Detection
{

    /// <summary>
    /// x, y, w and h are in detection-window units, not pixels; they become pixels only inside
    /// Evaluate, which divides by patternWidth and patternHeight, so both must be nonzero.
    /// </summary>
    public class HaarFeature
    {

        public int x { get; set; } // X-координата верхнего левого угла слагаемого R1
        public int y { get; set; } // Y-координата верхнего левого угла слагаемого R1
        /// <summary>
        /// In Evaluate, w is the width of the whole feature: the two-part vertical, three-part
        /// vertical and four-part types split it into halves or thirds.
        /// </summary>
        public int w { get; set; } // ширина прямоугольных частей haar-функции
        /// <summary>
        /// Likewise h is the full height, which the horizontal and four-part types split into
        /// halves or thirds.
        /// </summary>
        public int h { get; set; }  // высота прямоугольных частей haar-функции
        /// <summary>
        /// Set only by the constructor; with patternHeight it is the reference size that Evaluate
        /// scales x, y, w and h against.
        /// </summary>
        public int patternWidth { get; private set; } // ширина окна детектирования
        public int patternHeight { get; private set; } // высота окна детектирования
        /// <summary>
        /// Selects the part layout and sign pattern in Evaluate; a value outside the five handled
        /// cases leaves the raw sum at 0, so Evaluate returns 0.
        /// </summary>
        public HaarFeatureType type { get; set; } // тип haar-функции
        /// <summary>
        /// The text leaves out the pattern size, so features built for different window sizes can
        /// print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("x={0} y={1} w={2} h={3} type={4}", x, y, w, h, type);
        }

        // конструктор класса HaarFeature
        public HaarFeature(HaarFeatureType type, int x, int y, int w, int h, int patternW, int patternH)
        {
            // Values are stored as given with no range checks; GenerateFeatures is what keeps x +
            // w and y + h inside the pattern.
            this.type = type;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
            this.patternWidth = patternW;
            this.patternHeight = patternH;

        }

        /// <summary>
        /// Compares all seven fields and throws a plain Exception at the first one that differs,
        /// returning normally only when all match; a null other throws NullReferenceException on
        /// the first comparison.
        /// </summary>
        public void AssertIsEqual(HaarFeature other)
        {
            if (type != other.type)
                throw new Exception();

            if (x != other.x)
                throw new Exception();

            if (y != other.y)
                throw new Exception();

            if (w != other.w)
                throw new Exception();

            if (h != other.h)
                throw new Exception();

            if (patternWidth != other.patternWidth)
                throw new Exception();

            if (patternHeight != other.patternHeight)
                throw new Exception();

        }

        /// <summary>
        /// Reads the first haarFeature child of parentElement, the element SaveToXml writes, and
        /// parses the type name case-insensitively; a missing element, or a missing or non-integer
        /// attribute, makes the lookup or conversion throw.
        /// </summary>
        public static HaarFeature LoadFromXml(XElement parentElement)
        {

            var haarElement = parentElement.Element("haarFeature");

            return new HaarFeature(
                (HaarFeatureType)Enum.Parse(typeof(HaarFeatureType), (string)haarElement.Attribute("type"), true),
                (int)haarElement.Attribute("x"),
                (int)haarElement.Attribute("y"),
                (int)haarElement.Attribute("w"),
                (int)haarElement.Attribute("h"),
                (int)haarElement.Attribute("patternWidth"),
                (int)haarElement.Attribute("patternHeight")
                );
        }


        /// <summary>
        /// The type is written by its enum name and the pattern size is included, so LoadFromXml
        /// rebuilds a feature that passes AssertIsEqual against this one.
        /// </summary>
        public XElement SaveToXml()
        {
            return new XElement("haarFeature",
                new XAttribute("type", type.ToString()),
                new XAttribute("x", this.x),
                new XAttribute("y", this.y),
                new XAttribute("w", this.w),
                new XAttribute("h", this.h),
                new XAttribute("patternWidth", this.patternWidth),
                new XAttribute("patternHeight", this.patternHeight)
                );
        }


        // функция расчета характеристики слабого классификаотра на мезонине
        // image - участок ингтегрального изображения, на котором ищется лицо.
        // Это изображение приведено к размеру окна детектирования
        // с учтом билинейной интерполяции коэффициентов слагаемих
        public double Evaluate(IntegralImage image, int offsetX, int offsetY, int regionW, int regionH)
        {

            // приводим коэффициенты признака из размера окна детектировани
            // к размеру тестируемого изображения
            int tempX1 = (int)((double)this.x * regionW / this.patternWidth) + offsetX;
            // The offsets are added after scaling, so x and y act as positions inside the region
            // while tempX1 and tempY1 are absolute coordinates in the full integral image.
            int tempY1 = (int)((double)this.y * regionH / this.patternHeight) + offsetY;
            // Scaling multiplies in double and truncates: w=5 in a 24-wide pattern over a 48-wide
            // region gives tempW = 10, while over a 36-wide region 7.5 becomes 7.
            int tempW = (int)((double)this.w * regionW / this.patternWidth);
            int tempH = (int)((double)this.h * regionH / this.patternHeight);

            // R1 to R9 hold integral-image corner values; each stays 0 when its corner falls above
            // or left of the image, which is the integral value at index -1, so rectangles
            // touching row 0 or column 0 still sum correctly.
            double R1 = 0;
            double R2 = 0;
            double R3 = 0;
            double R4 = 0;
            double R5 = 0;
            double R6 = 0;
            double R7 = 0;
            double R8 = 0;
            double R9 = 0;
            double sum = 0;


            // Each case rounds the scaled size so it splits evenly, shifts the rectangle back
            // inside the image, then reads the corners.
            switch (type)
            {
                    // двойной признак
                    //     ||_1_||
                    //     ||___||
                    //     ||_2_||
                    //     ||___||
                case HaarFeatureType.TwoRectangularVertical:
                    // Rounding to even with a floor of 2 makes tempW / 2 two equal halves: a
                    // scaled width of 7 becomes 6, and 1 becomes 2.
                    tempW -= tempW % 2;
                    if (tempW < 2) tempW = 2;

                    // проверка на выход правой границы за пределы прямоугольника
                    if (tempX1 + tempW > image.width)
                        tempX1 = image.width - tempW;

                    // Only overruns past the right or bottom edge are corrected, by pulling the
                    // start back so the rectangle ends on the last column or row.
                    if (tempY1 + tempH > image.height)
                        tempY1 = image.height - tempH;


                    // R2 and R3 come from the row just above the rectangle; when it starts at row
                    // 0 that row does not exist and they stay 0.
                    if (tempY1 != 0)
                    {
                        R2 = image.integralData[tempY1 - 1, tempX1 + tempW / 2 - 1];
                        R3 = image.integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    // R6, the bottom-left corner, comes from the column left of the rectangle and
                    // stays 0 when it starts at column 0.
                    if (tempX1 != 0)
                    {
                        R6 = image.integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    // R1, diagonally above-left, needs both a row above and a column to the left.
                    if (tempY1 != 0 && tempX1 != 0)
                    {
                        R1 = image.integralData[tempY1 - 1, tempX1 - 1];
                    }

                    // R4 and R5 sit on the rectangle's own bottom row, at the middle split and the
                    // right edge, so they need no guard.
                    R4 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW / 2 - 1];
                    R5 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    // The left half is R4 + R1 - R2 - R6 and the right half R5 + R2 - R3 - R4, so
                    // sum is left minus right, with the two parts side by side.
                    sum = R4 + R1 - (R2 + R6) - (R2 + R5 - (R4 + R3));

                    break;
                    // двойной признак
                    // ||==|||
                    // ||1_||
                    // ||==|||
                    // ||2_||
                    // ||==|||
                case HaarFeatureType.TwoRectangularHorizontal:
                    // Height is rounded to even with a floor of 2 so tempH / 2 gives equal top and
                    // bottom halves.
                    tempH -= tempH % 2;
                    if (tempH < 2) tempH = 2;
                    // проверка на выход нижней границы за пределы прямоугольника
                    if (tempX1 + tempW > image.width)
                        tempX1 = image.width - tempW;

                    if (tempY1 + tempH > image.height)
                        tempY1 = image.height - tempH;

                    // R2 and R4 lie in the column left of the rectangle, at the end of the top
                    // half and at the full height; both stay 0 at column 0.
                    if (tempX1 != 0)
                    {
                        R2 = image.integralData[tempY1 + tempH / 2 - 1, tempX1 - 1];
                        R4 = image.integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R3 = image.integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempY1 != 0 && tempX1 != 0)
                    {
                        R1 = image.integralData[tempY1 - 1, tempX1 - 1];
                    }

                    R5 = image.integralData[tempY1 + tempH / 2 - 1, tempX1 + tempW - 1];
                    R6 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    // The top half is R1 + R5 - R3 - R2 and the bottom half R2 + R6 - R5 - R4; sum
                    // is top minus bottom.
                    sum = R1 + R5 - (R3 + R2) - (R2 + R6 - (R5 + R4));
                    break;

                    // тройной признак
                    // |1_|2_|3_|
                    // |__|__|__|
                case HaarFeatureType.ThreeRectangularVertical:
                    // Width is rounded down to a multiple of 3 with a floor of 3, so tempW / 3
                    // gives three equal columns: 8 becomes 6, 2 becomes 3.
                    tempW -= tempW % 3;
                    if (tempW < 3) tempW = 3;

                    // проверка на выход правой границы за пределы прямоугольника
                    if (tempX1 + tempW > image.width)
                        tempX1 = image.width - tempW;

                    if (tempY1 + tempH > image.height)
                        tempY1 = image.height - tempH;

                    if (tempX1 != 0)
                    {
                        R4 = image.integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        // Corners along the row above: R2 ends the first third, R3 the second, and
                        // R7 is the right edge.
                        R2 = image.integralData[tempY1 - 1, tempX1 + tempW / 3 - 1];
                        R3 = image.integralData[tempY1 - 1, tempX1 + 2 * (tempW / 3) - 1];
                        R7 = image.integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0 && tempY1 != 0)
                    {
                        R1 = image.integralData[tempY1 - 1, tempX1 - 1];
                    }


                    R5 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW / 3 - 1];
                    R6 = image.integralData[tempY1 + tempH - 1, tempX1 + 2 * (tempW / 3) - 1];
                    R8 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    // Left third R5 + R1 - R2 - R4, middle R6 + R2 - R3 - R5, right R8 + R3 - R7 -
                    // R6; sum is left - middle + right, so both outer columns weigh against the
                    // middle one.
                    sum = R5 + R1 - (R2 + R4) - (R6 + R2 - (R3 + R5)) + R8 + R3 - (R7 + R6);
                    break;

                    // тройной признак
                    // |===||
                    // |1_||
                    // |===|
                    // |2_||
                case HaarFeatureType.ThreeRectangularHorizontal:
                    // Height is rounded to a multiple of 3 with a floor of 3, giving three equal
                    // bands.
                    tempH -= tempH % 3;
                    if (tempH < 3) tempH = 3;

                    // проверка на выход нижней границы за пределы прямоугольника
                    if (tempX1 + tempW > image.width)
                        tempX1 = image.width - tempW;

                    if (tempY1 + tempH > image.height)
                        tempY1 = image.height - tempH;

                    if (tempX1 != 0)
                    {
                        // Left-column corners at the end of the first band, the second band and
                        // the full height.
                        R3 = image.integralData[tempY1 + tempH / 3 - 1, tempX1 - 1];
                        R4 = image.integralData[tempY1 + 2 * (tempH / 3) - 1, tempX1 - 1];
                        R7 = image.integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R2 = image.integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0 && tempY1 != 0)
                    {
                        R1 = image.integralData[tempY1 - 1, tempX1 - 1];
                    }


                    R5 = image.integralData[tempY1 + tempH / 3 - 1, tempX1 + tempW - 1];
                    R6 = image.integralData[tempY1 + 2 * (tempH / 3) - 1, tempX1 + tempW - 1];
                    R8 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    // Top band R1 + R5 - R3 - R2, middle R3 + R6 - R4 - R5, bottom R4 + R8 - R6 -
                    // R7; sum is top - middle + bottom.
                    sum = R1 + R5 - (R3 + R2) - (R3 + R6 - (R4 + R5)) + R4 + R8 - (R6 + R7);
                    break;

                    // Четырекхрамерный признак
                    // |1_|2_|
                    // |__|__|
                    // |3_|4_|
                    // |__|__|
                case HaarFeatureType.FourRectangular:
                    // Both sides are rounded to even with a floor of 2 so the rectangle divides
                    // into four equal quadrants around its centre.
                    tempW -= tempW % 2;
                    if (tempW < 2) tempW = 2;
                    tempH -= tempH % 2;
                    if (tempH < 2) tempH = 2;

                    // проверка на выход правой границы за пределы прямоугольника
                    if (tempX1 + tempW > image.width)
                        tempX1 = image.width - tempW;

                    if (tempY1 + tempH > image.height)
                        tempY1 = image.height - tempH;

                    if (tempX1 != 0)
                    {
                        R5 = image.integralData[tempY1 + tempH / 2 - 1, tempX1 - 1];
                        R6 = image.integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R2 = image.integralData[tempY1 - 1, tempX1 + tempW / 2 - 1];
                        R3 = image.integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0 && tempY1 != 0)
                    {
                        R1 = image.integralData[tempY1 - 1, tempX1 - 1];
                    }

                    // R4 is the shared centre corner used by all four quadrants.
                    R4 = image.integralData[tempY1 + tempH / 2 - 1, tempX1 + tempW / 2 - 1];
                    R7 = image.integralData[tempY1 + tempH / 2 - 1, tempX1 + tempW - 1];
                    R8 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW / 2 - 1];
                    R9 = image.integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];

                    // Top-left R4 + R1 - R2 - R5 plus bottom-right R9 + R4 - R7 - R8, minus
                    // top-right R2 + R7 - R3 - R4 and bottom-left R5 + R8 - R4 - R6, so diagonal
                    // pairs are compared.
                    sum = R4 + R1 - (R2 + R5) + R4 + R9 - (R7 + R8) - (R2 + R7 - (R3 + R4) + R5 + R8 - (R4 + R6));
                    break;
            }

            // Only the split side is forced up, so the other can still scale to 0 (h=1 in a
            // 24-high pattern over a 20-high region gives 0); the method then returns 0 instead of
            // dividing by zero.
            if (tempW != 0 && tempH != 0)
            {
                // The integer area turns sum into a mean signed difference per pixel: a part
                // difference of 200 over a 6 by 4 rectangle gives 200 / 24 = 8.33.
                sum /= (tempW * tempH);

                
                // определеляем средние по интегральному изображению и интегральному изображению квадратов 
                // на данной подобласти
                // средние используются для вычисления дисперсии
                double sum1 =image.integralData[offsetY + regionH - 1, offsetX + regionW - 1] + (offsetY != 0 && offsetX != 0 ? image.integralData[offsetY - 1, offsetX - 1] : 0) - (offsetY != 0 ? image.integralData[offsetY - 1, offsetX + regionW - 1] : 0) - (offsetX != 0 ? image.integralData[offsetY + regionH - 1, offsetX - 1] : 0);
                // sum1 totals the whole region from its four corners in the full integral image,
                // dropping the terms above or left of the image when an offset is 0; dividing by
                // the region area gives the mean intensity.
                double average1 = sum1 / (regionW * regionH);

                // The same four-corner sum over the integral image of squares, so average2 is the
                // mean squared intensity.
                double sum2 = image.integralSquareData[offsetY + regionH - 1, offsetX + regionW - 1] + (offsetY != 0 && offsetX != 0 ? image.integralSquareData[offsetY - 1, offsetX - 1] : 0) - (offsetY != 0 ? image.integralSquareData[offsetY - 1, offsetX + regionW - 1] : 0) - (offsetX != 0 ? image.integralSquareData[offsetY + regionH - 1, offsetX - 1] : 0);
                double average2 = sum2 / (regionW * regionH);

                // вычисляем квадратный корень из дисперсии
                double N = Math.Sqrt(average2 - average1 * average1);

                // N is the standard deviation from variance = mean of squares minus squared mean;
                // pixels 2 and 4 give 10 - 9 = 1. A flat region gives N = 0 and a slightly
                // negative variance from float rounding gives NaN; both return 0.
                if (N != 0 && !double.IsNaN(N))
                {
                    // Dividing by N cancels contrast: doubling every pixel doubles both sum and N,
                    // leaving the score unchanged.
                    return sum / N;
                }
                else
                {
                    return 0;
                }

            }
            else
            {
                return 0;
            }

        }

        /// <summary>
        /// Only the region's copied arrays and size are passed, not its x and y, so coordinates are
        /// relative to the region's own top-left entry.
        /// </summary>
        public double Evaluate(ImageRegion region)
        {
            return Evaluate(region.integralData, region.integralSquareData, region.w, region.h);
        }


        #region
        /// <summary>
        /// вычисляет признак Хаара на подобласти изображения, освещенного, но без мезонина или меньшего размера
        /// учитывается билинейная интерполяция
        /// </summary>
        private double Evaluate(float[,] integralData, float[,] integralSquareData, int regionW, int regionH)
        {
            // приводим коэффициенты признака из размера окна детектировани
            // к размеру тестируемого изображения
            int tempX1 = (int)((double)this.x * regionW / this.patternWidth);
            // No offset is added here, unlike the public overload, because these coordinates index
            // the region's own arrays.
            int tempY1 = (int)((double)this.y * regionH / this.patternHeight);

            // если просчитанное положение тестового окна выходит
            // за пределы тестируемого изоюбражения, то корректируем 
            // положение окна
            if (tempX1 < 1) tempX1 = 1;
            // Clamping the start into 1..regionW-1 and 1..regionH-1 means that, for regions at
            // least 2 wide and high, row 0 and column 0 always serve as the corner above and left,
            // so the != 0 guards below always hold. The arrays keep the base image's integral
            // values unchanged, so differences against row 0 and column 0 are still rectangle
            // sums.
            if (tempX1 >= regionW) tempX1 = regionW - 1;
            if (tempY1 < 1) tempY1 = 1;
            if (tempY1 >= regionH) tempY1 = regionH - 1;


            // Width and height scale against regionW - 2 and regionH - 2: w=24 in a 24-wide
            // pattern over a 26-wide region gives tempW = 24. No right or bottom clamp follows, so
            // tempX1 + tempW must stay within the region for the lookups.
            int tempW = (int)((double)this.w * (regionW - 2) / this.patternWidth);
            int tempH = (int)((double)this.h * (regionH - 2) / this.patternHeight);

            double R1 = 0;
            double R2 = 0;
            double R3 = 0;
            double R4 = 0;
            double R5 = 0;
            double R6 = 0;
            double R7 = 0;
            double R8 = 0;
            double R9 = 0;
            double sum = 0;

            // Layouts, rounding and sign patterns match the public overload; only the clamping and
            // the array source differ.
            switch (type)
            {
                    // двойной признак
                    //     ||_1_||
                    //     ||___||
                    //     ||_2_||
                    //     ||___||
                case HaarFeatureType.TwoRectangularVertical:
                    tempW -= tempW % 2;
                    if (tempW < 2) tempW = 2;

                    if (tempY1 != 0)
                    {
                        R2 = integralData[tempY1 - 1, tempX1 + tempW / 2 - 1];
                        R3 = integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0)
                    {
                        R6 = integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0 && tempX1 != 0)
                    {
                        R1 = integralData[tempY1 - 1, tempX1 - 1];
                    }

                    R4 = integralData[tempY1 + tempH - 1, tempX1 + tempW / 2 - 1];
                    R5 = integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    sum = R4 + R1 - (R2 + R6) - (R2 + R5 - (R4 + R3));

                    break;
                    // двойной признак
                    // ||==|||
                    // ||1_||
                    // ||==|||
                    // ||2_||
                    // ||==|||
                case HaarFeatureType.TwoRectangularHorizontal:
                    tempH -= tempH % 2;
                    if (tempH < 2) tempH = 2;

                    if (tempX1 != 0)
                    {
                        R2 = integralData[tempY1 + tempH / 2 - 1, tempX1 - 1];
                        R4 = integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R3 = integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempY1 != 0 && tempX1 != 0)
                    {
                        R1 = integralData[tempY1 - 1, tempX1 - 1];
                    }

                    R5 = integralData[tempY1 + tempH / 2 - 1, tempX1 + tempW - 1];
                    R6 = integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    sum = R1 + R5 - (R3 + R2) - (R2 + R6 - (R5 + R4));
                    break;

                    // тройной признак
                    // |1_|2_|3_|
                    // |__|__|__|
                case HaarFeatureType.ThreeRectangularVertical:
                    tempW -= tempW % 3;
                    if (tempW < 3) tempW = 3;

                    if (tempX1 != 0)
                    {
                        R4 = integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R2 = integralData[tempY1 - 1, tempX1 + tempW / 3 - 1];
                        R3 = integralData[tempY1 - 1, tempX1 + 2 * (tempW / 3) - 1];
                        R7 = integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0 && tempY1 != 0)
                    {
                        R1 = integralData[tempY1 - 1, tempX1 - 1];
                    }


                    R5 = integralData[tempY1 + tempH - 1, tempX1 + tempW / 3 - 1];
                    R6 = integralData[tempY1 + tempH - 1, tempX1 + 2 * (tempW / 3) - 1];
                    R8 = integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    sum = R5 + R1 - (R2 + R4) - (R6 + R2 - (R3 + R5)) + R8 + R3 - (R7 + R6);
                    break;

                    // тройной признак
                    // |===||
                    // |1_||
                    // |===|
                    // |2_||
                case HaarFeatureType.ThreeRectangularHorizontal:
                    tempH -= tempH % 3;
                    if (tempH < 3) tempH = 3;

                    if (tempX1 != 0)
                    {
                        R3 = integralData[tempY1 + tempH / 3 - 1, tempX1 - 1];
                        R4 = integralData[tempY1 + 2 * (tempH / 3) - 1, tempX1 - 1];
                        R7 = integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R2 = integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0 && tempY1 != 0)
                    {
                        R1 = integralData[tempY1 - 1, tempX1 - 1];
                    }


                    R5 = integralData[tempY1 + tempH / 3 - 1, tempX1 + tempW - 1];
                    R6 = integralData[tempY1 + 2 * (tempH / 3) - 1, tempX1 + tempW - 1];
                    R8 = integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];
                    sum = R1 + R5 - (R3 + R2) - (R3 + R6 - (R4 + R5)) + R4 + R8 - (R6 + R7);
                    break;

                    // Четырекхрамерный признак
                    // |1_|2_|
                    // |__|__|
                    // |3_|4_|
                    // |__|__|
                case HaarFeatureType.FourRectangular:
                    tempW -= tempW % 2;
                    if (tempW < 2) tempW = 2;
                    tempH -= tempH % 2;
                    if (tempH < 2) tempH = 2;

                    if (tempX1 != 0)
                    {
                        R5 = integralData[tempY1 + tempH / 2 - 1, tempX1 - 1];
                        R6 = integralData[tempY1 + tempH - 1, tempX1 - 1];
                    }

                    if (tempY1 != 0)
                    {
                        R2 = integralData[tempY1 - 1, tempX1 + tempW / 2 - 1];
                        R3 = integralData[tempY1 - 1, tempX1 + tempW - 1];
                    }

                    if (tempX1 != 0 && tempY1 != 0)
                    {
                        R1 = integralData[tempY1 - 1, tempX1 - 1];
                    }

                    R4 = integralData[tempY1 + tempH / 2 - 1, tempX1 + tempW / 2 - 1];
                    R7 = integralData[tempY1 + tempH / 2 - 1, tempX1 + tempW - 1];
                    R8 = integralData[tempY1 + tempH - 1, tempX1 + tempW / 2 - 1];
                    R9 = integralData[tempY1 + tempH - 1, tempX1 + tempW - 1];

                    sum = R4 + R1 - (R2 + R5) + R4 + R9 - (R7 + R8) - (R2 + R7 - (R3 + R4) + R5 + R8 - (R4 + R6));
                    break;
            }

            // Same zero-size guard as the public overload.
            if (tempW != 0 && tempH != 0)
            {
                sum /= (tempW * tempH);
                // A NaN rectangle mean throws a plain Exception here; the public overload has no
                // such check.
                if (double.IsNaN(sum))
                    throw new Exception();


                // определеляем средние по интегральному изображению и интегральному изображению квадратов 
                // на данной подобласти
                // средние используются для вычисления дисперсии
                double sum1 = integralData[regionH - 1, regionW - 1] + integralData[0, 0] - integralData[0, regionW - 1] - integralData[regionH - 1, 0];
                // sum1 differences the region's four corner entries, giving the total of its
                // pixels in rows 1..regionH-1 and columns 1..regionW-1; average1 divides that by
                // regionW * regionH.
                double average1 = sum1 / (regionW * regionH);

                // The same corner difference over the squared integral values, again divided by
                // regionW * regionH.
                double sum2 = integralSquareData[regionH - 1, regionW - 1] + integralSquareData[0, 0] - integralSquareData[0, regionW - 1] - integralSquareData[regionH - 1, 0];
                double average2 = sum2 / (regionW * regionH);

                // вычисляем квадратный корень из дисперсии
                double N = Math.Sqrt(average2 - average1 * average1);

                // As in the public overload, a zero or NaN standard deviation returns 0.
                if (N != 0 && !double.IsNaN(N))
                {
                    return sum / N;
                }
                else
                {
                    return 0;
                }

            }
            else
            {
                return 0;
            }

        }
        #endregion

        // функция генерируют все вохможные признаки Хаара в размере окна детектирования
        // static- статический метод класса, т.е. метод не в привязке к объекту, 
        // а прямо к классу
        public static List<HaarFeature> GenerateFeatures(int patternWidth, int patternHeight)
        {
            // хранит результат
            var result = new List<HaarFeature>();

            #region TwoRectangularVertical
            // генерируем RT_TwoRectangularVertical тип
            for (int h = 1; h <= patternHeight; h++)
            {
                // Widths step by 2 so every two-part vertical feature splits evenly in pattern
                // units; the other types step their split side by 2 or 3 for the same reason.
                for (int w = 2; w <= patternWidth; w += 2)
                {
                    // y and x cover every start that keeps the rectangle inside the pattern, so y
                    // + h <= patternHeight and x + w <= patternWidth hold for each entry.
                    for (int y = 0; y <= patternHeight - h; y++)
                    {
                        for (int x = 0; x <= patternWidth - w; x++)
                        {
                            // Entries are added type by type in a fixed order, and within a type
                            // by height, width, row, column. A 2 by 2 pattern yields 3 two-part
                            // vertical, 3 two-part horizontal and 1 four-part feature, 7 in all,
                            // and no three-part ones since no side reaches 3.
                            result.Add(new HaarFeature(HaarFeatureType.TwoRectangularVertical, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }
            #endregion

            #region TwoRectangularHorizontal
            // генерируем RT_TwoRectangularHorizontal тип
            for (int h = 2; h <= patternHeight; h += 2)
            {
                for (int w = 1; w <= patternWidth; w++)
                {
                    for (int y = 0; y <= patternHeight - h; y++)
                    {
                        for (int x = 0; x <= patternWidth - w; x++)
                        {
                            result.Add(new HaarFeature(HaarFeatureType.TwoRectangularHorizontal, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }
            #endregion

            #region ThreeRectangularVertical
            // генерируем RT_ThreeRectangularVertical тип
            for (int h = 1; h <= patternHeight; h++)
            {
                // Width steps by 3, matching the rounding to a multiple of 3 in Evaluate.
                for (int w = 3; w <= patternWidth; w += 3)
                {
                    for (int y = 0; y <= patternHeight - h; y++)
                    {
                        for (int x = 0; x <= patternWidth - w; x++)
                        {
                            result.Add(new HaarFeature(HaarFeatureType.ThreeRectangularVertical, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }
            #endregion

            #region ThreeRectangularHorizontal
            // генерируем RT_ThreeRectangularHorizontal тип
            for (int h = 3; h <= patternHeight; h += 3)
            {
                for (int w = 1; w <= patternWidth; w++)
                {
                    for (int y = 0; y <= patternHeight - h; y++)
                    {
                        for (int x = 0; x <= patternWidth - w; x++)
                        {
                            result.Add(new HaarFeature(HaarFeatureType.ThreeRectangularHorizontal, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }
            #endregion

            #region
            // генерируем RT_FourRectangular тип
            for (int h = 2; h <= patternHeight; h += 2)
            {
                // Both sides step by 2 so each quadrant has whole-unit size in the pattern.
                for (int w = 2; w <= patternWidth; w += 2)
                {
                    for (int y = 0; y <= patternHeight - h; y++)
                    {
                        for (int x = 0; x <= patternWidth - w; x++)
                        {
                            result.Add(new HaarFeature(HaarFeatureType.FourRectangular, x, y, w, h, patternWidth, patternHeight));
                        }
                    }
                }
            }
            #endregion
            // With n as the window side, each type adds on the order of n to the fourth entries
            // (sizes times positions), so the list grows quickly with window size.
            return result;
        }


    }
}
