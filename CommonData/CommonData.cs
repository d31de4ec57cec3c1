using System;
using System.Collections;
using System.Windows.Forms;

namespace CommonData
{
    #region Constants 
    /// <summary>
    /// Содержит константы
    /// </summary>
    public abstract class Constants
    {
        #region конфигурационные константы

        /// <summary>
        /// Sentinel for "value not set" in float fields. Gen_L, Gen_F and Gen_File_L_dBm start at
        /// this value in TStepPhase, so code reading them has to compare against it before using
        /// the number as a level or frequency.
        /// </summary>
        public const Single IllegalVal = -100000000.0F;
        /// <summary>
        /// Integer counterpart of IllegalVal. It is a different number from IllegalVal, so the two
        /// sentinels cannot be compared with each other.
        /// </summary>
        public const int iIllegalVal = -99999999;

        /// прирощение времени на каждом "сигнале"
        public const double DTIME_SIGNAL0 = 0.5 / 24;


        /// <summary>
        /// Высокта графика как коэффициент от размеров панели
        /// </summary>
        public const double Koef_Chart_Height = 0.62;

        /// <summary>
        /// Время повтора измерения мощности
        /// </summary>
        public const int CheckPower_TimeOut = 1000;
        /// <summary>
        /// Время перечитывания измерения мощности после критической ситуации
        /// ТАЙМИНГ САМЫЙ КРИТИЧЕСКИЙ!!!
        /// Т.е. если превысили доп. порог, через это время выдаём аварию
        /// </summary>
        public const int CriticalPower_TimeOut = 45000;
        /// <summary>
        /// После первой аварии в ТЗ через такое время выдаётся повтор аварии в MMI
        /// </summary>
        public const int AlarmMsgRepeatPower_TimeOut = 15000;
        /// <summary>
        /// Если превысили только обычный порог, то эта задержка (обратный отсчёт) 
        /// перед выдачей сообщения об аварии в MMI
        /// </summary>
        public const int AlarmPower_TimeOut = 1000;




        #region калибровочные константы для входных сопротивлений через АВ ЛГ и АП 
        /// <summary>
        /// Ток в амперах измерения R, 3 мА 
        /// </summary>
        public const float UATC = 3.0F;
        /// <summary>
        /// пороговый ток в амперах АТС на микроамперметре
        /// </summary>
        public const float I_OFF_HOCK = 10.0F;
        /// <summary>
        /// максимальный ток в амперах АТС на микроамперметре
        /// </summary>
        public const float maxUATC = 102.0F;
        /// <summary>
        /// максимальное время ожидания в передатчике 
        /// уровня напряжения в мс - при переходе в режим измерения сопротивлений
        /// </summary>
        public const int TimeWaitU = 2 * CheckPower_TimeOut;

        #endregion

        /// <summary>
        /// задержка между блоками выборок сигнала при измерении групп задержек
        /// </summary>
        public const float P862_DelayHist_dt_ms = 2.0F;

        /// <summary>
        /// Множитель для преобразования отсчетов АЦП с личности 320 в напряжение
        /// </summary>
        public const float KUnom_V_320 = 0.0060975F;

        /// <summary>
        /// Константа CU0Vnom_1 - смещение нуля для личности 320
        /// </summary>
        public const float CU0Vnom_1_320 = 16458.0F;

        /// <summary>
        /// Множитель для преобразования отсчетов АЦП с личности 321 в напряжение
        /// </summary>
        public const float KUnom_V_321 = 0.006289308F;

        /// <summary>
        /// Константа CU0Vnom_1 - смещение нуля для личности 321
        /// </summary>
        public const float CU0Vnom_1_321 = 15941.0F;

        /// <summary>
        /// Множитель для преобразования отсчетов АЦП с личности 321 в напряжение
        /// </summary>
        public const float KInom_mA = 0.0083337F;

        /// <summary>
        /// Константа CI0mAnom_1 - смещение нуля для личности 321
        /// </summary>
        public const float CI0mAnom_1 = 19999.0F;
        
