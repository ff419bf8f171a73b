using System;
using System.Xml.Linq;

namespace MIRELOR.FaceAuthentication.Detection
{
    // класс, который представляет собой подобласть ингтегрального изображения
    // вырезанную из базового изображения
    // для вырезания части изображения из базового
    // нужно указать координаты левого верхнего угла, ширину и высоту вырезаемого изображения
    public class ImageRegion
    {
        // координаты левого верхнего угла подобласти на базовом ингтегральном изображении
        public readonly int x;
        public readonly int y;
        // ширина и высота подобласти
        public readonly int w;
        public readonly int h;
        /// <summary>
        /// Public field, so it is settable from outside despite the read-only Weight property.
        /// </summary>
        public double weight;

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int W { get { return w; } }
        public int H { get { return h; } }

        public double Weight { get { return weight; } }

        public readonly Guid imageDatabaseId;       // id изображения в базе
        private readonly bool imageMirrored;        // признак того, что исходное изображение было зеркально отражено 
        private readonly string imageOriginalFileName;  // полный путь к файлу исходного изображения
        private readonly string imagePersonId; // id человека, на котором бдую тренировать свой каскад Хаара
        public readonly Single[,] data;     // массив полутонового изображения подобласти

        public readonly Single[,] integralData;     // массив ингтегрального изображения подобласти
        public readonly Single[,] integralSquareData; // квадраты интегрального изображения подобласти


        // конструктор класса
        // вырезает из базового ингтегрального изображения данную подобласть
        public ImageRegion(IntegralImage image, int x, int y, int w, int h)
        {
            if(image==null)
                throw new ArgumentNullException();

            imageDatabaseId = image.databaseId;
            imageMirrored = image.mirrored;
            imageOriginalFileName = image.originalFileName;
            imagePersonId = image.personId;

            this.x=x;
            this.y=y;
            this.w=w;
            this.h=h;

            // Arrays are always h x w. Cells that fall past the right or bottom edge of the base
            // image are not copied and stay 0.
            integralData = new Single[h, w]; 

            for (int i = 0; i < w && i+x <image.width; i++)
            {
                for (int j = 0; j < h && j+y <image.height; j++)
                {
                    // Values are copied unchanged, so they remain sums from the base image origin
                    // rather than from the region's own corner.
                    integralData[j, i] = image.integralData[j + y, i + x];
                }
            }
    
            integralSquareData = new Single[h, w];

            for (int i = 0; i < w && i+x <image.width; i++)
            {
                for (int j = 0; j < h && j + y < image.height; j++)
                {
                    integralSquareData[j, i] =image.integralSquareData[j + y, i + x];
                }
            }

            data= new Single[h, w];

            for (int i = 0; i < w && i+x <image.width; i++)
            {
                for (int j = 0; j < h && j + y < image.height; j++)
                {
                    data[j, i] = image.data[j + y, i + x];
                }
            }


        }


        /// <summary>
        /// Builds a region from placement and identity only. data, integralData and
        /// integralSquareData stay null, and weight stays 0.
        /// </summary>
        public ImageRegion(Guid databaseId, bool mirrored, int x, int y, int w, int h)
        {
            this.imageDatabaseId = databaseId;
            this.imageMirrored = mirrored;

            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;

            this.imageOriginalFileName = "";
            this.imagePersonId = "";

        }


        /// <summary>
        /// Checks only placement, size and image id. Weight, mirroring, file name and person id are
        /// not compared.
        /// </summary>
        public void AssertIsEqual(ImageRegion other)
        {
            if (this.x != other.x)
                throw new Exception();

            if (this.y != other.y)
                throw new Exception();

            if (this.w != other.w)
                throw new Exception();

            if (this.h != other.h)
                throw new Exception();

            if (this.imageDatabaseId != other.imageDatabaseId)
                throw new Exception();
        }


        /// <summary>
        /// Writes identity and placement only. The pixel arrays are not saved, so a region read
        /// back from this carries no image data.
        /// </summary>
        public XElement SaveToXml()
        {
            return new XElement("imageRegion",
                new XAttribute("x", this.x),
                new XAttribute("y", this.y),
                new XAttribute("w", this.w),
                new XAttribute("h", this.h),
                new XAttribute("weight", this.weight),
                new XAttribute("id", this.imageDatabaseId),
                new XAttribute("mirrored", this.imageMirrored),
                new XAttribute("originalFileName", this.imageOriginalFileName ?? ""),
                new XAttribute("personId", this.imagePersonId ?? ""));
        }


    }
}
