/////////////////////////////////////////////////////
///              MetPar.cs                        ///
/// - List all measurement parameters we can meas ///
/// - Create new result. Sets inital value        ///
/////////////////////////////////////////////////////
using System;
using System.Security.Cryptography;
using System.Collections;
using NewPocketControls;

namespace CommonData
{
    /*'''Структура результата '''*/
	public struct ResultParam
	{
        //Общие данные для всех
		public int  sz_X;  //Размерность
		/// <summary>
		/// Each sz_ field holds the length of its matching array and is set together with that
		/// allocation in NewResult; DefaultResult loops only up to these sizes, so a size left at
		/// zero means the array is skipped even when it was never allocated.
		/// </summary>
		public int  sz_Val;	//Размер для Val
		public int  sz_Norm;	//Размер для Нормы
		public int  sz_SKO;	//Размер для СКО
		public int  sz_MO;	//Размер для МО
		public int  sz_Dopusk_Up;	//Размер для Дпуска Верх
		public int  sz_Dopusk_Dn;	//Размер для Дпуска Низ
		
		/// <summary>
		/// X gets sz_X elements in NewResult but none of them are filled here, and DefaultResult
		/// does not reset it, so its values come from elsewhere.
		/// </summary>
		public float[]  X;
          //Результат: Все значения 
        public Array  Val;	
        /// <summary>
        /// Val is typed as Array so the same field can hold an object[] or a float[], chosen by the
        /// bObj flag of NewResult; ViewVal is created there as a one-element object array and
        /// neither method here writes into it.
        /// </summary>
        public Array  ViewVal;
          //Id - Класc по всех значениям
		public int Class_All;	
          //Результат: Число 
        public int[]  Cnt;		
          //Результат: Норма для каждого X[]
        public NORM[]  Nrm;	
          //Норма для результата Всех значений
        public NORM Nrm_All;
        /// <summary>
        /// Set to NORM.Is_Not_Allowed by both attribute 238 and attribute 239, so it is reset even
        /// when only 239 is present.
        /// </summary>
        public NORM Nrm_All_R;
          //Результат: СКО для каждого X[]
        public float[]  SKO;	
          //Id - Класc для СКО по всех значениям
		public int Class_All_R;	
          //Результат: МО для каждого X[]
        public float[]  MO;	
          //Результат: Верхний допуск для каждого X[]
        public float[]  Dopusk_Up;	
          //Результат: Нижний допуск для каждого X[]
        public float[]  Dopusk_Dn;	
		
		/********************************
		// NormL ConPoint Список для нормы
		****************************/
		 //Количество
         public int   sz_Norm_L;
         //Csписок x
		public 	 float[] Norm_L_X;
          //Csписок Norm Не есть LoopMask
		public 	 float[] Norm_L;
		
		/********************************
		// NormH ConPoint Список для нормы
		****************************/
		//Размерность масок
        public int   sz_Norm_H;
          //Csписок x
		public 	 float[] Norm_H_X;
          //Csписок Norm Не есть LoopMask
		public 	 float[] Norm_H;
	}
	
    /*'''Список всех аттрибут и ID'''*/
    public static class MetPar
	{		
		/// <summary>
		/// Shared static table for the whole program; UpdateMask looks entries up by its int
		/// id_param, so an entry must be stored under that boxed int, and a missing key makes the
		/// cast and the .Res access throw NullReferenceException.
		/// </summary>
		public static Hashtable Val = new Hashtable();  //Таблица PKEY

        /// <summary>
        /// "No value" of a level in dB, the same number Calc starts its results with.
        /// </summary>
        public const float dB = -99999999f;

