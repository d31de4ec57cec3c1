using System;

namespace Signal_Processing
{
	/// <summary>
	/// Спектр одного блока АЦП: отсчёты переводятся в вольты по масштабу выбранного диапазона
	/// входа, взвешиваются окном Ханна и раскладываются БПФ. S_mW - мощность на полосу в мВт
	/// (600 Ом, 0 дБм = 0.7746 В), S_ReIm_V - комплексный спектр в вольтах амплитуды.
	/// </summary>
	public class FFT_class
	{
		#region Переменные
		// вольт на отсчёт АЦП (и ЦАП) при диапазоне 0 дБ: полная шкала - пик синуса +10 дБм
		public double _scl_Vp1 = Math.Sqrt(2.0) * Math.Pow(10.0, (10.0 - 2.2185) / 20.0) / 32768.0;
		// вольт на отсчёт для диапазонов +20, 0 и -10 дБ с калибровкой (Calc.InitFFT)
		public float[] M_scl_Vp1 = new float[3];
		// текущий диапазон входа
		public int idxM_scl_Vp1 = 1;

		// размер последнего блока
		public int N_ADC = 4096;
		// мощность по полосам 0..N/2-1, мВт
		public float[] S_mW;
		// Re,Im по полосам 0..N/2-1 подряд, В
		public float[] S_ReIm_V;

		// окно и поворотные множители для текущего размера
		private int sz_Tab = 0;
		private double[] Win;
		private double[] Cos_Tab;
		private double[] Sin_Tab;
		private double Win_Sum;
		private double Win_Sum2;
		private double[] Re;
		private double[] Im;
		#endregion

		public FFT_class()
		{
		}

		/// <summary>
		/// Спектр блока ADC[0..size): size - степень двойки
		/// </summary>
		public void PreparationADC(short[] ADC, int size)
		{
			if (size != sz_Tab) InitTab(size);
			N_ADC = size;

			double scl = M_scl_Vp1[idxM_scl_Vp1];
			for (int k = 0; k < size; ++k)
			{
				Re[k] = ADC[k] * scl * Win[k];
				Im[k] = 0;
			}
			FFT(Re, Im, size);

			// мощность: 2|X|^2/(N*sum(w^2)) - квадрат действующего напряжения, /0.6 - мВт на 600 Ом
			double scl_mW = 2.0 / (size * Win_Sum2 * 0.6);
			// амплитуда: 2|X|/sum(w)
			double scl_V = 2.0 / Win_Sum;
			for (int m = 0; m < size / 2; ++m)
			{
				S_mW[m] = (float) ((Re[m] * Re[m] + Im[m] * Im[m]) * scl_mW);
				S_ReIm_V[2 * m] = (float) (Re[m] * scl_V);
				S_ReIm_V[2 * m + 1] = (float) (Im[m] * scl_V);
			}
			S_mW[0] *= 0.5f;
		}

		private void InitTab(int size)
		{
			sz_Tab = size;
			Win = new double[size];
			Re = new double[size];
			Im = new double[size];
			Cos_Tab = new double[size / 2];
			Sin_Tab = new double[size / 2];
			S_mW = new float[size / 2];
			S_ReIm_V = new float[size];
			Win_Sum = 0;
			Win_Sum2 = 0;
			// симметричное окно Ханна: по нему построена таблица F_dP/F_dF уточнения частоты
			for (int k = 0; k < size; ++k)
			{
				Win[k] = 0.5 - 0.5 * Math.Cos(2.0 * Math.PI * k / (size - 1));
				Win_Sum += Win[k];
				Win_Sum2 += Win[k] * Win[k];
			}
			for (int k = 0; k < size / 2; ++k)
			{
				Cos_Tab[k] = Math.Cos(2.0 * Math.PI * k / size);
				Sin_Tab[k] = -Math.Sin(2.0 * Math.PI * k / size);
			}
		}

		// БПФ по основанию 2 на месте, X[m] = sum x[k] exp(-j2pi km/N)
		private void FFT(double[] re, double[] im, int n)
		{
			int i, j, k, len, half, step;
			double tr, ti;

			// двоично-инверсная перестановка
			for (i = 1, j = 0; i < n; ++i)
			{
				k = n >> 1;
				while ((j & k) != 0) { j ^= k; k >>= 1; }
				j |= k;
				if (i < j)
				{
					tr = re[i]; re[i] = re[j]; re[j] = tr;
					ti = im[i]; im[i] = im[j]; im[j] = ti;
				}
			}
			for (len = 2; len <= n; len <<= 1)
			{
				half = len >> 1;
				step = n / len;
				for (i = 0; i < n; i += len)
				{
					for (k = 0; k < half; ++k)
					{
						double c = Cos_Tab[k * step];
						double s = Sin_Tab[k * step];
						int a = i + k, b = a + half;
						tr = re[b] * c - im[b] * s;
						ti = re[b] * s + im[b] * c;
						re[b] = re[a] - tr;
						im[b] = im[a] - ti;
						re[a] += tr;
						im[a] += ti;
					}
				}
			}
		}
	}
}
