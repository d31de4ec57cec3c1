using System.Collections;

namespace Generator
{
	/// <summary>
	/// Тоновый набор (DTMF, посылки вызова): отрезки GenParam по порядку, один раз
	/// </summary>
	public class Gen_CALLNUMER : Gen_
	{
		public Gen_CALLNUMER()
		{
		}

		public void Generate(ArrayList GenParam)
		{
			SetDAC(ToneList(GenParam), false);
		}
	}
}
