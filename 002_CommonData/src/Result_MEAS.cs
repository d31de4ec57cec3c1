namespace CommonData
{
    /// <summary>
    /// Спсиок состояний цикла
    /// </summary>
    public enum CYCLE_STATE
    {
        /// <summary>
        /// Negative values stop or repeat the session or cycle; only Worked is positive.
        /// </summary>
        RepeatSeansSaveResult = -4,
        RepeatSeans = -3,
        BreakCycle = -2,
        BreakSeans = -1,
        Worked = 1
    }
}

namespace CommonData
{
    // Этот перечислитель заполняет меню
   public enum TYPE_DIRECT
    {
        None,                   //отсутствутет
        A_to_B_to_A,            //тудой обратно
        A_to_B,                 //тудой
        B_to_A,                 //обратно
        OUT_to_IN_to_OUT,       //тудой обратно
        OUT_to_IN,              //внутрь
        IN_to_OUT               //наружу
       
    }
}

namespace CommonData
{
    public enum PROTECT_STATE
    {
        /// <summary>
        /// Powers of two from USE_SCN on, so those can be combined as bit flags; 1 and 2 also stay
        /// distinct bits.
        /// </summary>
        USE_PROTECT = 1,
        USE_DEFAULT = 2,

        USE_SCN = 4,
        USE_RES = 8,
        USE_IMPEX = 16
    }
}
