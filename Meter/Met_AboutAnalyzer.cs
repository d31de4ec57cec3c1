/*
 * Writes an identification block into the analyzer EEPROM, then reads it back along with module
 * data fetched over I2C, and passes every field to Calc.SetResult as a display string. Measure
 * does both in one call. The write part runs only when program key 911 equals 1, and the read part
 * follows in the same call, so it sees the freshly written bytes. IsSetData and IsGetData are
 * cleared only by ResettingSignal, so after a reset each part runs once, and the read part ends by
 * calling NextPhase. SetEEPROMDataToBuffer packs one program value into two bytes of the block.
 */
using System;
using CommonData;
using FTDI_Device;
namespace Meter
{
    public class Met_AboutAnalyzer: Met_
    {
        /// <summary>
        /// Set once the block has been read and published; while it is true, Measure does nothing
        /// more until ResettingSignal clears it.
        /// </summary>
        bool IsGetData;
        /// <summary>
        /// Set on the first Measure after a reset whether or not key 911 asks for a write, so the
        /// write is tried at most once per reset.
        /// </summary>
        bool IsSetData;

        public Met_AboutAnalyzer ()
        {
        }


        public void ResettingSignal(CommonData.Signal _data)
        {
            base.Reset(_data);  //Выполняем сброс всех данных
            IsGetData = false;
            IsSetData = false;
            // Result saving starts from the TechCode setting here; the write path in Measure later
            // sets it to true.
            CommonData.Setting.bSaveResult = CommonData.Setting.TechCode;
        }
        public void ResettingPhase()
        {
            base.ResetPhase();
        }

