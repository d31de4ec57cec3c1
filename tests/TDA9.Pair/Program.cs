using System;
using System.Reflection;
using System.Windows.Forms;
using TreeListControl_PDA;

namespace TDA9.Pair
{
    // Test helper: the second unit of the pair test. Copied with TDA9.exe into a folder of its
    // own, it starts the program as its Main does and, once the main window is loaded, presses the
    // toolbar button named by its argument (as the tests' MainWindow.Press does), answering Yes to
    // the question it asks (the passive start's); the end of its input presses Выход.
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Timer answer = new Timer();
            answer.Interval = 200;
            answer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        answer.Stop();
                        f.DialogResult = DialogResult.Yes;
                        break;
                    }
            };
            Timer press = new Timer();
            press.Interval = 500;
            press.Tick += delegate
            {
                // The button is pressed once the window has loaded its profile and enabled it.
                foreach (Form f in Application.OpenForms)
                    if (f is Form1 && f.Visible && ((ToolBarButton)Field(f, args[0])).Enabled)
                    {
                        press.Stop();
                        answer.Start();
                        Press(f, args[0]);
                        new System.Threading.Thread(() =>
                        {
                            Console.In.ReadToEnd();
                            f.BeginInvoke((MethodInvoker)delegate { Press(f, "Btn_Close"); });
                        }) { IsBackground = true }.Start();
                        break;
                    }
            };
            press.Start();
            typeof(Form1).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        static void Press(Form f, string button)
        {
            typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Field(f, "toolBar1"), new object[] { new ToolBarButtonClickEventArgs((ToolBarButton)Field(f, button)) });
        }

        static object Field(Form f, string name)
        {
            return typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f);
        }
    }
}
