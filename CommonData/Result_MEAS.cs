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
        Worked = 1,
        // The meters (Met_) request these by the names of their methods, SignalManager reads them
        // under its own: BreakSeans ends the session and starts the next (CHANGE), BreakCycle
        // stops (STOP), RepeatSeans restarts the signals (REFRESH), RepeatSeansSaveResult saves
        // and restarts (SETHASH); a passive call that ended (End_Call) starts the next session.
        RUN = Worked, NEXT = Worked,
        BREAK = BreakSeans, CHANGE = BreakSeans, End_Call = BreakSeans,
        STOP = BreakCycle,
        REPEAT = RepeatSeans, REFRESH = RepeatSeans,
        SAVE = RepeatSeansSaveResult, SETHASH = RepeatSeansSaveResult,
        // States a signal shows while it runs; SignalManager passes over them.
        CYCLE_STATE_NONE = 0, UNKNOWN = 2, WAIT_STATUS = 3, Busy = 4, BreakSignal = 5,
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
