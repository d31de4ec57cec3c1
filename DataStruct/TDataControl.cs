/*
 * Holds four public int fields, all set to zero by the constructor, with no other behavior.
 */
namespace DataStruct
{
    public class TDataControl 
    {
        public int dx;
        public int dy;
        public int dw;
        public int dh;
 
        public TDataControl()
        {
            dx = 0;
            dy = 0;
            dw = 0;
            dh = 0;
        }
    }
}
