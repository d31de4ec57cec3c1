/*
 * Builds HTML report pages for a call cycle and the JPG charts those pages show.
 * GetCallsCommonCycle appends a table of one cycle's calls to a caller-supplied list, each row
 * linking to a page named Call_Cycle_{cycle}_{repeat}.html. CreateResultCall writes that page, and
 * its graph cells link to pages named Call_Cycle_{cycle}_{repeat}_{parameter}.html. CreateGraphic
 * loads vector results into the shared DataSet, draws images through CreateGraphJPG and writes
 * those parameter pages through CreateTable_State0 or CreateTable_State2. Every page written here
 * is the SL_COMMON lines followed by the page's own lines, and all file names turn "/" and "\"
 * into "$" the same way, so links and files match.
 */
using System;

using System.IO;
using System.Collections;
using System.Data;
using System.Drawing;

using System.Windows.Forms;

using SQLiteEngine;
using FT_Device;
using DataStruct;
using Player;

using FastChart;
using CommonData;
using NewPocketControls;

using Service;

namespace TreeListControl_PDA
{
    public partial class Form1 : Form
    {
        // Сформировать результаты вызова 
        public void GetCallsCommonCycle(int NumCycle,DataSet ds, ArrayList SL_Calls){
            // Each entry is a one-cell row of an outer table the caller has already opened; the
            // method itself closes that table and the body at the end.
            SL_Calls.Add("<tr><td>&nbsp</td></tr>");
            SL_Calls.Add("<tr><td><H5>Результаты  вызовов</H5></td></tr>");
            SL_Calls.Add("<tr><td>&nbsp</td></tr>");
            // Печать результатов методом
            SL_Calls.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
            string TblName="Table_RES_CYCLE";
            string str_head="";
            str_head ="<tr><th width=\"10%\">№</th><th>Дата начала</th><th>Дата окончания</th><th>Результат  вызова</th></tr>";
            SL_Calls.Add(str_head);
            // Table_RES_CYCLE must already be in ds; NUM_CYCLE is compared after adding 1, so a
            // row with NUM_CYCLE 2 is listed when NumCycle is 3.
            for(int i=0;i<ds.Tables[TblName].Rows.Count;i++){
                DataRow Row=ds.Tables[TblName].Rows[i];
                int NumCycle_Cur=Convert.ToInt32(Row["NUM_CYCLE"].ToString())+1;
                if(NumCycle==NumCycle_Cur){
                    string str_result=Row["STR_RESULT"].ToString();
                    // A result containing "нет", "занято" or "перегрузка" in any letter case is
                    // shaded light pink. An empty result gets the link text "см.результат №" plus
                    // the repeat number so the cell can still be clicked. All three branches link
                    // to the file name that CreateResultCall writes for this cycle and repeat.
                    if(str_result.ToLower().IndexOf("нет")>-1 || str_result.ToLower().IndexOf("занято")>-1 || str_result.ToLower().IndexOf("перегрузка")>-1){
                        str_result="<td bgcolor=\"lightpink\"><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+Row["NUM_CYCLE_REPEAT"].ToString()+".html\">"+str_result+"</A></td>";
                    }else if(str_result==""){
                        str_result="<td><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+Row["NUM_CYCLE_REPEAT"].ToString()+".html\">см.результат №"+Row["NUM_CYCLE_REPEAT"].ToString()+"</A></td>";
                    }else{
                        str_result="<td><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+Row["NUM_CYCLE_REPEAT"].ToString()+".html\">"+str_result+"</A></td>";
                    }
                    // Cells follow the header order: repeat number, start time, end time, then the
                    // result cell built above.
                    str_head="<tr><td align=center width=\"10%\">"+Row["NUM_CYCLE_REPEAT"].ToString()+"</td><td>";
                    str_head=str_head+Row["DATETIME_START"].ToString()+"</td><td>";
                    str_head=str_head+Row["DATETIME_END"].ToString()+"</td>";
                    str_head=str_head+str_result+"</tr>";
                    SL_Calls.Add(str_head);
                }
            }
            SL_Calls.Add("</table></td></tr>");
            SL_Calls.Add("<tr><td>&nbsp</td></tr>");
            
            // This closes the outer table and the body, so nothing should be added to the list for
            // this page after the call.
            SL_Calls.Add("</table></BODY>");
        }

