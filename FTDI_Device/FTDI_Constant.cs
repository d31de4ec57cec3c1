/*
 * Holds the numeric constants used to talk to a native device library: status codes in two sets,
 * MP_ and FT_, plus open modes, list flags and device type codes. Nothing here has behavior.
 * Callers compare returned values against these names, or pass them as arguments, through
 * FTDI_Constant.Name.
 */
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;


namespace FTDI_Device
{
  #region FTDI Constant
  /// <summary>
  /// Being abstract, the class is never instantiated, and const members are reached through the
  /// type name anyway.
  /// </summary>
  abstract class FTDI_Constant
  {
    /*******************************************************************************************/
    /***  FTDI Constants
    /*******************************************************************************************/

    //Return codes (from DLL)
    public const uint MP_SUCCESS = 0;
    /// <summary>
    /// The MP_ codes 1 to 5 share their values with FT_ codes 1 to 5, so a bare number cannot tell
    /// which set produced it. The MP_ set also skips 6 to 19.
    /// </summary>
    public const uint MP_INVALID_HANDLE = 1;
    public const uint MP_DEVICE_NOT_FOUND = 2;
    public const uint MP_DEVICE_NOT_OPENED = 3;
    public const uint MP_IO_ERROR = 4;
    public const uint MP_INSUFFICIENT_RESOURCES = 5;
    public const uint MP_DEVICE_NAME_BUFFER_TOO_SMALL = 20;
    public const uint MP_INVALID_DEVICE_NAME = 21;
    public const uint MP_INVALID_DEVICE_INDEX = 22;
    public const uint MP_TOO_MANY_DEVICES = 23;
    public const uint MP_DEVICE_IN_USE = 24;
    public const uint MP_FAILED_TO_COMPLETE_COMMAND = 25;
    public const uint MP_FAILED_TO_CLEAR_DEVICE = 26;
    public const uint MP_FAILED_TO_PROGRAM_DEVICE = 27;
    public const uint MP_FAILED_TO_SYNCHRONIZE_DEVICE = 28;
    public const uint MP_SERIAL_NUMBER_BUFFER_TOO_SMALL = 29;
    public const uint MP_DLL_VERSION_BUFFER_TOO_SMALL = 30;
    public const uint MP_INVALID_LANGUAGE = 31;
    public const uint MP_INVALID_STATUS_CODE = 32;
    public const uint MP_ERROR_MESSAGE_BUFFER_TOO_SMALL = 33;
    public const uint MP_INVALID_SERIAL_NUMBER = 34;
    public const uint MP_INVALID_SERIAL_NUMBER_INDEX = 35;
    public const uint MP_INVALID_FILE_NAME = 36;
    public const uint MP_INVALID_FILE_EXTENSION = 37;
    public const uint MP_FILE_NOT_FOUND = 38;
    public const uint MP_FAILED_TO_OPEN_FILE = 39;
    public const uint MP_FILE_READ_ERROR = 40;
    public const uint MP_FILE_CORRUPT = 41;
    /// <summary>
    /// FT_OK and MP_SUCCESS are both 0, so a zero result reads as success whichever set is being
    /// checked.
    /// </summary>
    public const uint FT_OK = 0;
    public const uint FT_INVALID_HANDLE = 1;
    public const uint FT_DEVICE_NOT_FOUND = 2;
    public const uint FT_DEVICE_NOT_OPENED = 3;
    public const uint FT_IO_ERROR = 4;
    public const uint FT_INSUFFICIENT_RESOURCES = 5;
    public const uint FT_INVALID_PARAMETER = 6;
    public const uint FT_INVALID_BAUD_RATE = 7;
    public const uint FT_DEVICE_NOT_OPENED_FOR_ERASE = 8;
    public const uint FT_DEVICE_NOT_OPENED_FOR_WRITE = 9;
    public const uint FT_FAILED_TO_WRITE_DEVICE = 10;
    public const uint FT_EEPROM_READ_FAILED = 11;
    public const uint FT_EEPROM_WRITE_FAILED = 12;
    public const uint FT_EEPROM_ERASE_FAILED = 13;
    public const uint FT_EEPROM_NOT_PRESENT = 14;
    public const uint FT_EEPROM_NOT_PROGRAMMED = 15;
    public const uint FT_INVALID_ARGS = 16;
    public const uint FT_NOT_SUPPORTED = 17;
    public const uint FT_OTHER_ERROR = 18;

    //Modes
    public const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
    /// <summary>
    /// These values select how an open call interprets its identifying argument: 1 for a serial
    /// number and 2 for a description.
    /// </summary>
    public const uint FT_OPEN_BY_DESCRIPTION = 2;

    /// <summary>
    /// modified for numbers in the order of their appearance in the table of the programmers guide
    /// </summary>	
    public const uint FT_LIST_NUMBER_ONLY    = 0x80000000;  // 2147483648
    /// <summary>
    /// Each list flag is a single distinct high bit, so they can be ORed without overlap. For
    /// example, FT_LIST_NUMBER_ONLY | FT_LIST_ALL gives 0xA0000000.
    /// </summary>
    public const uint FT_LIST_BY_INDEX       = 0x40000000;  // 1073741824
    public const uint FT_LIST_ALL            = 0x20000000;  // 536870912

    //Device Descriptors
    public const uint FT_DEVICE_232BM = 0;
    public const uint FT_DEVICE_232AM = 1;
    public const uint FT_DEVICE_100AX = 2;
    public const uint FT_DEVICE_UNKNOWN = 3;
    /// <summary>
    /// The value 3 is FT_DEVICE_UNKNOWN, yet 4 is a named type, so these codes are not ordered by
    /// kind.
    /// </summary>
    public const uint FT_DEVICE_2232C = 4;
  }
  #endregion
}
