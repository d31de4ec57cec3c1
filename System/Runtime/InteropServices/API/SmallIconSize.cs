/*
 * Holds small icon width and height in pixels, written by Resolution.
 */
namespace System.Runtime.InteropServices.API
{
    public class SmallIconSize
    {
        public int Width;
        public int Height;
    }
}
