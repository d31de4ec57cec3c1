/*
 * Encodes outgoing messages into fixed-size blocks of DTMF symbols, decodes incoming blocks back
 * into protocol stages, and turns symbol strings into tone and pause steps for a generator.
 * Outgoing text is built with the AddVal and AddStr helpers, split by GetCountBlock or GetOneBlock
 * into 63-symbol blocks that carry a packet id, block count, block number and CRC, and then
 * scheduled through CreateDTMF. Incoming blocks pass through UnPackDTMF, which gathers them in the
 * shared static receive table until all have arrived and then calls UnpackTable to act on the
 * stage code. Stage handlers update Setting, the template and mask tables and running results, and
 * return the next action. The sync lists stay null until Init runs.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

using System.IO;
using System.Data.Common;
using SQLiteEngine;
using System.Data;


namespace CommonData
{
    public static class DTMF_Modem
    {

        public const int DTMF_Delay_ms = 500;

        //----------------------------
        public static int cntModemSymbols = 50;
        /// <summary>
        /// Thirteen extra symbols per block: a 2-digit packet id, a 3-digit block count, a 3-digit
        /// block number and a 5-digit CRC. A full block is therefore 50 + 13 = 63 symbols, the
        /// length UnPackDTMF and CheckCRC16 expect.
        /// </summary>
        public static int cntAddModemSymbols = 13;
        public static int cntFullModemSymbols = cntModemSymbols + cntAddModemSymbols;
        //----------------------------
        public static int Gen_Pulse_ms = 60;
        public static int Gen_Pause_ms = 60;
        /// <summary>
        /// Airtime of one full block with these defaults: 63 × (60 + 60) = 7560 ms. Static field
        /// initializers run once, in textual order, so later changes to Gen_Pulse_ms or
        /// Gen_Pause_ms do not update this value.
        /// </summary>
        public static int tmFullModemSymbols_ms = cntFullModemSymbols * (Gen_Pulse_ms + Gen_Pause_ms);
        public static int WaitQuote_ms = 5000;
        //----------------------------


        //для отправки
        public static short ReceiveCnt_Block = 0;
        /// <summary>
        /// Id of the packet being sent. GetNextUidPack draws it from 1 to 98, and every block of
        /// that packet carries it as its first two digits.
        /// </summary>
        public static byte send_uid_pack = 0;
        /// <summary>
        /// Recently used outgoing packet ids, oldest first. GetNextUidPack keeps at most 21 of them
        /// and never reuses an id that is still in the list.
        /// </summary>
        public static ArrayList table_send_uid_pack = new ArrayList();


        //для приема
        public static byte rec_uid_pack = 0;
        public static bool StartReceive = false;
        /// <summary>
        /// Payloads of the packet being assembled, keyed by block number as a boxed int. Each value
        /// is the 50 symbols between the header and the CRC. InitReceiveTable resets it together
        /// with rec_uid_pack and ReceiveCnt_Block.
        /// </summary>
        public static Hashtable ReceiveValues;
        /// <summary>
        /// Filled by UnpackTable: short block numbers for a RepeatAnyBlock stage, or int mask ids
        /// for a SendQuoteMask stage. A reader has to know which stage last filled it before
        /// unboxing the entries.
        /// </summary>
        public static ArrayList arrRepeatBlock = new ArrayList();
        /// <summary>
        /// Comma-separated list of every missing block number, for example "2,5". UnPackDTMF builds
        /// it when the last-numbered block arrives while other blocks are still absent.
        /// </summary>
        public static string RepeatBlock;
        /// <summary>
        /// The same missing block numbers written as 3-digit groups, for example "002005", capped
        /// at (50 - 2) / 6 = 8 entries.
        /// </summary>
        public static string msg_RepeatBlock;

        //для обновлений адреса
        public static Hashtable new_AddressValues = new Hashtable();
        /// <summary>
        /// Current address fields keyed by int (see Update_curAddress). new_AddressValues uses
        /// string keys, so UnpackTable applies int.Parse to each of those keys before it compares.
        /// </summary>
        public static Hashtable cur_AddressValues = new Hashtable();

        public static Hashtable TemplateMask = new Hashtable();

        /// <summary>
        /// Masks announced by the peer in a CheckMasks stage. Each maps the peer's mask id to an
        /// ID_ReceiveMask that holds the local id, or -1 until UnPackMask inserts the mask.
        /// UnPackTemplate uses it to rewrite mask ids inside norms.
        /// </summary>
        public static Hashtable ReceiveTemplateMask = new Hashtable();

        /// <summary>
        /// Read in pairs by GetCRC16. For n = symbol XOR current crch, entry 2n is XORed with crcl
        /// to give the new crch and entry 2n+1 becomes the new crcl. Indexes therefore run from 0
        /// to 511.
        /// </summary>
        public static byte[] magic = {
                               0, 0, 193, 192, 129, 193, 64, 1, 1, 195,192, 3, 128,
                            2,  65,194,  1,198, 192,  6, 128,  7,  65,199,  0,  5,193,197,129,196,  64,
                            4,  1,204,192, 12,128, 13,  65,205,  0, 15,193,207,129,206,  64, 14,
                            0, 10,193,202,129,203,  64, 11,  1,201,192,  9,128,  8,  65,200,
                            1,216,192, 24,128, 25,  65,217,  0, 27,193,219,129,218,  64, 26,
                            0, 30,193,222,129,223,  64, 31,  1,221,192, 29,128, 28,  65,220,
                            0, 20,193,212,129,213,  64, 21,  1,215,192, 23,128, 22,  65,214,
                            1,210,192, 18,128, 19,  65,211,  0, 17,193,209,129,208,  64, 16,
                            1,240,192, 48,128, 49,  65,241,  0, 51,193,243,129,242,  64, 50,
                            0, 54,193,246,129,247,  64, 55,  1,245,192, 53,128, 52,  65,244,
                            0, 60,193,252,129,253,  64, 61,  1,255,192, 63,128, 62,  65,254,
                            1,250,192, 58,128, 59,  65,251,  0, 57,193,249,129,248,  64, 56,
                            0, 40,193,232,129,233,  64, 41,  1,235,192, 43,128, 42,  65,234,
                            1,238,192, 46,128, 47,  65,239,  0, 45,193,237,129,236,  64, 44,
                            1,228,192, 36,128, 37,  65,229,  0, 39,193,231,129,230,  64, 38,
                            0, 34,193,226,129,227,  64, 35,  1,225,192, 33,128, 32,  65,224,
                            1,160,192, 96,128, 97,  65,161,  0, 99,193,163,129,162,  64, 98,
                            0,102,193,166,129,167,  64,103,  1,165,192,101,128,100,  65,164,
                            0,108,193,172,129,173,  64,109,  1,175,192,111,128,110,  65,174,
                            1,170,192,106,128,107,  65,171,  0,105,193,169,129,168,  64,104,
                            0,120,193,184,129,185,  64,121,  1,187,192,123,128,122,  65,186,
                            1,190,192,126,128,127,  65,191,  0,125,193,189,129,188,  64,124,
                            1,180,192,116,128,117,  65,181,  0,119,193,183,129,182,  64,118,
                            0,114,193,178,129,179,  64,115,  1,177,192,113,128,112,  65,176,
                            0, 80,193,144,129,145,  64, 81,  1,147,192, 83,128, 82,  65,146,
                            1,150,192, 86,128, 87,  65,151,  0, 85,193,149,129,148,  64, 84,
                            1,156,192, 92,128, 93,  65,157,  0, 95,193,159,129,158,  64, 94,
                            0, 90,193,154,129,155,  64, 91,  1,153,192, 89,128, 88,  65,152,
                            1,136,192, 72,128, 73,  65,137,  0, 75,193,139,129,138,  64, 74,
                            0, 78,193,142,129,143,  64, 79,  1,141,192, 77,128, 76,  65,140,
                            0, 68,193,132,129,133,  64, 69,  1,135,192, 71,128, 70,  65,134,
                            1,130,192, 66,128, 67,  65,131,  0, 65,193,129,129,128,  64, 64
        };
        /// <summary>
        /// Alphabet for AddStrToMsg and GetStrFromMsg. A character travels as its 3-digit index in
        /// this string: space is 000, '0' is 001, 'A' is 021. The doubled quote inside the verbatim
        /// literal is a single '"' character. Changing the order changes every coded string, so the
        /// encoder and decoder must share the same table.
        /// </summary>
        public static string SymTable = @" 0123456789QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnmЁЙЦУКЕНГШЩЗХЪФЫВАПРОЛДЖЭЯЧСМИТЬБЮёйцукенгшщзхъфывапролджэячсмитьбю~`!@""#№$,.;:%^&?/\*()-=_+[]{}'|<>";

        /// <summary>
        /// GUID of the template named in the latest Call stage. The SendTemplate stage looks it up,
        /// and UnPackTemplate stores it in the new template row.
        /// </summary>
        public static string s_guidTemplate;

        /// <summary>
        /// Raw result section from the latest SendResult stage: everything after its 4-digit count,
        /// including any zero padding.
        /// </summary>
        public static string arr_result;

        /// <summary>
        /// Two lists of twelve four-digit tone strings each. Both are null until Init runs.
        /// </summary>
        public static ArrayList DTMF_sync1;
        public static ArrayList DTMF_sync2;

        /// <summary>
        /// Builds both sync lists anew on every call and discards any earlier lists. A capacity of
        /// 15 only presizes each list; each receives 12 entries, in the order added.
        /// </summary>
        public static void Init()
        {
            DTMF_sync1 = new ArrayList(15);
            DTMF_sync1.Add("7181");
            DTMF_sync1.Add("1718");
            DTMF_sync1.Add("6171");
            DTMF_sync1.Add("1617");
            DTMF_sync1.Add("5161");
            DTMF_sync1.Add("1516");
            DTMF_sync1.Add("4151");
            DTMF_sync1.Add("1415");
            DTMF_sync1.Add("3141");
            DTMF_sync1.Add("1314");
            DTMF_sync1.Add("2131");
            DTMF_sync1.Add("1213");

            DTMF_sync2 = new ArrayList(15);
            DTMF_sync2.Add("2324");
            DTMF_sync2.Add("3242");
            DTMF_sync2.Add("2425");
            DTMF_sync2.Add("4252");
            DTMF_sync2.Add("2526");
            DTMF_sync2.Add("5262");
            DTMF_sync2.Add("2627");
            DTMF_sync2.Add("6272");
            DTMF_sync2.Add("2728");
            DTMF_sync2.Add("7282");
            DTMF_sync2.Add("2829");
            DTMF_sync2.Add("8292");
        }


        //===================================================

        //--------- Формирует произвольный код пакета------------
        public static void GetNextUidPack()
        {
            // Trims the history before drawing. When the list already holds 21 ids, the oldest is
            // dropped, so after the add below it again holds at most 21.
            if (table_send_uid_pack.Count > 20)
            {
                table_send_uid_pack.RemoveAt(0);
            }
            // The seed is the millisecond part of the clock, 0 to 999. Repeats among recent
            // packets are prevented by the history check in the loop, not by the seed.
            Random rnd = new Random(Math.Abs(DateTime.Now.Millisecond));
            do
            {
                // Next(99) returns 0 to 98, and the loop condition rejects 0. Because rec_uid_pack
                // resets to 0, every real packet id differs from it, so UnPackDTMF starts a new
                // receive table on the first block of a fresh packet.
                send_uid_pack = (byte)(rnd.Next(99));
            }
            while (table_send_uid_pack.Contains(send_uid_pack)||send_uid_pack==0);
            table_send_uid_pack.Add(send_uid_pack);
        }
        //-------формирует блоки-------------
        public static void GetCountBlock(ref ArrayList arr_msg, string str_msg)
        {
            // One more than the number of whole 50-symbol chunks. Example: 120 symbols gives 120 /
            // 50 + 1 = 3 blocks carrying 50, 50 and 20 text symbols.
            int CntBlock = str_msg.Length / cntModemSymbols + 1;
            arr_msg.Clear();
            // All blocks from this call share one fresh packet id. The receiver uses that id to
            // group them and to drop what it held of any earlier packet.
            GetNextUidPack();
            string msg = "";
            for (int i = 0; i < CntBlock; i++)
            {
                msg = "";
                // Header: 2-digit packet id, 3-digit total, then the 1-based 3-digit block number.
                // The count and number must stay below 1000 for the widths to hold.
                AddVal2ToMsg(ref msg, send_uid_pack);
                AddVal3ToMsg(ref msg, CntBlock);
                AddVal3ToMsg(ref msg, i + 1);
                // k is how far the end of this block reaches past the end of the text; a negative
                // k means a full 50-symbol chunk remains. Example: for 120 symbols and i = 2, k =
                // 150 - 120 = 30, so 20 symbols are copied and 30 zeros appended.
                int k = (i + 1) * cntModemSymbols - str_msg.Length;
                if (k < 0)
                {
                    msg += str_msg.Substring(i * cntModemSymbols, cntModemSymbols);
                }
                else
                {
                    msg += str_msg.Substring(i * cntModemSymbols, cntModemSymbols - k);
                    for (int j = 0; j < k; j++)
                    {
                        // Zero padding. The Call field loop and the RepeatAnyBlock reader in
                        // UnpackTable both stop at a zero code or block number, so the padding
                        // reads as end of data rather than as extra fields.
                        msg += "0";
                    }
                }
                // The CRC covers the 58 header and payload symbols before ConvertMsgToTone
                // upper-cases them. CheckCRC16 recomputes it on the received upper-cased text, so
                // the two agree only while the block holds no lower-case letters.
                ushort crc16 = GetCRC16(msg);
                // Five digits hold any ushort (0 to 65535). CheckCRC16 reads them back from the
                // last five symbols.
                AddVal5ToMsg(ref msg, crc16);
                ConvertMsgToTone(ref msg);
                arr_msg.Add(msg);
            }
        }

        /// <summary>
        /// Single-block form of GetCountBlock. It always announces block 1 of 1, and text longer
        /// than 50 symbols is cut to its first 50 rather than split.
        /// </summary>
        public static void GetOneBlock(ref string arr_msg, string str_msg)
        {
            // A new packet id is drawn each time, so the receiver treats even a resent single
            // block as a new packet and clears its table.
            GetNextUidPack();
            string msg = "";
            AddVal2ToMsg(ref msg, send_uid_pack);
            AddVal3ToMsg(ref msg, 1);
            AddVal3ToMsg(ref msg, 1);
            // For a 12-symbol text, k = 50 - 12 = 38, which gives the 12 symbols followed by 38
            // zeros.
            int k = cntModemSymbols - str_msg.Length;
            if (k < 0)
            {
                msg += str_msg.Substring(0, cntModemSymbols);
            }
            else
            {
                msg += str_msg.Substring(0, str_msg.Length);
                for (int j = 0; j < k; j++)
                {
                    msg += "0";
                }
            }
            ushort crc16 = GetCRC16(msg);
            AddVal5ToMsg(ref msg, crc16);
            ConvertMsgToTone(ref msg);
            arr_msg = msg;
        }

        //---- Дополнения к сообщениям----
        public static void AddStrToMsg(ref string str_msg, string Val, int code)
        {
            // Coded field: a 2-digit code, a 3-digit character count, then each character as its
            // 3-digit SymTable index. For code 3 and "A1" this appends "03002021002". The code
            // must stay below 100 to keep two digits.
            AddVal2ToMsg(ref str_msg, (byte)code);
            int k = Val.Length;
            AddVal3ToMsg(ref str_msg, k);
            for (int j = 0; j < k; j++)
            {
                int ch = SymTable.IndexOf(Val[j]);
                // IndexOf returns -1 for a character missing from SymTable; it is then sent as the
                // index of '?', so the peer sees '?' in its place.
                if (ch < 0) ch = SymTable.IndexOf('?');
                AddVal3ToMsg(ref str_msg, ch);
            }
        }

        /// <summary>
        /// Uncoded variant with the same count and index layout but no 2-digit field code. The
        /// three-argument GetStrFromMsg reads it back.
        /// </summary>
        public static void AddStrToMsg(ref string str_msg, string Val)
        {
            int k = Val.Length;
            AddVal3ToMsg(ref str_msg, k);
            for (int j = 0; j < k; j++)
            {
                int ch = SymTable.IndexOf(Val[j]);
                if (ch < 0) ch = SymTable.IndexOf('?');
                AddVal3ToMsg(ref str_msg, ch);
            }
        }

        //--- Распаковка сообщений---

        public static void GetStrFromMsg(ref string str_val, string msg, ref int k)
        {
            // k is a read cursor shared with the caller: it enters at the count and leaves just
            // past the last index. The count is parsed as a byte, so at most 255 characters can be
            // read. Text is appended to str_val, so callers pass in an empty string.
            int j = byte.Parse(msg.Substring(k, 3));
            k += 3;
            for (int i = 0; i < j; i++)
            {
                // Each 3-digit group indexes SymTable. A value past the end of the table throws
                // IndexOutOfRangeException.
                str_val += SymTable[Int32.Parse(msg.Substring(k + i * 3, 3))];
            }
            k += j * 3;
        }
        public static void GetStrFromMsg(ref string str_val, string msg, ref int k, ref int code)
        {
            // A zero code returns after consuming only the two code digits. UnpackTable relies on
            // this to find the end of the address fields, including the end marked by the zero
            // padding.
            code = byte.Parse(msg.Substring(k, 2));
            k += 2;
            if (code == 0)
            {
                return;
            }
            int j = byte.Parse(msg.Substring(k, 3));
            k += 3;

            for (int i = 0; i < j; i++)
            {
                str_val += SymTable[Int32.Parse(msg.Substring(k + i * 3, 3))];
            }
            k += j * 3;
        }

        //добавляет однобайтовое значение в сообщение (результат)
        public static void AddVal2ToMsg(ref string str_msg, byte Val)
        {
            // "d2" pads to at least two digits, so 7 gives "07". A value of 100 or more would give
            // three digits and shift every later field, so fields read as two digits need values
            // below 100.
            str_msg = str_msg + Val.ToString("d2");
        }
        //добавляет трехбайтовое значение в сообщение (результат - 3 байта)
        public static void AddVal3ToMsg(ref string str_msg, int Val)
        {
            // "d3" turns 5 into "005". Values of 1000 or more widen the field and misalign what
            // follows.
            str_msg = str_msg + Val.ToString("d3");
        }
        //добавляет четырехбайтовое значение в сообщение (результат - 4 байта)
        // A negative value (to -99) keeps the 4 symbols: its minus goes as "**", as the messages
        // write it.
        public static void AddVal4ToMsg(ref string str_msg, int Val)
        {
            str_msg = str_msg + (Val < 0 ? Val.ToString("d2").Replace("-", "**") : Val.ToString("d4"));
        }
        //добавляет пятибайтовое значение в сообщение (результат - 5 байт)
        public static void AddVal5ToMsg(ref string str_msg, int Val)
        {
            // "d5" is used for CRCs and parameter ids: 42 gives "00042" and 65535 gives "65535".
            str_msg = str_msg + Val.ToString("d5");
        }
        public static void Add_s_guidToMsg(ref string str_msg, string s_guid)
        {
            // Upper-casing first gives lower-case hex letters the same codes as upper-case ones.
            // Each letter A to F becomes a distinct three-symbol group of '*' and '#'; digits pass
            // through unchanged.
            s_guid = s_guid.ToUpper();
            s_guid = s_guid.Replace("A", "***");
            s_guid = s_guid.Replace("B", "**#");
            s_guid = s_guid.Replace("C", "*##");
            s_guid = s_guid.Replace("D", "###");
            s_guid = s_guid.Replace("E", "##*");
            // The replacements insert only '*' and '#', so no later Replace can match text
            // produced by an earlier one. Example: "1a" becomes "1A" and then "1***".
            s_guid = s_guid.Replace("F", "#**");

            // The prefix counts symbols after expansion, 4 for "1***", and the receiver reads
            // exactly that many. The expanded length therefore has to fit in two digits.
            byte byte_num = (byte)(s_guid.Length);
            AddVal2ToMsg(ref str_msg, byte_num);
            str_msg = str_msg + s_guid;
        }

        public static void Get_s_guidFromMsg(string str_msg, ref string s_guid, ref int k)
        {
            // Reads the 2-digit length and then exactly that many symbols, moving k past both.
            int n = byte.Parse(str_msg.Substring(k, 2));
            k += 2;
            s_guid = str_msg.Substring(k, n);
            k += n;

            s_guid = s_guid.ToUpper();
            Hashtable h = new Hashtable();
            h["***"] = "A";
            h["**#"] = "B";
            h["*##"] = "C";
            h["###"] = "D";
            h["##*"] = "E";
            h["#**"] = "F";
            // Each three-symbol group that starts at a '*' or '#' is turned back into A to F;
            // digits are left alone.
            ReplaceStr(ref s_guid, h, 3);
        }
        //--------------------------------------------------------
        public static void ReplaceStr(ref string str_val, Hashtable val, int cnt_pos)
        {
            // Finds the first '*' or '#', takes cnt_pos symbols from there, and swaps them for the
            // mapped value. Every '*' or '#' must start a complete group: an unmapped group makes
            // val[s_fnd] null so ToString throws NullReferenceException, and too few trailing
            // symbols make Substring throw.
            string _str_val = str_val;

            char[] chs = ("*#").ToCharArray();
            int fnd;
            // The loop ends because the mapped values contain no '*' or '#', so each pass removes
            // one group. Example with cnt_pos 2 and the mask map: "1**2##5" becomes "1-2##5" and
            // then "1-2.5".
            while ((fnd = _str_val.IndexOfAny(chs, 0)) > -1)
            {
                string s_fnd = _str_val.Substring(fnd, cnt_pos);
                _str_val = _str_val.Remove(fnd, cnt_pos);
                _str_val = _str_val.Insert(fnd, val[s_fnd].ToString());
            }
            str_val = _str_val;
        }

        public static void ConvertMsgToTone(ref string str_msg)
        {
            // Only upper-cases the text. CreateDTMF upper-cases again when it turns the characters
            // into tones.
            str_msg = str_msg.ToUpper();
        }

        public static void InitReceiveTable()
        {
            // An existing table is cleared in place rather than replaced. Resetting rec_uid_pack
            // to 0 means the next block, whose id is never 0, always starts a new packet.
            if (ReceiveValues == null)
                ReceiveValues = new Hashtable();
            else
                ReceiveValues.Clear();
            ReceiveCnt_Block = 0;
            rec_uid_pack = 0;
        }


        public static void Update_curAddress(Setting.SettParamEnum idx, string str_Val)
        {
            // The key is the enum's int value, the same form UnpackTable produces by applying
            // int.Parse to the string keys of new_AddressValues.
            cur_AddressValues[(int)idx] = str_Val;
        }

        //--------- распаковывает сообщение с номером блоков----------
        public static int UnPackDTMF(string strDTMF, ref short tmpCnt_Block, ref short tmpNum_Block, ref bool NewSession)
        {
            // Stays 0, the value of STAGE_MODEM.Call, when the block is stored but the packet is
            // not yet complete and no gap report is due.
            int RES = (int)STAGE_MODEM.Call;
            // A CRC failure returns -1, the value of DO_STAGE_MODEM.NoCRC16, before anything is
            // parsed or stored.
            if (!CheckCRC16(strDTMF))
            {
                return -1;
            }

            int k = 0;
            // Header layout mirrors GetCountBlock: 2-digit id, 3-digit count, 3-digit number, then
            // 50 payload symbols. The trailing CRC is not kept.
            byte uid_pack = byte.Parse(strDTMF.Substring(k, 2)); k += 2;
            tmpCnt_Block = Int16.Parse(strDTMF.Substring(k, 3)); k += 3; //получаем  количество блоков
            tmpNum_Block = Int16.Parse(strDTMF.Substring(k, 3)); k += 3; //получаем  номер блока
            string sls = strDTMF.Substring(k, cntModemSymbols);
            // A different id means a new packet: the table is cleared and the announced count is
            // taken from this block. Later blocks of the same packet do not change
            // ReceiveCnt_Block.
            if (uid_pack != rec_uid_pack || ReceiveValues == null)
            {
                InitReceiveTable();
                rec_uid_pack = uid_pack;
                ReceiveCnt_Block = tmpCnt_Block;
            }
            // Stored under an int key so UnpackTable can index it with its int loop variable. A
            // repeated block overwrites its slot without raising Count.
            ReceiveValues[(int)tmpNum_Block] = sls;
            // The packet is complete once the number of distinct block numbers equals the
            // announced count. Example: with a count of 3 and blocks arriving as 1, 3, 2, assembly
            // finishes on block 2.
            if (ReceiveValues.Count == ReceiveCnt_Block)
            {
                RES = UnpackTable(ref NewSession);
            }
            else
            {
                // The last-numbered block arriving while others are missing triggers a gap report.
                // Example: a count of 5 with blocks 1, 2, 4 and 5 received gives RepeatBlock "3"
                // and msg_RepeatBlock "003". A gap noticed only before the last block arrives
                // produces no report and returns 0.
                if (ReceiveCnt_Block == tmpNum_Block)
                {
                    RepeatBlock = "";
                    msg_RepeatBlock = "";
                    int cnt = 0;
                    for (short i = 1; i <= ReceiveCnt_Block; i++)
                    {
                        if (!ReceiveValues.ContainsKey((int)i))
                        {
                            cnt++;
                            // Only the first (50 - 2) / 6 = 8 missing numbers go into
                            // msg_RepeatBlock, while RepeatBlock lists all of them.
                            if (cnt <= (cntModemSymbols - 2) / 6)
                                AddVal3ToMsg(ref msg_RepeatBlock, i);

                            if (RepeatBlock != "")
                                RepeatBlock += ",";
                            RepeatBlock += i.ToString();
                        }
                    }
                    RES = (int)DO_STAGE_MODEM.NoAnyBlocks;
                }
            }
            return RES;
        }

        //--------- собирает принятые блоки и разбирает сообщение----------
        public static int UnpackTable(ref bool NewSession)
        {
            int RES = (int)STAGE_MODEM.Call;
            string msg = "";
            // Joins the payloads in block order 1 to Count. A missing key in that range returns
            // null from the Hashtable and makes ToString throw, which is why this runs only after
            // UnPackDTMF has seen every number.
            for (int i = 1; i <= ReceiveValues.Count; i++)
            {
                msg += ReceiveValues[i].ToString();
            }
            int k = 0;
            // The first two digits of the joined message are the stage code. The rest is read
            // through the shared cursor k.
            byte stage = byte.Parse(msg.Substring(k, 2)); k += 2;
            // Cleared on every call, so only the stage handled now can request a template or
            // address reload.
            Setting.id_ReloadTemplate = -1;
            Setting.bReloadAddress = false;
            switch (stage)
            {
                case (byte)STAGE_MODEM.Call:
                    byte version = byte.Parse(msg.Substring(k, 2)); k += 2;
                    // Only protocol version 2 is accepted. Any other version answers with the
                    // version-error quote and skips the rest of the Call.
                    if (version != 2)
                    {
                        RES = (int)DO_STAGE_MODEM.SendQuoteErrorVersionModem;
                        break;
                    }
                    byte session = byte.Parse(msg.Substring(k, 2)); k += 2;
                    // A changed session number restarts the counter at 1 and reports the change
                    // through NewSession. A repeated session number leaves NewSession as it was
                    // passed in.
                    if (session != Setting.curr_session)
                    {
                        Setting.curr_cnt = 1;
                        Setting.curr_session = session;
                        NewSession = true;
                    }
                    Get_s_guidFromMsg(msg, ref s_guidTemplate, ref k);
                    // Separators are inserted into the fourteen digits at increasing offsets, each
                    // insert shifting the later ones. Example: "12345678901234" becomes
                    // "1234.56.78 90:12:34". Both Setting date fields receive the same string.
                    string date = msg.Substring(k, 14);
                    date = date.Insert(4, ".");
                    date = date.Insert(7, ".");
                    date = date.Insert(10, " ");
                    date = date.Insert(13, ":");
                    date = date.Insert(16, ":");
                    Setting.DateStartCurrCycle = date;
                    Setting.DateStartScn = date;
                    // TickCount is taken when the Call is decoded and marks the start of the cycle
                    // in milliseconds.
                    Setting.StartRealCycle = Environment.TickCount;
                    k += 14;
                    // Cleared before parsing, so fields that are absent from this Call do not
                    // carry over from an earlier one.
                    new_AddressValues.Clear();
                    // Reads coded fields until a zero code appears (explicit end or zero padding)
                    // or fewer than two symbols remain.
                    while (k < msg.Length)
                    {
                        int code = 0;
                        string val = "";
                        if (msg.Length - k < 2)
                            break;
                        GetStrFromMsg(ref val, msg, ref k, ref code);
                        if (code == 0)
                            break;
                        // Each field code maps to a fixed address key. An unlisted code is still
                        // read in full, so the cursor advances past it, but its value is dropped.
                        switch (code)
                        {
                            case 3: new_AddressValues["169"] = val; break;
                            case 4: new_AddressValues["170"] = val; break;
                            case 1: new_AddressValues["172"] = val; break;
                            case 2: new_AddressValues["173"] = val; break;
                            case 20: new_AddressValues["174"] = val; break;
                            case 21: new_AddressValues["175"] = val; break;
                            case 22: new_AddressValues["176"] = val; break;
                            case 23: new_AddressValues["177"] = val; break;
                            case 24: new_AddressValues["178"] = val; break;
                            case 25: new_AddressValues["179"] = val; break;
                            case 26: new_AddressValues["180"] = val; break;
                            case 10: new_AddressValues["181"] = val; break;
                            case 11: new_AddressValues["182"] = val; break;
                            case 12: new_AddressValues["183"] = val; break;
                            case 13: new_AddressValues["184"] = val; break;
                            case 14: new_AddressValues["185"] = val; break;
                            case 15: new_AddressValues["186"] = val; break;
                            case 16: new_AddressValues["187"] = val; break;
                        }
                    }
                    DataSet ds = new DataSet();
                    // If the template is known locally, the code chooses between switching
                    // template, reloading the address, or accepting the block. If it is unknown,
                    // the peer is answered with NoFindTemplate.
                    if (Setting.FindRowInTable(ds, "Table_TEMPLATE", "S_GUID", s_guidTemplate))
                    {
                        int id_template = int.Parse(ds.Tables["Table_TEMPLATE"].Rows[0]["ID_TEMPLATE"].ToString());
                        string name = ds.Tables["Table_TEMPLATE"].Rows[0]["NAME"].ToString();
                        string lastupdates = ds.Tables["Table_TEMPLATE"].Rows[0]["LASTUPDATES"].ToString();
                        // A template different from the current one takes priority, and the
                        // address is not compared in that case.
                        if (id_template != Setting.curID_Template)
                        {
                            RES = (int)DO_STAGE_MODEM.ReloadTemplate;
                            Setting.id_ReloadTemplate = id_template;
                            Setting.name_ReloadTemplate = Path.GetFileName(name) + "/" + Setting.GetUpdatesStringFmt(lastupdates);
                        }
                        else
                        {
                            // Only fields sent in this Call are compared. A current field that the
                            // peer did not send never causes a reload.
                            bool bSameAddress = true;
                            foreach (DictionaryEntry de in new_AddressValues)
                            {
                                // This compares against cur_AddressValues indexed by the numeric
                                // key. A field with no current value differs from the one received.
                                if (de.Value.ToString() != Convert.ToString(cur_AddressValues[int.Parse(de.Key.ToString())]))
                                {
                                    bSameAddress = false;
                                    break;
                                }
                            }
                            if (!bSameAddress)
                            {
                                RES = (int)DO_STAGE_MODEM.ReloadAddress;
                                Setting.bReloadAddress = true;
                            }
                            else
                            {
                                RES = (int)DO_STAGE_MODEM.AccessBlock;
                            }
                        }
                    }
                    else
                    {
                        RES = (int)DO_STAGE_MODEM.NoFindTemplate;
                    }
                    break;
                // These stages carry no data and map straight to the next action.
                case (byte)STAGE_MODEM.Access_Call:
                    RES = (int)DO_STAGE_MODEM.SendSyncSignal;
                    break;
                case (byte)STAGE_MODEM.SendSyncSignal:
                    RES = (int)DO_STAGE_MODEM.AccessQuote;
                    break;
                case (byte)STAGE_MODEM.ManyLoss:
                    RES = (int)DO_STAGE_MODEM.RepeatAllBlock;
                    break;
                case (byte)STAGE_MODEM.RepeatAnyBlock:
                    RES = (int)DO_STAGE_MODEM.RepeatAnyBlock;
                    short num_block = 0;
                    arrRepeatBlock.Clear();
                    // Block numbers start after the 2-digit stage code, three digits each. Reading
                    // stops at the first 0 (the padding) or when fewer than three symbols remain,
                    // because num_block then stays 0. Example: "02003007000…" gives blocks 3 and
                    // 7.
                    for (int i = 0; i < msg.Length; i++)
                    {
                        num_block = 0;
                        if (2 + i * 3 + 3 <= msg.Length)
                            num_block = short.Parse(msg.Substring(2 + i * 3, 3));
                        if (num_block <= 0)
                            break;
                        arrRepeatBlock.Add(num_block);
                    }
                    break;
                case (byte)STAGE_MODEM.NoFindTemplate:
                    RES = (int)DO_STAGE_MODEM.CheckMasks;
                    break;
                case (byte)STAGE_MODEM.CheckMasks:
                    ReceiveTemplateMask.Clear();
                    // Layout: a 2-digit count, then for each mask a 4-digit peer id and its coded
                    // GUID, then the 4-digit file number.
                    int cnt_mask = int.Parse(msg.Substring(k, 2)); k += 2;
                    DataSet ds_mask = new DataSet();
                    // rm is a struct, so each assignment into ReceiveTemplateMask stores a
                    // separate copy. Reusing rm for the next mask leaves the stored entries
                    // unchanged.
                    ID_ReceiveMask rm = new ID_ReceiveMask();
                    for (int i = 0; i < cnt_mask; i++)
                    {
                        rm.ID_receive = int.Parse(msg.Substring(k, 4)); k += 4;
                        rm.s_guid = "";
                        Get_s_guidFromMsg(msg, ref rm.s_guid, ref k);
                        // A mask absent from the local table gets -1 here, and UnPackMask later
                        // replaces that with the id it inserts.
                        if (Setting.FindRowInTable(ds_mask, "Table_MASK", "S_GUID", rm.s_guid))
                            rm.ID_exists = int.Parse(ds_mask.Tables["Table_MASK"].Rows[0]["ID_MASK"].ToString());
                        else
                            rm.ID_exists = -1;
                        ReceiveTemplateMask[rm.ID_receive] = rm;
                    }
                    // The 4-symbol file number is parsed as short ("**" is its minus). A negative
                    // value skips the file lookup and goes straight to the mask quote.
                    short num_file = short.Parse(msg.Substring(k, 4).Replace("**", "-")); k += 4;
                    string file_name = "";
                    int file_idx = 0;
                    // A non-negative file number that Get_GenFileName cannot resolve answers with
                    // SendQuoteNoP862File; every other case answers with the mask quote.
                    if (num_file > -1 && !Setting.Get_GenFileName(num_file, ref file_name, ref file_idx))
                        RES = (int)DO_STAGE_MODEM.SendQuoteNoP862File;
                    else
                        RES = (int)DO_STAGE_MODEM.SendQuoteMask;
                    break;
                case (byte)STAGE_MODEM.SendQuoteMask:
                    // The peer's request is a 2-digit count followed by 4-digit mask ids. They are
                    // kept as ints in arrRepeatBlock for the SendMask reply.
                    int cnt_req = int.Parse(msg.Substring(k, 2)); k += 2;
                    arrRepeatBlock.Clear();
                    for (int i = 0; i < cnt_req; i++)
                    {
                        int id_mask = int.Parse(msg.Substring(k, 4));
                        arrRepeatBlock.Add(id_mask);
                        k += 4;
                    }
                    RES = (int)DO_STAGE_MODEM.SendMask;
                    break;
                case (byte)STAGE_MODEM.SendMask:
                    // Each mask record advances k by itself, so records must be read in order and
                    // in full.
                    int cnt_recv = int.Parse(msg.Substring(k, 2)); k += 2;
                    for (int i = 0; i < cnt_recv; i++)
                    {
                        UnPackMask(msg, ref k);
                    }
                    RES = (int)DO_STAGE_MODEM.SendQuoteMask;
                    break;
                case (byte)STAGE_MODEM.SendQuoteTemplate:
                    RES = (int)DO_STAGE_MODEM.SendTemplate;
                    break;
                case (byte)STAGE_MODEM.SendQuoteAccessTemplate:
                    RES = (int)DO_STAGE_MODEM.AccessTemplate;
                    break;
                case (byte)STAGE_MODEM.SendQuoteBadDataBase:
                    RES = (int)DO_STAGE_MODEM.BreakCycle;
                    break;
                case (byte)STAGE_MODEM.SendQuoteNoP862File:
                    RES = (int)DO_STAGE_MODEM.NoP862File;
                    break;
                case (byte)STAGE_MODEM.SendQuoteErrorVersionModem:
                    RES = (int)DO_STAGE_MODEM.ErrorVersionModem;
                    break;
                case (byte)STAGE_MODEM.SendQuoteResult:
                    RES = (int)DO_STAGE_MODEM.AccessResult;
                    break;
                case (byte)STAGE_MODEM.SendTemplate:
                    // Same lookup as in the Call stage. If the template already exists locally, no
                    // template data is parsed; otherwise UnPackTemplate reads it starting at k.
                    DataSet ds_tmpl = new DataSet();
                    if (Setting.FindRowInTable(ds_tmpl, "Table_TEMPLATE", "S_GUID", s_guidTemplate))
                    {
                        int id_template = int.Parse(ds_tmpl.Tables["Table_TEMPLATE"].Rows[0]["ID_TEMPLATE"].ToString());
                        string name = ds_tmpl.Tables["Table_TEMPLATE"].Rows[0]["NAME"].ToString();
                        string lastupdates = ds_tmpl.Tables["Table_TEMPLATE"].Rows[0]["LASTUPDATES"].ToString();
                        if (id_template != Setting.curID_Template)
                        {
                            RES = (int)DO_STAGE_MODEM.ReloadTemplate;
                            Setting.id_ReloadTemplate = id_template;
                            Setting.name_ReloadTemplate = Path.GetFileName(name) + "/" + Setting.GetUpdatesStringFmt(lastupdates);
                        }
                        else
                        {
                            RES = (int)DO_STAGE_MODEM.AccessBlock;
                        }
                    }
                    else
                    {
                        RES = UnPackTemplate(msg, ref k);
                    }
                    break;
                case (byte)STAGE_MODEM.SendResult:
                    // UnPackResult consumes the rest of the message.
                    UnPackResult(msg, ref k);
                    RES = (int)DO_STAGE_MODEM.SendQuoteResult;
                    break;
            }
            return RES;
        }

        /// <summary>
        /// Actions returned by UnPackDTMF and UnpackTable. Negative values are block-level
        /// outcomes, and -1 matches the CRC failure return of UnPackDTMF. Every positive value
        /// whose name also appears in STAGE_MODEM has the same number there.
        /// </summary>
        public enum DO_STAGE_MODEM
        {
            RepeatAnyBlock = -4,
            RepeatAllBlock = -3,
            NoAnyBlocks = -2,
            NoCRC16 = -1,
            AccessBlock = 1,
            WaitQuote = 2,           //запрос
            BreakPhase = 3,
            ReloadTemplate = 4,
            SendSyncSignal = 5,
            NoFindTemplate =6,
            ReloadAddress =7,
            AccessQuote=8,           //подтверждение на запрос
            CheckMasks=9,
            SendQuoteMask=10,
            SendMask=11,
            SendQuoteTemplate = 12,
            SendTemplate = 13,
            AccessTemplate = 14,
            SendQuoteAccessTemplate = 15,
            SendResult = 16,
            SendQuoteResult = 17,
            AccessResult = 18,
            SendQuoteBadDataBase = 19,
            BreakCycle = 20,
            NoP862File = 21,
            SendQuoteNoP862File = 22,
            ErrorVersionModem =26,
            SendQuoteErrorVersionModem =27
        }

        /// <summary>
        /// Stage codes carried as the first two digits of a joined message. UnpackTable compares
        /// them as bytes.
        /// </summary>
        public enum STAGE_MODEM : byte
        {
            Call = 0,
            Access_Call = 1,
            RepeatAnyBlock = 2,
            ManyLoss = 3,
            ReloadTemplate = 4,
            SendSyncSignal = 5,
            NoFindTemplate = 6,
            CheckMasks = 9,
            SendQuoteMask = 10,
            SendMask = 11,
            SendQuoteTemplate = 12,
            SendTemplate = 13,
            AccessTemplate = 14,
            SendQuoteAccessTemplate = 15,
            SendResult = 16,
            SendQuoteResult = 17,
            AccessResult = 18,
            SendQuoteBadDataBase = 19,
            BreakCycle = 20,
            NoP862File = 21,
            SendQuoteNoP862File = 22,
            ErrorVersionModem = 26,
            SendQuoteErrorVersionModem = 27
        }

        public static bool CheckCRC16(string strDTMF)
        {
            // The last five symbols are the CRC and everything before them is the text it covers.
            // A string shorter than five symbols makes Substring throw.
            string s_crc = strDTMF.Substring(0, strDTMF.Length - 5);
            string cks_crc = strDTMF.Substring(strDTMF.Length - 5, 5);

            // A '*' or '#' among the CRC digits rejects the block before Int32.Parse, which would
            // throw on those symbols.
            if ((cks_crc.IndexOf("#") > -1) || (cks_crc.IndexOf("*") > -1))
            {
                return false;
            }
            else
            {
                // Five digits can reach 99999, beyond the ushort range. The cast keeps the low 16
                // bits before the comparison.
                ushort ch = (ushort)Int32.Parse(cks_crc);
                ushort ch1 = GetCRC16(s_crc);
                return (ch == ch1);
            }
        }

        public static ushort GetCRC16(string _str)
        {
            // Empty input gives 0 without reading the table.
            if (_str.Length == 0) return 0;
            ushort keySym;
            ushort magicIdx;
            ushort crch = 0, crcl = 0;


            for (int i = 0; i < _str.Length; i++)
            {
                // Each char is cut to its low 8 bits. Coded strings reach this point as digits and
                // symbols, not as raw SymTable letters, so that truncation only affects uncoded
                // text.
                keySym = (byte)_str[i];
                // Both halves stay within 0 to 255 because they come from byte table entries, so
                // the index is at most 2 × 255 + 1 = 511.
                magicIdx = (ushort)(2 * (keySym ^ crch));
                crch = (ushort)(crcl ^ magic[magicIdx++]);
                crcl = (ushort)magic[magicIdx];
            }
            // crcl becomes the high byte of the result and crch the low byte.
            return (ushort)((crcl << 8) + crch);
        }

        public static ushort GetCRC16(byte []b_str)
        {
            if (b_str.Length == 0) return 0;
            ushort keySym;
            ushort magicIdx;
            ushort crch = 0, crcl = 0;

            for (int i = 0; i < b_str.Length; i++)
            {
                keySym = (byte)b_str[i];
                magicIdx = (ushort)(2 * (keySym ^ crch));
                crch = (ushort)(crcl ^ magic[magicIdx++]);
                crcl = (ushort)magic[magicIdx];
            }
            return (ushort)((crcl << 8) + crch);
        }

        public static ushort GetCRC16(byte []b_str,int sz)
        {
            // Same computation limited to the first sz bytes. An empty array, an sz of 0, or an sz
            // larger than the array returns 0 without hashing.
            if (b_str.Length == 0) return 0;
            if (sz == 0) return 0;
            if(sz >b_str.Length)return 0;
            ushort keySym;
            ushort magicIdx;
            ushort crch = 0, crcl = 0;

            for (int i = 0; i < sz; i++)
            {
                keySym = (byte)b_str[i];
                magicIdx = (ushort)(2 * (keySym ^ crch));
                crch = (ushort)(crcl ^ magic[magicIdx++]);
                crcl = (ushort)magic[magicIdx];
            }
            return (ushort)((crcl << 8) + crch);
        }


        public static void CreateDTMF(TStepPhase StepPhase)
        {
            // Starts a fresh schedule: the running time and the generator list are reset, then
            // filled from Gen_Symbol.
            StepPhase.Timer_ms = 0;
            StepPhase.GenParam.Clear();
            CreateDTMF(StepPhase, StepPhase.Gen_Symbol, StepPhase.GenParam);
        }
        //----------передача одного сообщения с аудиокарты ------------
        public static void CreateDTMF(TStepPhase StepPhase, string Gen_Symbol, ArrayList GenParam)
        {
            // Upper-casing lets lower-case a to d select the same tones as A to D.
            string msg = Gen_Symbol.ToUpper();
            for (int i = 0; i < msg.Length; i++)
            {
                bool bDelay = false;
                //таким образом узнаем, добавился ли тон
                int pr_cnt = GenParam.Count;
                // Keypad mapping: the row tone is Gen_L/Gen_F entry 0 to 3 for the rows 1-2-3-A,
                // 4-5-6-B, 7-8-9-C and *-0-#-D. The column tone is entry 4 to 7 by position within
                // that row. Each tone lasts Gen_Pulse_ms.
                if (msg[i] == '1')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[0], StepPhase.Gen_F[0],
                        StepPhase.Gen_L[4], StepPhase.Gen_F[4], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '2')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[0], StepPhase.Gen_F[0],
                        StepPhase.Gen_L[5], StepPhase.Gen_F[5], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '3')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[0], StepPhase.Gen_F[0],
                        StepPhase.Gen_L[6], StepPhase.Gen_F[6], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == 'A')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[0], StepPhase.Gen_F[0],
                        StepPhase.Gen_L[7], StepPhase.Gen_F[7], StepPhase.Gen_Pulse_ms));
                }

                if (msg[i] == '4')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[1], StepPhase.Gen_F[1],
                        StepPhase.Gen_L[4], StepPhase.Gen_F[4], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '5')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[1], StepPhase.Gen_F[1],
                        StepPhase.Gen_L[5], StepPhase.Gen_F[5], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '6')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[1], StepPhase.Gen_F[1],
                        StepPhase.Gen_L[6], StepPhase.Gen_F[6], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == 'B')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[1], StepPhase.Gen_F[1],
                        StepPhase.Gen_L[7], StepPhase.Gen_F[7], StepPhase.Gen_Pulse_ms));
                }

                if (msg[i] == '7')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[2], StepPhase.Gen_F[2],
                        StepPhase.Gen_L[4], StepPhase.Gen_F[4], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '8')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[2], StepPhase.Gen_F[2],
                        StepPhase.Gen_L[5], StepPhase.Gen_F[5], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '9')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[2], StepPhase.Gen_F[2],
                        StepPhase.Gen_L[6], StepPhase.Gen_F[6], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == 'C')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[2], StepPhase.Gen_F[2],
                        StepPhase.Gen_L[7], StepPhase.Gen_F[7], StepPhase.Gen_Pulse_ms));
                }

                if (msg[i] == '*')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[3], StepPhase.Gen_F[3],
                        StepPhase.Gen_L[4], StepPhase.Gen_F[4], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '0')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[3], StepPhase.Gen_F[3],
                        StepPhase.Gen_L[5], StepPhase.Gen_F[5], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == '#')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[3], StepPhase.Gen_F[3],
                        StepPhase.Gen_L[6], StepPhase.Gen_F[6], StepPhase.Gen_Pulse_ms));
                }
                if (msg[i] == 'D')
                {
                    GenParam.Add(new TGenParam(StepPhase.Gen_L[3], StepPhase.Gen_F[3],
                        StepPhase.Gen_L[7], StepPhase.Gen_F[7], StepPhase.Gen_Pulse_ms));
                }
                // ',' adds a silent step of Gen_Delay_ms with all levels and frequencies 0.
                // Characters outside the keypad add nothing at all.
                if (msg[i] == ',')//обработка команды задержки
                {
                    bDelay = true;
                    GenParam.Add(new TGenParam(0, 0, 0, 0, StepPhase.Gen_Delay_ms));
                }
                // A tone is followed by a silent pause, so it costs pulse plus pause, while a
                // delay costs only Gen_Delay_ms. Example with pulse 60, pause 60 and delay 500:
                // "1,2" adds 120 + 500 + 120 = 740 ms to Timer_ms.
                if (pr_cnt != GenParam.Count)//если добавилось тоново другое или 
                {
                    if (!bDelay)
                    {
                        GenParam.Add(new TGenParam(0, 0, 0, 0, StepPhase.Gen_Pause_ms));
                        StepPhase.Timer_ms += (StepPhase.Gen_Pulse_ms + StepPhase.Gen_Pause_ms);
                    }
                    else
                    {
                        StepPhase.Timer_ms += StepPhase.Gen_Delay_ms;
                    }
                }
            }
        }


        public static void PackMask(ref string str_msg, SendMask sm)
        {
            // Writes one mask row in the layout UnPackMask reads: a 4-digit id, the coded name, a
            // 4-digit point count, two length-prefixed arrays, a 2-digit protect value, then
            // BindParam as given.
            DataRow dr = sm.row;
            int id_mask = int.Parse(dr["ID_MASK"].ToString());
            AddVal4ToMsg(ref str_msg, id_mask);

            string name = dr["NAME"].ToString();
            AddStrToMsg(ref str_msg, name);

            short cnt_point = short.Parse(dr["CNT_POINT"].ToString());
            AddVal4ToMsg(ref str_msg, cnt_point);

            // Array text is rewritten into two-symbol groups: '-' to "**", '.' to "##" and ';' to
            // "*#". The length prefix counts the result. Example: "-1.5;2" becomes "**1##5*#2", 9
            // symbols.
            string arr_x = dr["ARR_X"].ToString();
            arr_x = arr_x.Replace("-", "**");
            arr_x = arr_x.Replace(".", "##");
            arr_x = arr_x.Replace(";", "*#");
            AddVal4ToMsg(ref str_msg, arr_x.Length);
            str_msg = str_msg + arr_x;

            string arr_y = dr["ARR_Y"].ToString();
            arr_y = arr_y.Replace("-", "**");
            arr_y = arr_y.Replace(".", "##");
            arr_y = arr_y.Replace(";", "*#");
            AddVal4ToMsg(ref str_msg, arr_y.Length);
            str_msg = str_msg + arr_y;

            // PROTECT must parse as a byte, and it must stay below 100 to keep the two digits
            // UnPackMask reads.
            byte protect = byte.Parse(dr["PROTECT"].ToString());
            AddVal2ToMsg(ref str_msg, protect);
            str_msg = str_msg + sm.BindParam;
        }

        /// <summary>
        /// One outgoing mask: the Table_MASK row to encode and the binding text appended after it.
        /// </summary>
        public struct SendMask
        {
            public DataRow row;
            public string BindParam;
        }

        /// <summary>
        /// Links a peer mask id to its local Table_MASK id, which is -1 while absent, and to its
        /// GUID.
        /// </summary>
        public struct ID_ReceiveMask
        {
            public int ID_receive;
            public int ID_exists;
            public string s_guid;
        }

        public static void UnPackMask(string msg, ref int k)
        {
            // Every field is read first, even for a mask that already exists locally, so k always
            // ends past this record.
            int id_mask = int.Parse(msg.Substring(k, 4)); k = k + 4;

            string name = "";
            GetStrFromMsg(ref name, msg, ref k);
            string s_name = name;

            short cnt_point = short.Parse(msg.Substring(k, 4)); k = k + 4;

            int n_arr_X = short.Parse(msg.Substring(k, 4)); k = k + 4;
            string arr_x = msg.Substring(k, n_arr_X);
            Hashtable h=new Hashtable();
            h["**"]="-";
            h["##"] = ".";
            h["*#"] = ";";
            // Two-symbol groups are turned back into '-', '.' and ';'.
            ReplaceStr(ref arr_x, h, 2);
            k = k + n_arr_X;

            int n_arr_Y = short.Parse(msg.Substring(k, 4)); k = k + 4;
            string arr_y = msg.Substring(k, n_arr_Y);
            ReplaceStr(ref arr_y, h, 2);
            k = k + n_arr_Y;

            byte protect = byte.Parse(msg.Substring(k, 2)); k = k + 2;
            // A 2-digit count of binding entries. Their fixed-width text is cut out of the message
            // here and split into fields in the loop below.
            byte cnt_params = byte.Parse(msg.Substring(k, 2)); k = k + 2;
            string bind_str = msg.Substring(k, (cnt_params)*11); k = k + (cnt_params) * 11;

            // The next local id is one above the current maximum. It is recomputed for each mask,
            // so masks inserted earlier in the same stage are counted.
            int nidx = Setting.GetMaxIdx("Table_MASK", "ID_MASK") + 1;
            // The peer must have listed this id in the preceding CheckMasks stage. A missing entry
            // is null, and the unboxing cast throws.
            ID_ReceiveMask idm = (ID_ReceiveMask)ReceiveTemplateMask[id_mask];
            // Only masks absent locally are inserted. Existing masks keep their ID_exists, and
            // nothing is written for them.
            if (idm.ID_exists == -1)
            {
                idm.ID_exists = nidx;
                // Written back before the insert, so UnPackTemplate maps this peer id to nidx even
                // if the transaction later rolls back.
                ReceiveTemplateMask[id_mask] = idm;

                string s_guid = ((ID_ReceiveMask)ReceiveTemplateMask[id_mask]).s_guid;

                try
                {
                    StatementParser.BeginTransaction("NewMask");
                    // Quotes are doubled in the text values. PROTECT gets bit 0x10 (protect | 16)
                    // set, the same bit UnPackTemplate sets on received templates.
                    Setting.InsertRow("TABLE_MASK", "NAME,ID_MASK,CNT_POINT,ARR_X,ARR_Y,COMMENT,PROTECT,S_GUID,LASTUPDATES",
                        "'" + s_name.Replace("'", "''") + "'," + nidx.ToString() + "," + cnt_point.ToString() + ",'" + arr_x.Replace("'", "''") + "','" + arr_y.Replace("'", "''") + "','передана от активного комплекса',"+(protect|16).ToString()+",'"+s_guid.Replace("'", "''")+"',"+Setting.GetUpdatesString());
                    // Bindings are inserted under the new mask id with ID_SORT 0, inside the same
                    // transaction as the mask.
                    int k0 = 0;
                    for (int i = 0; i < cnt_params; i++)
                    {
                        int m = int.Parse(bind_str.Substring(k0, 3)); k0 += 3;
                        int id_signal = int.Parse(bind_str.Substring(k0, 4)); k0 += 4;
                        int id_param = int.Parse(bind_str.Substring(k0, 5)); k0 += 5;
                        Setting.InsertRow("TABLE_TASK_PARAM_MASK", "ID_TASK,ID_SIGNAL,ID_PARAM,ID_MASK,ID_SORT",
                            m.ToString() + "," + id_signal.ToString() + "," + id_param.ToString() + "," + nidx.ToString() + ",0");
                    }
                    StatementParser.CommitTransaction("NewMask");
                }
                catch
                {
                    // Any failure rolls back the whole mask and is swallowed; the stage result
                    // stays SendQuoteMask.
                    StatementParser.RollBackTransaction("NewMask");
                }
            }
        }

        public static void PackTemplate(ref string str_msg)
        {
            DataSet ds=new DataSet();
            string tab_name="TABLE_TEMPLATE";
            // Reads the current template given by Setting.curID_Template. Its row must exist, or
            // Rows[0] throws.
            string sqlstr = " SELECT * FROM Table_TEMPLATE WHERE ID_TEMPLATE=" + Setting.curID_Template.ToString();
            StatementParser.ReturnResults(sqlstr, ref ds, tab_name);

            string nam=ds.Tables[tab_name].Rows[0]["NAME"].ToString();
            AddStrToMsg(ref str_msg,nam);

            int protect = int.Parse(ds.Tables[tab_name].Rows[0]["PROTECT"].ToString());
            AddVal2ToMsg(ref str_msg, (byte)protect);

            tab_name = "TABLE_TEMPLATE_CYCLE_PARAM";
            // Joins each template cycle parameter with its type settings and with the section
            // default for the current task or for task 0.
            sqlstr = " SELECT Table_TEMPLATE_CYCLE_PARAM.ID_PARENT AS ID_PARENT,  Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM AS ID_CYCLE_PARAM,  Table_TEMPLATE_CYCLE_PARAM.VALUE AS VALUE,  Table_CYCLE_PARAM_SETT.TYPE_VALUE AS TYPE_VALUE,  Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS TYPE_EDIT  " +
                 ",Table_SECTION_CYCLE_SETT.DEF_VAL AS DEF_VAL " +
                 " FROM Table_TEMPLATE_CYCLE_PARAM,Table_CYCLE_PARAM_SETT" +
                 " ,Table_SECTION_CYCLE_SETT " +

                " WHERE ID_TEMPLATE=" + Setting.curID_Template.ToString() + " AND Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM " +

                " AND (Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM=Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM " +
                " AND Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM=Table_TEMPLATE_CYCLE_PARAM.ID_PARENT " +
                " AND (Table_SECTION_CYCLE_SETT.ID_TASK=" + Setting.curTask.ToString() + "  OR  Table_SECTION_CYCLE_SETT.ID_TASK=0))";
            StatementParser.ReturnResults(sqlstr, ref ds, tab_name);

            string str1 = "";
            int cnt_p = 0;
            foreach (DataRow r in ds.Tables[tab_name].Rows)
            {
                int type_edit = int.Parse(r["TYPE_EDIT"].ToString());
                // Skipped rows send nothing: edit type 8, empty values, values equal to the
                // default, and parameter 3, which UnPackTemplate writes itself from the template
                // name.
                if (type_edit == 8)
                    continue;

                int type_val = int.Parse(r["TYPE_VALUE"].ToString());
                string sval = r["VALUE"].ToString();
                if (sval.Length == 0)
                    continue;
                string sval1 = r["DEF_VAL"].ToString();
                if (sval == sval1)
                    continue;
                int id_parent = int.Parse(r["ID_PARENT"].ToString());
                int id_child = int.Parse(r["ID_CYCLE_PARAM"].ToString());
                if (id_child == 3)
                    continue;

                // Kept rows send 4-digit parent and child ids, then a value whose form depends on
                // TYPE_VALUE. Types not listed in the switch send the ids alone.
                cnt_p++;
                AddVal4ToMsg(ref str1, id_parent);
                AddVal4ToMsg(ref str1, id_child);
                switch (type_val)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        // Numeric text: '-' becomes '*', and both '.' and ',' become '#', with a
                        // 2-digit length. The receiver turns '#' back into '.', so "-1,5" arrives
                        // as "-1.5".
                        sval = sval.Replace("-", "*");
                        sval = sval.Replace(".", "#");
                        sval = sval.Replace(",", "#");
                        AddVal2ToMsg(ref str1, (byte)(sval.Length));
                        str1 = str1 + sval;
                        break;
                    case 5:
                        // These four letters and '-' become three-symbol groups behind a 2-digit
                        // length; the receiver undoes them with ReplaceStr.
                        sval = sval.Replace("д", "***");
                        sval = sval.Replace("ч", "**#");
                        sval = sval.Replace("м", "*##");
                        sval = sval.Replace("с", "###");
                        sval = sval.Replace("-", "##*");
                        AddVal2ToMsg(ref str1, (byte)(sval.Length));
                        str1 = str1 + sval;
                        break;
                    case 0:
                        // Edit type 2 sends the value as a 2-digit byte, so it must parse as a
                        // byte.
                        if (type_edit == 2)
                            AddVal2ToMsg(ref str1, byte.Parse(sval));
                        else
                        {
                            // Parameter 785 is packed as three-symbol groups behind a 4-digit
                            // length. Other parameters go out as coded strings.
                            if (id_child != 785)
                            {
                                AddStrToMsg(ref str1, r["Value"].ToString());
                            }
                            else
                            {
                                sval = sval.Replace("-", "***");
                                sval = sval.Replace(".", "**#");
                                sval = sval.Replace(",", "**#");
                                sval = sval.Replace("|", "*##");
                                sval = sval.Replace(";", "###");
                                AddVal4ToMsg(ref str1, (sval.Length)); 
                                str1 = str1 + sval;
                            }

                        }
                        break;
                }
            }
            // The count is known only after the loop, so the parameter bodies are built in str1
            // and appended after the 4-digit count.
            AddVal4ToMsg(ref str_msg, cnt_p);
            str_msg += str1;
            tab_name = "TABLE_TEMPLATE_MEAS_PARAM";
            // Template parameter ids are the task parameter ID plus 10000, and UnPackTemplate
            // subtracts 10000 to find the same row.
            sqlstr =" SELECT Table_TEMPLATE_MEAS_PARAM.ID_PARAM AS ID_PARAM,  Table_TEMPLATE_MEAS_PARAM.FLAGS AS FLAGS,  Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H,  Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L,  Table_MEAS_PARAM.TYPE_PARAM AS TYPE_VALUE,  Table_TASK_MEASPARAM.DEF_FLAG_STATE AS DEF_FLAG_STATE,  Table_TASK_MEASPARAM.DEF_NORM_L AS DEF_NORM_L,  Table_TASK_MEASPARAM.DEF_NORM_H AS DEF_NORM_H  FROM Table_TEMPLATE_MEAS_PARAM INNER JOIN Table_TASK_MEASPARAM ON  Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+" + 10000.ToString() +
                ")  INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM  WHERE Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE=" +
                Setting.curID_Template.ToString();

            StatementParser.ReturnResults(sqlstr, ref ds, tab_name);

            int k = 0;
            str1 = "";
            foreach (DataRow dr in ds.Tables[tab_name].Rows)
            {
                string NORM_H_val = dr["NORM_H"].ToString();
                string NORM_L_val = dr["NORM_L"].ToString();
                string FLAGS_val = dr["FLAGS"].ToString();
                string def_NORM_H_val = dr["DEF_NORM_H"].ToString();
                string def_NORM_L_val = dr["DEF_NORM_L"].ToString();
                string def_FLAGS_val = dr["DEF_FLAG_STATE"].ToString();

                bool bNORM_H = true;
                bool bNORM_L = true;
                bool bFlags = true;

                // "not use" in either case counts as unchanged, as does a value equal to its
                // default. Only changed parts are sent.
                if (NORM_H_val != "not use" && NORM_H_val != "NOT USE" && NORM_H_val != def_NORM_H_val)
                    bNORM_H = false;
                if (NORM_L_val != "not use" && NORM_L_val != "NOT USE" && NORM_L_val != def_NORM_L_val)
                    bNORM_L = false;
                bFlags = (FLAGS_val==def_FLAGS_val);
                if (!(bNORM_H && bNORM_L && bFlags))
                {
                    // Bit 0x01 marks flags, 0x02 the upper norm and 0x04 the lower norm, and the
                    // receiver reads exactly the parts these bits announce. Example: a change to
                    // NORM_L alone gives "04" and one length-prefixed norm.
                    byte protect_param = 0;
                    if (!bFlags)
                        protect_param = (byte)(protect_param | 0x01);
                    if (!bNORM_H)
                        protect_param = (byte)(protect_param | 0x02);
                    if (!bNORM_L)
                        protect_param = (byte)(protect_param | 0x04);
                    // Sent as 5 digits; short.Parse limits the id to 32767.
                    int id_param = short.Parse(dr["ID_PARAM"].ToString());
                    AddVal5ToMsg(ref str1, id_param);
                    AddVal2ToMsg(ref str1, protect_param);
                    if (!bFlags)
                    {
                        byte flags = byte.Parse(dr["FLAGS"].ToString());
                        AddVal2ToMsg(ref str1, flags);
                    }

                    int type_val = int.Parse(dr["TYPE_VALUE"].ToString());
                    k ++;
                    // Norm texts are sent only for these parameter types, and UnPackTemplate reads
                    // them under the same set. Other types can carry norm bits without any data.
                    switch (type_val)
                    {
                        case 0:
                        case 1:
                        case 3:
                        case 4:
                        case 5:
                            if (!bNORM_H)
                            {
                                // Same two-symbol groups as the mask arrays, except that ',' is
                                // also sent as "##" and so comes back as '.'.
                                NORM_H_val = NORM_H_val.Replace("-", "**");
                                NORM_H_val = NORM_H_val.Replace(".", "##");
                                NORM_H_val = NORM_H_val.Replace(",", "##");
                                NORM_H_val = NORM_H_val.Replace(";", "*#");
                                AddVal4ToMsg(ref str1, (NORM_H_val.Length));
                                str1 = str1 + NORM_H_val;
                            }
                            if (!bNORM_L)
                            {
                                NORM_L_val = NORM_L_val.Replace("-", "**");
                                NORM_L_val = NORM_L_val.Replace(".", "##");
                                NORM_L_val = NORM_L_val.Replace(",", "##");
                                NORM_L_val = NORM_L_val.Replace(";", "*#");
                                AddVal4ToMsg(ref str1, (NORM_L_val.Length));
                                str1 = str1 + NORM_L_val;
                            }
                            break;
                    }
                }
            }
            // k counts only the parameters actually sent.
            AddVal4ToMsg(ref str_msg, k);
            str_msg += str1;
        }

        /// <summary>
        /// Holds parsed values until the whole message is read, so a failed lookup returns before
        /// any row is written.
        /// </summary>
        private struct Cycle_Param
        {
            public short id_Parent;
            public short id_Cycle_Param;
            public string Value;
        }

        private struct Meas_Param
        {
            public short id_Param;
            public byte flags;
            public string NormH;
            public string NormL;
        }

        public static int UnPackTemplate(string str_msg, ref int k)
        {
            // Defaults to SendQuoteAccessTemplate. A parameter unknown to the local database
            // returns SendQuoteBadDataBase before anything is written, and a failed insert returns
            // 0.
            int RES = (int)DO_STAGE_MODEM.SendQuoteAccessTemplate;
            string Name = "";
            byte protect = 0;

            string s="";
            GetStrFromMsg(ref s,str_msg,ref k);
            Name = s;
            protect = byte.Parse(str_msg.Substring(k, 2)); k += 2;
            // A 4-digit count of cycle parameters, matching the count written by PackTemplate.
            short cnt_params = Int16.Parse(str_msg.Substring(k, 4)); k += 4;

            int lng = 0;
            Cycle_Param[] cp = new Cycle_Param[cnt_params];
            //-------------------
            DataSet ds = new DataSet();
            string tab_name = "Table_CYCLE_PARAM_SETT";
            string sqlstr = " SELECT ID_CYCLE_PARAM,TYPE_VALUE,ID_TYPE_EDIT FROM Table_CYCLE_PARAM_SETT";
            StatementParser.ReturnResults(sqlstr, ref ds, tab_name);
            // Keyed by ID_CYCLE_PARAM so Rows.Find can fetch each parameter's type.
            ds.Tables[tab_name].PrimaryKey =new DataColumn [] {ds.Tables[tab_name].Columns["ID_CYCLE_PARAM"]};
            //--------------------------
            for (int i = 0; i < cnt_params; i++)
            {
                cp[i].id_Parent = short.Parse(str_msg.Substring(k, 4)); k += 4;

                cp[i].id_Cycle_Param = short.Parse(str_msg.Substring(k, 4)); k += 4;

                //-----вытаскиваем  информацию о элементе по id------
                DataRow c_dr=ds.Tables[tab_name].Rows.Find(cp[i].id_Cycle_Param);
                if (c_dr == null)
                {
                    RES = (int)DO_STAGE_MODEM.SendQuoteBadDataBase;
                    return RES;
                }
                int type_val = int.Parse(c_dr["TYPE_VALUE"].ToString());
                int type_edit = int.Parse(c_dr["ID_TYPE_EDIT"].ToString());

                // Decoding mirrors PackTemplate type by type. The type comes from the local
                // database, so both sides must agree on it for k to stay aligned.
                switch (type_val)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        lng = byte.Parse(str_msg.Substring(k, 2)); k += 2;
                        s = str_msg.Substring(k, lng); k += lng;
                        s = s.Replace("*", "-");
                        s = s.Replace("#", ".");
                        // Quotes are doubled here because Value is later pasted into SQL as it is.
                        cp[i].Value = s.Replace("'", "''");
                        continue;
                    case 5:
                        lng = byte.Parse(str_msg.Substring(k, 2)); k += 2;
                        s = str_msg.Substring(k, lng); k += lng;
                        Hashtable h = new Hashtable();
                        h["***"] = "д";
                        h["**#"] = "ч";
                        h["*##"] = "м";
                        h["###"] = "с";
                        h["##*"] = "-";
                        ReplaceStr(ref s, h, 3);
						cp[i].Value = s.Replace("'", "''");
                        continue;
                    case 0:
                        if (type_edit == 2)
                        {
                            s = str_msg.Substring(k, 2); k += 2;
                        }
                        else
                        {
                            // Parameter 785 uses a 4-digit length and three-symbol groups that map
                            // back to '-', '.', '|' and ';'. A ',' in the sent text was packed as
                            // '.' and comes back that way.
                            if (cp[i].id_Cycle_Param == 785)
                            {
                                lng = Int32.Parse(str_msg.Substring(k, 4)); k += 4;
                                s = str_msg.Substring(k, lng); k += lng;
                                h = new Hashtable();
                                h["***"] = "-";
                                h["**#"] = ".";
                                h["*##"] = "|";
                                h["###"] = ";";
                                ReplaceStr(ref s, h, 3);

                            }
                            else
                            {
                                s = "";
                                GetStrFromMsg(ref s, str_msg, ref k);
                            }
                        }
                        cp[i].Value = s.Replace("'", "''");
                        continue;
                    // Other types read nothing and leave Value null, and the insert concatenates a
                    // null Value as an empty string.
                    default:
                        continue;
                }
            }

            // A 4-digit count of measured parameters follows the cycle parameters.
            short cnt_meas = short.Parse(str_msg.Substring(k, 4)); k += 4;
            //------------------
            tab_name = "TABLE_MEAS_PARAM";
            sqlstr = " SELECT Table_TASK_MEASPARAM.ID AS ID,  Table_TASK_MEASPARAM.DEF_FLAG_STATE AS DEF_FLAG_STATE,  Table_TASK_MEASPARAM.DEF_NORM_L AS DEF_NORM_L,  Table_TASK_MEASPARAM.DEF_NORM_H AS DEF_NORM_H,  Table_MEAS_PARAM.TYPE_PARAM AS TYPE_PARAM FROM Table_TASK_MEASPARAM INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM ";
            StatementParser.ReturnResults(sqlstr, ref ds, tab_name);
            // Keyed by ID, the task parameter id without the 10000 offset.
            ds.Tables[tab_name].PrimaryKey = new DataColumn[] { ds.Tables[tab_name].Columns["ID"] };

            Meas_Param[] MP=new Meas_Param[cnt_meas];

            for (int i = 0; i < cnt_meas; i++)
            {
                MP[i].id_Param = short.Parse(str_msg.Substring(k, 5)); k += 5;

                byte mp_protect = byte.Parse(str_msg.Substring(k, 2)); k += 2;
                // The sent id carries the +10000 offset, so the lookup subtracts it. The stored
                // template row keeps the id as sent.
                DataRow dr = ds.Tables[tab_name].Rows.Find(MP[i].id_Param-10000);
                if (dr == null)
                {
                    RES = (int)DO_STAGE_MODEM.SendQuoteBadDataBase;
                    return RES;
                }
                // Defaults are loaded first, and only the parts flagged in mp_protect are
                // overwritten.
                int type_val=int.Parse(dr["TYPE_PARAM"].ToString());
                MP[i].flags = (byte)int.Parse(dr["DEF_FLAG_STATE"].ToString());
                MP[i].NormH = dr["DEF_NORM_H"].ToString();
                MP[i].NormL = dr["DEF_NORM_L"].ToString();

                //----------
                if ((mp_protect & 1) > 0)
                {
                    MP[i].flags = byte.Parse(str_msg.Substring(k, 2)); k += 2;
                }
                switch (type_val)
                {
                    case 0:
                    case 1:
                    case 3:
                    case 4:
                    case 5:
                        if ((mp_protect & 2) > 0)
                        {
                            // For type 0 the 4-digit length must parse as a byte, so it cannot
                            // exceed 255; other types allow up to 32767.
                            if (type_val == 0)
                                lng = byte.Parse(str_msg.Substring(k, 4));
                            else
                                lng = short.Parse(str_msg.Substring(k, 4));
                            k += 4;
                            s = str_msg.Substring(k, lng); k += lng;
                            Hashtable h = new Hashtable();
                            h["**"] = "-";
                            h["##"] = ".";
                            h["*#"] = ";";
                            ReplaceStr(ref s, h, 2);
                            MP[i].NormH = s;
                        }
                        if ((mp_protect & 4) > 0)
                        {
                            if (type_val == 0)
                                lng = byte.Parse(str_msg.Substring(k, 4));
                            else
                                lng = short.Parse(str_msg.Substring(k, 4));
                            k += 4;
                            s = str_msg.Substring(k, lng); k += lng;
                            Hashtable h = new Hashtable();
                            h["**"] = "-";
                            h["##"] = ".";
                            h["*#"] = ";";
                            ReplaceStr(ref s, h, 2);
                            MP[i].NormL = s;
                        }
                        // Norms containing ';' hold mask ids, and each peer id is replaced by the
                        // local one from ReceiveTemplateMask. The added leading ';' lets the first
                        // id match the ";id;" pattern. Example: peer mask 12 stored locally as 57
                        // turns "12;40;" into "57;40;".
                        if (MP[i].NormL.IndexOf(";") > -1 || MP[i].NormH.IndexOf(";") > -1)
                        {
                            MP[i].NormL = ";" + MP[i].NormL;
                            MP[i].NormH = ";" + MP[i].NormH;
                            foreach (DictionaryEntry d in ReceiveTemplateMask)
                            {
                                string s_reg = ";" + ((ID_ReceiveMask)d.Value).ID_receive + ";";
                                string s_new = ";" + ((ID_ReceiveMask)d.Value).ID_exists + ";";
                                MP[i].NormL = MP[i].NormL.Replace(s_reg, s_new);
                                MP[i].NormH = MP[i].NormH.Replace(s_reg, s_new);
                            }
                            MP[i].NormL = MP[i].NormL.Substring(1);
                            MP[i].NormH = MP[i].NormH.Substring(1);
                        }
                        break;
                }
            }
            try
            {
                StatementParser.BeginTransaction("Update_Table_TEMPLATE");
                // The new template id is one above the current maximum, taken inside the
                // transaction.
                int id_template = Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE") + 1;
                string str_update = Setting.GetUpdatesString();
                Setting.InsertRow("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", id_template.ToString()+",'"+s_guidTemplate.Replace("'", "''")+
                    "','"+Name.Replace("'", "''")+"','передан от активного комплекса'," + (protect | 0x10).ToString() + "," + str_update + ",0");
                // The display name, file name plus "/" plus the formatted update string, is also
                // stored as cycle parameter 3 under parent 2. That is the parameter PackTemplate
                // never sends.
                Setting.name_ReloadTemplate = Path.GetFileName(Name) + "/" + Setting.GetUpdatesStringFmt(str_update);
                Setting.InsertRow("TABLE_TEMPLATE_CYCLE_PARAM", "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE", id_template.ToString() + ",2,3,'" + Setting.name_ReloadTemplate.Replace("'", "''") + "'");
                for (int i = 0; i < cnt_params; i++)
                {
                    Setting.InsertRow("TABLE_TEMPLATE_CYCLE_PARAM", "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE", id_template.ToString() + "," + cp[i].id_Parent + "," + cp[i].id_Cycle_Param + ",'" + cp[i].Value + "'");
                }
                for (int i = 0; i < cnt_meas; i++)
                {
                    Setting.InsertRow("TABLE_TEMPLATE_MEAS_PARAM", "ID_TEMPLATE,ID_PARAM,FLAGS,NORM_H,NORM_L", id_template.ToString() + "," + MP[i].id_Param + "," + MP[i].flags + ",'" + MP[i].NormH.Replace("'", "''") + "','" + MP[i].NormL.Replace("'", "''") + "'");
                }
                StatementParser.CommitTransaction("Update_Table_TEMPLATE");
                // Set only after the commit, so the caller reloads the template only when it was
                // actually stored.
                Setting.id_ReloadTemplate = id_template;
                Setting.GetNodeTemplate();
            }
            catch
            {
                StatementParser.RollBackTransaction("Update_Table_TEMPLATE");
                // On any failure the inserts are rolled back and 0, the value of STAGE_MODEM.Call,
                // is returned.
                RES = (int)STAGE_MODEM.Call;
            }

            return RES;
        }

        public static void PackResult(ref  string str_msg)
        {
            int cnt = 0;
            string msg="";
            ArrayList arr_sgn=new ArrayList();

            // Collects the ids of running signals, leaving out a fixed set of ids that this method
            // never reports.
            for(int i=0;i<Setting.SignalsRunning.Count;i++)
            {
                if (((Signal)Setting.SignalsRunning[i]).id_Signal == 873 || ((Signal)Setting.SignalsRunning[i]).id_Signal == 272 ||
                    ((Signal)Setting.SignalsRunning[i]).id_Signal == 870 || ((Signal)Setting.SignalsRunning[i]).id_Signal == 269 ||
                        ((Signal)Setting.SignalsRunning[i]).id_Signal == 895 || ((Signal)Setting.SignalsRunning[i]).id_Signal == 278 ||
                        ((Signal)Setting.SignalsRunning[i]).id_Signal == 281 || ((Signal)Setting.SignalsRunning[i]).id_Signal == 400 ||
                        ((Signal)Setting.SignalsRunning[i]).id_Signal == 821 || ((Signal)Setting.SignalsRunning[i]).id_Signal == 824 || ((Signal)Setting.SignalsRunning[i]).id_Signal == 504)
                    continue;
                arr_sgn.Add(((Signal)Setting.SignalsRunning[i]).id_Signal);

            }

            foreach (DictionaryEntry dass in Setting.MeasParamValuesRunning)
            {
                MeasParam e = (MeasParam)dass.Value; 
                // Only parameters of the collected signals whose State is not 1 are reported.
                if (!(arr_sgn.Contains(e.id_Signal) && e.State != 1))
                    continue;
                ResultParam r = e.ResultValue.Res;
                int idx= int.Parse(dass.Key.ToString());
                // Task 8 sends only norm digits, and only for parameters with attribute 239.
                if (Setting.curTask==8)
                {
                    if(e.List_Attr.ContainsKey(239))
                    {
                        AddVal5ToMsg(ref msg, idx);
                        // Each digit field is one character and the receiver reads exactly one, so
                        // Nrm_All and class values must be 0 to 9.
                        msg += ((int)r.Nrm_All).ToString();
                        cnt++;
                    }
                }
                else
                {
                    // Class_Cycle_Out sends its class digit and nothing more. -1e+08 is sent as 5,
                    // which the receiver turns back into -1e+08.
                    if (e.Signature == "Class_Cycle_Out")
                    {
                        AddVal5ToMsg(ref msg, idx);
                        float Val = ((float[])r.Val)[0];
                        int ncl = 5;
                        if (Val != -1e+08f)
                            ncl = (int)Val;
                        msg +=ncl ;
                        cnt++;
                        continue;
                    }
                    // Attribute 222 adds a class digit and attribute 239 adds a norm digit. Each
                    // entry increments cnt once, even when it carries both digits.
                    if (e.List_Attr.ContainsKey(222) || e.List_Attr.ContainsKey(239))
                    {
                        AddVal5ToMsg(ref msg, idx);
                        cnt++;
                    }
                    if (e.List_Attr.ContainsKey(222))
                    {
                        float Val = ((float[])r.Val)[0];
                        int ncl = 5;
                        if (Val != -1e+08f)
                            ncl = (int)Val;
                        msg +=ncl ;
                    }
                    if (e.List_Attr.ContainsKey(239))
                    {
                        msg += ((int)r.Nrm_All).ToString();
                    }
                }
            }

            // The count goes out as 4 digits before the entries; the (short) cast leaves values
            // below 32768 unchanged.
            AddVal4ToMsg(ref str_msg, (short)cnt);
            str_msg += msg;
        }

        public static void UnPackResult(string str_msg,ref int k)
        {
            // arr_result keeps everything after the count, including zero padding, and k moves to
            // the end of the message. The loop then reads only cnt entries.
            int cnt = Int16.Parse(str_msg.Substring(k, 4)); k += 4;
            arr_result = str_msg.Substring(k);
            k += arr_result.Length;

            int i1 = 0;
            // cnt counts entries, one per parameter id, and each entry reads the digits its
            // attributes call for.
            for (int j = 0; j < cnt; j++)
            {
                // Looks up by int id. The parameter must be running locally, or the unboxing cast
                // of null throws.
                int id_param = Int16.Parse(arr_result.Substring(i1, 5)); i1 += 5;
                MeasParam e = (MeasParam)Setting.MeasParamValuesRunning[id_param];
                Result r=e.ResultValue;
                NORM new_Norm_All = NORM.Is_Not_Allowed;
                // The branches mirror PackResult, so each entry consumes exactly the digits it was
                // sent with.
                if (Setting.curTask==8)
                {
                    if (e.List_Attr.ContainsKey(239))
                    {
                        new_Norm_All = (NORM)(int.Parse(arr_result.Substring(i1, 1))); i1++;
                        r.Res.Nrm_All_R = new_Norm_All;
                        e.ResultValue = r;
                        if (MetPar.Val[e.Signature] != null)
                            MetPar.Val[e.Signature]=e.ResultValue;
                    }
                }
                else
                {
                    if (e.Signature =="Class_Cycle_Out")
                    {
                        // Class digit 5 means no class and becomes -1e+08. The value goes into the
                        // result array of Class_Cycle_In when MetPar holds it, and nothing else
                        // changes for this entry.
                        int ncl2 = int.Parse(arr_result.Substring(i1, 1)); i1++;
                        float Val = -1e+08f;
                        if (ncl2 != 5)
                            Val = ncl2;
                        if (MetPar.Val["Class_Cycle_In"] != null)
                        ((float[])((Result)MetPar.Val["Class_Cycle_In"]).Res.Val)[0] = Val;

                        continue;
                    }
                    if(e.List_Attr.ContainsKey(222))
                    {
                            int ncl = int.Parse(arr_result.Substring(i1, 1)); i1++;
                            // Digit 5 becomes -99999999 in Class_All_R; any other digit is stored
                            // as received.
                            if(ncl!=5)               
                                r.Res.Class_All_R = ncl;
                            else
                                r.Res.Class_All_R = -99999999;
                            e.ResultValue = r;
                            if (MetPar.Val[e.Signature] != null)
                                MetPar.Val[e.Signature] = e.ResultValue;

                    }
                    if(e.List_Attr.ContainsKey(239))
                    {
                        new_Norm_All = (NORM)(int.Parse(arr_result.Substring(i1, 1))); i1++;
                        r.Res.Nrm_All_R = new_Norm_All;
                        e.ResultValue = r;
                        if (MetPar.Val[e.Signature] != null)
                            MetPar.Val[e.Signature] = e.ResultValue;
                    }
                }
            }
            
        }

    }
}
