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
        // The meter (Calc), the saved results (Form1.TreeItems, Form1.DatabaseReading) and the live
        // tree (Form1.ResultUpdates) name the same three verdicts in their own words: 0 not rated,
        // 1 within the norm, 2 outside it.
        // DEVIATION is a point with no rating, which makes a vector's overall verdict unrated.
        NORM_NONE = Is_Not_Allowed, NONE = Is_Not_Allowed, DEVIATION = Is_Not_Allowed,
        NORM_OK = IsOk, OK = IsOk, IN = IsOk, norm = IsOk,
        NORM_FAIL = IsNormBreak, LIMIT = IsNormBreak, OUT = IsNormBreak, s_Warning = IsNormBreak,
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
        No_SKPV_No_TDA9 = 15, No_SKPV_is_TDA9 = 16, is_SKPV_No_TDA9 = 17,
        // The meters name the results in their own words; each is the result whose text they show
        // beside it (Constants.Call ... Constants.is_SKPV_No_TDA9).
        IN_WORK = Call, Работает = Call,
        OK = Access_Call, AccessCall = Access_Call, CALL_INSTALL = Access_Call,
        NO_ANSWER = No_Answer, AO_Busy = No_Answer,
        BUSY_ANSWER = Busy_Answer, LineBusy = Busy_Answer,
        Res_Busy_SKPV = Busy_SKPV, RingAnswerBusy = Busy_SKPV, Занято_на_вхд = Busy_SKPV,
        Res_OverBusy_SKPV = OverBusy_SKPV, Overload = OverBusy_SKPV, Перегрузка_на_вхд = OverBusy_SKPV,
        SKPV_Busy = No_Busy,
        NO_SKPV_No_AO = No_SKPV_No_AO, NO_SKPV_is_AO = No_SKPV_is_AO,
        NO_SKPV_No_TDA5G = No_SKPV_No_TDA5G, Нет_ни_СКПВ_ни_TDA5G = No_SKPV_No_TDA5G,
        NO_SKPV_is_TDA5G = No_SKPV_is_TDA5G, Нет_СКПВ_но_есть_TDA5G_ОС = No_SKPV_is_TDA5G,
        Нет_TDA5G_но_есть_СКПВ_гудок = is_SKPV_No_TDA5G,
        NO_SKPV_No_TDA9 = No_SKPV_No_TDA9, Res_No_SKPV_No_TDA9 = No_SKPV_No_TDA9,
        NO_SKPV_is_TDA9 = No_SKPV_is_TDA9, Res_No_SKPV_is_TDA9 = No_SKPV_is_TDA9,
        Res_is_SKPV_No_TDA9 = is_SKPV_No_TDA9,
    }
}
