/*
 * Copies one data row's name, start time and two integer IDs into read-only properties when
 * constructed.
 */
using System;
using System.Data;
using CommonData;
			
namespace System.Windows.Forms
{
	public class TResultParamToTable
	{
		private string _strTime = "";
		private string _Name = "";
		private int _ID_Res_Scn = 0;
		private int _ID_Scn = 0;

		public TResultParamToTable( System.Data.DataRow r )
		{
			// The display name is the NAME column, a slash, then LASTUPDATES as formatted by
			// Setting.GetUpdatesStringFmt.
			this._Name = r[ "NAME" ].ToString() +"/"+ CommonData.Setting.GetUpdatesStringFmt(r[ "LASTUPDATES" ].ToString());
			this._strTime = r[ "DATETIME_START" ].ToString();
            // Convert.ToInt32 throws on DBNull or non-numeric values, so the row must carry both
            // IDs.
            this._ID_Res_Scn = System.Convert.ToInt32( r[ "ID_RES_SCN" ] );
            this._ID_Scn = System.Convert.ToInt32( r[ "ID_SCN" ] );
        }

		public string  DATETIME_START
		{
			get	
			{
				return this._strTime;
			}
		}

		public string  NAME
		{
			get	
			{
				return this._Name;
			}
		}

		public int  ID_Res_Scn
		{
			get	
			{
				return this._ID_Res_Scn;
			}
		}

		public int  ID_Scn
		{
			get	
			{
				return this._ID_Scn;
			}
		}
	}
}
