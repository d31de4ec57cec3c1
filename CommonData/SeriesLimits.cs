/*
 * Keeps a Limits struct for a chart scale: global bounds and a current window inside them.
 * SetCurLimits clamps the requested bounds to the global ones, and SetGlobalLimitsToAxis resets
 * the window to the full global range.
 */
using System.Windows.Forms;

namespace CommonData
{
    public class SeriesLimits
    {
				Limits Val;

        public SeriesLimits(double max, double min)
        {
            Val.Max = max;
            Val.Min = min;
            Val.CurMax = max;
            Val.CurMin = min;
            CheckDelta();
        }

        /// <summary>
        /// Граничные значения шкалы графиков
        /// </summary>
        public double Global_Max
        {
            set { Val.Max = value; }
            get { return Val.Max; }
        }

        public double Global_Min
        {
            set { Val.Min = value; }
            get { return Val.Min; }
        }

        public double Current_Max
        {
            get { return Val.CurMax; }
        }

        public double Current_Min
        {
            get { return Val.CurMin; }
        }
        public double Current_Delta
        {
            get { return Val.Delta; }
        }

        /// <summary>
        /// Limits is a struct, so the getter returns a copy; changing fields on it leaves this
        /// object unchanged until it is assigned back.
        /// </summary>
        public Limits LIM
        {
            get { return Val; }
            set { Val = value; }
        }
        public void SetCurLimits(double max, double min)
        {
            // Clamps to the global range. Example: with Max 100 and Min 0, SetCurLimits(150, -10)
            // stores CurMax 100 and CurMin 0. The order of max and min is not checked.
            if (Val.Max < max)
            { max = Val.Max; }
            if (Val.Min > min)
            { min = Val.Min; }
            Val.CurMax = max;
            Val.CurMin = min;
            CheckDelta();
            SetCurLimitsToAxis();
        }

        public void SetCurLimitsToAxis()
        {
        }

        public void SetGlobalLimitsToAxis()
        {
            Val.CurMax = Val.Max;
            Val.CurMin = Val.Min;
            // Span of the restored window; with Max 100 and Min 0 it is 100.
            Val.Delta = Val.CurMax - Val.CurMin;
        }

        public void CheckDelta()
        {
        }
    }
}
