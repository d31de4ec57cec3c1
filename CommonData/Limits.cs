/*
 * Value type holding global and current scale bounds and their span.
 */
namespace CommonData
{
    public struct Limits
    {
        public double Max;
        public double Min;
        public double CurMax;
        public double CurMin;
        public double Delta;
    }
}
