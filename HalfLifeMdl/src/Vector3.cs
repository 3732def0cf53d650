/*
 * Three floats, filled from data in X, Y, Z order.
 */
namespace HalfLifeMdl
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;
    }
}
