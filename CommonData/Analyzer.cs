/*
 * Holds configuration values and sample buffers: a sample rate, file names, a serial number
 * string, a list of I2C commands and four arrays, two of short and two of byte. Each array is
 * created by setting its size property, which replaces it with a new zero-filled array, so a
 * reference taken earlier from the getter keeps pointing at the old one. The constructor sizes the
 * two short arrays to 4096 entries; the byte arrays stay null until their sizes are set.
 */
namespace CommonData
{
    public class Analyzer
    {
        private int _G_DAC_sz;
        private short[] _G_DAC;

        private int _G_DAC_byte_sz;
        private byte[] _G_DAC_byte;

        private int _G_DAC_byte_full_sz;
        private byte[] _G_DAC_byte_full;

        private int _M_ADC_sz;
        private short[] _M_ADC;

        public Analyzer()
        {
            type_Obj = 2;
            Fs_Hz = 12800;
            File_Rbf = "";
            File_DDS = "";
            Gen_On = -99999999;
            SerialNo_FTDI = "";
        
            M_ADC_sz = 4096;
            G_DAC_sz = 4096;

            File_Database = "\\DataBase_TDA9.db";
        }

        public int type_Obj;
        public float Fs_Hz;
        public string File_Rbf;
        public string File_DDS;
        public string File_Database;

        public int Gen_On;
        public string SerialNo_FTDI;
        

        /// <summary>
        /// Not created here; stays null until a caller assigns a list.
        /// </summary>
        public System.Collections.ArrayList I2C_Command;

        /// <summary>
        /// Setting any value, even the current size, discards the old samples and allocates a fresh
        /// zeroed array.
        /// </summary>
        public int G_DAC_sz
        {
            get { return _G_DAC_sz; }
            set
            {
                _G_DAC_sz = value;
                _G_DAC = new short[value];
            }
        }

        public short[] G_DAC
        {
            get { return _G_DAC; }
        }

        public int G_DAC_byte_sz
        {
            get { return _G_DAC_byte_sz; }
            set
            {
                _G_DAC_byte_sz = value;
                _G_DAC_byte = new byte[value];
            }
        }

        /// <summary>
        /// Null until G_DAC_byte_sz is set, because the constructor sets no byte sizes.
        /// </summary>
        public byte[] G_DAC_byte
        {
            get { return _G_DAC_byte; }
        }

        public int G_DAC_byte_full_sz
        {
            get { return _G_DAC_byte_full_sz; }
            set
            {
                _G_DAC_byte_full_sz = value;
                _G_DAC_byte_full = new byte[value];
            }
        }

        public byte[] G_DAC_byte_full
        {
            get { return _G_DAC_byte_full; }
        }

        
        public int M_ADC_sz
        {
            get { return _M_ADC_sz; }
            set
            {
                _M_ADC_sz = value;
                _M_ADC = new short[value];
            }
        }

        /// <summary>
        /// Read-only reference; callers fill the array in place, and resizing through M_ADC_sz
        /// replaces it.
        /// </summary>
        public short[] M_ADC
        {
            get { return _M_ADC; }
        }
    }
}