        // Сформировать результаты вызова 
        public void CreateResultCall(string Path,DataSet ds ,ArrayList SL_COMMON, int NumCycle,int curID_Template, int NumRepeatCycle, int id_last_Result, int AllNumRepeatCycle){
            // Must equal the link target built in GetCallsCommonCycle for the same cycle and
            // repeat.
            string FileCallName="Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+".html";
            // With id_last_Result equal to -1, no query runs and no page is written for this call.
            if(id_last_Result==-1){ return;}
            ArrayList QQ;
            int[] Query_TYPE_STAT;
            string[] Query_NAME_STAT;
            // The two out arrays are read at indices 0 to 10 below, and each QQ entry is cast to
            // Param_Stat2[] and read at the same indices.
            GetResultCommonCycle(0,id_last_Result, curID_Template,ref ds,out QQ, out Query_TYPE_STAT, out Query_NAME_STAT);
            // Результаты цикла вызова
            ArrayList SL_CallCycle=new ArrayList();
            // Результаты конкретного вызова
            if(Query_TYPE_STAT[0]>0){
                SL_CallCycle.Add("<tr><td>&nbsp</td></tr>");
                SL_CallCycle.Add("<tr><td><H5 align=left><NOBR>Вызов номер "+NumRepeatCycle.ToString()+" из "+AllNumRepeatCycle.ToString()+"</NOBR></H5></td></tr>");
                SL_CallCycle.Add("<tr><td>&nbsp</td></tr>");
                SL_CallCycle.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
                string str_head="<TR bgcolor=\"wheat\">";
                str_head+="<th>Параметр</th>";
                // The header is "Параметр" plus one title per flagged column. Data rows write two
                // cells for index 0 (name and value) and one per flagged index 1 to 10, so the
                // cell count lines up with the header.
                for(int i=0;i<11;i++){
                    if(Query_TYPE_STAT[i]>0){
                        str_head+="<th>"+Query_NAME_STAT[i]+"</th>";
                    }
                }
                str_head+="</tr>";
                SL_CallCycle.Add(str_head);
            }
            for(int j=0;j<QQ.Count;j++){
                // Rows are written in the order GetResultCommonCycle put them in QQ.
                Param_Stat2[] M=(Param_Stat2[])QQ[j];
                // A row whose first result is "&nbsp" is left out entirely.
                if(M[0].Result!="&nbsp"){
                    // Печатаем результаты по параментрам
                    string str_res="<tr>";
                    for(int idx=0;idx<11;idx++){
                        if(idx==0){
                            // A value of "[~~]" at index 0 turns the value cell into a link to the
                            // parameter page from CreateGraphic. The name is run through the same
                            // "$" replacement used there so the link points at that file.
                            if(M[idx].Result!="[~~]"){
                                str_res=str_res+"<td>"+M[idx].name+"</td><td><nobr>"+M[idx].Result+" "+M[idx].dimension+"</nobr></td>";
                            }else{
                                // Создаем имя файла с графиком. В имени не должно быть '/'.
                                string Call_Graph=M[idx].name;
                                Call_Graph=Call_Graph.Replace("/","$");
                                Call_Graph=Call_Graph.Replace("\\","$");
                                str_res=str_res+"<td>"+M[idx].name+"</td><td><A href=\".\\Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+Call_Graph+".html\">"+M[idx].Result+"</A></td>";
                            }
                        }else{
                            // Columns 1 to 10 appear only when flagged. A result of "&nbsp" still
                            // writes an empty cell, which keeps later cells under the right
                            // headers.
                            if(Query_TYPE_STAT[idx]>0 ){
                                if(M[idx].Result=="&nbsp"){
                                    str_res=str_res+"<td>&nbsp</td>";
                                }else{
                                    // Columns 7 and 10 are compared with Setting.strNOnorma,
                                    // ignoring case, and shaded pink on a match. They never get a
                                    // dimension appended.
                                    if(idx==7 || idx==10){
                                        if(M[idx].Result.ToLower()==Setting.strNOnorma.ToLower()){
                                            str_res=str_res+"<td bgcolor=\"lightpink\">"+M[idx].Result+"</td>";
                                        }else{
                                            str_res=str_res+"<td>"+M[idx].Result+"</td>";
                                        }
                                    }else{
                                        // Other columns take the dimension of element 0, but a row
                                        // whose index-0 result is "[~~]" shows the bare value.
                                        if(M[0].Result!="[~~]"){
                                            str_res=str_res+"<td><nobr>"+M[idx].Result+" "+M[0].dimension+"</nobr></td>";            
                                        }else{
                                            // ГРАФИК !!!
                                            str_res=str_res+"<td>"+M[idx].Result+"</td>";         
                                        }
                                    }
                                }
                            }
                        }
                    }
                    str_res=str_res+"</tr>";
                    SL_CallCycle.Add(str_res);
                }
            }
            if(Query_TYPE_STAT[0]>0){
                SL_CallCycle.Add("</table></td></tr>");
            }
            SL_CallCycle.Add("</table></BODY>");
            // The file at Path\FileCallName is overwritten, not appended, and written as UTF-16
            // (Encoding.Unicode).
            using (StreamWriter outStream = new System.IO.StreamWriter(Path+"\\"+FileCallName, false, System.Text.Encoding.Unicode)) {
                // Результаты     
                for(int i=0;i<SL_COMMON.Count;i++){        
                    outStream.WriteLine(SL_COMMON[i].ToString());      
                }
                // Результаты     
                for(int i=0;i<SL_CallCycle.Count;i++){        
                    outStream.WriteLine(SL_CallCycle[i].ToString());      
                }
            }        
        }
        
