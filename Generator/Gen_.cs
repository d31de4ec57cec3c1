using System;
using System.Collections;
using CommonData;

namespace Generator
{
	/// <summary>
	/// Основа генераторов: готовит отсчёты ЦАП в Setting.Analyzer_param. Один кусок G_DAC_byte
	/// (G_DAC_byte_sz байт, 16 бит LE) содержит целое число периодов сигнала; G_DAC_byte_full -
	/// бесшовное повторение целых кусков, поэтому запись с начала любого числа кусков подряд
	/// продолжает сигнал без разрыва. Масштаб ЦАП равен масштабу АЦП диапазона 0 дБ (FFT._scl_Vp1).
	/// </summary>
	public class Gen_
	{
		// ёмкость FIFO ЦАП: Form1 дописывает его частями по 240000 байт, до трёх частей
		private const int DAC_FIFO_byte = 3 * 240000;

		public Gen_()
		{
		}

		// сброс: нет отсчётов - нечего писать в ЦАП
		public void Reset()
		{
			Setting.Analyzer_param.G_DAC_byte_sz = 0;
			Setting.Analyzer_param.G_DAC_byte_full_sz = 0;
		}

		// частота дискретизации фазы, Гц
		protected int Fs()
		{
			return (int)(Setting.Analyzer_param.Fs_Hz + 0.5f);
		}

		// амплитуда синуса уровня L_dBm в отсчётах ЦАП с калибровкой генератора
		protected double Ampl(float L_dBm)
		{
			return Math.Sqrt(2.0) * Meter.Calc.dBm_to_V(L_dBm + Setting.CalibrData.G_clb_dB) / Meter.Calc.FFT._scl_Vp1;
		}

		// число отсчётов, вмещающее целое число периодов частоты F_Hz (сетка 0.1 Гц)
		protected int Period(float F_Hz)
		{
			long f = (long)Math.Round(F_Hz * 10.0), fs = Fs() * 10L;
			return (int)(fs / Gcd(f, fs));
		}

		// наименьшее общее кратное периодов
		protected int Lcm(int n1, int n2)
		{
			return (int)(n1 / Gcd(n1, n2) * n2);
		}

		private static long Gcd(long a, long b)
		{
			while (b != 0) { long t = a % b; a = b; b = t; }
			return a;
		}

		// добавить к x[i0..i0+sz) тон F_Hz амплитуды A с начальной фазой phi0_rad
		protected void AddTone(double[] x, int i0, int sz, float F_Hz, double A, double phi0_rad)
		{
			if (F_Hz <= 0 || A <= 0) return;
			double w = 2.0 * Math.PI * F_Hz / Fs();
			for (int k = 0; k < sz; ++k) x[i0 + k] += A * Math.Cos(w * k + phi0_rad);
		}

		// последовательность отрезков TGenParam: два тона на timer мс, частота 0 - тишина
		protected double[] ToneList(ArrayList GenParam)
		{
			int sz = 0;
			foreach (TGenParam p in GenParam) sz += (int)((long)p.timer * Fs() / 1000);
			double[] x = new double[sz];
			int i0 = 0;
			foreach (TGenParam p in GenParam)
			{
				int n = (int)((long)p.timer * Fs() / 1000);
				AddTone(x, i0, n, p.F1_Hz, Ampl(p.L1_dBm), 0);
				AddTone(x, i0, n, p.F2_Hz, Ampl(p.L2_dBm), 0);
				i0 += n;
			}
			return x;
		}

		// кусок x записывается в G_DAC/G_DAC_byte, а в G_DAC_byte_full - столько раз, сколько
		// целых кусков вмещает FIFO ЦАП (bLoop), или один раз
		protected void SetDAC(double[] x, bool bLoop)
		{
			Analyzer a = Setting.Analyzer_param;
			int sz = x.Length;
			a.G_DAC_sz = sz;
			a.G_DAC_byte_sz = 2 * sz;
			for (int k = 0; k < sz; ++k)
			{
				short s = (short)Math.Max(-32768, Math.Min(32767, Math.Round(x[k])));
				a.G_DAC[k] = s;
				a.G_DAC_byte[2 * k] = (byte)s;
				a.G_DAC_byte[2 * k + 1] = (byte)(s >> 8);
			}
			int cnt = bLoop && sz > 0 ? Math.Max(1, DAC_FIFO_byte / a.G_DAC_byte_sz) : 1;
			a.G_DAC_byte_full_sz = cnt * a.G_DAC_byte_sz;
			for (int i = 0; i < cnt; ++i)
				Array.Copy(a.G_DAC_byte, 0, a.G_DAC_byte_full, i * a.G_DAC_byte_sz, a.G_DAC_byte_sz);
		}
	}
}
