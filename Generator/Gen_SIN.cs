namespace Generator
{
	/// <summary>
	/// Синус частоты F_Hz уровня L_dBm
	/// </summary>
	public class Gen_SIN : Gen_
	{
		public Gen_SIN()
		{
		}

		public void Generate(float F_Hz, float L_dBm)
		{
			double[] x = new double[Period(F_Hz)];
			AddTone(x, 0, x.Length, F_Hz, Ampl(L_dBm), 0);
			SetDAC(x, true);
		}
	}
}