        // Сформировать результаты вызова 
        public void CreateGraphic(string Path,DataSet ds ,ArrayList SL_COMMON, int NumCycle,int curID_Template, int NumRepeatCycle, int id_last_Result, int AllNumRepeatCycle){
            // Получить резульаты выполнения
            string strSQLSelect=" SELECT Table_RESULT_VECT.ID_PARAM AS ID_PARAM "+
             "  ,Table_RESULT_VECT.ID_ATTR AS ID_ATTR "+
             "  ,Table_RESULT_VECT.CNT  AS CNT "+
             "  ,Table_RESULT_VECT.VALUE  AS VALUE "+
             "  ,Table_AXIS_X.NAME AS NAME_X "+
             "  ,Table_AXIS_X.DIMENSION AS DIMENSION_X "+
             "  ,Table_AXIS_X.FORMAT_VAL AS FORMAT_VAL_X "+

            "  ,Table_MEAS_PARAM.NAME AS NAME "+ 
            "  ,Table_MEAS_PARAM.ID_PARAM AS ID_MEAS_PARAM "+
            "  ,Table_MEAS_PARAM.DIMENSION AS DIMENSION "+
            "  ,Table_MEAS_PARAM.TYPE_PARAM AS TYPE_PARAM "+
            "  ,Table_MEAS_PARAM.TYPE_STAT AS TYPE_STAT "+
            "  ,Table_MEAS_PARAM.MIN_VAL AS MIN_VAL "+
            "  ,Table_MEAS_PARAM.MAX_VAL AS MAX_VAL "+
            "  ,Table_MEAS_PARAM.DELTA AS DELTA "+
            "  ,Table_MEAS_PARAM.X_MIN_VAL AS X_MIN_VAL "+
            "  ,Table_MEAS_PARAM.X_MAX_VAL AS X_MAX_VAL "+
            "  ,Table_MEAS_PARAM.FORMAT_VAL AS FORMAT_VAL "+
            "  ,Table_MEAS_PARAM.SIGNATURE AS SIGNATURE "+
            "  ,Table_MEAS_PARAM.LIST_RES_PARAMS  AS LIST_RES_PARAMS "+
            "  ,Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L "+
            "  ,Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H "+
            "  ,Table_TASK_MEASPARAM.ID_SIGNAL AS ID_SIGNAL "+
            " FROM Table_RESULT_VECT "+
            " INNER JOIN Table_TEMPLATE_MEAS_PARAM "+
            " ON Table_RESULT_VECT.ID_PARAM=Table_TEMPLATE_MEAS_PARAM.ID_PARAM "+
            " INNER JOIN Table_TASK_MEASPARAM "+
            " ON Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+"+10000.ToString()+") "+
            " INNER JOIN Table_MEAS_PARAM "+
            " ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM" +
            " INNER JOIN Table_AXIS_X "+
            " ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X"+
            " WHERE  Table_RESULT_VECT.ID_RESULT= "+id_last_Result.ToString()+
            " AND Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE= "+curID_Template.ToString();            
            // The query takes every vector result row of id_last_Result and joins it to its
            // template norms for curID_Template, its task row (template ID_PARAM equals task ID
            // plus 10000), the parameter definition and its X axis. The rows are loaded into ds
            // under Table_RESULT_VECT.
            string TblName="Table_RESULT_VECT";
            StatementParser.ReturnResults(strSQLSelect, ref ds, TblName);        
            // The key (ID_PARAM, ID_ATTR) requires one row per parameter and attribute; ADO.NET
            // throws when the key is set on a table holding duplicate pairs. The key is cleared at
            // the end of the method.
            DataColumn[] PrimaryKey= new DataColumn[2];
            PrimaryKey[0]=ds.Tables[TblName].Columns["ID_PARAM"];
            PrimaryKey[1]=ds.Tables[TblName].Columns["ID_ATTR"];
            ds.Tables[TblName].PrimaryKey=PrimaryKey;
            
            // A parameter has one row per attribute. List_Params makes only the first row met for
            // each ID_PARAM drive the work, and that row supplies the name, dimensions, TYPE_STAT
            // and LIST_RES_PARAMS.
            ArrayList List_Params=new ArrayList();
            for(int i=0;i<ds.Tables[TblName].Rows.Count;i++){
                DataRow Row=ds.Tables[TblName].Rows[i]; 
                int id_param=Convert.ToInt32(Row["ID_PARAM"].ToString());
                if(!List_Params.Contains(id_param)){
                    List_Params.Add(id_param);
                    // The "&nbsp " prefix is kept because these strings go straight into table
                    // header cells.
                    string dimension_x="&nbsp "+Row["DIMENSION_X"].ToString();
                    string value_x=Row["VALUE"].ToString();
                    
                    string name=Row["NAME"].ToString();
                    string dimension="&nbsp "+Row["DIMENSION"].ToString();
                    string norm_l=Row["NORM_H"].ToString();
                    string norm_h=Row["NORM_L"].ToString();
                    int type_stat=Convert.ToInt32(Row["TYPE_STAT"].ToString());          
                    string list_res_param=Row["LIST_RES_PARAMS"].ToString(); 
                    int attr=Convert.ToInt32(Row["ID_ATTR"].ToString()); 
                    // Создаем имя файла с графиком. В имени не должно быть '/'.
                    string Call_Graph=name;
                    Call_Graph=Call_Graph.Replace("/","$");
                    Call_Graph=Call_Graph.Replace("\\","$");
                    // Same name rule as the graph link in CreateResultCall, so that link opens
                    // this page.
                    string FileCall_Graph="Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+Call_Graph+".html";
                    string FileCall_GraphJPG="";
                    
                    // Arrays start at length 1 and counts at 0; both are passed by ref to
                    // GetVectParam, which can therefore replace them.
                    float[] arr_x=new float[1];float[] arr_y=new float[1]; int[] arr_y_norm_ok=new int[1];
                    int cnt_x=0; int cnt_y_norm_ok=0;
                    int cnt_x_arr_dop_n_gORIZ=0; int cnt_x_arr_dop_n_gORIZ_2=0;
                    int cnt_res_param=0;
                    int cnt_res_param_2=0;
                    
                    // Получить массив Х
                    GetVectParam(ds,"Table_RESULT_VECT",ref cnt_x,ref arr_x,240,id_param);
                    // Получить нормы по точкам
                    if(list_res_param.IndexOf(238.ToString())>-1){
                        // The "238" lookup is a plain substring test on LIST_RES_PARAMS. When it
                        // fails, cnt_y_norm_ok stays 0, so CreateTable_State0 shades no cell and
                        // CreateTable_State2 gets no "Соответствие" column.
                        GetVectParam(ds,"Table_RESULT_VECT",ref cnt_y_norm_ok,ref arr_y_norm_ok,238,id_param);    
                    }
                    
                    
                    // Any TYPE_STAT other than 2 gets one chart and a value table on every repeat.
                    // TYPE_STAT 2 is handled only when NumRepeatCycle equals AllNumRepeatCycle,
                    // and on earlier repeats nothing is written for that parameter.
                    if(type_stat!=2){
                        // Получить массив У
                        GetVectParam(ds,"Table_RESULT_VECT",ref cnt_x,ref arr_y,86,id_param);
                        // Создаем график
                        FileCall_GraphJPG="Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+Call_Graph+".jpg";
                        // The Y read above reuses cnt_x by ref, so cnt_x now holds the count it
                        // set. That one count is used for both arrays in the chart and the table.
                        CreateGraphJPG(ds,Path,FileCall_GraphJPG,cnt_x,arr_x,arr_y,Row);
                        // Создать таблицу результатов
                        CreateTable_State0(Path,FileCall_Graph,FileCall_GraphJPG,name,dimension_x,dimension,SL_COMMON,NumRepeatCycle, AllNumRepeatCycle,cnt_x,arr_x,arr_y,cnt_y_norm_ok,arr_y_norm_ok);
                    }else if(NumRepeatCycle==AllNumRepeatCycle){
                        float[] arr_y_norm_h=new float[1];       //Для 507
                        float[] arr_y_norm_l=new float[1];       //Для 509
                        float[] arr_y_teor_val=new float[1];     //Для 241
                        float[] arr_y_stand_o=new float[1];      //Для 242
                        
                        // Заголовки столбцов таблицы
                        ArrayList strNormTitle=new ArrayList();
                        // Графики норм
                        string FileCall_GraphNorm_H="";
                        string FileCall_GraphNorm_L="";
                        
                        // Для определения длины таблицы
                        int cnt_x_cnt_x_arr=1;
                        // name_edge is taken from LIST_RES_PARAMS: find "84", or else "85", cut at
                        // the next ";", then keep the text between "[" and "]". For example,
                        // "84[A];241" gives "A".
                        int norm_index=list_res_param.IndexOf(84.ToString());
                        if(norm_index==-1){
                            norm_index=list_res_param.IndexOf(85.ToString());
                        }
                        string name_edge="";
                        if(norm_index>-1){
                            name_edge=list_res_param.Substring(norm_index);
                            int norm_index_1=name_edge.IndexOf(";");
                            if(norm_index_1>-1){
                                name_edge=name_edge.Substring(0,norm_index_1);
                            }
                            
                            int norm_index_2=name_edge.IndexOf("[");
                            norm_index_1=name_edge.IndexOf("]");
                            // A "[" at position 0, a missing "]" or a "]" before "[" leaves
                            // name_edge empty, so the titles below end with a bare comma.
                            if(norm_index_2>0 && norm_index_1>norm_index_2){
                                name_edge=name_edge.Substring(norm_index_2+1,norm_index_1-norm_index_2-1);    
                            }else{
                                name_edge="";
                            }
                        }                        
                        // The X dimension is the first title, and cnt_x_cnt_x_arr starts at 1 to
                        // count it. Each optional block below adds one title and one to the
                        // counter, so the counter always equals strNormTitle.Count.
                        strNormTitle.Add(dimension_x);
                        if(list_res_param.IndexOf(507.ToString())>-1){
                            // Создаем имя файла с графиком. В имени не должно быть '/'.
                            string Call_Graph_N=name;
                            Call_Graph_N=Call_Graph_N.Replace("/","$");
                            Call_Graph_N=Call_Graph_N.Replace("\\","$");
                            // Each norm curve gets its own JPG, charted against arr_x with the
                            // count its own GetVectParam call returns.
                            string FileCallNorm="Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+Call_Graph_N+"_Допуск_1кл.сверху.jpg";
                            FileCall_GraphNorm_H=FileCallNorm;
                            
                            GetVectParam(ds,"Table_RESULT_VECT",ref cnt_x_arr_dop_n_gORIZ,ref arr_y_norm_h,507,id_param);        
                            CreateGraphJPG(ds,Path,FileCallNorm,cnt_x_arr_dop_n_gORIZ,arr_x,arr_y_norm_h,Row);
                            cnt_x_cnt_x_arr++;
                            strNormTitle.Add("Допуск 1кл.сверху,"+name_edge );
                        }
                        if(list_res_param.IndexOf(509.ToString())>-1){
                            // Создаем имя файла с графиком. В имени не должно быть '/'.
                            string Call_Graph_N=name;
                            Call_Graph_N=Call_Graph_N.Replace("/","$");
                            Call_Graph_N=Call_Graph_N.Replace("\\","$");
                            string FileCallNorm="Call_Cycle_"+NumCycle.ToString()+"_"+NumRepeatCycle.ToString()+"_"+Call_Graph_N+"_Допуск_1кл.снизу.jpg";
                            FileCall_GraphNorm_L=FileCallNorm;
                            
                            GetVectParam(ds,"Table_RESULT_VECT",ref cnt_x_arr_dop_n_gORIZ_2,ref arr_y_norm_l,509,id_param);        
                            CreateGraphJPG(ds,Path,FileCallNorm,cnt_x_arr_dop_n_gORIZ_2,arr_x,arr_y_norm_l,Row);
                            cnt_x_cnt_x_arr++;
                            strNormTitle.Add("Допуск 1кл.снизу,"+name_edge );
                        }
                        // Attributes 241 and 242 only add table columns ("Среднее" and "СКО"); no
                        // image is made for them.
                        if(list_res_param.IndexOf(241.ToString())>-1){
                            GetVectParam(ds,"Table_RESULT_VECT",ref cnt_res_param,ref arr_y_teor_val,241,id_param);
                            cnt_x_cnt_x_arr++;
                            strNormTitle.Add("Среднее,"+name_edge);
                        }
                        if(list_res_param.IndexOf(242.ToString())>-1){
                            GetVectParam(ds,"Table_RESULT_VECT",ref cnt_res_param_2,ref arr_y_stand_o,242,id_param);        
                            cnt_x_cnt_x_arr++;
                            strNormTitle.Add("СКО,"+name_edge);
                        }
                        // This column is added only when the per-point array was read above.
                        if(cnt_y_norm_ok>0){
                            cnt_x_cnt_x_arr++;
                            strNormTitle.Add("Соответствие");
                        }
                        // Создаем таблицу результатов
                        CreateTable_State2(Path,FileCall_Graph,FileCall_GraphNorm_H,FileCall_GraphNorm_L,name,dimension_x,SL_COMMON,NumRepeatCycle, AllNumRepeatCycle,cnt_x_cnt_x_arr,strNormTitle,cnt_x,arr_x,cnt_x_arr_dop_n_gORIZ,arr_y_norm_h,cnt_x_arr_dop_n_gORIZ_2,arr_y_norm_l,cnt_res_param,arr_y_teor_val,cnt_res_param_2,arr_y_stand_o,cnt_y_norm_ok,arr_y_norm_ok);
                    }
                }
            }
            // Only the key set above is cleared; the rows loaded by the query stay in ds under
            // Table_RESULT_VECT.
            ds.Tables[TblName].PrimaryKey=null;
        }       
        
