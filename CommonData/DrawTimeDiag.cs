/*
 * Collects x/y points in two parallel ArrayLists that share indexes, so point i is x[i] with y[i].
 * Add and Delete lock each list's SyncRoot in turn, one after the other, and Clear locks the list
 * objects. Add_Trim_Point keeps a sliding window by dropping the oldest point.
 */
using System.Collections;

namespace CommonData
{
    public class DrawTimeDiag
    {
        ArrayList arrX;
        ArrayList arrY;

        public DrawTimeDiag()
        {
            arrX = new ArrayList();
            arrY = new ArrayList();
        }

        public ArrayList x
        {
            get { return arrX; }
        }

        public ArrayList y
        {
            get { return arrY; }
        }

        public void Add(double x, double y)
        {
            lock (arrX.SyncRoot)
            {
                arrX.Add(x);
            }

            lock (arrY.SyncRoot)
            {
                arrY.Add(y);
            }
        }

        public void Delete(int index)
        {
            lock (arrX.SyncRoot)
            {
                arrX.RemoveAt(index);
            }

            lock (arrY.SyncRoot)
            {
                arrY.RemoveAt(index);
            }
        }

        public void Clear()
        {
            lock (arrX)
            {
                arrX.Clear();
            }

            lock (arrY)
            {
                arrY.Clear();
            }
        }

        /// <summary>
        /// Обрезка линии краска по допуску
        /// </summary>
        public void Add_Trim_Point(double x, double y)
        {
            Add(x, y);
            // Past 50 points, drops one oldest point when the x span exceeds 1/48. Example: 51
            // points with x from 0 to 0.03 give a span of 0.03 > 0.0208, so index 0 goes and 50
            // remain. At most one point is removed per call.
            if (arrX.Count > 50)
            {
                if ((double)arrX[arrX.Count - 1] - (double)arrX[0] > 1.0 / 48)
                {
                    Delete(0);
                }
            }
        }
    }
}
