/*
 * Declares named entries ending in COUNT, and a struct of public fields with no logic of its own.
 */
using System.Windows.Forms;

namespace FTDI_Device
{
    public enum POWER_STATE_Enum
    {
        AKB,
        POWER_STATUS,
        BATT_LOW,
        MC_V_BATT,
        MC_V_PASS,
        MC_USB_5V, 
        P3_3V_COL,
        FM_ISO_PW_ON, 
        P3_6V_ISO,
        P5_0V_ISO,
        P12_0V_ISO,
        M12_0V_ISO,   
        PSTN_PW_ON,
        P4_5V_PSTN,
        M4_5V_PSTN,
        MC_P5_0V_AUDIO,
        MC_P5_0V_USB_LED,
        /// <summary>
        /// Values start at zero, so COUNT is 17, the number of members before it.
        /// </summary>
        COUNT,
    }

    /// <summary>
    /// As a struct, assigning it copies every field, so edits to a copy leave the original
    /// unchanged.
    /// </summary>
    public struct PowerState
    {
        public int DevAddress;
        public int AddrL;
        public int AddrH;
        public float Porog;
        public float NormL;
        public float NormH;
        public float scale;       
        public string s;
        public bool State;
        public float Value;
        public int tm_critical;
        public int tm_alarm;
        public bool bClose_Dev;
        public string Name;
        public bool IsFind;
        public int cnt_alarm;
    }
}