        /// временные константы для функции EvaluateTask
        public const int PowerOn_Delay = 300;                          // Задержка после подачи питания 
        /// <summary>
        /// Both delays are in milliseconds. With a value of 1, the off-hook phase is effectively
        /// immediate.
        /// </summary>
        public const int ANSWER_ATS_PHASE = 1;                         // время снятия трубки перед запуском сеанса в мс 
        public const int time_HOOK_ON_PHASE = 5000;                    // пауза после постановки на рычаг перед запуском сеанса в мс 
        /// <summary>
        /// These strings are the call-status texts that are displayed. Other code may compare
        /// against them, so edit the text with care.
        /// </summary>
        public const string Call = "Идет вызов...";                    // вызов 
        public const string Access_Call = "Вызов состоялся";           // вызов удачный 
        public const string No_Answer = "Нет ОС";                      // ответа станции не было                    
        public const string Busy_Answer = "Занято на Исх.";            // ответ станции занято                        
        public const string Busy_SKPV = "Занято на Вхд.";              // занято (на ВХ) 
        public const string OverBusy_SKPV = "Перегрузка на Вхд.";      // перегрузка (на Вх..)   
        public const string No_Busy = "Нет сигнала Отбой";                          // нет сигнала занято 
        public const string No_SKPV_No_AO = "Нет СКПВ, нет АО";
        public const string No_SKPV_is_AO = "Нет СКПВ, есть АО";
        public const string is_SKPV_No_AO = "Есть СКПВ, нет АО";
        public const string No_SKPV_No_TDA5G = "Нет СКПВ, нет TDA5G";
        public const string No_SKPV_is_TDA5G = "Нет СКПВ, есть TDA5G";
        public const string is_SKPV_No_TDA5G = "Есть СКПВ, нет TDA5G";
        public const string No_SKPV_No_TDA9 = "Нет СКПВ, нет TDA9";
        public const string No_SKPV_is_TDA9 = "Нет СКПВ, есть TDA9";
        public const string is_SKPV_No_TDA9 = "Есть СКПВ, нет TDA9";
        public const int WaitToneNumer_ms = 200;                         // задержка перед сигналом ответа станции номера в мс 
        /// <summary>
        /// A value of 0 means there is no wait after the exchange tone.
        /// </summary>
        public const int WaitAfterToneNumer_ms = 0;                      // задержка после сигнала ответа станции номера в мс  
        /// <summary>
        /// Upper limit on the number of pulses in pulse dialling.
        /// </summary>
        public const int MaxPulsNumer = 16;                              // Максимальное кол-во импульсов импульсного набора номера
        /// <summary>
        /// MaxToneTimer is 500 ms below MaxToneTimer_critical, so the ordinary limit is always
        /// reached before the critical one.
        /// </summary>
        public const float MaxToneTimer = 29500;                         // Максимальная длительность тракта в цикле
        public const float MaxToneTimer_critical = 30000;                // Критическая максимальная длительность тракта в цикле

        // TDA9
        public const string V_TDA9 = "1.20";             // версия прошивки, выходной 1 2 байты
        public const string Date_TDA9 = "10.07.2012";    // дата прошивки
        public const byte V_Modem_TDA9 = 2;              // версия протокол обмена
        public const int MaxEEPROMData = 140;
        /// <summary>
        /// Lower limit on the number of DAC samples. At a 16 kHz rate, 960000 samples last 60 s.
        /// </summary>
        public const int min_cnt_DAC = 960000;    // минимальное кол-во отсчетов ЦАП > ln(125%max_sintesize_P861) * 16KHz (m.b. x8)
        public const int DATAPADDING_MSECS = 320;                       // случайная нарезка, стохастика
        public const int SEARCHBUFFER = 75;
        /// <summary>
        /// Upper limit on the number of ADC samples kept for the delay measurement.
        /// </summary>
        public const int max_cnt_P862 = 454000; // кол-во отсчетов АЦП > макс_группа_P861  msec