        /**
       * Создает новый результат  
       * Parameters:
   
       *    Param =  параметр  
     
       *    bObj =  Значения результата - объекты
       * Returns:
       *    Результат
       */
        public static ResultParam NewResult(MeasParam Param, bool bObj)
        {
            // A fresh ResultParam starts with every size at zero and every array null; the common
            // arrays are built first from Param.Size_Param, then each attribute in Param.List_Attr
            // allocates only the extra arrays it needs, so a result for a parameter without
            // attribute 242 keeps SKO null and sz_SKO 0.
            ResultParam Res = new ResultParam();

            // Only NewResult creates ViewVal, so a result that is only reset with DefaultResult
            // keeps the array it already had.
            Res.ViewVal = new object[1];
            // -99999999 is the same number as the dB constant, here stored as an int to mark that
            // no class has been set yet.
            Res.Class_All = -99999999;
            /**********/
            Res.sz_X = Param.Size_Param;
            // X, Cnt and Val all take the length Size_Param; with Size_Param 0 they are empty
            // arrays rather than null, so later loops simply do nothing.
            Res.X = new float[Res.sz_X];
            
            // The explicit zeroing gives Cnt the same starting state that DefaultResult restores
            // before each calculation.
            Res.Cnt = new int[Res.sz_X];
            for (int i = 0; i < Res.sz_X; i++)
                Res.Cnt[i] = 0;
            
            // sz_Val is kept separately from sz_X even though both come from Size_Param here,
            // because DefaultResult uses sz_Val to bound its loop over Val.
            Res.sz_Val = Param.Size_Param;
            //Для объекта
            if (bObj)
            {
                // In object mode every slot starts as the string "[...]"; DefaultResult later
                // writes "" instead, so the two methods leave different starting text.
                Res.Val = new object[Res.sz_Val];
                for (int i = 0; i < Res.sz_Val; i++)
                    Res.Val.SetValue("[...]", i);
            }
            else
            {
                // In numeric mode every slot starts at -1e+08f, the same fill DefaultResult and
                // the SKO, MO and tolerance arrays use before a calculation.
                Res.Val = new float[Res.sz_Val];
                for (int i = 0; i < Res.sz_Val; i++)
                    Res.Val.SetValue(-1e+08f, i);
            }
            /**********/

            foreach (DictionaryEntry de in Param.List_Attr)
            {
                // List_Attr is enumerated as DictionaryEntry pairs, so every value must be a
                // MeasParam.Attr or this cast throws InvalidCastException; only Att.idx decides
                // which case runs.
                MeasParam.Attr Att = (MeasParam.Attr)de.Value;
                // Cases not listed, and 240 and 508, add nothing; the iteration order of List_Attr
                // does not matter because no case reads what another case wrote.
                switch (Att.idx)
                {
                    /**********/
                    /*****Тактико-технические показатели***********/
                    /**********/
                    /*Верхняя норма*/
                    case 84:
                        // For type_param 1, 3, 4 and 5 Norm_H is read as a TMASK point list,
                        // otherwise as one scalar.
                        if (Param.type_param == 1 || Param.type_param == 3 || Param.type_param == 4 || Param.type_param == 5)
                        {
                            // With no mask the case leaves sz_Norm_H at 0 and both Norm_H arrays
                            // null.
                            if (Param.Norm_H == null) break;
                            // A mask with szMask 3, X {300, 1000, 3400} and Y {-10, -8, -10} gives
                            // sz_Norm_H 3, Norm_H_X {300, 1000, 3400} and Norm_H {-10, -8, -10};
                            // the X and Y arrays must hold at least szMask items or the loop
                            // throws IndexOutOfRangeException.
                            Res.sz_Norm_H = ((TMASK)Param.Norm_H).szMask;
                            Res.Norm_H_X = new float[Res.sz_Norm_H];
                            Res.Norm_H = new float[Res.sz_Norm_H];
                            for (int i = 0; i < Res.sz_Norm_H; i++)
                            {
                                Res.Norm_H_X[i] = (float)((TMASK)Param.Norm_H).X[i];
                                Res.Norm_H[i] =(float)((TMASK)Param.Norm_H).Y[i];
                            }
                        }
                        else
                        {
                            // A scalar norm is stored as a one-point list at x = 0, so code
                            // reading Norm_H_X and Norm_H can treat both forms the same way.
                            Res.sz_Norm_H = 1;
                            Res.Norm_H_X = new float[Res.sz_Norm_H];
                            Res.Norm_H = new float[Res.sz_Norm_H];
                            Res.Norm_H_X[0] = 0;
                            // The value is converted with Setting.cultureRus as format provider,
                            // so a string is parsed in that culture; a null Norm_H becomes 0
                            // through Convert.ToSingle, giving the one-point norm {0} rather than
                            // null arrays.
                            Res.Norm_H[0] = Convert.ToSingle(Param.Norm_H, Setting.cultureRus);
                        }
                        break;
                    /*Нижняя норма*/
                    case 85:
                        // Same type_param test as for the upper norm, so both norms of one
                        // parameter are always read in the same form.
                        if (Param.type_param == 1 || Param.type_param == 3 || Param.type_param == 4 || Param.type_param == 5)
                        {
                            // Leaves sz_Norm_L at 0 and Norm_L_X and Norm_L null when there is no
                            // lower mask.
                            if (Param.Norm_L == null) break;
                            // Copies the mask point by point, converting each X and Y item to
                            // float, exactly as for the upper norm.
                            Res.sz_Norm_L = ((TMASK)Param.Norm_L).szMask;
                            Res.Norm_L_X = new float[Res.sz_Norm_L];
                            Res.Norm_L = new float[Res.sz_Norm_L];
                            for (int i = 0; i < Res.sz_Norm_L; i++)
                            {
                                Res.Norm_L_X[i] = (float)((TMASK)Param.Norm_L).X[i];
                                Res.Norm_L[i] = (float)((TMASK)Param.Norm_L).Y[i];
                            }
                        }
                        else
                        {
                            // A scalar lower norm also becomes a one-point list at x = 0.
                            Res.sz_Norm_L = 1;
                            Res.Norm_L_X = new float[Res.sz_Norm_L];
                            Res.Norm_L = new float[Res.sz_Norm_L];
                            Res.Norm_L_X[0] = 0;
                            // A null Norm_L gives 0 here as well, through Convert.ToSingle.
                            Res.Norm_L[0] = Convert.ToSingle(Param.Norm_L, Setting.cultureRus);
                        }
                        break;
                    // Allocates one NORM per value; those items keep NORM's zero value until
                    // DefaultResult fills them with Is_Not_Allowed, while the two summary fields
                    // are set at once.
                    case 238:
                        Res.sz_Norm = Param.Size_Param;
                        Res.Nrm = new NORM[Res.sz_Norm];
                        Res.Nrm_All = NORM.Is_Not_Allowed;
                        Res.Nrm_All_R = NORM.Is_Not_Allowed;
                        break;
                    // Resets only Nrm_All_R, so it is defined even when attribute 238 is absent.
                    case 239:
                        Res.Nrm_All_R = NORM.Is_Not_Allowed;
                        break;
                    // Class_All_R uses the same "not set" number as Class_All.
                    case 222:
                        Res.Class_All_R = -99999999;
                        break;
                    /*СКО*/
                    case 242:
                        // SKO and MO both use Size_Param, so they line up index by index with Val
                        // and X.
                        Res.sz_SKO = Param.Size_Param;
                        Res.SKO = new float[Param.Size_Param];
                        for (int i = 0; i < Res.sz_SKO; i++) Res.SKO[i] = -1e+08f;
                        break;
                    /*МатОжидание*/
                    case 241:
                        Res.sz_MO = Param.Size_Param;
                        Res.MO = new float[Param.Size_Param];
                        for (int i = 0; i < Res.sz_MO; i++) Res.MO[i] = -1e+08f;
                        break;
                    /*Верхний допуск - МАСКА*/
                    case 507:
                        // Both tolerance arrays are filled with -1e+08f so no entry can be taken
                        // for a real bound before it is calculated.
                        Res.sz_Dopusk_Up = Param.Size_Param;
                        Res.Dopusk_Up = new float[Param.Size_Param];
                        for (int i = 0; i < Res.sz_Dopusk_Up; i++) Res.Dopusk_Up[i] = -1e+08f;
                        break;
                    /*Нижний допуск - МАСКА*/
                    case 509:
                        Res.sz_Dopusk_Dn = Param.Size_Param;
                        Res.Dopusk_Dn = new float[Param.Size_Param];
                        for (int i = 0; i < Res.sz_Dopusk_Dn; i++) Res.Dopusk_Dn[i] = -1e+08f;
                        break;
                    // These attributes are listed so that they are known, but they need no storage
                    // in the result.
                    case 240:
                    case 508:
                        break;
                }
            }   
            // ResultParam is a struct, so the caller gets a copy whose arrays are shared
            // references and whose scalar fields are independent.
            return Res;
        }
		

