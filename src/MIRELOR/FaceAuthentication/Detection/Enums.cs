/*
 * Declares the kinds of object a detector can look for (a face and named facial landmarks) and the
 * rectangle layouts a Haar feature can take.
 */
namespace MIRELOR.FaceAuthentication.Detection
{
    /// <summary>
    /// Values are implicit and start at zero in declared order, so reordering members changes any
    /// stored numeric value.
    /// </summary>
    public enum DetectionObjectType
    {
        Face,
        EyebrowLeftInnerCorner,
        EyebrowLeftOuterCorner,
        EyebrowRightInnerCorner,
        EyebrowRightOuterCorner,
        EyeLeftCenter,
        EyeLeftInnerCorner,
        EyeLeftOuterCorner,
        EyeRightCenter,
        EyeRightInnerCorner,
        EyeRightOuterCorner,
        MouthLeftCorner,
        MouthRightCorner,
        NoseLeftCorner,
        NoseRightCorner,
        NoseTip,
    }

    public enum HaarFeatureType
    {
        TwoRectangularVertical,
        TwoRectangularHorizontal,
        ThreeRectangularVertical,
        ThreeRectangularHorizontal,
        FourRectangular,
    }
}