        #endregion

        #region Перечисления

        public enum CODE_FOR_EXIT
        {
            /// <summary>
            /// No is -1 so that it cannot clash with the real codes, which start at 1. GenDTMF and
            /// the members after it follow on from Calculate_Ready as 3, 4, 5 and so on. Inserting
            /// a member in the middle shifts their numeric values.
            /// </summary>
            No = -1,
            ADR_Ready = 1,
            Calculate_Ready = 2,
            GenDTMF,
            GenP862,
            WaitDTMFEndP862,
            WaitP862,
            Imped_Calibr,
            // Names the phases and meters use for the same codes (Met_P862_TDA9 numbers its cases
            // 2 to 6). The generator sends P.862 on GenP862 and DTMF on GenDTMF; the impedance
            // meter measures the background on Imped_Calibr; dialling ends its phase on ADR_Ready.
            EXIT_UNDEF = ADR_Ready, Следующий_шаг = ADR_Ready,
            CFE_SYNC = Calculate_Ready, EXIT_P862R = Calculate_Ready,
            CFE_HOOK = GenDTMF, SEND_INIT_DTMF = GenDTMF,
            CFE_GEN = GenP862, P862 = GenP862, SEND_EMPTY_DTMF = GenP862,
            CFE_OVERLOAD = WaitDTMFEndP862, WAIT_SYNC_DTMF = WaitDTMFEndP862,
            CFE_MET = WaitP862, SEND_P862R_DTMF = WaitP862,
            CFE_TICK = Imped_Calibr, EXIT_EXCESS_ANALYZER_LEVEL = Imped_Calibr,
        };

        #endregion
    }
    #endregion Constants

    #region General Classes

    public class TValues
    {
        public int val1;
        public int val2;
        /// <summary>
        /// Plain pair of integers with no validation.
        /// </summary>
        public TValues(int v1, int v2)
        {
            val1 = v1;
            val2 = v2;
        }
    }

    #region MeasParam
    public class MeasParam
    {
        public int State;       //0- неопределен, 1-разрешен анализ, 2-отменен
        public Object Norm_H;    //верхняя граница (передается из БД)
        public Object Norm_L;    //нижняя граница  (передается из БД)
        public string list_Norm_H;    //верхняя граница извещения
        public string list_Norm_L;    //нижняя граница извещения
        public int id_Signal;
        public int id_Result;
        public string Name_Signal; //имя сигнала
        public int type_param;     //0- измерение, 1- сигнал, 21- сравнение 1-го сигнала, 22- сравнение 2-го сигнала, 3- группа задержек, 4 - импеданс, 5 - обратные потери
        public int type_Edit;      //0- неопределен, 1- числовой, 2- логический, 3- список
        public DrawTimeDiag DrawTime;// график результата класса DrawTimeDiag               
        public Result ResultValue;   //анализируемый результат
        public Hashtable List_Attr;  //атрибуты (для вывода в графика группы задержек)
        public int Size_Param;       //кол-во атрибутов результата 
        public string Signature;     //подпись к данным измерения
        public Object d;             //Родительская форма MeasV
        public int type_Stat;        //Сфера применения измерения: 1 - Состав облачка 

        /// <summary>
        /// State whose numeric result is shown and drawn over time ("Инд Хрон").
        /// </summary>
        public static class LevelStat
        {
            public const int PARAMETER_RESULT = 4;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MeasParam()
        {
        }

