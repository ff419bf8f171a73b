/*
 * A plain pair of single-precision real and imaginary parts with no arithmetic defined.
 */
namespace MIRELOR.FaceAuthentication.Recognition
{
    public struct Complex
    {
        public float re;
        public float im;
    }
}
