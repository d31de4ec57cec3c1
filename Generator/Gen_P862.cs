using System;
using CommonData;

namespace Generator
{
	/// <summary>
	/// Передача речевого файла для P.862: тоны GenParam (синхропосылка DTMF), файл Gen_File с
	/// пиком уровня Gen_File_L_dBm, тоны GenParam1 (вторая посылка DTMF), один раз
	/// </summary>
	public class Gen_P862 : Gen_
	{
		public Gen_P862()
		{
		}

		public void Generate(TStepPhase Phase)
		{
			float[] Src;
			Setting.Get_P862Buff(Phase.Gen_File, out Src, (int)(Phase.Fs_Hz + 0.5f) == 16000 ? 64 : 32, Phase.Fs_Hz);
			double[] x1 = ToneList(Phase.GenParam);
			double[] x2 = Phase.GenParam1 != null ? ToneList(Phase.GenParam1) : new double[0];
			double[] x = new double[x1.Length + Src.Length + x2.Length];
			Array.Copy(x1, x, x1.Length);
			float max = 0;
			foreach (float s in Src) max = Math.Max(max, Math.Abs(s));
			double scl = max > 0 ? Ampl(Phase.Gen_File_L_dBm) / max : 0;
			for (int k = 0; k < Src.Length; ++k) x[x1.Length + k] = Src[k] * scl;
			Array.Copy(x2, 0, x, x1.Length + Src.Length, x2.Length);
			SetDAC(x, false);
		}
	}
}
