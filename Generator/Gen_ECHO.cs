using System.Collections;

namespace Generator
{
	/// <summary>
	/// Эхо: посылка тона и пауза из списка GenParam, повторяемые без конца
	/// </summary>
	public class Gen_ECHO : Gen_
	{
		public Gen_ECHO()
		{
		}

		public void Generate(ArrayList GenParam)
		{
			SetDAC(ToneList(GenParam), true);
		}
	}
}