		/**
		// установить результат  до его расчета.
		*/
		public static void DefaultResult(MeasParam Param, bool bObj) 
		{
            // Res is a copy of the stored struct; array writes reach the shared arrays directly,
            // but scalar fields such as Class_All only take effect through the write-back at the
            // end.
            ResultParam Res = Param.ResultValue.Res;
			// Returns Class_All to the same -99999999 that NewResult sets.
			Res.Class_All = -99999999;
			for(int i=0;i<Res.sz_X;i++) Res.Cnt[i] = 0;
			// bObj must match the flag given to NewResult: writing "" into a float[] Val, or a
			// float into an array of another type, makes SetValue throw.
			if (bObj)
			{
				// Object slots are emptied to "", not to the "[...]" that NewResult writes.
				for (int i = 0; i < Res.sz_Val; i++)Res.Val.SetValue("",i);
			}
			else
			{
				// Numeric slots return to -1e+08f, the fill NewResult uses.
				for (int i = 0; i < Res.sz_Val; i++) Res.Val.SetValue(-1e+08f, i);
			}
			 
			// Relies on the arrays NewResult built for the same List_Attr; an attribute added
			// later has its size still at 0, so its loop does nothing and no null array is
			// touched.
			foreach (DictionaryEntry de in Param.List_Attr)
			{
				MeasParam.Attr Att = (MeasParam.Attr)de.Value;

				switch (Att.idx)
				{
					// Unlike NewResult, this fills every Nrm item explicitly, so after a reset no
					// item keeps NORM's zero value.
					case 238:
						for (int i = 0; i < Res.sz_Norm; i++) Res.Nrm[i] = NORM.Is_Not_Allowed;
						Res.Nrm_All = NORM.Is_Not_Allowed;
						Res.Nrm_All_R = NORM.Is_Not_Allowed;
					break;
					// As in NewResult, Nrm_All_R is also reset when only attribute 239 is present.
					case 239:
						Res.Nrm_All_R = NORM.Is_Not_Allowed;
						break;
					case 222:
						Res.Class_All_R = -99999999;
						break; 
					// Each loop is bounded by the size stored at allocation, so a parameter whose
					// Size_Param changed since NewResult is still reset only up to the old length.
					case 242:
						for (int i = 0; i < Res.sz_SKO; i++)Res.SKO[i] = -1e+08f;
						break;
					case 241:
						for (int i = 0; i < Res.sz_MO; i++)Res.MO[i] = -1e+08f;
						break;
					case 507:
						for (int i = 0; i < Res.sz_Dopusk_Up; i++)Res.Dopusk_Up[i] = -1e+08f;
						break;
					case 509:
						for (int i = 0; i < Res.sz_Dopusk_Dn; i++)Res.Dopusk_Dn[i] = -1e+08f;
						break;
					// Norms 84 and 85 are not touched on reset, so the copied mask points stay
					// until UpdateMask or a new NewResult replaces them.
					case 240:
						break;
					case 508:
						break;
				}
			}

            // Without this write-back the reset of Class_All, Class_All_R, Nrm_All and Nrm_All_R
            // would be lost, since those fields live only in the local copy.
            Param.ResultValue.Res = Res;
		}

         /**
        * Обновить результат  с маской
        * Parameters:
   
        *    Param =  параметр  
     
        *    id_attr = Атрибут Н/В норма
        */
        public static void UpdateMask(MeasParam Param, int id_attr, int id_param)
        {
            // The result is taken from the shared Val table by id_param, while the mask comes from
            // Param, so the two must refer to the same parameter.
            ResultParam Res = ((CommonData.Result)Val[id_param]).Res;

            // Only 85 and 84 are handled; any other id_attr leaves Res unchanged, though it is
            // still written back.
            switch (id_attr)
            {
                /*Нижняя норма*/
                case 85:
                    // Unlike NewResult there is no type_param test here: a non-null Norm_L must be
                    // a TMASK, or the cast throws InvalidCastException.
                    if (Param.Norm_L == null) break;
                    Res.sz_Norm_L = ((TMASK)Param.Norm_L).szMask;
                    Res.Norm_L_X = new float[Res.sz_Norm_L];
                    Res.Norm_L = new float[Res.sz_Norm_L];
                    for (int i = 0; i < Res.sz_Norm_L; i++)
                    {
                        Res.Norm_L_X[i] = (float)((TMASK)Param.Norm_L).X[i];
                        Res.Norm_L[i] = (float)((TMASK)Param.Norm_L).Y[i];
                    }
                    break;
                 /*Верхняя норма*/
                case 84:
                    // A null Norm_H leaves the previous upper-norm points in place, since the
                    // break skips the copy.
                    if (Param.Norm_H == null) break;
                    Res.sz_Norm_H = ((TMASK)Param.Norm_H).szMask;
                    Res.Norm_H_X = new float[Res.sz_Norm_H];
                    Res.Norm_H = new float[Res.sz_Norm_H];
                    for (int i = 0; i < Res.sz_Norm_H; i++)
                    {
                        Res.Norm_H_X[i] = (float)((TMASK)Param.Norm_H).X[i];
                        Res.Norm_H[i] = (float)((TMASK)Param.Norm_H).Y[i];
                    }
                    break;
            }

            // The entry is read again and the updated Res is put into it and stored back in the
            // table, so the change persists whether Result is a class or a struct.
            CommonData.Result result = (CommonData.Result)Val[id_param];
            result.Res = Res;
            Val[id_param] = result;
        }

