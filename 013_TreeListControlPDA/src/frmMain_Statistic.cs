using System;
using System.Text; 
using System.Collections;
using System.Windows.Forms;
using System.IO; 
using System.Drawing.Imaging; 
using System.Drawing.Text;
using DialogFileBrowserName;
using System.Data; 

using FastChartName;
using TreeListViewName;  
using CommonData;

namespace TreeListControl_PDA {
	public partial class Form1 : System.Windows.Forms.Form {

        //----------------------------------------------------------------------------------------
        // создаем таблицы со значениями при минимальном, среднем и максимальном значениях параметра
        //----------------------------------------------------------------------------------------
        public void CreateTable_State2(string Path, string PathCall_Graph, string PathCall_GraphJPG_Up, string PathCall_GraphJPG_Dn,
            string str_name, string str_dimension_X,
            ArrayList SL_COMMON, int NumRepeatCycle, int AllNumRepeatCycle, int cnt_col, ArrayList arr_AttrName,
            int cnt_y, float[] arr_x,
            int cnt_y_up, float[] arr_y_up,
            int cnt_y_dn, float[] arr_y_dn,
            int cnt_y_mo, float[] arr_y_mo,
            int cnt_y_sko, float[] arr_y_sko,
            int cnt_y_norm_ok, int[] arr_y_norm_ok) {

            // This list holds only this repeat's part of the page. The shared header comes from
            // SL_COMMON.
            ArrayList SL = new ArrayList();

            // добавление в html список внешних данных
            SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html пустой строки
            // добавление в html надписи - номер вызова
            SL.Add("<tr><td><H5 align=left><NOBR>Вызов номер " + NumRepeatCycle.ToString() + " из " + AllNumRepeatCycle.ToString() + "</NOBR></H5></td></tr>");
            // добавление в html надписи по имени параметра
            SL.Add("<tr><td><H5 align=left><NOBR>Параметр: " + str_name + "</NOBR></H5></td></tr>");
            SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html пустой строки

            // добавление в html список сформированных форм (графиков в вормате jpg)
            if (cnt_y_up > 0) { // если есть данные по значению допуска сверху, то выводим данные по этому допуску
                SL.Add("<tr><td>Допуск 1кл.сверху</td></tr>"); // добавление в html список надписи
                SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html список пустой строки
                SL.Add("<tr><td align=center><IMG SRC=\"" + PathCall_GraphJPG_Up + "\" BORDER=1></td></tr>"); // добавление в html список тэга для показа картинки
                SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html список пустой строки
            }
            if (cnt_y_dn > 0) { // если есть данные по значению допуска снизу, то выводим данные по этому допуску
                SL.Add("<tr><td>Допуск 1кл.снизу</td></tr>"); // добавление в html список надписи
                SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html список пустой строки
                SL.Add("<tr><td align=center><IMG SRC=\"" + PathCall_GraphJPG_Dn + "\" BORDER=1></td></tr>"); // добавление в html список тэга для показа картинки
                SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html список пустой строки
            }

            // вывод таблицы значений
            SL.Add("<tr><td><table align=left border=\"1\" cellpadding=\"1\" width=\"100%\">"); // добавление в html начала таблицы, подтаблицы
            string str = "<TR bgcolor=\"wheat\">";
            // There is one header cell per attribute name, so cnt_col has to equal one (the x
            // column) plus the number of enabled series. Otherwise the headers and data cells
            // shift.
            for (int i_col = 0; i_col < cnt_col; i_col++) {
                str = str + "<th>" + arr_AttrName[i_col].ToString() + "</th>";
            }
            str = str + "</tr>";
            SL.Add(str);


            // The counter is a row index. Every series whose count is above zero must have at
            // least cnt_y elements, or this indexing throws.
            for (int i_col = 0; i_col < cnt_y; i_col++) {
                str = "<tr>";
                // float.ToString() with no format uses the current thread culture, not cultureRus
                // as TGenLevelsParamToTable does.
                str = str + "<td>" + arr_x[i_col].ToString() + "</td>";
                // This is the same condition as the upper graph block, so the column appears
                // exactly when that graph does.
                if (cnt_y_up > 0) { // если есть данные по значению допуска сверху, то выводим данные по этому допуску
                    // Values at or below -100000000 mark a missing point and are shown as an empty
                    // cell.
                    if (arr_y_up[i_col] <= -100000000) { // пустое значение
                        str = str + "<td>&nbsp</td>";
                    } else {
                        str = str + "<td>" + arr_y_up[i_col].ToString() + "</td>";
                    }
                }
                if (cnt_y_dn > 0) { // если есть данные по значению допуска снизу, то выводим данные по этому допуску
                    if (arr_y_dn[i_col] <= -100000000) {// пустое значение
                        str = str + "<td>&nbsp</td>";
                    } else {
                        str = str + "<td>" + arr_y_dn[i_col].ToString() + "</td>";
                    }
                }
                if (cnt_y_mo > 0) { // если есть данные по значению медианному
                    if (arr_y_mo[i_col] <= -100000000) { // пустое значение
                        str = str + "<td>&nbsp</td>";
                    } else {
                        str = str + "<td>" + arr_y_mo[i_col].ToString() + "</td>";
                    }
                }
                if (cnt_y_sko > 0) { // если есть данные по значению ско (СКО)
                    if (arr_y_sko[i_col] <= -100000000) { // пустое значение
                        str = str + "<td>&nbsp</td>";
                    } else {
                        str = str + "<td>" + arr_y_sko[i_col].ToString() + "</td>";
                    }
                }
                // Codes 0 and the missing marker give an empty cell, 1 gives the "norm" text, and
                // 2 gives the "not norm" text on a pink cell. Any other code adds no cell to the
                // row.
                if (cnt_y_norm_ok > 0) { // если есть данные по "Норма" или "НЕ норма"
                    if (arr_y_norm_ok[i_col] <= -100000000) { // пустое значение
                        str = str + "<td>" + "&nbsp" + "</td>";
                    } else if (arr_y_norm_ok[i_col] == 0) { // пустое значение
                        str = str + "<td>" + "&nbsp" + "</td>";
                    } else if (arr_y_norm_ok[i_col] == 1) { // либо норма
                        str = str + "<td>" + CommonData.Setting.strnorma + "</td>";
                    } else if (arr_y_norm_ok[i_col] == 2) { //  либо НЕ норма
                        str = str + "<td bgcolor=\"lightpink\">" + CommonData.Setting.strNOnorma + "</td>";
                    }
                }
                str = str + "</tr>";
                SL.Add(str);
            }
            SL.Add("</table></td></tr>"); // добавление в html список конца таблицы, подтаблицы
            SL.Add("<tr><td>&nbsp</td></tr>"); // добавление в html список пустой строки
            SL.Add("</table></BODY>"); // добавление в html список конца таблицы

            // The file is written as UTF-16 and replaces any existing file. The SL_COMMON lines go
            // first, then this repeat's rows. SL ends with "</table></BODY>", so SL_COMMON has to
            // open the body and the outer table.
            using (StreamWriter sw = new StreamWriter(Path + @"\" + PathCall_Graph, false, Encoding.Unicode)) {
                for (int i = 0; i < SL_COMMON.Count; i++) {
                    sw.WriteLine(SL_COMMON[i].ToString()); // записать в html данные состояния блока   
                }
                for (int i = 0; i < SL.Count; i++) {
                    sw.WriteLine(SL[i].ToString()); // записать в html данные состояния блока      
                }
            }

        }
        //----------------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------------
        // обработчик вызова окна для формирования результата за выделенный диапазон
        //----------------------------------------------------------------------------------------
        private void menuItem6_Click(object sender, System.EventArgs e) {
            DataSet dsResult; //результат выборки по диапазону
            PrepareBeforeViewResult(out dsResult, true, -1, -1);
            DialogResultForm dlgResult = new DialogResultForm(dsResult, 3, true);
            //открываем диалоговое окно для просмотра выбранного диапазона
            dlgResult.BeforeOpenDialog += new DialogResultForm.BeforeOpenDialogEventHandler(treeListView1_BeforeOpenDialog);
            dlgResult.AfterExport += new DialogResultForm.AfterExportEventHandler(Dialog_AfterExport);
            dlgResult.BeforeExport += new DialogResultForm.BeforeExportEventHandler(Dialog_BeforeExport);
            dlgResult.BringToFront();
            if (dlgResult.ShowDialog() == DialogResult.OK) {
                Focus();
            }
        }
        //----------------------------------------------------------------------------------------
        //открылось окно с формируемыми результатами
        private void Dialog_BeforeExport(object sender, DialogResultForm.BeforeExportEventArgs e) {
            // A negative prc means no percentage is known, so the message omits it.
            if (e.prc < 0) {
                ShowMessage("Идет экспорт результатов ...", "Внимание!");
            } else {
                ShowMessage("Идет экспорт результатов ..." + e.prc.ToString() + " % ", "Внимание!");
            }

            Cursor.Current = Cursors.WaitCursor;
            FormMsg.Visible = true;
            // This processes pending window messages so the message window and wait cursor are
            // drawn before the handler returns.
            Application.DoEvents();
        }
        //----------------------------------------------------------------------------------------
        //формирование результатов завершено
        private void Dialog_AfterExport(object sender, System.EventArgs e) {
            // This undoes the wait cursor and message window set in Dialog_BeforeExport.
            Cursor.Current = Cursors.Default;
            FormMsg.Visible = false;
        }
        //открываем окно сохранения файла с результатом
        private void treeListView1_BeforeOpenDialog(object sender, DialogResultForm.BeforeOpenDialogEventArgs e) {
            // The browser starts in e.path with a trailing backslash and uses the ".db" extension.
            DialogFileBrowser saveFileDialog = new DialogFileBrowser(e.path + @"\", "", ".db", true);
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                // Only a file that already exists is accepted. Otherwise e.filename and e.isOk are
                // left as they were.
                if (File.Exists(saveFileDialog.FileName)) {
                    e.filename = saveFileDialog.FileName;
                    e.isOk = DialogResult.OK;
                }
            }
        }

        //результаты статистической обработки     
        public struct Param_Stat2 {
            public string name;     //название параметра (вариант: 0.95, 0.95kp, n)
            public string Result;   //значение результата
            public string dimension; //размерность
        }


    }

    //таблица для данных из полного и кратного диапазона
    public class TGenLevelsParamToTable {
        private string _strX;
        private string _strY;

        public TGenLevelsParamToTable(float X, string fmt_X, float Y, string fmt_Y) {
            // Both numbers are stored as text formatted with cultureRus and the given format
            // strings.
            _strX = X.ToString(fmt_X, CommonData.Setting.cultureRus);
            _strY = Y.ToString(fmt_Y, CommonData.Setting.cultureRus);
        }

        /// <summary>
        /// The strings are kept exactly as passed, with no formatting.
        /// </summary>
        public TGenLevelsParamToTable(string X, string Y) {
            _strX = X; _strY = Y;
        }

        public String x {
            set { _strX = value; }
            get { return _strX; }
        }
        public String y {
            set { _strY = value; }
            get { return _strY; }
        }
    }
}
