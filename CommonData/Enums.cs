namespace CommonData
{
    #region Сигналы и задачи
    /// <summary>
    /// Signal and task codes of the measurement manager.
    /// </summary>
    public static class SignalGen
    {
        /// <summary>
        /// Signal ids of Table_CYCLE_PARAM_SETT; each name carries its id (I58_SIN is 58), the
        /// same numbers GenManage switches on.
        /// </summary>
        public enum enum_sig
        {
            I58_SIN = 58, I59_MTTS = 59, I60_O132 = 60,
            I203_NOISE = 203, I206_O42 = 206, I223_O131 = 223,
            I245_SIN = 245, I248_MTTS = 248, I251_ASIM = 251, I254_IMPEDANCE = 254,
            I257_SIN = 257, I260_NOISE = 260, I263_STATE1 = 263, I269_STATE2 = 269,
            I272_STATE3 = 272, I275_STATE4 = 275, I278_STATE6 = 278, I281_STATE7 = 281,
            I287_SIN = 287, I290_O132 = 290, I293_MTTS = 293, I296_ECHO = 296, I299_ECHO = 299,
            I302_IMPEDANCE = 302, I305_NOISE = 305, I308_STATE_OFF = 308,
            I400_STATE11 = 400, I405_STATE12 = 405, I700_DTMF = 700,
            I786_O132 = 786, I789_O131 = 789, I792_O42 = 792,
            I800_SIN_TDA9 = 800, I803_MTTS_TDA9 = 803, I806_NOISE_TDA9 = 806,
            I809_O132_TDA9 = 809, I812_O132_TDA9 = 812, I815_O42_TDA9 = 815,
            I818_DTMF_TDA9 = 818, I821_Demod_DTMF = 821, I824_DemodResult = 824,
            I827_INTP862_TDA9 = 827, I830_NEXT_TDA9 = 830, I837_INTP862 = 837,
            I840_SIN_TDA9 = 840, I843_O132_TDA9 = 843, I846_MTTS_TDA9 = 846,
            I849_ECHO_TDA9 = 849, I852_ECHO_TDA9 = 852, I855_IMPED_TDA9 = 855,
            I858_NOISE_TDA9 = 858, I861_O132_TDA9 = 861, I864_O42_TDA9 = 864,
            I867_DTMF_TDA9 = 867, I870_Demod_DTMF = 870, I873_DemodResult = 873,
            I876_INTP862_TDA9 = 876, I879_ASIM_TDA9 = 879,
            I882_Calibr_RT = 882, I885_Calibr_Gen = 885, I888_Calibr_Io = 888, I891_Calibr_Gen = 891,
            I895_STATE4_TDA9 = 895, I900_AboutAnalyzer = 900,
            I913_Calibr_RT_HOOK_ON = 913, I916_Calibr_RT_HOOK_OFF = 916,
            I923_DefaultEEPROM = 923, I933_STATE17 = 933,
        }

        /// <summary>
        /// Task ids (Table_TASK, parameter 17) whose calls are counted for the cycle statistics.
        /// 1: МИП calls with the КПВ stop rule; 6 and 27: the old analyzer's measurement groups;
        /// 8 and 3: the TDA9 groups (8/29 and 3/30 are the active/passive pairs); 28, 29, 30.
        /// </summary>
        public enum enum_taks
        {
            TASK_NORMA_CALL = 1,
            TASK_MEAS_TDA9 = 3,
            TASK_MEAS_OLD = 6,
            TASK_NORMA_CALL_TDA9 = 8,
            TASK_MEAS_NEW = 27,
            TASK_CALIBRATION_2_4_TDA9 = 28,
            TASK_CALIBRATION_2_5_TDA9 = 29,
            TASK_CALIBRATION_2_6_TDA9 = 30,
        }
    }

    /// <summary>
    /// Ids of the cycle parameters that Form1 reads by name (Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM).
    /// </summary>
    public enum eParamValues
    {
        Object = 3,                 // шаблон: его имя входит в имя файла протокола
        Task = 17,                  // задача
        StartCycleInterval = 31,    // допустимое время старта цикла "ЧЧчММм-ЧЧчММм" (формат TimeIntervalEdit)
        User_Message = 33,          // сообщение оператору перед циклом (в протокол не выводится)
        ResultMaxStop = 34,         // норма останова цикла
        CntMeasure = 35,            // число измерений в цикле
        CntMaxMeasure = 36,         // максимальное число измерений
        Excedance = 503,            // норма останова для задачи DELIVE
        CntLossMeasure = 602,       // число потерь вызова подряд до останова
        CntMaxMeasureEx = 603,      // число повторений измерений (важнее CntMaxMeasure)
    }

    /// <summary>
    /// Task codes Form1 compares curTask with.
    /// </summary>
    public enum TASK_CODES
    {
        DELIVE = 2,     // срочный вывод из цепи
    }

    /// <summary>
    /// Tasks 100 and 101 (technology tasks) are never saved as scenarios.
    /// </summary>
    public enum TCurTask
    {
        RISETIME = 100,
        HLP = 101,
    }

    /// <summary>
    /// How a measurement is stopped (Form1.StateStopMeasure).
    /// </summary>
    public enum StopModeEnum
    {
        ON_BUTTON_PRESSED = 0,  // вернуть форму в исходное состояние
        ON_FORM_CLOSING = 1,    // закрыть форму
        ALREADY_FINISH = 100,   // измерение завершено
    }
    #endregion

    #region Устройство
    /// <summary>
    /// I2C devices of the TDA9 board.
    /// </summary>
    public static class Tda9_I2C_Devices
    {
        public enum Devices
        {
            Ext1Control = 0x10,     // синтезатор AD9520 и сброс max
            ExtDevice = 0x2A,       // ПЛИС: регистр 7, бит 1 - коммутация нагрузки
            TDA9Control = 0x5E,     // модуль линии: реле и останов генератора
        }
    }

    /// <summary>
    /// Registers of Tda9_I2C_Devices.Devices.TDA9Control.
    /// </summary>
    public enum TDA9_I2C_AD
    {
        addres_stop_sg = 0x27,
        addres_RAM_pwr_wr = 0x28,
        addr_bypass_LPF2 = 0x28,
    }

    /// <summary>
    /// Registers of Tda9_I2C_Devices.Devices.Ext1Control.
    /// </summary>
    public enum Tda9_Ext1_I2C_AD
    {
        AD9520_OUT4 = 0xD0,
        addr_reset_max = 0xD8,
    }

    /// <summary>
    /// Values written to the TDA9Control relay register.
    /// </summary>
    public enum TDA9_U
    {
        non_bypass = 0x00,
        on_pwr = 0x19,      // фантомное питание
        bypass = 0x20,
    }

    /// <summary>
    /// Indexes into TStepPhase.Gen_L and Gen_F.
    /// </summary>
    public enum TGenIndex
    {
        main_tone = 0,
        signal = 4,
    }

    /// <summary>
    /// Array sizes of the generator and meter channels. Gen_L and Gen_F hold the eight DTMF
    /// frequencies; the meter has three ranges (Met_Max_L 0, 1, 2).
    /// </summary>
    public static class Channels
    {
        public const int num_Gen = 8;
        public const int num_Mer = 3;
    }

    public enum E_Direction
    {
        NORM = 0,       // направление не задано (TYPE_DIRECT.None)
    }

    public enum E_TypeObject
    {
        NO_OBJECT = 0,
    }

    /// <summary>
    /// Demodulator signal ids: the DTMF modem sessions DIS_DR (task 8) and DIS_IP (task 3), on
    /// both sides. The IVKE ones name sessions that this program has no signal for.
    /// </summary>
    public enum ID_Signal
    {
        DIS_DR = 821,
        DIS_UDR_IVKE = -821,
        DIS_IP = 870,
        DIS_UIP_IVKE = -870,
    }

    /// <summary>
    /// Signals whose time-chart point is drawn only from a new result: the P.862 signals.
    /// </summary>
    public enum ItemSignal
    {
        Idle = 827,
        I = 837,
        Pause = 876,
    }

    public enum TextAlignment
    {
        Left = 0,
    }
    #endregion

    #region Параметры измерения
    /// <summary>
    /// MeasParam.State values; 1 is the state "не задан" (switched off).
    /// </summary>
    public static class PARAM_STATE
    {
        public const int CANCEL = 1;
    }

    /// <summary>
    /// MeasParam.State values (the flags of LIST_FLAG_STATE): 1 "не задан", 4 "Инд Хрон", whose
    /// results are drawn over time.
    /// </summary>
    public enum TASK_STATE
    {
        s_Done = 1,
        s_Measured = 4,
    }

    /// <summary>
    /// Table_MEAS_PARAM.TYPE_PARAM.
    /// </summary>
    public enum TYPE_PARAM
    {
        time = 0,
        histogram = 1,
        tables = 2,
        spectr = 3,
        on_time = 4,
        lights = 5,
    }

    /// <summary>
    /// Chart kind of a vector parameter, by TYPE_PARAM.
    /// </summary>
    public enum ParamType
    {
        AREA = 1,
        NORMAL = 3,
        MULTILINE = 4,
        DEGRADATION = 5,
    }

    /// <summary>
    /// MeasParam.type_Stat: 0 draws the values, 2 the tolerances.
    /// </summary>
    public enum STAT_REAS_INVALID
    {
        Ok = 0,
        Invalid = 2,
    }

    public enum TypeStat
    {
        OStat = 1,
    }

    /// <summary>
    /// Result attribute ids (ID_ATTR) shown under a result item.
    /// </summary>
    public enum iNormaParam
    {
        ldtm_1920 = 3,
        min_allowable = 4,
        params_norm = 222,  // класс
        NOM_norm = 238,     // норма общая
        ranges_norm = 239,  // норма общая расчетная
        MO_norm = 241,
        SKO_norm = 242,
        Up_norm = 507,      // допуск вверх
        Dn_norm = 509,      // допуск вниз
    }

    /// <summary>
    /// Result vector attributes of the norm masks (Table_RESULT_VECT.ID_ATTR).
    /// </summary>
    public enum RespTypes
    {
        StatVectHighLimitParamsMask = 84,
        StatVectLowLimitParamsMask = 85,
        NumLowLimitMask = 600,
        NumHighLimitMask = 601,
    }

    /// <summary>
    /// Per-point norm verdicts as stored (see NORM).
    /// </summary>
    public enum CheckLimits
    {
        NORMA = 1,
        SNIZU = 2,
    }

    public enum ConstTypeParam
    {
        LISTEX = 2,     // таблица
    }
    #endregion

    #region Дерево и графики
    /// <summary>
    /// Sections of the settings tree opened by OpenDataset.
    /// </summary>
    public enum D_Config
    {
        TABLE_SETRESMEAPARAM = 3,
        TABLE_ADDRESSOUT = 4,
        TABLE_ADDRESSIN = 5,
        TABLE_RESULTATT = 6,
    }

    /// <summary>
    /// Template groups.
    /// </summary>
    public enum ImageMenuItemType
    {
        SIGNALS = 14,
    }

    public enum CONST_SIG_TYPES
    {
        CLASS_ACCURACY = 14,    // группа сигналов: 0 - сигнал выключен
    }

    /// <summary>
    /// Tree items whose menu "save as" Form1 handles: the scenario and a cycle's template.
    /// </summary>
    public enum ScenarioMenu
    {
        SAVE_AS = 1,
        SAVE_CYCLE_AS = 3,
    }

    /// <summary>
    /// Chart settings stored in Table_CONFIG_PARAM.ID_ATTR. 10 and 12 are taken by the cursor
    /// positions that Form1 stores under its own constants.
    /// </summary>
    public enum ConfigDBType
    {
        Z_XC = 1,
        Z_YC = 2,
        Z_XK = 3,
        Z_YK = 4,
        Z_MIN_X_AXIS = 5,
        Z_MAX_X_AXIS = 6,
        Z_MAX_Y_AXIS = 7,
        Z_MIN_Y_AXIS = 8,
        Z_HOLD_CHART = 9,
        Z_C2_X = 11,
        Z_C2_Y = 13,
        Z_CURRENT_TABLE_VIEW = 14,
        Z_WINDOW_STATE = 15,
        Z_HOLD_FON_COLOR = 16,
        Z_COLOR_1 = 17,
        Z_COLOR_2 = 18,
        Z_GRAPH_COLOR = 19,
        Z_HOLD_GRID_COLOR = 20,
    }

    /// <summary>
    /// Cursor states of a chart (Cursors.State): 0 none, 2 bound.
    /// </summary>
    public static class eStateCursors
    {
        public const int null_csg = 0;
    }
    #endregion
}