        public override void Measure(CommonData.TStepPhase data)
        {
            //Установка данных
            if (!IsSetData)
            {
                IsSetData = true;
                if (data.EEPROM_Prg.ContainsKey(911) &&
                Convert.ToInt32(data.EEPROM_Prg[911]) == 1)
                {
                    // The block is 76 bytes: 74 data bytes followed by a two-byte CRC. It is
                    // written as one 64-byte page plus a 12-byte tail.
                    const int lenBuff = 76;
                    const int pageSize = 64;

                    byte[] buffSet = new byte[lenBuff];
                    // Unfilled bytes stay zero, so bytes 10 to 29, 38 to 69, 72 and 73 are stored
                    // as 0 and still count in the CRC.
                    for (int i = 0; i < lenBuff; i++)
                    {
                        buffSet[i] = 0;
                    }

                    buffSet[0] = 1;
                    buffSet[1] = 1;

                    // A key missing from the program leaves 0xFF in both bytes, which the read
                    // part treats as no data. Keys 904, 907 and 909 are packed as hundreds and
                    // remainder; the others are packed as a plain 16-bit value.
                    SetEEPROMDataToBuffer(data, 903, buffSet, 2, 3, false);
                    SetEEPROMDataToBuffer(data, 904, buffSet, 4, 5, true);
                    SetEEPROMDataToBuffer(data, 905, buffSet, 6, 7, false);
                    SetEEPROMDataToBuffer(data, 910, buffSet, 8, 9, false);

                    // Bytes 8 and 9 are duplicated at 70 and 71, and the read part takes its key
                    // code from 70 and 71.
                    buffSet[70] = buffSet[8];
                    buffSet[71] = buffSet[9];

                    SetEEPROMDataToBuffer(data, 906, buffSet, 30, 31, false);
                    SetEEPROMDataToBuffer(data, 907, buffSet, 32, 33, true);
                    SetEEPROMDataToBuffer(data, 908, buffSet, 34, 35, false);
                    SetEEPROMDataToBuffer(data, 909, buffSet, 36, 37, true);

                    int crcAdd = 74;
                    // CRC16 covers bytes 0 to 73 and is stored high byte first at 74 and 75, the
                    // same layout the read part checks.
                    ushort crc = CommonData.DTMF_Modem.GetCRC16(buffSet, lenBuff - 2);
                    buffSet[crcAdd] = (byte)((crc & 0xFF00) >> 8);
                    buffSet[crcAdd + 1] = (byte)(crc & 0x00FF);

                    // The first 64 bytes go to offset 0, and the remaining 12 are copied into b1
                    // and written at offset 64. Both writes target device 81, and each is followed
                    // by a 10 ms pause.
                    FT_Common.EEPROM_Write_Page_64(buffSet, 0, 81, pageSize);
                    System.Threading.Thread.Sleep(10);
                    byte[] b1 = new byte[lenBuff - pageSize];
                    Array.Copy(buffSet, pageSize, b1, 0, lenBuff - pageSize);
                    FT_Common.EEPROM_Write_Page_64(b1, pageSize, 81, lenBuff - pageSize);
                    System.Threading.Thread.Sleep(10);

                    // The serial counter is rebuilt from bytes 2 and 3; for example, 0x01 and 0x2C
                    // give 300.
                    CommonData.Setting.SerNo_cnt = buffSet[2] << 8 | buffSet[3];
                    CommonData.Setting.bSaveResult = true;
                }
            }


            //Получение данных из устройства
            if (!IsGetData)
            {
                // 79 bytes are read: the 76-byte CRC block plus bytes 76 to 78, which hold the
                // calibration date and state and lie outside the CRC.
                byte[] b_res = new byte[79];
                FT_Common.GetEEPROMInfoDevice(ref b_res, 0, 79);

                bool IsValidCRC = false;   //проверка CRC
                // A mismatch leaves every CRC-protected field at strNoData, but it does not skip
                // the date, state and I2C parts below.
                ushort calcCRC = DTMF_Modem.GetCRC16(b_res, 74);
                ushort CCITT_CRC = (ushort)((b_res[74] << 8) + b_res[75]);
                IsValidCRC = (CCITT_CRC == calcCRC);

                // Each field starts as strNoData and is overwritten only when its bytes pass the
                // checks below; the two TDA9 software strings are fixed text.
                string strSerialNumber = CommonData.Setting.strNoData;
                string strHardNN = CommonData.Setting.strNoData;
                string strUsing = CommonData.Setting.strNoData;
                string strPostNN = CommonData.Setting.strNoData;
                string strSoftVCTDA9 = "1.20";
                string strDateSoftVCTDA9 = "10.07.2012";
                string strStatClb = CommonData.Setting.strNoData;
                string strNNTDA9 = CommonData.Setting.strNoData;
                string strHardVCTDA9 = CommonData.Setting.strNoData;
                string strSoftVCFPGA = CommonData.Setting.strNoData;
                string strNNDef = CommonData.Setting.strNoData;
                string strHardVCDef = CommonData.Setting.strNoData;

                string strNNLL = CommonData.Setting.strNoData;
                string strHardVCLL = CommonData.Setting.strNoData;
                string strMCULL = CommonData.Setting.strNoData;

                string strNNPSTN = CommonData.Setting.strNoData;
                string strHardVCPSTN = CommonData.Setting.strNoData;
                string strMCUPSTN = CommonData.Setting.strNoData;

                string strDateClb = CommonData.Setting.strNoData;

                string strNNC9 = CommonData.Setting.strNoData;
                string strHardVCC9 = CommonData.Setting.strNoData;
                string strMCUC9 = CommonData.Setting.strNoData;
                string strNNC9_010 = CommonData.Setting.strNoData;
                string strHardVCC9_010 = CommonData.Setting.strNoData;
                string strNNC9_070 = CommonData.Setting.strNoData;
                string strHardVCC9_070 = CommonData.Setting.strNoData;
                string strNNC9_030 = CommonData.Setting.strNoData;
                string strHardVCC9_030 = CommonData.Setting.strNoData;
                string strNNC9_090 = CommonData.Setting.strNoData;
                string strHardVCC9_090 = CommonData.Setting.strNoData;

                if (IsValidCRC)
                {
                    // A pair of 0xFF bytes means the value was never written. Otherwise the pair
                    // is big-endian: bytes 0x01 and 0x2C give 300 and the text 016.0300.
                    if (!(b_res[2] == 0xFF && b_res[3] == 0xFF))
                    {
                        strSerialNumber = "016." + ((b_res[2] << 8) + b_res[3]).ToString("0000", CommonData.Setting.cultureRus);
                    }
                    if (!(b_res[4] == 0xFF && b_res[5] == 0xFF))
                    {
                        // Version pairs are stored as hundreds and remainder, so 321 stored as 3
                        // and 21 is shown as H3.21.
                        strHardNN = "H" + b_res[4].ToString("0", CommonData.Setting.cultureRus) + "." +
                            b_res[5].ToString("00", CommonData.Setting.cultureRus);
                    }
                    int idBuff = 6;
                    // These two fields have no 0xFF check and are shown as hex padded to 3 and 4
                    // digits, so 0x001A becomes 01A and an erased pair becomes FFFF.
                    uint us = (uint)((b_res[idBuff] << 8) + b_res[idBuff + 1]);
                    strUsing = us.ToString("X3", CommonData.Setting.cultureRus);
                    idBuff = 8;
                    us = (uint)((b_res[idBuff] << 8) + b_res[idBuff + 1]);
                    strPostNN = us.ToString("X4", CommonData.Setting.cultureRus);
                    if (!(b_res[30] == 0xFF && b_res[31] == 0xFF))
                    {
                        strNNTDA9 = "016.010." + ((b_res[30] << 8) + b_res[31]).ToString("0000", CommonData.Setting.cultureRus);
                    }
                    if (!(b_res[32] == 0xFF && b_res[33] == 0xFF))
                    {
                        strHardVCTDA9 = "H" + b_res[32].ToString("0", CommonData.Setting.cultureRus) + "." +
                            b_res[33].ToString("00", CommonData.Setting.cultureRus);
                    }
                    if (!(b_res[34] == 0xFF && b_res[35] == 0xFF))
                    {
                        strNNDef = "016.020." + ((b_res[34] << 8) + b_res[35]).ToString("0000", CommonData.Setting.cultureRus);
                    }
                    if (!(b_res[36] == 0xFF && b_res[37] == 0xFF))
                    {
                        strHardVCDef = "H" + b_res[36].ToString("0", CommonData.Setting.cultureRus) + "." +
                            b_res[37].ToString("00", CommonData.Setting.cultureRus);
                    }

                    ushort keyCode = (ushort)((b_res[70] << 8) | b_res[71]);
                    // Only a changed code is stored. It replaces Setting.KeyCode and is written as
                    // decimal text to analyzer_m.ini in the assembly folder, which File.CreateText
                    // creates or overwrites.
                    if (keyCode != CommonData.Setting.KeyCode)
                    {
                        CommonData.Setting.KeyCode = keyCode;

                        string strPath = CommonData.Setting.assemblyFolder + "\\analyzer_m.ini";
                        using (System.IO.StreamWriter sw = System.IO.File.CreateText(strPath))
                        {
                            sw.WriteLine(CommonData.Setting.KeyCode.ToString());
                        }
                    }
                }

               
                // The date word packs the day in bits 0 to 4, the month in bits 5 to 8, and the
                // year minus 2000 in bits 9 to 15; 0xFFFF means no date.
                if (!(b_res[76] == 0xFF && b_res[77] == 0xFF))
                {
                    int t = (b_res[76] << 8) + b_res[77];

                    strDateClb = (t & 0x001F).ToString("00", CommonData.Setting.cultureRus) + "." +
                        ((t & 0x001E0) >> 5).ToString("00", CommonData.Setting.cultureRus) + "." +
                    (((t & 0x0FE00) >> 9) + 2000).ToString("0000", CommonData.Setting.cultureRus);
                }
                // Byte 78 selects the state text: 63 marks a finished calibration, 0xFF marks
                // none, and any other value marks an unfinished one, shown with its number.
                strStatClb = "не калиброван";
                if (b_res[78] == 63)
                {
                    strStatClb = "калиброван (" + b_res[78].ToString() + ")";
                }
                else if (b_res[78] != 0xFF)
                {
                    strStatClb = "не завершена (" + b_res[78].ToString() + ")";
                }


                Calc.SetResult("NN_analyzer", "", strSerialNumber);
                Calc.SetResult("VHARD_analyzer", "", strHardNN);
                Calc.SetResult("V_using_analyzer", "", strUsing);
                Calc.SetResult("V_post_analyzer", "", strPostNN);
                Calc.SetResult("V_Soft_TDA9", "", strSoftVCTDA9);
                Calc.SetResult("Date_Soft_TDA9", "", strDateSoftVCTDA9);
                Calc.SetResult("Calibrate_State", "", strStatClb);
                Calc.SetResult("Calibrate_Date", "", strDateClb);


                Calc.SetResult("NN_module_TDA9", "", strNNTDA9);
                Calc.SetResult("VHARD_module_TDA9", "", strHardVCTDA9);
                Calc.SetResult("NN_module_defense", "", strNNDef);
                Calc.SetResult("VHARD_module_defense", "", strHardVCDef);

                // The FPGA version is read over I2C only when MetPar holds a V_SOFT_FPGA entry;
                // otherwise strNoData is published.
                if (CommonData.MetPar.Val["V_SOFT_FPGA"] != null)
                {
                    int[] vSoftFPGA = new int[2];
                    FT_Common.GetI2C_Buffer(42, 8, vSoftFPGA, 2);
                    strSoftVCFPGA = "V" + vSoftFPGA[0].ToString("0", CommonData.Setting.cultureRus) + "." + vSoftFPGA[1].ToString("00", CommonData.Setting.cultureRus);
                }
                Calc.SetResult("V_SOFT_FPGA", "", strSoftVCFPGA);



                // Each module is read as four values: the first two form a 16-bit serial number,
                // and the last two form a version printed like the EEPROM ones, so 3 and 5 give
                // H3.05. b_info and b_mcu are shared by all reads below, so each result is
                // formatted before the next read.
                int[] b_info = new int[4];
                FT_Common.GetI2C_Buffer(94, 90, b_info, 4);
                strNNLL = ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCLL = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_LL", "", strNNLL);
                Calc.SetResult("VHARD_LL", "", strHardVCLL);

                int[] b_mcu = new int[2];
                FT_Common.GetI2C_Buffer(94, 37, b_mcu, 2);
                // Only the low four bits of the first MCU value form the major number, so 0x13 and
                // 7 give V3.07.
                strMCULL = "V" + ((b_mcu[0]) & 0x0F).ToString("0", CommonData.Setting.cultureRus) + "." + b_mcu[1].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("V_MCU_LL", "", strMCULL);

                FT_Common.GetI2C_Buffer(95, 90, b_info, 4);
                strNNPSTN = ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCPSTN = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_PSTN", "", strNNPSTN);
                Calc.SetResult("VHARD_PSTN", "", strHardVCPSTN);

                FT_Common.GetI2C_Buffer(95, 37, b_mcu, 2);
                strMCUPSTN = "V" + ((b_mcu[0]) & 0x0F).ToString("0", CommonData.Setting.cultureRus) + "." + b_mcu[1].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("V_MCU_PSTN", "", strMCUPSTN);

                // The C9 reads all pass 93 as the first argument and differ only in the second
                // argument and the serial-number prefix.
                FT_Common.GetI2C_Buffer(93, 86, b_info, 4);
                strNNC9 = "019." + ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCC9 = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_C9", "", strNNC9);
                Calc.SetResult("VHARD_C9", "", strHardVCC9);

                FT_Common.GetI2C_Buffer(93, 37, b_mcu, 2);
                strMCUC9 = "V" + ((b_mcu[0]) & 0x0F).ToString("0", CommonData.Setting.cultureRus) + "." + b_mcu[1].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("V_MCU_C9", "", strMCUC9);


                FT_Common.GetI2C_Buffer(93, 90, b_info, 4);
                strNNC9_010 = "019.010." + ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCC9_010 = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_C9_010", "", strNNC9_010);
                Calc.SetResult("VHARD_C9_010", "", strHardVCC9_010);


                FT_Common.GetI2C_Buffer(93, 96, b_info, 4);
                strNNC9_070 = "019.070." + ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCC9_070 = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_C9_070", "", strNNC9_070);
                Calc.SetResult("VHARD_C9_070", "", strHardVCC9_070);


                FT_Common.GetI2C_Buffer(93, 102, b_info, 4);
                strNNC9_030 = "019.030." + ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCC9_030 = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_C9_030", "", strNNC9_030);
                Calc.SetResult("VHARD_C9_030", "", strHardVCC9_030);


                FT_Common.GetI2C_Buffer(93, 108, b_info, 4);
                strNNC9_090 = "019.090." + ((b_info[0] << 8) | (b_info[1])).ToString("0000", CommonData.Setting.cultureRus);
                strHardVCC9_090 = "H" + b_info[2].ToString("0", CommonData.Setting.cultureRus) + "." + b_info[3].ToString("00", CommonData.Setting.cultureRus);
                Calc.SetResult("NN_C9_090", "", strNNC9_090);
                Calc.SetResult("VHARD_C9_090", "", strHardVCC9_090);


                // Setting the flag before NextPhase keeps later Measure calls from repeating the
                // reads until ResettingSignal.
                IsGetData = true;
                NextPhase(data);
            }
        }


