/*
 * Builds summed-area tables for a grayscale array: integralData[j, i] is the sum of pixels in rows
 * 0..j and columns 0..i, and integralSquareData the same for squared pixels. The constructor fills
 * both once, then width, height, the source array and the identifying fields stay fixed.
 */
using System.IO;
using System;
using System.Windows;

namespace MIRELOR.FaceAuthentication.Detection
{
    /// <summary>
    /// интегральное изображение
    /// </summary>
    public class IntegralImage
    {
        public readonly Single[,] integralData;// массив интегрального изображения
        public readonly Single[,] integralSquareData; // массив интегрального изображения квадратов
        public readonly Single[,] data;
        public readonly int width;
        public readonly int height;
        public readonly Guid databaseId;
        public readonly string originalFileName;
        public readonly string personId;
        public readonly bool mirrored;

        // конструктор класса 
        // создает ингтегральное изображение
        public IntegralImage(Single[,] array2d, Guid databaseId, string originalFileName, string personId, bool mirrored)
        {

            this.mirrored = mirrored;
            this.originalFileName = originalFileName;
            this.personId = personId;
            this.databaseId = databaseId;

            // With a null array nothing is allocated: width and height stay 0 and the three arrays
            // stay null.
            if (array2d != null)
            {
                width = array2d.GetUpperBound(1) + 1;
                height = array2d.GetUpperBound(0) + 1;
                integralData = new Single[height, width];
                // column is scratch space for each row's running sum; the squares pass reuses it
                // and writes each entry before reading it.
                Single[,] column = new Single[height, width];

                // data refers to the caller's array itself, so later changes to that array show
                // through data but do not update the integral tables.
                this.data = array2d;

                // интегрирование изображения
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        if (i - 1 < 0)
                            column[j, i] = array2d[j, i];
                        else
                            column[j, i] = column[j, i - 1] + array2d[j, i];
                        // Each entry is the entry above plus its own row's running sum: pixels
                        // [[1,2],[3,4]] give [[1,3],[4,10]].
                        if (j - 1 < 0)
                            integralData[j, i] = column[j, i];
                        else
                            integralData[j, i] = integralData[j - 1, i] + column[j, i];
                    }
                }

                // вычисляем интегральное изображение квадратов
                Single[,] squares = new Single[height, width];

                integralSquareData = new Single[height, width];
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // For the same pixels the squares are [[1,4],[9,16]], which integrate to
                        // [[1,5],[10,30]].
                        squares[j, i] = array2d[j, i] * array2d[j, i];
                    }
                }

                // интегрирование квадратов изображения
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        if (i - 1 < 0)
                            column[j, i] = squares[j, i];
                        else
                            column[j, i] = column[j, i - 1] + squares[j, i];
                        if (j - 1 < 0)
                            integralSquareData[j, i] = column[j, i];
                        else
                            integralSquareData[j, i] = integralSquareData[j - 1, i] + column[j, i];
                    }
                }
            }
        }

        public override string ToString()
        {
            // Only the file-name part of originalFileName is shown; without one the text has just
            // the person and database ids.
            if (!String.IsNullOrEmpty(originalFileName))
            {
                // original file +  database Id

                return String.Format("person '{0}' file '{1}' id {2}", personId, Path.GetFileName(originalFileName), databaseId.ToString());
            }
            else
            {
                return String.Format("person '{0}' id {1}", personId, databaseId.ToString());
            }

        }
    }
}
