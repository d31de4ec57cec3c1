using System;

namespace Generator
{
	/// <summary>
	/// Четырёхтоновый сигнал O.42: 857, 863, 1372, 1388 Гц равной мощности (в сумме L_dBm);
	/// продукты искажений измеритель ищет у 520, 2240 и 1900 Гц
	/// </summary>
	public class Gen_O42 : Gen_
	{
		private static float[] F_Hz = { 857f, 863f, 1372f, 1388f };

		public Gen_O42()
		{
		}

		public void Generate(float L_dBm)
		{
			int n = 1;
			foreach (float f in F_Hz) n = Lcm(n, Period(f));
			double[] x = new double[n];
			double A = Ampl(L_dBm - 10f * (float)Math.Log10(F_Hz.Length));
			foreach (float f in F_Hz) AddTone(x, 0, n, f, A, 0);
			SetDAC(x, true);
		}
	}
}