        // Создать график и сохранить в файл
        public void CreateGraphJPG(DataSet ds,string Path,string file_name,int cnt, float[] arr_x,float[] arr_y, DataRow Row){
            // All axis, format, range, mask and signature settings come from Row, while the points
            // and count come from the caller. This is why CreateGraphic can pass one Row for the
            // main curve and for each norm curve.
            int id_measParam=Convert.ToInt32(Row["ID_MEAS_PARAM"].ToString());
            int id_param=Convert.ToInt32(Row["ID_PARAM"].ToString());
            int typeParam=Convert.ToInt32(Row["TYPE_PARAM"].ToString());
            int typeStat=Convert.ToInt32(Row["TYPE_STAT"].ToString());
            string name_stat=Row["NAME"].ToString();
            string dimension_x=Row["DIMENSION_X"].ToString();
            string value_x=Row["VALUE"].ToString();
            string format_val_x=Row["FORMAT_VAL_X"].ToString();
            string name=Row["NAME"].ToString();
            string dimension=Row["DIMENSION"].ToString();
            string norm_l=Row["NORM_H"].ToString();
            string norm_h=Row["NORM_L"].ToString();
            string format_val=Row["FORMAT_VAL"].ToString();
            string signature=Row["SIGNATURE"].ToString();
            string list_res_param=Row["LIST_RES_PARAMS"].ToString(); 

            ChartForm f=null;      
            // На форму
            Size SZ=this.ClientSize;
            // - Ширину дополнительного
            int step_x=SZ.Width-panel_base.Bounds.Width-2;
            // Width is the client width minus panel_base width minus 2, limited to between
            // idxWindow and 640; height is panel_base client height, capped at 480. For example,
            // 800 - 200 - 2 gives 598 wide, and a 500-pixel panel gives 480 high.
            if(step_x<idxWindow){step_x=idxWindow;}
            if(step_x>640){step_x=640;}
            int step_y=panel_base.ClientSize.Height;
            if(step_y>480){step_y=480;}            
            
            // Для создания графика
            System.Drawing.Rectangle Bounds=new Rectangle(0,0,step_x,step_y);
            // TDataEx carries the axis names, formats and ranges that ChartForm is built from.
            TDataEx AutoDataEx=new TDataEx( DataStruct.EditorsTypes.ET_Empty,"",id_param,name_stat);
            AutoDataEx.AXIS_X_Dimension=dimension_x;
            AutoDataEx.AXIS_X_Format=format_val_x;
            AutoDataEx.AXIS_X_Name=name_stat;
            AutoDataEx.Format_Param=format_val;
            AutoDataEx.Dimension=dimension;
            AutoDataEx.Name=name;
            AutoDataEx.id_Param=id_param;
            AutoDataEx.id_measParam=id_measParam;
            AutoDataEx.typeParam=typeParam;
            AutoDataEx.id_Signal=Convert.ToInt32(Row["ID_SIGNAL"]);

            // TYPE_STAT 2 forces the value format "0.###" before the graph format is derived from
            // it.
            if(typeStat==2){AutoDataEx.Format_Param="0.###";}
            AutoDataEx.Format_Param_Graph=Setting.ConvertStr(AutoDataEx.Format_Param,".","0","#");            
            // Each range is set only when its column text is not empty, and it is parsed with
            // Setting.cultureRus, so the stored text must be valid under that culture.
            if(Row["MAX_VAL"].ToString().Length>0){ 
                AutoDataEx.maxVal=Convert.ToDouble(Row["MAX_VAL"],Setting.cultureRus);
            }
            if(Row["MIN_VAL"].ToString().Length>0){ 
                AutoDataEx.minVal=Convert.ToDouble(Row["MIN_VAL"],Setting.cultureRus);
            }
            if(Row["DELTA"].ToString().Length>0){ 
                AutoDataEx.inc=Convert.ToDouble(Row["DELTA"],Setting.cultureRus);
            }
            if(Row["X_MAX_VAL"].ToString().Length>0){ 
                AutoDataEx.X_maxVal=Convert.ToDouble(Row["X_MAX_VAL"],Setting.cultureRus);
            }
            if(Row["X_MIN_VAL"].ToString().Length>0){ 
                AutoDataEx.X_minVal=Convert.ToDouble(Row["X_MIN_VAL"],Setting.cultureRus);
            }            

            // A new ChartForm is made for each image and closed once the file has been saved.
            f=new ChartForm(this,Bounds, AutoDataEx);
            f.Closing+=new System.ComponentModel.CancelEventHandler(ChartForm_Closing);

            
            TMASK Mask_min_new=null;
            TMASK Mask_max_new=null;        
            f.fastChart1.Format_X=format_val_x;
            f.fastChart1.Format_Y=format_val;
            f.fastChart1.cursors.State=0;      
            f.ConstructChartForHTML(signature);
                    
            // When "84" is listed, each mask ID parsed from norm_l is looked up in Table_MASK and
            // its NAME is added to a ";"-joined title. The rows (id_param, 601) and (id_param, 84)
            // then give the values and count for Mask_min_new. Those lookups must return rows,
            // because their columns are read directly.
            if(list_res_param.IndexOf(84.ToString())>-1){
                ArrayList SL_norm_h=new ArrayList();
                Setting.GetArrValFromStr(norm_l,SL_norm_h);
                string norm_h_title="";
                for(int idx=0;idx<SL_norm_h.Count;idx++){
                    DataRow Row_ID_MASK=GetDefVal(ds,"Table_MASK",Convert.ToInt32(SL_norm_h[idx].ToString()));
                    norm_h_title=norm_h_title+Row_ID_MASK["NAME"].ToString()+";";
                }                        
                DataRow Row_ResultNormMask=GetDefVal(ds,"Table_RESULT_VECT",id_param,601);
                DataRow Row_ResultNorm=GetDefVal(ds,"Table_RESULT_VECT",id_param,84);
                Mask_min_new=new TMASK(norm_h_title,Row_ResultNormMask["VALUE"].ToString(),Row_ResultNorm["VALUE"].ToString(),Convert.ToInt32(Row_ResultNormMask["CNT"].ToString()),Color.LightBlue,true,Setting.cultureRus);
            }
            
            // The same steps with "85", rows 600 and 85, and the norm_h string build Mask_max_new
            // in light pink with the flag set to false.
            if(list_res_param.IndexOf(85.ToString())>-1){
                ArrayList SL_norm_l=new ArrayList();
                Setting.GetArrValFromStr(norm_h,SL_norm_l);
                string norm_l_title="";
                for(int idx=0;idx<SL_norm_l.Count;idx++){
                    DataRow Row_ID_MASK=GetDefVal(ds,"Table_MASK",Convert.ToInt32(SL_norm_l[idx].ToString()));
                    norm_l_title=norm_l_title+Row_ID_MASK["NAME"].ToString()+";";
                }         
                
                DataRow Row_ResultNormMask=GetDefVal(ds,"Table_RESULT_VECT",id_param,600);
                DataRow Row_ResultNorm=GetDefVal(ds,"Table_RESULT_VECT",id_param,85);
                Mask_max_new=new TMASK(norm_l_title,Row_ResultNormMask["VALUE"].ToString(),Row_ResultNorm["VALUE"].ToString(),Convert.ToInt32(Row_ResultNormMask["CNT"].ToString()),Color.LightPink,false,Setting.cultureRus);
            }            
            
            // Either mask may still be null here when its number is absent from LIST_RES_PARAMS.
            f.UpdateMaskOnChartForHTML(Mask_min_new,Mask_max_new);
            // Points are drawn only when there are fewer than 2, when the first X is below the
            // last, or when TYPE_PARAM is 5. TYPE_PARAM 1, 4, 3 and 5 select area, few-line, line
            // and point drawing; any other value draws no data, but the image is still saved with
            // its masks.
            if(cnt<2 || arr_x[0]<arr_x[cnt-1] || typeParam==5){
                switch(typeParam){
                    case 1:
                        f.fastChart1.DrawArea(arr_x,arr_y, cnt);
                        break;
                    case 4:
                        f.fastChart1.DrawFewLine(arr_x,arr_y, cnt);
                        break;
                    case 3:
                        f.fastChart1.DrawLine(arr_x,arr_y, cnt);
                        break;
                    case 5:
                        f.fastChart1.DrawPoint(arr_x,arr_y, cnt);
                        break;
                    default:
                        break;
                }                    
            }
            // With fewer than 2 points the configured X_minVal and X_maxVal set the X range;
            // otherwise it runs from arr_x[0] to arr_x[cnt-1], so {100, …, 8000} gives 100 to
            // 8000.
            if(cnt<2){
                f.fastChart1.SetMinMax(AutoDataEx.minVal,AutoDataEx.maxVal,AutoDataEx.inc, AutoDataEx.X_minVal,AutoDataEx.X_maxVal,f.fastChart1.Increment_X);    
            }else{
                f.fastChart1.SetMinMax(AutoDataEx.minVal,AutoDataEx.maxVal,AutoDataEx.inc, arr_x[0],arr_x[cnt-1],f.fastChart1.Increment_X);    
            }
            
            // Y is auto-zoomed, the image is written to Path\file_name, and only after that is the
            // form closed.
            f.fastChart1.Zoom_AutoY();
            f.fastChart1.ToJpg(Path+"\\"+file_name);
            f.CloseChart();

        }      
        
        
        // Создаем таблицу результатов
        public void CreateTable_State0(string Path,string PathCall_Graph,string PathCall_GraphJPG,string str_name,string str_dimension_X, string str_dimension,ArrayList SL_COMMON,int NumRepeatCycle, int AllNumRepeatCycle,int cnt_y,float[] arr_x,float[] arr_y, int cnt_y_norm_ok,int[] arr_y_norm_ok){
            ArrayList SL_CallCycle=new ArrayList();

            // The image is referenced by its bare file name, which works because the page and the
            // JPG are both written into Path.
            SL_CallCycle.Add("<tr><td>&nbsp</td></tr>");
            SL_CallCycle.Add("<tr><td><H5 align=left><NOBR>Вызов номер "+NumRepeatCycle.ToString()+" из "+AllNumRepeatCycle.ToString()+"</NOBR></H5></td></tr>");
            SL_CallCycle.Add("<tr><td><H5 align=left><NOBR>Параметр: "+str_name+"</NOBR></H5></td></tr>");
            SL_CallCycle.Add("<tr><td>&nbsp</td></tr>");
            // Вставка графика
            SL_CallCycle.Add("<tr><td align=center><IMG SRC=\""+PathCall_GraphJPG+"\" BORDER=1></td></tr>");
            SL_CallCycle.Add("<tr><td>&nbsp</td></tr>");
            // Таблица результатов построения
            SL_CallCycle.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">");
            string str_head="<TR bgcolor=\"wheat\">";
            // Values are spread over 5 column pairs, or over 1 pair when there are fewer than 5
            // points; every header pair repeats the X and Y dimensions.
            int max_iter_3=5;
            if(cnt_y<max_iter_3){max_iter_3=1;}
            for(int i=0;i<max_iter_3;i++){
                str_head=str_head+"<th>"+str_dimension_X+"</th><th>"+str_dimension+"</th>";
            }
            str_head+="</tr>";
            SL_CallCycle.Add(str_head);
            // Печатаем результаты по частотам            
            int max_iter_1=(int)Math.Ceiling(cnt_y*1.0/(max_iter_3*1.0));
            for(int idx2=0;idx2<max_iter_1;idx2++){
                string str_res="<tr>";
                
                for(int idx3=0;idx3<max_iter_3;idx3++){                    
                    int id=idx2+max_iter_1*idx3;
                    if(id<cnt_y){
                        // A value at or below -100000000 is written as an empty cell next to its X
                        // value.
                        if(arr_y[id]<=-100000000f){
                            str_res+="<td>"+arr_x[id].ToString()+"</td><td>"+"&nbsp"+"</td>";
                        }else{
                            
                            // A point is shaded pink only when the per-point array has exactly as
                            // many entries as the curve and that point's entry is 2.
                            if(cnt_y_norm_ok==cnt_y && arr_y_norm_ok[id]==2){
                                str_res+="<td>"+arr_x[id].ToString()+"</td><td bgcolor=\"lightpink\">"+arr_y[id].ToString()+"</td>";    
                            }else{
                                str_res+="<td>"+arr_x[id].ToString()+"</td><td>"+arr_y[id].ToString()+"</td>";
                            }
                        }
                    }else{
                        str_res+="<td>&nbsp</td><td>&nbsp</td>";
                    }
                }
                str_res+="</tr>";
                SL_CallCycle.Add(str_res);
                
            }    
            SL_CallCycle.Add("</table></td></tr>");
            SL_CallCycle.Add("<tr><td>&nbsp</td></tr>");            
            SL_CallCycle.Add("</table></BODY>");            


            // The page overwrites Path\PathCall_Graph in UTF-16, with the SL_COMMON lines first.
            using (StreamWriter outStream = new System.IO.StreamWriter(Path+"\\"+PathCall_Graph, false, System.Text.Encoding.Unicode)) {
                // Результаты     
                for(int i=0;i<SL_COMMON.Count;i++){        
                    outStream.WriteLine(SL_COMMON[i].ToString());      
                }
                // Результаты     
                for(int i=0;i<SL_CallCycle.Count;i++){        
                    outStream.WriteLine(SL_CallCycle[i].ToString());      
                }
            }       
        }        
        
    }
}
