/*
 * Splits text into '@'-framed commands and sends them over a serial port, then briefly waits for a
 * reply. AnalyseText drives the whole sequence: it parses the text into cmdMsg, opens the port
 * with InitPort, checks CTS with AnalysState, writes each command with Send, polls for one reply
 * character with Getch, and finally calls ClosePort. Send, Getch and AnalysState use Port
 * directly, so they only work between a successful InitPort and ClosePort.
 */
using System;
using System.IO.Ports;
using System.Collections;
using System.Windows.Forms;
using System.Threading;

namespace CommonData
{
    public class ComPort
    {
        /// <summary>
        /// Null until InitPort runs; ClosePort sets it back to null.
        /// </summary>
        public SerialPort Port;
        public int NumPort;
        public int BaudRate;
        /// <summary>
        /// Parsed commands, each wrapped as "@...@"; AnalyseText adds to it and sends its entire
        /// contents.
        /// </summary>
        public ArrayList cmdMsg;

        public ComPort(int _num_port, int _BaudRate)
        {
            NumPort = _num_port;
            BaudRate = _BaudRate;
            cmdMsg = new ArrayList();
            Port = null;
        }

        public bool InitPort()
        {
            // The port is set to 8 data bits, no parity and one stop bit, and RTS and DTR are
            // raised before it is opened.
            Port = new SerialPort("COM" + NumPort, BaudRate, Parity.None, 8, StopBits.One);
            Port.RtsEnable = true;
            Port.DtrEnable = true;

            try
            {
                Port.Open();
            }
            catch
            {
                // If opening fails, a message box is shown and false is returned; Port then still
                // holds the unopened object.
                MessageBox.Show("Технологический COM" + NumPort + " - не найден!");
                return false;
            }
            return true;
        }

        public void ClosePort()
        {
            if (Port != null && Port.IsOpen)
            {
                Port.Close();
                Port = null;
            }
        }

        public void Send(string str_bt)
        {
            Port.Write(str_bt);
            // The 50 ms pause after each write spaces out consecutive commands sent in a loop.
            Thread.Sleep(50);
        }

        public void Getch(ref char c)
        {
            // Only called after BytesToRead reports data, so the read does not wait for a byte to
            // arrive.
            c = (char)Port.ReadByte();
        }

        public bool AnalysState()
        {
            if (!Port.CtsHolding)
            {
                MessageBox.Show("Технологический COM" + NumPort + " - нет сигнала CTS!");
                return false;
            }
            return true;
        }

        private char ControlSum(string cmdStr)
        {
            char sum = '\0';
            for (int i = 0; i < cmdStr.Length; i++)
            {
                sum ^= cmdStr[i];
            }
            return sum;
        }

        public void AnalyseText(string msg)
        {
            int i = -1;
            int k = -1;
            
            msg = msg.ToUpper();
            // Text before the first '@' is discarded, and a final piece with no closing '@' is
            // dropped. For "x@a@b@c", "@A@" and "@B@" are queued and "C" is not. With no '@', i is
            // -1, nothing is removed and the loop never runs.
            i = msg.IndexOf("@");
            msg = msg.Remove(0, i + 1);
            
            while (i > -1)
            {
                k = msg.IndexOf("@");
                if (k > -1)
                {
                    cmdMsg.Add("@" + msg.Substring(0, k) + "@");
                    // The closing '@' is kept so that the next IndexOf finds it at position 0 and
                    // Remove strips it.
                    msg = msg.Remove(0, k);
                }
                i = msg.IndexOf("@");
                msg = msg.Remove(0, i + 1);
            }

            if (cmdMsg.Count > 0)
            {
                if (InitPort())
                {
                    if (AnalysState())
                    {
                        for (i = 0; i < cmdMsg.Count; i++)
                        {
                            Send(cmdMsg[i].ToString());
                        }

                        char ch = ' ';
                        int t = 0;

                        // Waits for the reply. It looks 10 times, every 200 ms, reads a character
                        // when one has come, stops at the first '@', and stops early if CTS drops.
                        do
                        {
                            Thread.Sleep(200);
                            if (!AnalysState())
                            {
                                break;
                            }

                            if (Port.BytesToRead > 0)
                            {
                                Getch(ref ch);
                            }
                            t++;
                        } while (ch != '@' && t < 10);
                    }

                    // Runs even when the CTS check fails, so the port is always closed after a
                    // successful open.
                    ClosePort();
                }
            }
        }
    }
}