        /// <summary>
        /// Конструктор с параметрами
        /// </summary>
        /// <param name="_d"></param>        
        /// <param name="St"></param>
        /// <param name="N_H"></param>
        /// <param name="N_L"></param>
        /// <param name="iSignal"></param>
        /// <param name="iResult"></param>
        /// <param name="_Name_Signal"></param>
        public MeasParam(Object _d, int St, Object N_H, Object N_L, Object iSignal, Object iResult, Object _Name_Signal)
        {
            // _d, iSignal, iResult and _Name_Signal are passed as Object. Convert.ToInt32 throws
            // on text that is not numeric, and _Name_Signal.ToString() throws if the argument is
            // null. Norm_H and Norm_L are stored unchanged and may be null.
            d = _d;
            State = St;
            Norm_H = N_H;
            Norm_L = N_L;
            id_Signal = Convert.ToInt32(iSignal);
            id_Result = Convert.ToInt32(iResult);
            Name_Signal = _Name_Signal.ToString();
            // A new parameter defaults to a plain measurement (type 0) with no edit type.
            type_param = 0;
            DrawTime = new DrawTimeDiag();
            List_Attr = new Hashtable();
            type_Edit = 0;
            // A new parameter has one result attribute until attributes are added to List_Attr.
            Size_Param = 1;
            Signature = "";
            type_Stat = 0;
            // Both notification limit lists start as the single entry "0" followed by a ';'
            // terminator.
            list_Norm_H = "0;";
            list_Norm_L = "0;";
        } 

        #region Attr
        public struct Attr
        {
            public int idx;
            public string name;
            public string delimiter;
            public string fmt;
            public string dimension;
        } 
        #endregion

    } 
    #endregion MeasParam

    #region I2C_Command
    public class TI2C_Cmd
    {
        public int DevAddress;
        public int RegAddress;
        public int Val;
        /// <summary>
        /// Stores one I2C write: the device address, the register and the value. No ranges are
        /// checked.
        /// </summary>
        public TI2C_Cmd(int Dev, int Reg, int Value)
        {
            DevAddress = Dev;
            RegAddress = Reg;
            Val = Value;
        }
    } 
    #endregion

    #region Generator Parametrs
    /// <summary>
    /// Descriptions параметров генератора
    /// </summary>
    public class TGenParam
    {
        public float L1_dBm;
        public float L2_dBm;
        public float F1_Hz;
        public float F2_Hz;
        public int timer;    

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="L1"></param>
        /// <param name="F1"></param>
        /// <param name="L2"></param>
        /// <param name="F2"></param>
        /// <param name="t"></param>
        public TGenParam(float L1, float F1, float L2, float F2, int t)
        {
            L1_dBm = L1;
            L2_dBm = L2;
            F1_Hz = F1;
            F2_Hz = F2;
            timer = t;
        }

    }
    #endregion

    #region StepPhase

