namespace CommonData
{
    /// <summary>
    /// Результат (статус)
    /// </summary>
    public enum NORM
    { 
        /// <summary>
        /// Zero is the default for a new struct, so unset NORM fields read as Is_Not_Allowed.
        /// </summary>
        Is_Not_Allowed = 0,     //запрещен
        IsOk                    = 1,    //ставим после загрузки результата
        IsNormBreak             = 2,
        NoMeters                = 3,
    }
}

namespace CommonData
{
    /// <summary>
    /// Numbering starts at 1, so a default zero value matches no named member.
    /// </summary>
    public enum RESULT_CALL
    {
        Call = 1, Access_Call = 2,
        No_Answer = 3, Busy_Answer = 4,
        Busy_SKPV = 5, OverBusy_SKPV = 6, No_Busy = 7,
        No_SKPV_Busy = 8, 
        No_SKPV_No_AO = 9, No_SKPV_is_AO = 10, is_SKPV_No_AO = 11,
        No_SKPV_No_TDA5G = 12, No_SKPV_is_TDA5G = 13, is_SKPV_No_TDA5G = 14,
        No_SKPV_No_TDA9 = 15, No_SKPV_is_TDA9 = 16, is_SKPV_No_TDA9 = 17
    }
}
