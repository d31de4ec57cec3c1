namespace TreeListControl_PDA
{
    /// <summary>
    /// Основное окно аппаратуры TDA2
    /// </summary>
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Создание файла с результатами измерений для окончательного цикла 
        /// </summary>
        /// <param name="Path">путь</param>
        /// <param name="ds">набор данных</param>
        /// <param name="SL_COMMON">начало файла для печати</param>
        /// <param name="NumCycle">номер текущего цикла</param>
        /// <param name="curID_Template">номер шаблона</param>
        /// <param name="NumCycleRepeat">число циклов для печати</param>
        public void CreateSUMM_Cycle(string Path, System.Data.DataSet ds, System.Collections.ArrayList SL_COMMON, int NumCycle,int  curID_Template,ref int NumCycleRepeat)
        {
            string pathFile = "SUMM_Cycle_" + NumCycle.ToString() + ".html";
            //------------------------------
            NumCycleRepeat=-1;
            int idResult=  -1;
            for (int i = 0; i < ds.Tables["Table_RES_CYCLE"].Rows.Count; i++)
            {
                if (NumCycle == System.Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["NUM_CYCLE"].ToString()) + 1)
                {
                    int n = System.Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["NUM_CYCLE_REPEAT"].ToString());
                    if (n > NumCycleRepeat)
                    {
                        NumCycleRepeat = n;
                        idResult = System.Convert.ToInt32(ds.Tables["Table_RES_CYCLE"].Rows[i]["ID_RESULT"].ToString());
                    }
                }
            }
            if (idResult == -1)
            {
                return;
            }

            System.Collections.ArrayList arrParamStat ;
            int[] arrAttr;
            string[] arrAttrName;
            GetResultCommonCycle(1, idResult, curID_Template, ref ds,out arrParamStat ,out arrAttr,out arrAttrName );
            //arrParamStat - результаты
            //arrAttr - признак заполнения (заполнен - больше 0)

            //формируем массив со строками для печати
            System.Collections.ArrayList StrParCycle = new System.Collections.ArrayList();

            
            if (arrAttr[0] > 0)
            {
                StrParCycle.Add("<tr><td>&nbsp</td></tr>");
                StrParCycle.Add("<tr><td><H5 align=left><NOBR>Результаты цикла вызовов</NOBR></H5></td></tr>");
                StrParCycle.Add("<tr><td>&nbsp</td></tr>");
                StrParCycle.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
                string rowPar = "<TR bgcolor=\"wheat\">";
                rowPar += "<th>Параметр</th>";
                for (int i = 0; i < 11; i++)
                {
                    if (arrAttr[i] > 0)
                    {
                        rowPar += "<th>" + arrAttrName[i] + "</th>";
                    }
                }
                rowPar += "</tr>";
                StrParCycle.Add(rowPar);//заголовок таблицы
            }

            for (int i = 0; i < arrParamStat.Count; i++)
            {
                Param_Stat2[] ps = (Param_Stat2[])arrParamStat[i];
                if (ps[0].Result == "&nbsp") continue;

                string rowPar = "<tr>";
                for (int j = 0; j < 11; j++)
                {
                    if (j == 0)
                    {
                        rowPar += "<td>" + ps[j].name + "</td><td><nobr>" + ps[j].Result + " " + ps[j].dimension + "</nobr></td>";
                    }
                    else if (arrAttr[j] > 0)
                    {
                        if ( j == 7 || j==10)  //отмечаем красным все не норма
                        {
                            if (ps[j].Result.ToLower() == CommonData.Setting.strNOnorma.ToLower())
                            {
                                rowPar += "<td bgcolor=\"lightpink\">" + ps[j].Result + "</td>";
                            }
                            else
                            {
                                rowPar += "<td>" + ps[j].Result + "</td>";
                            }
                        }
                        else
                        {
                            rowPar += "<td><nobr>" + ps[j].Result + " " + ps[j].dimension + "</nobr></td>";
                        }
                    }
                }
                rowPar += "</tr>";
                StrParCycle.Add(rowPar);
            }
            if (arrAttr[0] > 0)
            {
                StrParCycle.Add("</table></td></tr>");
            }
            
            //+++++++++++++++++++++ вызовы +++++++++++++++++++++++++++++
            GetResultCommonCycle(2, idResult, curID_Template, ref ds, out arrParamStat, out arrAttr, out arrAttrName); 
            System.Collections.ArrayList StrParCycleCall= new System.Collections.ArrayList();
          
            if (arrAttr[0] >0 )
            {
                StrParCycleCall.Add("<tr><td>&nbsp</td></tr><tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
                string rowPar = "<TR bgcolor=\"wheat\">";
                rowPar += "<th>Параметр</th>";
                for (int i = 0; i < 11; i++)
                {
                    if (arrAttr[i] > 0)
                    {
                        rowPar += "<th>" + arrAttrName[i] + "</th>";
                    }
                }
                rowPar += "</tr>";
                StrParCycleCall.Add(rowPar);//заголовок таблицы
            }
         
            for (int i = 0; i < arrParamStat.Count; i++)
            {
                Param_Stat2[] ps = (Param_Stat2[])arrParamStat[i];
                if (ps[0].Result == "&nbsp") continue;
           
                string rowPar = "<tr>";
                for (int j = 0; j < 11; j++)
                {
                    if (j == 0)
                    {
                        if (ps[j].Result != "[~~]")
                        {
                            rowPar += "<td>" + ps[j].name + "</td><td align=center><nobr>" + ps[j].Result + " " + ps[j].dimension + "</nobr></td>";
                        }
                        else
                        {
                            string n = ps[j].name;
                            n = n.Replace("/", "$");
                            n = n.Replace("\\", "$");
                            rowPar += "<td>" + ps[j].name + "</td><td align=center><A href=\".\\Call_Cycle_" + NumCycle.ToString() + "_" +
                                NumCycleRepeat.ToString() + "_" + n + ".html\">" + ps[j].Result + "</A></td>";
                        }
                    }
                    else if (arrAttr[j] > 0)
                    {
                        if ( j == 7 || j==idxWindow)
                        {
                            rowPar += "<td>" + ps[j].Result + "</td>";
                        }
                        else
                        {
                            if (ps[0].Result != "[~~]")
                            {
                                rowPar += "<td><nobr>" + ps[j].Result + "&nbsp " + ps[j].dimension + "</nobr></td>";
                            }
                            else
                            {
                                rowPar += "<td><nobr>" + ps[j].Result + "&nbsp </nobr></td>";
                            }
                        }
                    }
                }
                rowPar += "</tr>";
                StrParCycleCall.Add(rowPar);
            }
            if (arrAttr[0] > 0)
            {
                StrParCycleCall.Add("</table></td></tr>");
            }

            StrParCycleCall.Add("<tr><td>&nbsp</td></tr>");
            StrParCycleCall.Add("</table></BODY>");

            //открываем и запись в файл
            using (System.IO.StreamWriter res = new System.IO.StreamWriter(Path + "\\" + pathFile, false, System.Text.Encoding.Unicode))
            {
                //Формируем бегущую строку
                for (int i = 0; i < SL_COMMON.Count; i++)
                {
                    res.WriteLine(SL_COMMON[i].ToString());
                }
                //выводим результаты цикла
                for (int i = 0; i < StrParCycle.Count; i++)
                {
                    res.WriteLine(StrParCycle[i].ToString());
                }
                //выводим результаты вызовов
                for (int i = 0; i < StrParCycleCall.Count; i++)
                {
                    res.WriteLine(StrParCycleCall[i].ToString());
                }
            }
        }

        /// <summary>
        /// Запрос на чтениче результатов цикла вызовов 
        /// </summary>
        /// <param name="type_Stat">типа результата (0-цикл вызовов, 1 - цикл ФХП,2 - вызов)</param>
        /// <param name="id_last_Result">последний ID результата</param>
        /// <param name="curID_Template">текущий шаблон</param>
        /// <param name="ds">набор данных</param>
        /// <param name="arrParamStat">результаты вызовов</param>
        /// <param name="arrAttr">массив атрибутов</param>
        /// <param name="arrAttrName">массив имен атрибутов</param>
        public void GetResultCommonCycle(int type_Stat, int  id_last_Result, int curID_Template, ref  System.Data.DataSet ds, out System.Collections.ArrayList arrParamStat, out int [] arrAttr,out string [] arrAttrName)
        {
            string query = " SELECT Table_RESULT.ID_PARAM AS ID_PARAM "+
                " ,Table_RESULT.ID_ATTR AS ID_ATTR " +
                " ,Table_RESULT.VALUE  AS VALUE " +
                " ,Table_CYCLE_PARAM_SETT.NAME AS ATTR_NAME " +
                " ,Table_MEAS_PARAM.NAME AS NAME " +
                " ,Table_MEAS_PARAM.ID_PARAM AS ID_MEAS_PARAM " +
                " ,Table_MEAS_PARAM.LIST_RES_PARAMS  AS LIST_RES_PARAMS " +
                " ,Table_MEAS_PARAM.DIMENSION AS DIMENSION " +
                " ,Table_MEAS_PARAM.TYPE_PARAM AS TYPE_PARAM " +
                " ,Table_MEAS_PARAM.SIGNATURE AS SIGNATURE " +
                " ,Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L " +
                " ,Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H " +
                " ,Table_MEAS_PARAM.FORMAT_VAL AS FORMAT_VAL " +
                " FROM Table_RESULT "+
                " INNER JOIN Table_TEMPLATE_MEAS_PARAM ON Table_RESULT.ID_PARAM=Table_TEMPLATE_MEAS_PARAM.ID_PARAM "+
                " INNER JOIN Table_TASK_MEASPARAM ON Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+" + 10000 + ")"+
                " INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM "+
                " INNER JOIN Table_CYCLE_PARAM_SETT ON Table_RESULT.ID_ATTR=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM "+
                " WHERE Table_RESULT.ID_RESULT= "+ id_last_Result +" AND Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE= " + curID_Template + " AND Table_MEAS_PARAM.TYPE_STAT=" + type_Stat;

            string tbl_name = "Table_CYCLE_COMMON_RESULT" + type_Stat;
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, tbl_name);

        
            arrAttr = new int[11];
            arrAttrName = new string[11];
            for (int i = 0; i < 11; i ++)
            {
                arrAttr[i] = 0;
                arrAttrName[i] = "";
            }
           

            arrParamStat = new System.Collections.ArrayList();
            System.Collections.ArrayList lstIDParam = new System.Collections.ArrayList();//список ID_PARAM 
          
            for (int i = 0; i < ds.Tables[tbl_name].Rows.Count; i++)
            {
                System.Data.DataRow rowIN = ds.Tables[tbl_name].Rows[i];
                
                int id_meas_att = System.Convert.ToInt32(rowIN["ID_MEAS_PARAM"].ToString());
                int id_meas_param = System.Convert.ToInt32(rowIN["ID_PARAM"].ToString());
                int type_param = System.Convert.ToInt32(rowIN["TYPE_PARAM"].ToString());
                
                int id_param = System.Convert.ToInt32(rowIN["ID_ATTR"].ToString());
                string val = rowIN["VALUE"].ToString();
                string list_res_param = rowIN["LIST_RES_PARAMS"].ToString();
                
                string name = rowIN["NAME"].ToString();
                string dimension = rowIN["DIMENSION"].ToString();
                string norm_h = rowIN["NORM_H"].ToString();
                string norm_l = rowIN["NORM_L"].ToString();
                string attr_name = rowIN["ATTR_NAME"].ToString();
                string mask_int = "";
                string format_val = rowIN["FORMAT_VAL"].ToString();
                string signature = rowIN["SIGNATURE"].ToString();
                
                int iNrmH = -1;

                if (id_param == 86)
                {
                    iNrmH = list_res_param.IndexOf(((int)CommonData.Param.NORM_H).ToString());
                    if (iNrmH == -1)
                        iNrmH = list_res_param.IndexOf(((int)CommonData.Param.NORM_L).ToString());
                }
                else
                    iNrmH = list_res_param.IndexOf(id_param.ToString());

                if (iNrmH > -1)
                {
                    string substr_res_param = list_res_param.Substring(iNrmH);

                    int pos = substr_res_param.IndexOf(";");
                    substr_res_param = substr_res_param.Substring(0, pos);
                    
                    int nFirstN = substr_res_param.IndexOf("[");
                    pos = substr_res_param.IndexOf("]");

                    if (nFirstN > 0)
                    {
                        substr_res_param = substr_res_param.Substring(nFirstN + 1, pos - nFirstN - 1);
                    }
                    else
                    {
                        substr_res_param = "";
                    }
                    mask_int = substr_res_param;
                }

                if (type_Stat != (int)CommonData.TypeStat.fhp || (id_meas_att != 2301 && id_meas_att != 2300))
                {

                    if (type_Stat == (int)CommonData.TypeStat.Cycle && 
                        (signature == CommonData.TP_PARAM.State_Signal.ToString() ||
                         signature == CommonData.TP_PARAM.Overload.ToString() ||
                         signature == CommonData.TP_PARAM.Echo_dB.ToString() ||
                         signature == CommonData.TP_PARAM.OscEt_V.ToString() ||
                         signature == CommonData.TP_PARAM.Osc_V.ToString() ))
                        continue;

                    //++++++++++++++++++++++++++++++++++++++++++++++++++++++
                    int idxPar = lstIDParam.IndexOf(id_meas_param);
                    Param_Stat2[] ps;
                    if (idxPar > -1)
                    {
                        ps = (Param_Stat2[])arrParamStat[idxPar];
                    }
                    else
                    {
                        ps = new Param_Stat2[11];
                        for (int j = 0; j < 11; j++)
                        {
                            ps[j].dimension = "&nbsp";
                            ps[j].name = "&nbsp";
                            ps[j].Result = "&nbsp";

                        }
                        lstIDParam.Add(id_meas_param);
                        arrParamStat.Add(ps);
                    }
                    int i_id = 0;

                    switch (id_param)
                    {
                        case (int)CommonData.Param.VALUE://значение
                            {
                                i_id = 0;//значение
                                arrAttrName[i_id] = "Значение";
                                ps[i_id].name = name;
                                ps[i_id].dimension = dimension;
                                
                                if (type_param == (int)CommonData.TypeFieldParam.Edit)
                                {
                                    if (val.IndexOf(".") > -1 || val.IndexOf(",") > -1)
                                    {
                                        if (System.Convert.ToSingle(val, CommonData.Setting.cultureRus) <= -99999999)
                                        {
                                            val = "&nbsp";
                                        }
                                        else
                                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                    }
                                    else
                                    {
                                        if (System.Convert.ToInt32(val, CommonData.Setting.cultureRus) <= -99999999)
                                        {
                                            val = "&nbsp";
                                        }
                                        else
                                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                    }
                                    if (signature == CommonData.TP_PARAM.Timer_s.ToString() && val != "&nbsp")
                                    {
                                      val =  NewPocketControls.ConvertTime.ConvertValue(format_val, System.Convert.ToInt64(val));
                                    }
                                }
                                else if (type_param == (int)CommonData.TypeFieldParam.GlobalValue)
                                {
                                    arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                }  
                                else
                                {
                                    val = "[~~]";
                                    arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                }
                                ps[i_id].Result = val;


                                //Норма сверху
                                if (list_res_param.IndexOf(((int)CommonData.Param.NORM_H).ToString()) > -1)
                                {
                                    i_id = 5;//значениe

                                    ps[i_id].name = "Норма сверху";
                                    arrAttrName[i_id] = ps[i_id].name; 

                                    if (type_Stat == (int)CommonData.TypeStat.fhp)
                                    {
                                        ps[i_id].dimension = dimension;//единицы измерения в ФХП
                                    }
                                    else
                                    {
                                        ps[i_id].dimension = mask_int;//единицы измерения в вызовах
                                    }
                                    ps[i_id].Result = norm_h;
                                
                                   switch (type_param)
                                            {
                                                case (int)CommonData.TypeFieldParam.Edit:
                                                    break;

                                                case (int)CommonData.TypeFieldParam.GlobalValue:
                                                    break;

                                                default:

                                                    ps[i_id].dimension = "&nbsp";
                                                    System.Collections.ArrayList arrValueMask = new System.Collections.ArrayList();
                                                    CommonData.Setting.GetArrValFromStr(ps[i_id].Result , arrValueMask);
                                                    ps[i_id].Result = "";
                                                    for (int ii = 0; ii < arrValueMask.Count; ii++)
                                                    {
                                                        System.Data.DataRow rowMask = GetDefVal(ds, "Table_MASK",  System.Convert.ToInt32(arrValueMask[ii].ToString()));
                                                        if (ps[i_id].Result.Length > 0)
                                                        {
                                                            ps[i_id].Result += "; ";
                                                        }
                                                        ps[i_id].Result += rowMask["NAME"].ToString();
                                                    }
                                                   break;
                                            }
                                   

                                        arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                     
                                }
                                
                                //Норма снизу
                                if (list_res_param.IndexOf(((int)CommonData.Param.NORM_L).ToString()) > -1)
                                {
                                    i_id = 3;//значениe

                                    ps[i_id].name = "Норма снизу";
                                    arrAttrName[i_id] = ps[i_id].name; 

                                    if (type_Stat == (int)CommonData.TypeStat.fhp)
                                    {
                                        ps[i_id].dimension = dimension;//единицы измерения в ФХП
                                    }
                                    else
                                    {
                                        ps[i_id].dimension = mask_int;//единицы измерения в вызовах
                                    }
                                    ps[i_id].Result = norm_l;
                                    
                                    

                                   switch (type_param)
                                            {
                                                case (int)CommonData.TypeFieldParam.Edit:
                                                    break;

                                                case (int)CommonData.TypeFieldParam.GlobalValue:
                                                    break;

                                                default:

                                                    ps[i_id].dimension = "&nbsp";
                                                    System.Collections.ArrayList arrValueMask = new System.Collections.ArrayList();
                                                    CommonData.Setting.GetArrValFromStr(ps[i_id].Result , arrValueMask);
                                                    ps[i_id].Result = "";
                                                    for (int ii = 0; ii < arrValueMask.Count; ii++)
                                                    {
                                                        System.Data.DataRow rowMask = GetDefVal(ds, "Table_MASK",  System.Convert.ToInt32(arrValueMask[ii].ToString()));
                                                        if (ps[i_id].Result.Length > 0)
                                                        {
                                                            ps[i_id].Result += "; ";
                                                        }
                                                        ps[i_id].Result += rowMask["NAME"].ToString();
                                                    }
                                                   break;
                                            }

                                        arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                }
                                break;
                            }

                        //тип модуляции излучения
                        case (int)CommonData.Param.EmM:
                            i_id = 8;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;
                            ps[i_id].Result = val;
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;
                            if (type_param != (int)CommonData.TypeFieldParam.Edit && type_param != (int)CommonData.TypeFieldParam.GlobalValue)
                            {
                                ps[i_id].Result = "[~~]";
                                ps[i_id].dimension = "";
                            }
                            break;

                        //ID Me излучения
                        case (int)CommonData.Param.IDEm:
                            i_id = 9;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;
                            if (type_param == (int)CommonData.TypeFieldParam.Edit)
                            {
                                if (val.IndexOf(".") > -1 || val.IndexOf(",") > -1)
                                {
                                    if (System.Convert.ToSingle(val, CommonData.Setting.cultureRus) <= -99999999)
                                    {
                                        val = "&nbsp";
                                    }
                                    else
                                        arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                }
                                else
                                {
                                    if (System.Convert.ToInt32(val, CommonData.Setting.cultureRus) <= -99999999)
                                    {
                                        val = "&nbsp";
                                    }
                                    else
                                        arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                                }
                            }
                            else
                                arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения

                            ps[i_id].Result = val;
                            arrAttrName[i_id] = ps[i_id].name;
                            if (type_param != (int)CommonData.TypeFieldParam.Edit && type_param != (int)CommonData.TypeFieldParam.GlobalValue)
                            {
                                ps[i_id].Result = "[~~]";
                                ps[i_id].dimension = "";
                            }
                            break;

                        case (int)CommonData.Param.VALUE_Min:
                            i_id = 1;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;
                            ps[i_id].Result = val;
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;
                            if (type_param != (int)CommonData.TypeFieldParam.Edit && type_param != (int)CommonData.TypeFieldParam.GlobalValue)
                            {
                                ps[i_id].Result = "[~~]";
                                ps[i_id].dimension = "";
                            }
                            break;

                        case (int)CommonData.Param.VALUE_Max:
                            i_id = 2;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;
                            ps[i_id].Result = val;
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;
                            if (type_param != (int)CommonData.TypeFieldParam.Edit && type_param != (int)CommonData.TypeFieldParam.GlobalValue)
                            {
                                ps[i_id].Result = "[~~]";
                                ps[i_id].dimension = "";
                            }
                            break;
                       
                        //стат атрибут
                        case (int)CommonData.Param.stat:
                            i_id = 7;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int; 
                            
                            if (val == "2")
                                val = CommonData.Setting.strNOnorma;//"Не норма";
                            else if (val == "1")
                                val = CommonData.Setting.strnorma;//"норма";
                            else 
                                val = CommonData.Setting.strNoMeters; //нет измерений
                            
                            ps[i_id].Result = val;
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;

                            break;

                        case (int)CommonData.Param.stat_description:
                            i_id = idxWindow;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;
                          
                            
                            
                            if (val == "2")
                                val = CommonData.Setting.strNOnorma;//"Не норма";
                            else if (val == "1")
                                val = CommonData.Setting.strnorma;//"норма";
                            else 
                                val = CommonData.Setting.strNoMeters; //нет измерений
                            
                            ps[i_id].Result = val;
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;
                            
                            break;

                        case (int)CommonData.Param.IdParam:
                            i_id = 4;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;

                            ps[i_id].Result = val;//
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;

                            if (type_param != (int)CommonData.TypeFieldParam.Edit && type_param != (int)CommonData.TypeFieldParam.GlobalValue)
                            {
                                ps[i_id].Result = "[~~]";
                                ps[i_id].dimension = "";
                            }
                            break;

                        //Измеренное значение
                        case (int)CommonData.Param.VALUE_Meas:
                            i_id = 6;//значение
                            ps[i_id].name = attr_name;
                            ps[i_id].dimension = mask_int;

                            ps[i_id].Result = val;//
                            arrAttr[i_id] = arrAttr[i_id] + 1; //признак заполнения
                            arrAttrName[i_id] = ps[i_id].name;
                            
                            if (type_param != (int)CommonData.TypeFieldParam.Edit && type_param != (int)CommonData.TypeFieldParam.GlobalValue)
                            {
                                ps[i_id].Result = "[~~]";
                                ps[i_id].dimension = "";
                            }
                                
                            break;

                    }//switch id param
                }
            }
        }

        /// <summary>
        /// Создание файла с настройками шаблона для окончательного цикла 
        /// </summary>
        /// <param name="Path">путь</param>
        /// <param name="ds">набор данных</param>
        /// <param name="SL_COMMON">начало файла для печати</param>
        /// <param name="NumCycle">номер текущего цикла</param>
        /// <param name="curID_Template">номер шаблона</param>
        /// <param name="idxTask">номер задания</param>
        public void CreateSETT_Cycle(string Path, System.Data.DataSet ds, System.Collections.ArrayList SL_COMMON, int NumCycle, int curID_Template, int idxTask)
        {
            string pathFile = "Sett_Cycle_" + NumCycle.ToString() + ".html";
            System.Collections.ArrayList SL_Sett = new System.Collections.ArrayList();
     
            //запрос на настройки
            GetSettCommonCycle(curID_Template, idxTask, ref ds, SL_Sett);

            //открываем и запись в файл
            using (System.IO.StreamWriter res = new System.IO.StreamWriter(Path + "\\" + pathFile, false, System.Text.Encoding.Unicode))
            {
                //Формируем бегущую строку
                for (int i = 0; i < SL_COMMON.Count; i++)
                {
                    res.WriteLine(SL_COMMON[i].ToString());
                }

                //выводим настройки
                for (int i = 0; i < SL_Sett.Count; i++)
                {
                    res.WriteLine(SL_Sett[i].ToString());
                }
            }
        }

        /// <summary>
        /// Запрос на чтение настроек шаблона
        /// </summary>
        /// <param name="curID_Template">номер шаблона</param>
        /// <param name="idxTask">номер задания</param>
        /// <param name="ds">набор данных</param>
        /// <param name="SL_Sett">список для записи настроек</param>
        public void  GetSettCommonCycle(int curID_Template, int idxTask, ref System.Data.DataSet ds, System.Collections.ArrayList SL_Sett)
        { 
            string query = " SELECT  Table_TEMPLATE_CYCLE_PARAM.ID_PARENT AS ID_PARENT "+
                " , Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM AS ID_CYCLE_PARAM "+
                " , S1.NAME AS PARENT_NAME "+
                " , S2.NAME AS CYCLE_PARAM_NAME "+
                " , S2.STR_DELIMITER AS STR_DELIMITER "+
                " , S2.FORMAT_VAL AS FORMAT_VAL "+
                " , Table_TEMPLATE_CYCLE_PARAM.VALUE AS VALUE "+
                " , Table_SECTION_CYCLE_SETT.ID_SORT "+
                " FROM Table_TEMPLATE_CYCLE_PARAM "+
                ",Table_CYCLE_PARAM_SETT AS S1 "+
                ",Table_CYCLE_PARAM_SETT AS S2 "+
                ",Table_SECTION_CYCLE_SETT "+
                " WHERE Table_TEMPLATE_CYCLE_PARAM.ID_TEMPLATE= " + curID_Template.ToString() +
                " AND Table_TEMPLATE_CYCLE_PARAM.ID_PARENT=S1.ID_CYCLE_PARAM "+
                " AND Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM=S2.ID_CYCLE_PARAM "+
                " AND Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM=S1.ID_CYCLE_PARAM "+
                " AND Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM=S2.ID_CYCLE_PARAM "+
                " AND (Table_SECTION_CYCLE_SETT.ID_TASK=0 OR Table_SECTION_CYCLE_SETT.ID_TASK=" + idxTask.ToString() +
                ")  AND Table_TEMPLATE_CYCLE_PARAM.VALUE<>'' "+
                " AND Table_TEMPLATE_CYCLE_PARAM.VALUE<>'Установить' AND S2.ID_CYCLE_PARAM<>3 " +
                " AND S2.ID_CYCLE_PARAM<>16 AND S2.ID_CYCLE_PARAM<>17 AND S2.ID_CYCLE_PARAM<>504";

            string tbl_name = "Table_CYCLE_COMMON_SETT" ;
            SQLiteEngine.StatementParser.ReturnResults(query, ref ds, tbl_name);
                  
            SL_Sett.Add("<tr><td>&nbsp</td></tr>");
            SL_Sett.Add("<tr><td><H5>Настройки шаблона</H5></td></tr>");
            SL_Sett.Add("<tr><td>&nbsp</td></tr>");
            SL_Sett.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");

            string oldParent = "";
            string varSett = "";
            for (int i = 0; i < ds.Tables[tbl_name].Rows.Count; i++)
            {

                System.Data.DataRow row = ds.Tables[tbl_name].Rows[i];

                string parent_name = row["PARENT_NAME"].ToString();
                string param_name = row["CYCLE_PARAM_NAME"].ToString();
                string delim = row["STR_DELIMITER"].ToString();
                string format= row["FORMAT_VAL"].ToString();
                int id_parent = System.Convert.ToInt32(row["ID_PARENT"].ToString());
                int id_param = System.Convert.ToInt32(row["ID_CYCLE_PARAM"].ToString());
                string val = row["VALUE"].ToString();
                string par_value =  "<td>" + val + "</td>";
                if (delim != "=") par_value = "<td>" +  delim + val + "</td>";
                if (id_param == (int)EnumAttrSrvCycl.idxHandWork)
                    par_value =  "<td>" + NewPocketControls.ConvertTime.ConvertValue(format, System.Convert.ToInt64(val)) + "</td>";
                if (id_parent == (int)EnumGroup.Supress)
                {
                    oldParent = parent_name;
                    if (val == "0")
                        par_value = "<td bgcolor=\"gray\">Откл</td>";
                    else
                        par_value = "<td>Вкл</td>";
                }
                if (id_param == (int)EnumAttrSrvCycl.idxTypeATSXx || id_param == (int)EnumAttrSrvCycl.idxATSTypeEM)
                {
                    System.Data.DataRow rowATS = GetDefVal(ds, "TABLE_ATS_TYPE", System.Convert.ToInt32(val));
                    if (rowATS != null)
                    {par_value = "<td>" + rowATS["NAME"].ToString() + "</td>";}
                }
                if (id_param ==(int)EnumAttrSrvCycl.idxTypeDSXx)
                {
                    System.Data.DataRow rowDirZone = GetDefVal(ds, "TABLE_DIRECTION_ZONE", System.Convert.ToInt32(val));
                    if (rowDirZone != null)
                    {par_value = "<td>" + rowDirZone["NAME"].ToString() + "</td>";}
                }
                if (id_param == (int)EnumAttrSrvCycl.idxTypeDir)
                {
                    System.Data.DataRow rowDirect= GetDefVal(ds, "TABLE_DIRECT", System.Convert.ToInt32(val));
                    if (rowDirect != null)
                    { par_value = "<td>" + rowDirect["DIRECT_NAME"].ToString() + "</td>"; }
                }

                if (id_param == (int)EnumAttrSrvCycl.SpyPC||id_param == (int)EnumAttrSrvCycl.POZ)
                {
                    if (val == "0")
                    par_value = "<td>Откл</td>";
                    else
                        par_value = "<td>Вкл</td>";
                }
                if (id_param == (int)EnumAttrSrvCycl.CellBookworm)
                {
                    if (val == "0")
                        par_value = "<td>в 1-ом вызове</td>";
                    else par_value = "<td>во всех вызовах</td>";
                }
                
                if (id_param == (int)EnumAttrSrvCycl.idxRepeat)
                {
                    System.Data.DataRow rowRepeat= GetDefVal(ds, "TABLE_MAX_LEV", System.Convert.ToInt32(val));
                    if (rowRepeat != null)
                    { par_value = "<td>" + rowRepeat["NAME"].ToString() + "</td>"; }
                }

                //формирование строк
                if (oldParent != parent_name)
                {
                    oldParent = parent_name;
                    varSett = "<tr bgcolor=\"wheat\"><td COLSPAN=2 align=center>" + oldParent + "</td></tr>";
                    SL_Sett.Add(varSett);
                }
                varSett = "<tr><td width=\"30%\">" + param_name + "</td>" + par_value + "</tr>";
                SL_Sett.Add(varSett);
            }
            SL_Sett.Add("</table></td></tr>");
            SL_Sett.Add("<tr><td>&nbsp</td></tr>");
            SL_Sett.Add("</table></BODY>");
        }
        
        /// <summary>
        /// Создание файла с вызовами для окончательного цикла 
        /// </summary>
        /// <param name="Path">путь</param>
        /// <param name="ds">набор данных</param>
        /// <param name="SL_COMMON">начало файла для печати</param>
        /// <param name="NumCycle">номер текущего цикла</param>
        public void CreateCalls_Cycle(string Path, System.Data.DataSet ds, System.Collections.ArrayList SL_COMMON, int NumCycle)
        {
            string pathFile = "Calls_Cycle_" + NumCycle.ToString() + ".html";
            System.Collections.ArrayList SL_Sett = new System.Collections.ArrayList();

            //запрос на вызовы
            GetCallsCommonCycle(NumCycle, ds,  SL_Sett);

            //открываем и запись в файл
            using (System.IO.StreamWriter res = new System.IO.StreamWriter(Path + "\\" + pathFile, false, System.Text.Encoding.Unicode))
            {
                //Формируем бегущую строку
                for (int i = 0; i < SL_COMMON.Count; i++)
                {
                    res.WriteLine(SL_COMMON[i].ToString());
                }

                //выводим вызовы
                for (int i = 0; i < SL_Sett.Count; i++)
                {
                    res.WriteLine(SL_Sett[i].ToString());
                }
            }
        }
    }//class Form1
    
}//namespace