    /// <summary>
    /// Описание параметров этапа
    /// </summary>
    public class TStepPhase
    {
        public long             Timer_ms;       //Время этапа, мс
        public long             TimerEnd_ms;    //Абсолютное время окончания заданного этапа
        public bool             Gen_On;         //Сигнал генератора
        public float[]          Gen_L;          //Уровень генератора, дБм0
        public float[]          Gen_F;          //Чатота генератора, Гц
        public float            Gen_dF;         //Отклонение генератора от сетки дискретизации, Гц. Фазосдвигающий алгоритм изменения частоты
        public int              Direct;       
        public int              Met_Max_L;      //Число частот при измерении
        public int              PrevPhase;      //Номер предыдущего этапа
        public int              numPhase;       //Номер текущего этапа
        public int              NextPhase;      //Номер следующего этапа
        public int              Gen_Pulse_ms;   //время сигнала тональной последовательности абонентского набора
        public int              Gen_Pause_ms;   //время паузы тональной последовательности абонентского набора
        public int              Gen_Delay_ms;   //время управляемой задержки перед посылкой тональной последовательности АН
        public ArrayList        I2C_Cmd;        //Команды I2C
        public ArrayList        GenParam;       //Список изменений парам. генератора в этапе
        public ArrayList        GenParam1;
        public Constants.CODE_FOR_EXIT CodeForExit;    //Код для final функции
        public bool             bResetCodec;    //Признак блокировки тракта
        public bool             bStopGenAfterSend;    //Признак блокировки тракта
        public string           Gen_Symbol;     //Тоновая последовательность для генерации 
        public string           Gen_Symbol1;    //Номер последовательности для генерации 
        public float            Met_AFC_Hz;     //Центральная частота АРУ
        public float            Met_GD_Hz;      //Центральная частота для измерения задержки
        public string           Gen_File;
        public float            Gen_File_L_dBm;
        public float            Fs_Hz;
        public int              M_ADC_sz;
        public int              type_Obj;       //Тип объекта: 0-звено, 2-входное сопротивление, 3- выходное сопротивление
        public Hashtable        EEPROM_Prg;     //Хеш таблица для запишиваемых данных в EEPROM
        public bool             bOverloading;   //Признак: 0 - не проверять перегрузку, 1 - проверять перегрузку (по-умолчанию)
        public bool             bSync;
        /// <summary>
        /// Конструктор
        /// </summary>
        public TStepPhase()
        {
            Gen_Symbol = "";
            Gen_Symbol1 = "";
            Gen_File = "";
            // type_Obj holds the integer value of E_TypeObject, so a new step starts with no
            // object type.
            type_Obj = (int)E_TypeObject.NO_OBJECT;
            Timer_ms = 0;
            Gen_On = false;
            // Both generator arrays have Channels.num_Gen entries. The loop below fills every
            // entry with IllegalVal, so a channel that no step sets keeps reading as "not set"
            // rather than 0 dBm or 0 Hz.
            Gen_L = new float[Channels.num_Gen];
            Gen_F = new float[Channels.num_Gen];
            // File level starts as "not set" in the same way as the per-channel levels.
            Gen_File_L_dBm = Constants.IllegalVal;
            for (int c = 0; c < Channels.num_Gen; c++)
            {
                Gen_L[c] = Constants.IllegalVal;
                Gen_F[c] = Constants.IllegalVal;
            }
            Gen_dF = 0;
            Met_Max_L = 1;
            TimerEnd_ms = 0;
            numPhase = 0;
            // A value of -1 means there is no link. A new step is not chained to any other step
            // until NextPhase and PrevPhase are set.
            NextPhase = -1;
            PrevPhase = -1;
            I2C_Cmd = new ArrayList();
            GenParam = new ArrayList();
            // CODE_FOR_EXIT.No (-1) means no final function is requested for this step.
            CodeForExit = Constants.CODE_FOR_EXIT.No;
            Gen_Pulse_ms = 0;
            Gen_Pause_ms = 0;
            Gen_Delay_ms = 0;
            // Codec reset is on by default. A step has to clear this flag on purpose to keep the
            // path running into the next step.
            bResetCodec = true;
            bStopGenAfterSend = false;
            bSync = false;
            Direct = (int)E_Direction.NORM;
            Met_AFC_Hz = 1020.0F;
            Met_GD_Hz = 1900.0F;
            // Default sampling rate and ADC block size. They give a bin width of 12800 / 4096 =
            // 3.125 Hz, which is the grid that Gen_dF is measured against.
            Fs_Hz = 12800.0F;
            M_ADC_sz = 4096;
            EEPROM_Prg = new Hashtable();
            bOverloading = true;
        }
    } 
    #endregion

    #region Signal
    public class Signal
    {
        public string Name; //Имя сигнала, Название этапа
        public int id_Task;
        public int id_Signal;       
        public int id_ResSignal;
        public long Timer_s;
        public int currStepPhase;
        public ArrayList StepPhase;
        public Hashtable OrderPhase;
        public CYCLE_STATE CYCLE_STATE_Signal;
        public int Use_Phase;
        public string Gen_Levels_dBm;
        public string Gen_Freq_Hz;
        public int cnt_calls_AO;//количество вызовов во 2-м сигнале
        public float pause_before_AO;//пауза перед вызовом во 2-м сигнале
        public float pause_after_AO;//пауза после вызова во 2-м сигнале

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="index"></param>
        /// <param name="Task"></param>
        public Signal(int index, int Task)
        {
            // id_ResSignal is -1 until a result signal is assigned at the analysis stage.
            id_Task = Task;
            id_Signal = index;
            Timer_s = 0;
            StepPhase = new ArrayList();
            OrderPhase = new Hashtable();
            currStepPhase = 0;
            CYCLE_STATE_Signal = CYCLE_STATE.Worked;
            id_ResSignal = -1; //для стадии анализа
            Use_Phase = 1;
            Gen_Levels_dBm = "";
            Gen_Freq_Hz = "";
            // By default the second signal makes two calls with no pauses before or after.
            cnt_calls_AO = 2;//по умолчанию 2 вызова
            pause_before_AO = 0;//без паузы
            pause_after_AO = 0;//без паузы
        }
    } 
    #endregion

