using System;

namespace Generator
{
	/// <summary>
	/// Многочастотный сигнал: 38 тонов 100..3800 Гц через 100 Гц равной мощности (в сумме L_dBm)
	/// с начальными фазами Calc.MTTS_Phi0_rad, которые измеритель вычитает
	/// </summary>
	public class Gen_MTTS : Gen_
	{
		public Gen_MTTS()
		{
		}

		public void Generate(float L_dBm)
		{
			int sz = Meter.Calc.MTTS_Phi0_rad.Length;
			double[] x = new double[Period(100f)];
			double A = Ampl(L_dBm - 10f * (float)Math.Log10(sz));
			for (int k = 0; k < sz; ++k)
				AddTone(x, 0, x.Length, (k + 1) * 100f, A, -Meter.Calc.MTTS_Phi0_rad[k]);
			SetDAC(x, true);
		}
	}
}
