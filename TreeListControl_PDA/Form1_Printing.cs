/*
 * Holds a nested struct of parameter name, result and unit strings, and a class that stores an X/Y
 * pair as text for a table of generator levels, either formatted from numbers or given directly as
 * strings.
 */
using System.Windows.Forms; 
using System.Configuration; 
using CommonData;

namespace TreeListControl_PDA
{ 
	public partial class Form1
	{//-----------------------------------------------------
		public struct Param_Stat2
		{
			public string name;///имя параметра
			public string Result;///результат
			public string dimension;///единица измерения
		}
	}
//-------------------------------------------------
	///<summary>
    ///Класс хранит значения для заполнения 
    ///таблицы уровней генератора. 
	///</summary>
	public class  TGenLevelsParamToTable
	{
		private string  _strX;
		private string  _strY;
		
		/// <summary>
		/// Both numbers are formatted with the Russian culture, so decimals use that culture's
		/// separator, e.g. 1.5 with "0.0" gives "1,5".
		/// </summary>
		public TGenLevelsParamToTable(float X, string fmt_X, float Y, string fmt_Y)
		{
			_strX = X.ToString(fmt_X, Setting.cultureRus);
			_strY = Y.ToString(fmt_Y, Setting.cultureRus);			
		}
		/// <summary>
		/// Stores the texts as given, without formatting.
		/// </summary>
		public TGenLevelsParamToTable(string X, string Y)
		{
			_strX = X;
			_strY = Y;
		}
		public string x
		{
			get{ return _strX;}
			set{_strX = value;}
		}
		public string y
		{
			get{ return _strY;}
			set{_strY = value;}
		}
	}
}