    #region SettingTemplate
    /// <summary>
    /// Структура для параметров генератора для всех тестов (кроме Imp и Att)
    /// </summary>
    public static class SettingTemplate
    {
        // ТЗ : Тоны вызова
        public struct Tone_CALL
        {
            /// <summary>
            /// These fields are static, so a single template is shared by every instance and every
            /// caller. Changing a field changes it for all of them.
            /// </summary>
            public static int Pulse_ms;      // длительность тонального сигнала вызова, (513-30 ms с шагом 1 ms)
            public static int Pause_ms;      // длительность паузы тонального сигнала вызова, (513-30 ms с шагом 1 ms)
            public static int Delay_ms;			// задержка импульсов вызова
            /// <summary>
            /// The arrays are created at type load, and their entries stay 0 until they are set.
            /// They do not hold IllegalVal the way TStepPhase arrays do.
            /// </summary>
            public static float[] Gen_L = new float[Channels.num_Gen];
            public static float[] Gen_F = new float[Channels.num_Gen];
        }

		// ТЗ : Импульсы вызова
		public struct Imp_CALL
		{
			/// <summary>
			/// All fields are static and shared, and they stay 0 until they are set.
			/// </summary>
			public static float Koef;				// коэфф. достоверности
			public static int Period_ms;		// период следования сигналов, (10, 20, 40, 30, 400, 50, 60, 500, 65 ms), +-5% (для 10мс - 1мс)
            public static int Pause_ms;					// пауза перед началом сеанса
			public static int Delay_ms;			// задержка импульсов вызова
		}
    }
    #endregion SettingTemplate
    #endregion

    #region UpdateState
    public class UpdateState
    {
        public bool State;
        public bool IsUpdateName;

        /// <summary>
        /// Конструктор
        /// </summary>
        public UpdateState()
        {
            // IsUpdateName is not set in either constructor, so it keeps the default false.
            State = false;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public UpdateState(bool st)
        {
            State = st;
        }
    }
    #endregion TUpdateState

    #region CalibrData
    public class TCalibrData
    {
        public float[] M_clb_dB;
        public float G_clb_dB;
        public float KUclb_V;
        public float CU0Vclb_1;
        public float KI_posclb_mA;
        public float CI0mA_posclb_1;
        public float KI_negclb_mA;
        public float CI0mA_negclb_1;

        /// <summary>
        /// All calibration values start at zero, so every gain and offset is 0 until real
        /// calibration data is loaded.
        /// </summary>
        public TCalibrData()
        {
            // M_clb_dB is sized by Channels.num_Mer, but this line and the next two always write
            // indexes 0 to 2, so num_Mer must be at least 3 or construction throws
            // IndexOutOfRangeException.
            M_clb_dB = new float[Channels.num_Mer];
            M_clb_dB[0] = 0.0f;
            M_clb_dB[1] = 0.0f;
            M_clb_dB[2] = 0.0f;
            G_clb_dB = 0.0f;
            KUclb_V = 0.0f;
            CU0Vclb_1 = 0.0f;
            KI_posclb_mA = 0.0f;
            CI0mA_posclb_1 = 0.0f;
            KI_negclb_mA = 0.0f;
            CI0mA_negclb_1 = 0.0f;

        }
    }
    #endregion
}
