/*
 * Drives GenLevelsEdit over a TDataEx whose curVal holds level steps as "level|duration;" pairs,
 * then reads curVal back through Setting.GetArraysValFromStr to see what the dialog wrote. The
 * grid row is chosen first to pick the step that a change or delete applies to, and the step's
 * values are typed into the text boxes before a button is pressed.
 */
using System.Collections;
using System.Windows.Forms;
using CommonData;
using DataStruct;
using TreeListControl_PDA;
using Xunit;

namespace TDA9.Tests
{
    // Form1.treeListView1_GenLevelsChangeClicked: GenLevelsEdit edits the level steps of item 785
    // and hands them back in e.d, where the scenario reads them with GetArraysValFromStr.
    public class FormsGenLevelsTests
    {
        public FormsGenLevelsTests()
        {
            // Gives the shared culture a point as decimal separator and no group separator, which
            // matches values typed here such as -15.5.
            FormDriver.ProgramCulture();
        }

        /// <summary>
        /// Setting the current row loads that step into txt_Level and txt_Duration, as the check
        /// that follows the first call shows.
        /// </summary>
        private static void Row(Form f, int i)
        {
            FormDriver.Find<DataGrid>(f, "dataGrid1").CurrentRowIndex = i;
        }

        [Fact]
        public void EditedStepsReachTheItem()
        {
            TDataEx d = new TDataEx();
            d.curVal = "-10|5;-20|7;";
            GenLevelsEdit gl = new GenLevelsEdit(d);
            Assert.Equal(DialogResult.Yes, FormDriver.Drive(gl, f =>
            {
                // Trace: the steps start as -10|5 and -20|7. Row 1 becomes -15.5|7, then 0|3 is
                // appended. Deleting row 0 leaves -15.5|7 and 0|3.
                Row(f, 1);
                Assert.Equal("-20", FormDriver.Find<TextBox>(f, "txt_Level").Text);
                FormDriver.Type(f, "txt_Level", "-15.5");
                FormDriver.Click(f, "btn_Change");
                FormDriver.Type(f, "txt_Level", "0");
                FormDriver.Type(f, "txt_Duration", "3");
                FormDriver.Click(f, "btn_Add");
                Row(f, 0);
                FormDriver.Click(f, "btn_Delete");
                FormDriver.Click(f, "btn_OK");
            }));
            ArrayList levels, durations;
            Setting.GetArraysValFromStr(d.curVal.ToString(), out levels, out durations);
            Assert.Equal(new object[] { "-15.5", "0" }, levels.ToArray());
            Assert.Equal(new object[] { "7", "3" }, durations.ToArray());
        }

        [Fact]
        public void BadValueIsRefusedAndCancelKeepsTheItem()
        {
            TDataEx d = new TDataEx();
            d.curVal = "-10|5;";
            GenLevelsEdit gl = new GenLevelsEdit(d);
            Assert.Equal(DialogResult.Cancel, FormDriver.Drive(gl, f =>
            {
                // The duration is whole seconds: 2.5 is refused and the table keeps one step.
                FormDriver.Type(f, "txt_Duration", "2.5");
                // Queued before the click, because the refusal message box blocks btn_Add's
                // handler until the timer answers it.
                FormDriver.Answer(DialogResult.OK);
                FormDriver.Click(f, "btn_Add");
                Assert.Single(((GenLevelsEdit)f).listTable);
                FormDriver.Click(f, "btn_Cancel");
            }));
            Assert.Equal("-10|5;", d.curVal);
        }
    }
}