        /**********/
        /*****Системные PKEY***********/
        /**********/
        public const string Timer_s  ="Timer_s"; 
		
        /**********/
        /*****Тактико-технические показатели***********/
        /**********/
        public const string Freq_Hz = "Freq_Hz";
        /// <summary>
        /// Each constant's string value, not its identifier, is the key; because const values are
        /// compiled into the assemblies that use them, changing a value needs those assemblies
        /// rebuilt too.
        /// </summary>
        public const string SNR_dB = "SNR_dB";
		/// <summary>
		/// The value carries a "_25Hz" suffix that the identifier lacks, so text matching must use
		/// the value.
		/// </summary>
		public const string Spectr_dBm="Spectr_dBm_25Hz";
		public const string Signal_dBm="Signal_dBm";
		public const string Att_dB="Att_dB";
		public const string Shift_Hz="Shift_Hz";
		public const string Noise_dBm="Noise_dBm";
		public const string NoisePs_dBm="NoisePs_dBm";
        public const string SNRps_dB = "SNRps_dB";
		public const string K2_prc="K2_prc";
		public const string K3_prc="K3_prc";
		public const string K23_prc="K23_prc";
		/// <summary>
		/// The double underscores are part of the key and must be kept exactly when such a key is
		/// written elsewhere.
		/// </summary>
		public const string Jph__4__20_deg="Jph__4__20_deg";
		public const string Jph_20_300_deg="Jph_20_300_deg";
		public const string Jph__4_300_deg="Jph__4_300_deg";
		public const string Jam__4__20_prc="Jam__4__20_prc";
		public const string Jam_20_300_prc="Jam_20_300_prc";
		public const string Jam__4_300_prc="Jam__4_300_prc";
		public const string Osc_V="Osc_V";
		public const string M50Hz_min_Hz = "M50Hz_min_Hz";
		public const string M50Hz_min_dB="M50Hz_min_dB"; 
		public const string A2_dB="A2_dB";
        public const string A3_dB = "A3_dB";
        public const string A23_dB = "A23_dB";
        public const string Puls_dB="Puls_dB";
        public const string Puls_dBm = "Puls_dBm";
        public const string Puls_cnt = "Puls_cnt";
        public const string Puls_dif = "Puls_dif";
		public const string Puls_prc="Puls_prc";
        public const string Int_dB = "Int_dB";
		public const string Int_dBm="Int_dBm";
        public const string Int_3_cnt = "Int_3_cnt";
        public const string Int_3_30_cnt = "Int_3_30_cnt";
        public const string Int_30_300_cnt = "Int_30_300_cnt";
        public const string Int_300_cnt = "Int_300_cnt";
        public const string Int_300_60_cnt = "Int_300_60_cnt";
        public const string Int_60_cnt = "Int_60_cnt";
        public const string Int_3_60_cnt = "Int_3_60_cnt";
        public const string Int_3_prc = "Int_3_prc";
        public const string Int_dif = "Int_dif";
        public const string PhH_max_deg = "PhH_max_deg";
        public const string PhH_cnt = "PhH_cnt";
        public const string AmH_max_dB = "AmH_max_dB";
        public const string AmH_cnt = "AmH_cnt";
        public const string PulsInt_cnt = "PulsInt_cnt";
        public const string PulsInt_dif = "PulsInt_dif";
		public const string PulsInt_prc="PulsInt_prc";
        public const string PulsIntPhAm_cnt = "PulsIntPhAm_cnt";
        public const string Jph_deg_Hz = "Jph_deg_Hz";
        public const string Jam_prc_Hz = "Jam_prc_Hz";
        public const string M50Hz_dB_Hz = "M50Hz_dB_Hz";
		public const string AFR_dB_Hz="AFR_dB_Hz";
        public const string GrD_ms_Hz = "GrD_ms_Hz";
        public const string SNR_dB_Hz = "SNR_dB_Hz";
        /// <summary>
        /// Keys for "In" and "Out" are separate entries and each needs its own lookup.
        /// </summary>
        public const string Class_Cycle_Out = "Class_Cycle_Out";
		public const string Class_Cycle_In="Class_Cycle_In";
        public const string SpectrPs_dBm = "SpectrPs_dBm_25Hz";
        public const string RT_Spectr_V_25Hz = "RT_Spectr_V_25Hz";
        public const string TG_Spectr_V_25Hz = "TG_Spectr_V_25Hz";
        public const string RG_Spectr_V_25Hz = "RG_Spectr_V_25Hz";
        public const string RT_Osc_V="RT_Osc_V";
        public const string TG_Osc_V = "TG_Osc_V";
        public const string RG_Osc_V = "RG_Osc_V";
		public const string RT_V="RT_V";
        public const string TG_V = "TG_V";
        public const string RG_V = "RG_V";
        public const string Delay_s="Delay_s";
        public const string I_mA="I_mA";
        public const string RT_abs_V = "RT_abs_V";
        public const string TG_abs_V = "TG_abs_V";
        public const string RG_abs_V = "RG_abs_V";
        public const string abs_I_mA = "abs_I_mA";
		public const string OS_Delay_s="OS_Delay_s";
        public const string OS_Signal_dBm = "OS_Signal_dBm";
        public const string OS_Freq_Hz = "OS_Freq_Hz";
        public const string OS_SNR_dB = "OS_SNR_dB";
		public const string Busy_Delay_s="Busy_Delay_s";
        public const string Busy_Signal_dBm = "Busy_Signal_dBm";
        public const string Busy_Freq_Hz = "Busy_Freq_Hz";
        public const string Busy_Period_s = "Busy_Period_s";
		public const string SKPV_Delay_s="SKPV_Delay_s";
        public const string SKPV_Signal_dBm = "SKPV_Signal_dBm";
        public const string SKPV_Freq_Hz = "SKPV_Freq_Hz";
        public const string SKPV_Pulse1_s = "SKPV_Pulse1_s";
		public const string SKPV_Period_s="SKPV_Period_s";
		public const string BusyOver_Delay_s="BusyOver_Delay_s";
        public const string BusyOver_Signal_dBm = "BusyOver_Signal_dBm";
        public const string BusyOver_Freq_Hz = "BusyOver_Freq_Hz";
        public const string BusyOver_Period_s = "BusyOver_Period_s";
		public const string AO_Delay_s="AO_Delay_s";
        public const string AO_Signal_dBm = "AO_Signal_dBm";
        public const string AO_Freq_Hz = "AO_Freq_Hz";
        public const string AO_SNR_dB = "AO_SNR_dB";
        public const string AO_Pulse1_s = "AO_Pulse1_s";
        public const string ReservRate_dB = "ReservRate_dB";
		public const string Echo_dB="Echo_dB";
        public const string Echo_Rate_dB = "Echo_Rate_dB";
        public const string Echo_Att_dB = "Echo_Att_dB";
        public const string Echo_Delay_ms = "Echo_Delay_ms";
        /// <summary>
        /// Value equals identifier, as for most keys here, so a search for either finds every use.
        /// </summary>
        public const string PSTN = "PSTN";
		public const string Overload="Overload";
        public const string Signal_dBm_s = "Signal_dBm_s";
        public const string Freq_Hz_s = "Freq_Hz_s";
        public const string SNR_dB_s = "SNR_dB_s";
        public const string QSM = "QSM";
        /// <summary>
        /// The _cnt and _prc keys come in pairs with the same stem; each one is a separate key with
        /// its own entry.
        /// </summary>
        public const string Count_Calls_cnt="Count_Calls_cnt";
        public const string Count_AccessCalls_cnt="Count_AccessCalls_cnt";
        public const string Count_LossCalls_cnt = "Count_LossCalls_cnt";
        public const string Count_AccessCalls_prc = "Count_AccessCalls_prc";
        public const string Count_LossCalls_prc = "Count_LossCalls_prc";
        public const string Count_No_Answer_cnt="Count_No_Answer_cnt";
        public const string Count_Busy_Answer_cnt="Count_Busy_Answer_cnt";
        public const string Count_Busy_SKPV_cnt = "Count_Busy_SKPV_cnt";
        public const string Count_OverBusy_SKPV_cnt = "Count_OverBusy_SKPV_cnt";
        public const string Count_OverDuty_AO_cnt = "Count_OverDuty_AO_cnt";
        public const string Count_No_Busy_cnt="Count_No_Busy_cnt";
        public const string Count_No_Answer_prc="Count_No_Answer_prc";
        public const string Count_Busy_Answer_prc="Count_Busy_Answer_prc";
        public const string Count_Busy_SKPV_prc = "Count_Busy_SKPV_prc";
        public const string Count_OverBusy_SKPV_prc = "Count_OverBusy_SKPV_prc";
        public const string Count_OverDuty_AO_prc = "Count_OverDuty_AO_prc";
        public const string Count_No_Busy_prc="Count_No_Busy_prc";
        public const string Count_No_SKPV_No_AO_cnt = "Count_No_SKPV_No_AO_cnt";
        public const string Count_No_SKPV_No_AO_prc = "Count_No_SKPV_No_AO_prc";
        public const string Count_No_SKPV_is_AO_cnt = "Count_No_SKPV_is_AO_cnt";
        public const string Count_No_SKPV_is_AO_prc = "Count_No_SKPV_is_AO_prc";
        public const string Count_is_SKPV_No_AO_cnt = "Count_is_SKPV_No_AO_cnt";
        public const string Count_is_SKPV_No_AO_prc = "Count_is_SKPV_No_AO_prc";
        public const string Count_No_SKPV_No_TDA5G_cnt = "Count_No_SKPV_No_TDA5G_cnt";
        public const string Count_No_SKPV_No_TDA5G_prc = "Count_No_SKPV_No_TDA5G_prc";
        public const string Count_No_SKPV_is_TDA5G_cnt = "Count_No_SKPV_is_TDA5G_cnt";
        public const string Count_No_SKPV_is_TDA5G_prc = "Count_No_SKPV_is_TDA5G_prc";
        public const string Count_is_SKPV_No_TDA5G_cnt = "Count_is_SKPV_No_TDA5G_cnt";
        public const string Count_is_SKPV_No_TDA5G_prc = "Count_is_SKPV_No_TDA5G_prc";
        public const string Count_No_SKPV_No_TDA9_cnt = "Count_No_SKPV_No_TDA9_cnt";
        public const string Count_No_SKPV_No_TDA9_prc = "Count_No_SKPV_No_TDA9_prc";
        public const string Count_No_SKPV_is_TDA9_cnt = "Count_No_SKPV_is_TDA9_cnt";
        public const string Count_No_SKPV_is_TDA9_prc = "Count_No_SKPV_is_TDA9_prc";
        public const string Count_is_SKPV_No_TDA9_cnt = "Count_is_SKPV_No_TDA9_cnt";
        public const string Count_is_SKPV_No_TDA9_prc = "Count_is_SKPV_No_TDA9_prc";
        /// <summary>
        /// These two keys differ only in their text and must not be merged.
        /// </summary>
        public const string Result_Call = "Result_Call";
        public const string Results_Seans = "Results_Seans";
		/// <summary>
		/// Class_ keys are plain string keys like the others; nothing in this class links a Class_
		/// key to a measured key.
		/// </summary>
		public const string Class_SIN_Freq="Class_SIN_Freq";
        public const string Class_SIN_SNR = "Class_SIN_SNR";
		public const string Class_SIN_Signal="Class_SIN_Signal";
		public const string Class_SIN_Att="Class_SIN_Att";
		public const string Class_SIN_Shift="Class_SIN_Shift";
		public const string Class_SIN_Noise="Class_SIN_Noise";
		public const string Class_SIN_NoisePs="Class_SIN_NoisePs";
        public const string Class_SIN_SNRps = "Class_SIN_SNRps";
		public const string Class_SIN_K2="Class_SIN_K2";
		public const string Class_SIN_K3="Class_SIN_K3";
		public const string Class_SIN_K23="Class_SIN_K23";
        public const string Class_SIN_A2 = "Class_SIN_A2";
        public const string Class_SIN_A3 = "Class_SIN_A3";
        public const string Class_SIN_A23 = "Class_SIN_A23";
        public const string Class_SIN_Puls="Class_SIN_Puls";
        public const string Class_SIN_Int3 = "Class_SIN_Int3";
        public const string Class_SIN_PulsInt = "Class_SIN_PulsInt";
        public const string Class_SIN_M50Hz_minAtt = "Class_SIN_M50Hz_minAtt";
        /// <summary>
        /// The MTTS and O132 groups follow the same Class_ prefix pattern, with each group kept
        /// under a separate key.
        /// </summary>
        public const string Class_MTTS_AFC = "Class_MTTS_AFC";
		public const string Class_MTTS_GrD="Class_MTTS_GrD";
		public const string Class_MTTS_SNR="Class_MTTS_SNR";
		public const string Class_O132_Freq="Class_O132_Freq";
		public const string Class_O132_Signal="Class_O132_Signal";
		public const string Class_O132_Noise="Class_O132_Noise";
		public const string Class_O132_NoisePs="Class_O132_NoisePs";
        public const string Class_O132_SNR = "Class_O132_SNR";
		public const string Class_O132_SNRps="Class_O132_SNRps";
		public const string Class_Jph__4__20_deg="Class_Jph__4__20_deg";
		public const string Class_Jph_20_300_deg="Class_Jph_20_300_deg";
		public const string Class_Jph__4_300_deg="Class_Jph__4_300_deg";
		public const string Class_Jam__4__20_prc="Class_Jam__4__20_prc";
		public const string Class_Jam_20_300_prc="Class_Jam_20_300_prc";
		public const string Class_Jam__4_300_prc="Class_Jam__4_300_prc";
        public const string Class_O132_Att = "Class_O132_Att";
		public const string Class_O132_Shift="Class_O132_Shift";
		public const string Class_O132_K2="Class_O132_K2";
		public const string Class_O132_K3="Class_O132_K3";
		public const string Class_O132_K23="Class_O132_K23";
        public const string Class_O132_A2 = "Class_O132_A2";
        public const string Class_O132_A3 = "Class_O132_A3";
        public const string Class_O132_A23 = "Class_O132_A23";
        public const string Class_O132_M50Hz_minAtt = "Class_O132_M50Hz_minAtt";
        public const string Class_NOISE_Noise = "Class_NOISE_Noise";
        public const string Class_NOISE_NoisePs = "Class_NOISE_NoisePs";
		public const string Class_NOISE_Puls="Class_NOISE_Puls";
        public const string Class_NOISE_Spectr = "Class_NOISE_Spectr";
        public const string Class_NOISE_SpectrPs = "Class_NOISE_SpectrPs";
        /// <summary>
        /// The value ends in "_G" rather than "_dB"; the next key does the same with "_M".
        /// </summary>
        public const string Class_Echo_G_ReservAtt_dB = "Class_Echo_ReservAtt_G";
        public const string Class_Echo_M_ReservAtt_dB = "Class_Echo_ReservAtt_M";
		public const string Class_AO_SNR="Class_AO_SNR";
		public const string Class_AO_Att="Class_AO_Att";
		/// <summary>
		/// The value reads "Class_AS_Delay", not the identifier's text, so string lookups must use
		/// "Class_AS_Delay".
		/// </summary>
		public const string Class_OS_Delay="Class_AS_Delay";
		public const string Class_SKPV_Delay="Class_SKPV_Delay";
		public const string Class_AO_Delay="Class_AO_Delay";
		public const string Class_Busy_Delay="Class_Busy_Delay";
        /// <summary>
        /// The impedance keys share the "_Om_Hz" ending, except Ph_grd_Hz.
        /// </summary>
        public const string Z_Om_Hz = "Z_Om_Hz";
        public const string Ph_grd_Hz = "Ph_grd_Hz";
        public const string R_Om_Hz = "R_Om_Hz";
        public const string X_Om_Hz = "X_Om_Hz";
        public const string C_Om_Hz = "C_Om_Hz";
        public const string L_Om_Hz = "L_Om_Hz";
        /// <summary>
        /// The DTMF keys without a suffix are separate from the "_Npp" keys below; both sets exist
        /// side by side.
        /// </summary>
        public const string DTMF_Sym_prc = "DTMF_Sym_prc";
        public const string DTMF_MinLev_dBm = "DTMF_MinLev_dBm";
		public const string DTMF_MaxDeltaLev_dB="DTMF_MaxDeltaLev_dB";
		public const string DTMF_MaxDeltaFreq_prc="DTMF_MaxDeltaFreq_prc";
		public const string DTMF_MinTimeSend_ms="DTMF_MinTimeSend_ms";
        public const string DTMF_MinTimePause_ms = "DTMF_MinTimePause_ms";
        public const string Min_SNR_dB = "Min_SNR_dB";
        /// <summary>
        /// Every key in this group ends in "_Npp", which is part of the stored string.
        /// </summary>
        public const string DTMF_Sym_Npp = "DTMF_Sym_Npp";
        public const string DTMF_LevLF_dBm_Npp = "DTMF_LevLF_dBm_Npp";
        public const string DTMF_LevHF_dBm_Npp = "DTMF_LevHF_dBm_Npp";
        public const string DTMF_DeltaLevLVHF_dB_Npp = "DTMF_DeltaLevLVHF_dB_Npp";
        public const string DTMF_FreqLV_Hz_Npp = "DTMF_FreqLV_Hz_Npp";
        public const string DTMF_FreqHV_Hz_Npp = "DTMF_FreqHV_Hz_Npp";
        public const string DTMF_DeltaFreqLV_Hz_Npp = "DTMF_DeltaFreqLV_Hz_Npp";
        public const string DTMF_DeltaFreqHV_Hz_Npp = "DTMF_DeltaFreqHV_Hz_Npp";
        public const string DTMF_TimeSend_ms_Npp = "DTMF_TimeSend_ms_Npp";
        public const string DTMF_TimePause_ms_Npp = "DTMF_TimePause_ms_Npp";
        public const string DTMF_SNR_dB_Npp = "DTMF_SNR_dB_Npp";
		public const string Class_DTMF_Sym="Class_DTMF_Sym";
		public const string Class_DTMF_MinLev="Class_DTMF_MinLev";
		public const string Class_DTMF_MaxDeltaLev="Class_DTMF_MaxDeltaLev";
		public const string Class_DTMF_MaxDeltaFreq="Class_DTMF_MaxDeltaFreq";
		public const string Class_DTMF_MinTimeSend="Class_DTMF_MinTimeSend";
        public const string Class_DTMF_MinTimePause = "Class_DTMF_MinTimePause";
        public const string Class_Min_SNR = "Class_Min_SNR";       
        /// <summary>
        /// The "_dBm0" endings are part of each key and separate these keys from the SNR, K2, K3
        /// and A keys above.
        /// </summary>
        public const string SNR_dB_dBm0 = "SNR_dB_dBm0";
        public const string SNRps_dB_dBm0 = "SNRps_dB_dBm0";
        public const string AmplCh_dBm0_dBm0 = "AmplCh_dBm0_dBm0";
        public const string K2_prc_dBm0 = "K2_prc_dBm0";
        public const string K3_prc_dBm0 = "K3_prc_dBm0";
        public const string K23_prc_dBm0 = "K23_prc_dBm0";
        public const string State_Signal = "State_Signal";
        public const string A2_dB_dBm0 = "A2_dB_dBm0";
        public const string A3_dB_dBm0 = "A3_dB_dBm0";
        public const string A23_dB_dBm0 = "A23_dB_dBm0";
        /// <summary>
        /// The "_s" ending sets these keys apart from the ones without it, such as P862_Loss_cnt_s
        /// beside P862_Loss_cnt.
        /// </summary>
        public const string OscEt_V="OscEt_V";
        public const string P862_SignalEt_dBm_s="P862_SignalEt_dBm_s";
        public const string P862_Signal_dBm_s = "P862_Signal_dBm_s";
        public const string P862_Delayl_ms_s = "P862_Delayl_ms_s";
        public const string P862_Histogram = "P862_Histogram";
        /// <summary>
        /// The value reads "P862_DelayAm_ms", with its parts in the opposite order to the
        /// identifier.
        /// </summary>
        public const string P862_AmDelay_ms = "P862_DelayAm_ms";
        public const string P862_DelaySKO_ms = "P862_DelaySKO_ms";
        public const string LQ = "LQ";
        public const string MOS = "MOS";
        public const string P862_Loss_cnt_s="P862_Loss_cnt_s";
        public const string P862_Err_cnt_s = "P862_Err_cnt_s";
        public const string P862_Loss_cnt="P862_Loss_cnt";
        public const string P862_Err_cnt="P862_Err_cnt";
        /// <summary>
        /// The O131, O132 and O42 keys carrying "_dBm_dBm" are distinct from the shorter
        /// Class_O132_ keys defined earlier.
        /// </summary>
        public const string Class_O131AmplCh_dBm_dBm = "Class_O131AmplCh_dBm_dBm";
        public const string Class_O131SNR_dBm_dBm = "Class_O131SNR_dBm_dBm";
        public const string Class_O131_SNR = "Class_O131_SNR";
        public const string Class_O131_Noise = "Class_O131_Noise";
        public const string Class_O132AmplCh_dBm_dBm = "Class_O132AmplCh_dBm_dBm";
        public const string Class_O132SNR_dBm_dBm = "Class_O132SNR_dBm_dBm";
        public const string Class_O132SNRps_dBm_dBm = "Class_O132SNRps_dBm_dBm";
        public const string Class_MTTS_Shift = "Class_MTTS_Shift";
		public const string Class_O42AmplCh_dBm_dBm="Class_O42AmplCh_dBm_dBm";
        public const string Class_O42_K2_prc_dBm = "Class_O42_K2_prc_dBm";
        public const string Class_O42_K3_prc_dBm = "Class_O42_K3_prc_dBm";
        public const string Class_O42_K23_prc_dBm = "Class_O42_K23_prc_dBm";
        public const string Class_O42_A2_dB_dBm = "Class_O42_A2_dB_dBm";
        public const string Class_O42_A3_dB_dBm = "Class_O42_A3_dB_dBm";
        public const string Class_O42_A23_dB_dBm = "Class_O42_A23_dB_dBm"; 
		public const string Class_Asim_AFC="Class_Asim_AFC";
		public const string Class_Imped_Z="Class_Imped_Z";
		public const string Class_Imped_R="Class_Imped_R";
		public const string Class_Imped_X="Class_Imped_X";
		public const string Class_Imped_C="Class_Imped_C";
		public const string Class_Imped_L="Class_Imped_L";
		/// <summary>
		/// The P862 class keys match the identifiers exactly.
		/// </summary>
		public const string Class_P862_Delay="Class_P862_Delay";
		public const string Class_P862_DelaySKO="Class_P862_DelaySKO";
		public const string Class_P862_Att="Class_P862_Att";
        public const string Class_P862_AFC = "Class_P862_AFC";
        public const string Class_P862_LQ = "Class_P862_LQ";
			