        /// <summary>
        /// Writes program value Key into buff, high part at H_byte and low part at L_byte; a
        /// negative H_byte writes only the low byte. With vHard false the value is split into high
        /// and low bytes, so 1000 gives 0x03 and 0xE8. With vHard true it is split into hundreds
        /// and remainder, so 321 gives 3 and 21. A missing key writes 0xFF.
        /// </summary>
        public void SetEEPROMDataToBuffer(CommonData.TStepPhase data, int Key, byte[] buff, int H_byte, int L_byte, bool vHard)
        {
            //Вставляем параметр, соответствующий ключу (Key) из массива данных
            if (data.EEPROM_Prg.ContainsKey(Key))
            {
                int i_KeyData = System.Convert.ToInt32(data.EEPROM_Prg[Key]);
                if (!vHard)
                {
                    if (H_byte > -1)
                        buff[H_byte] = (byte)((i_KeyData & 0xFF00) >> 8);
                    buff[L_byte] = (byte)(i_KeyData & 0xFF);
                }
                else
                {
                    if (H_byte > -1)
                        buff[H_byte] = (byte)(i_KeyData / 100);
                    // Subtracting i_KeyData / 100 * 100 leaves the integer-division remainder, the
                    // same as i_KeyData % 100 for non-negative values.
                    buff[L_byte] = (byte)(i_KeyData - i_KeyData / 100 * 100);
                }
            }
            else
            {
                if (H_byte > -1)
                    buff[H_byte] = (byte)0xFF;
                buff[L_byte] = (byte)0xFF;
            }
        }
    }
}
