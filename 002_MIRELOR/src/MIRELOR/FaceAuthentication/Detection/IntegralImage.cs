/*
 * Builds two summed-area tables from a pixel array indexed [row, column]. integralData[i, j] holds
 * the sum of all pixels in rows 0..i and columns 0..j, and integralSquareData holds the same sum
 * of squared pixels. Any rectangle's sum or sum of squares then comes from four lookups.
 */
using System;
using System.IO;

namespace MIRELOR.FaceAuthentication.Detection
{
    public class IntegralImage
    {
        public readonly double[,] integralData;
        public readonly double[,] integralSquareData;
        /// <summary>
        /// Holds the passed array itself, not a copy; later changes to it are not reflected in the
        /// two tables.
        /// </summary>
        public readonly double[,] data;
        public readonly int width;
        public readonly int height;
        public readonly Guid databaseId;
        public readonly string originalFileName;
        public readonly string personId;
        public readonly bool mirrored;

        public IntegralImage(double[,] array2d, Guid databaseId, string originalFileName, string personId, bool mirrored)
        {
            this.mirrored = mirrored;
            this.originalFileName = originalFileName;
            this.personId = personId;
            this.databaseId = databaseId;
            width = array2d.GetUpperBound(1) + 1;
            height = array2d.GetUpperBound(0) + 1;

            // Each cell is the running sum of its row up to j plus the cell above. Example: pixels
            // [[1, 2], [3, 4]] give [[1, 3], [4, 10]], and their squares give [[1, 5], [10, 30]].
            integralData = new double[height, width];
            double[,] sum = new double[height, width];
            this.data = array2d;
            for (int i = 0; i < height; ++i)
            {
                for (int j = 0; j < width; ++j)
                {
                    if (j - 1 < 0)
                        sum[i, j] = array2d[i, j];
                    else
                        sum[i, j] = sum[i, j - 1] + array2d[i, j];
                    if (i - 1 < 0)
                        integralData[i, j] = sum[i, j];
                    else
                        integralData[i, j] = integralData[i - 1, j] + sum[i, j];
                }
            }

            double[,] squaredPixArr = new double[height, width];
            integralSquareData = new double[height, width];
            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < height; ++j)
                {
                    squaredPixArr[j, i] = array2d[j, i] * array2d[j, i];
                }
            }

            // The sum buffer is reused; each cell is overwritten before it is read in this pass.
            for (int i = 0; i < height; ++i)
            {
                for (int j = 0; j < width; ++j)
                {
                    if (j - 1 < 0)
                        sum[i, j] = squaredPixArr[i, j];
                    else
                        sum[i, j] = sum[i, j - 1] + squaredPixArr[i, j];
                    if (i - 1 < 0)
                        integralSquareData[i, j] = sum[i, j];
                    else
                        integralSquareData[i, j] = integralSquareData[i - 1, j] + sum[i, j];
                }
            }
        }

        public override string ToString()
        {
            // Adds the file name, without its directory, only when one was given.
            if (!string.IsNullOrEmpty(originalFileName))
            {
                return string.Format("person '{0}' file '{1}' id {2}", personId, Path.GetFileName(originalFileName), databaseId);
            }
            else
            {
                return string.Format("person '{0}' id {1}", personId, databaseId);
            }
        }
    }
}