        /// <summary>
        /// Continues the P862 class keys above, with the same naming.
        /// </summary>
        public const string Class_P862_MOS="Class_P862_MOS";
        public const string Class_P862_Loss = "Class_P862_Loss";
        public const string Class_P862_Err = "Class_P862_Err";


        /// <summary>
        /// From here the keys follow the NN_ and VHARD_ pattern for each of the named parts.
        /// </summary>
        public const string NN_analyzer = "NN_analyzer";
        public const string VHARD_analyzer = "VHARD_analyzer";
        public const string V_using_analyzer = "V_using_analyzer";
        public const string V_post_analyzer = "V_post_analyzer";
        public const string V_Soft_TDA9 = "V_Soft_TDA9";
        public const string Date_Soft_TDA9 = "Date_Soft_TDA9";
        public const string Calibrate_State = "Calibrate_State";
        public const string NN_module_TDA9 = "NN_module_TDA9";
        public const string VHARD_module_TDA9 = "VHARD_module_TDA9";
        public const string V_SOFT_FPGA = "V_SOFT_FPGA";
        public const string NN_module_defense = "NN_module_defense";
        public const string VHARD_module_defense = "VHARD_module_defense";
        public const string NN_LL = "NN_LL";
        public const string VHARD_LL = "VHARD_LL";
        public const string V_MCU_LL = "V_MCU_LL";
        public const string NN_PSTN = "NN_PSTN";
        public const string VHARD_PSTN = "VHARD_PSTN";
        public const string V_MCU_PSTN = "V_MCU_PSTN";
        public const string NN_C9 = "NN_C9";
        public const string VHARD_C9 = "VHARD_C9";
        public const string V_MCU_C9 = "V_MCU_C9";
        public const string NN_C9_010 = "NN_C9_010";
        public const string VHARD_C9_010 = "VHARD_C9_010";
        public const string NN_C9_070 = "NN_C9_070";
        public const string VHARD_C9_070 = "VHARD_C9_070";
        public const string NN_C9_030 = "NN_C9_030";
        public const string VHARD_C9_030 = "VHARD_C9_030";
        public const string NN_C9_090 = "NN_C9_090";
        public const string VHARD_C9_090 = "VHARD_C9_090";
        /// <summary>
        /// Kept apart from Calibrate_State above; each is a key of its own.
        /// </summary>
        public const string Calibrate_Date = "Calibrate_Date";
        /// <summary>
        /// The plus and minus keys are separate strings, one for each sign and number.
        /// </summary>
        public const string PlusVoltage = "PlusVoltage";
        public const string MinusVoltage = "MinusVoltage";
        public const string PlusAmper_1 = "PlusAmper_1";
        public const string MinusAmper_1 = "MinusAmper_1";
        public const string PlusAmper_2 = "PlusAmper_2";
        public const string MinusAmper_2 = "MinusAmper_2";


