using System;

namespace Generator
{
	/// <summary>
	/// Шумовой сигнал O.131 в полосе 350..550 Гц уровня L_dBm: тоны через 1 Гц равной мощности
	/// со случайными фазами, период 1 с (с запасом на главный лепесток окна); шум квантования измеритель ищет в 800..3400 Гц
	/// </summary>
	public class Gen_O131 : Gen_
	{
		public Gen_O131()
		{
		}

		public void Generate(float L_dBm)
		{
			Random rnd = new Random(131);
			double[] x = new double[Period(1f)];
			int sz = 544 - 356 + 1;
			double A = Ampl(L_dBm - 10f * (float)Math.Log10(sz));
			for (int f = 356; f <= 544; ++f)
				AddTone(x, 0, x.Length, f, A, 2.0 * Math.PI * rnd.NextDouble());
			SetDAC(x, true);
		}
	}
}
