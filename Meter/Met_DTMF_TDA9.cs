using CommonData;

namespace Meter
{
    /// <summary>
    /// Измерение сигнала DTMF между двумя TDA9: фаза передачи только отсчитывает время, фаза
    /// приёма принимает посылку ответной стороны и измеряет её как Met_DTMF.
    /// </summary>
    public class Met_DTMF_TDA9 : Met_DTMF
    {
        public Met_DTMF_TDA9()
        {
        }

        public void ResettingPhase()
        {
            ResetPhase();
            // новая фаза - новая посылка
            Calc.DTMF_sz = -1;
            if (DataPhase.Gen_On)
                Calc.SetResult("State_Signal", "", "передача сигнала", null);
            else
                Calc.SetResult("State_Signal", "", "прием сигнала", null);
        }

        protected override void MeasureDTMF(TStepPhase data)
        {
            // при передаче принимать нечего
            if (!data.Gen_On) base.MeasureDTMF(data);
        }
    }
}