        /********/
        //Время установки соединения т.д.- 0001
        public const string Tm_OtklUzlaSvazi = "Tm_OtklUzlaSvazi";
        //Время установки соединения т.д.- 0002
        public const string Tm_UstanovConn = "Tm_UstanovConn";
        //Время выполнения соединения т.д.- 0003
        public const string Tm_VipolnenConn = "Tm_VipolnenConn";
        //Время разъединения т.д.- 0004
        public const string Tm_DisConnect = "Tm_DisConnect";
        /// <summary>
        /// Each Class_Tm_ key repeats the text of one of the four timing keys above with a Class_
        /// prefix.
        /// </summary>
        public const string Class_Tm_OtklUzlaSvazi = "Class_Tm_OtklUzlaSvazi";
        public const string Class_Tm_UstanovConn = "Class_Tm_UstanovConn";
        public const string Class_Tm_VipolnenConn = "Class_Tm_VipolnenConn";
        public const string Class_Tm_DisConnect = "Class_Tm_DisConnect";
        /********/

        public const string SPV_Spectr_V_Hz = "SPV_Spectr_V_Hz";
        /// <summary>
        /// RT_V_s is a separate key from RT_V defined earlier; the "_s" ending makes it distinct.
        /// </summary>
        public const string RT_V_s = "RT_V_s";
        public const string Ampl_U_V_s = "Ampl_U_V_s";
        public const string RT_CALL_V = "RT_CALL_V";
        public const string RT_LINE_V = "RT_LINE_V";
        public const string Ampl_U_V = "Ampl_U_V";
        /// <summary>
        /// The SPV keys end with the unit in their name, as most keys in this class do.
        /// </summary>
        public const string SPV_Pulse_s = "SPV_Pulse_s";
        public const string SPV_Period_s = "SPV_Period_s";
    }
}
