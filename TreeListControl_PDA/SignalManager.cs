/*
 * Steps a measurement through the running signal list and through each signal's phases, keeping
 * the generator and meter on the same signal and phase. A caller polls ControlTime. While
 * TimeEnd_ms has not passed, it advances the current signal's phase; otherwise it asks
 * CheckNextSignal for the next eligible signal and starts it with SetNextSignal, or stops the run.
 * CheckNextSignal also acts on cycle-state commands left on the current signal and restarts the
 * list for each new cycle, counting cycles in CommonData.Setting.curr_cnt. Progress is reported
 * through the events and the bChangeSignal, bChangePhase and bStopSignal flags.
 */
using System;
using System.Collections;

namespace TreeListControl_PDA {
  public class SignalManager {
    ///<summary>Объявление делегата</summary>
    public delegate void StopMeasureHandler(object sender);
    ///<summary>Объявление делегата</summary>
    public delegate void ChangeCycleHandler(object sender);
    ///<summary>Объявление делегата</summary>
    public delegate void ChangePhaseHandler(object sender);
    ///<summary>Объявление делегата</summary>
    public delegate void ChangeSignalHandler(object sender, string str);
    ///<summary>Объявление делегата</summary>
    public delegate void SaveResultHandler(object sender);

    /// <summary>
    /// Backing delegates for the events below; each is invoked only through its On method, and only
    /// when a handler is attached.
    /// </summary>
    private StopMeasureHandler StopMeasureEvent;
    private ChangeCycleHandler ChangeCycleEvent;
    private ChangeSignalHandler ChangeSignalEvent;
    private ChangePhaseHandler ChangePhaseEvent;
    private SaveResultHandler SaveResultEvent;

    /// <summary>
    /// End time of the current signal in Environment.TickCount milliseconds; any negative value
    /// makes ControlTime return -1 at once, and ControlTime sets it to -1 when the run stops.
    /// </summary>
    public long TimeEnd_ms;
    /// <summary>
    /// Index in SignalsRunning of the current signal; -1 means before the first, so the next
    /// CheckNextSignal looks at index 0.
    /// </summary>
    public int idxSignal;
    private int cntSignal;
    Generator.GenManage GENERATOR;
    Meter.MeterManage METER;

    /// <summary>
    /// These flags describe what one ControlTime call did and are cleared at the start of the next
    /// call.
    /// </summary>
    public bool bChangeSignal;
    public bool bStopSignal;
    public bool bChangePhase;

    public event StopMeasureHandler StopMeasured {
      add {
        StopMeasureEvent += value;
      }
      remove {
        StopMeasureEvent -= value;
      }
    }

    public event ChangeCycleHandler ChangedCycle {
      add {
        ChangeCycleEvent += value;
      }
      remove {
        ChangeCycleEvent -= value;
      }
    }

    public event ChangeSignalHandler ChangedSignal {
      add {
        ChangeSignalEvent += value;
      }
      remove {
        ChangeSignalEvent -= value;
      }
    }

    public event ChangePhaseHandler ChangedPhase {
      add {
        ChangePhaseEvent += value;
      }
      remove {
        ChangePhaseEvent -= value;
      }
    }

    public event SaveResultHandler SaveResult {
      add {
        SaveResultEvent += value;
      }
      remove {
        SaveResultEvent -= value;
      }
    }

    public SignalManager(int CountSignal, Generator.GenManage Gen, Meter.MeterManage Met) {
      cntSignal = CountSignal;
      idxSignal = -1;
      GENERATOR = Gen;
      METER = Met;
      bStopSignal = false;
    }

    /// <summary>
    /// Starts the next eligible signal if there is one; unlike ControlTime, it never raises
    /// StopMeasured when none is left.
    /// </summary>
    public void SignalManager_Check() {
      if(CheckNextSignal())
        SetNextSignal();
    }

    /// <summary>
    /// Returns -1 when stopped, 1 when the current phase is still running, and 0 when a phase,
    /// signal or stop change happened.
    /// </summary>
    public int ControlTime() {
      bChangeSignal = false;
      bStopSignal = false;
      bChangePhase = false;

      // A pending shift of the end time is applied once and then cleared, so it is never added
      // twice.
      if(CommonData.Setting.bTimeEndSignalUpdate)
      {
        CommonData.Setting.bTimeEndSignalUpdate = false;
        TimeEnd_ms += CommonData.Setting.deltaTimeEndSignalUpdate; 
        CommonData.Setting.deltaTimeEndSignalUpdate = 0;
      }

      if (this.TimeEnd_ms < 0) return -1;
      
      long lTimeCur = Environment.TickCount;
      // The loop body runs at most once. A false from CheckNextStepPhase means the last phase
      // expired with no valid next phase. Moving TimeEnd_ms five seconds into the past then ends
      // the loop, and the code falls through to the next signal.
      while (TimeEnd_ms >= lTimeCur) {
        if(CheckNextStepPhase()) {      //проверка длительности фазы
          if(bChangePhase) return 0;
          else return 1;
        }
        
        TimeEnd_ms = lTimeCur - 5000;
      }
      if (CheckNextSignal()) { // следующий сигнал
        SetNextSignal();
        return 0;
      } 
      // With no signal left, the run is marked stopped, so later calls return -1.
      TimeEnd_ms = -1;
      bStopSignal = true;
      OnStopMeasured();
      return 0;
    }

    public bool CheckNextStepPhase() {
      CommonData.Signal par = (CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal];
      CommonData.TStepPhase PhaseData = (CommonData.TStepPhase)par.StepPhase[par.currStepPhase];
      long lTimeCur = Environment.TickCount;
      // A phase that has not expired returns true with no change. Once it expires, a NextPhase
      // within 0..Count-1 becomes the current step and both devices move to it. Any other value
      // returns false, which ControlTime treats as the end of the signal.
      if(PhaseData.TimerEnd_ms < lTimeCur) {
        if(PhaseData.NextPhase < par.StepPhase.Count && PhaseData.NextPhase >= 0) {
          par.currStepPhase = PhaseData.NextPhase;
          CommonData.TStepPhase PhaseData1 = (CommonData.TStepPhase)par.StepPhase[par.currStepPhase];
          GENERATOR.SetCurPhase();
          METER.SetCurPhase();
          bChangePhase = true;
          return true;
        }
        return false;
      } else return true;
    }
    // проверка следующего сигнала, выделенного маркером
    public bool CheckNextSignal() {
      while (true) {
        // Commands left on the current signal are handled before moving on. STOP ends the search.
        // CHANGE, REFRESH and SETHASH are reset to RUN and restart the list from index -1.
        if(idxSignal > -1) {
          if(((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal == CommonData.CYCLE_STATE.STOP) 
                 { // останов нажат
              return false;
          } 
          else if(((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal == CommonData.CYCLE_STATE.CHANGE) {
              ((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal = CommonData.CYCLE_STATE.RUN;
              // CHANGE starts a new cycle with a save and a count increment only while cycles
              // remain and the session is not broken; otherwise the search fails.
              if (CommonData.Setting.curr_cnt < CommonData.Setting.cntMax && !CommonData.Setting.BreakSeans) {
                this.OnSaveResult();
                CommonData.Setting.curr_cnt++;
                idxSignal = -1;
                CommonData.Setting.SyncSignal_timeStart_ms = 0;
                OnChangedCycle(); 
                continue;
              }
              else {
                return false;
              }
          } else if(((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal == CommonData.CYCLE_STATE.REFRESH) {
            ((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal = CommonData.CYCLE_STATE.RUN;
            // REFRESH restarts the list without saving or counting a cycle.
            idxSignal = -1;
            CommonData.Setting.SyncSignal_timeStart_ms = 0;
            continue;
          } else if(((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal == CommonData.CYCLE_STATE.SETHASH) {
            ((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).CYCLE_STATE_Signal = CommonData.CYCLE_STATE.RUN;
            // SETHASH saves the results and restarts the list without counting a cycle.
            this.OnSaveResult();
            idxSignal = -1;
            CommonData.Setting.SyncSignal_timeStart_ms = 0;
            continue;
          }
        }

        idxSignal++; 
        if(idxSignal < cntSignal) {
          // Signals with Timer_s of 0 are always skipped, and those with Use_Phase of 0 run only
          // while curr_cnt is 1 or less. For example, with three signals, index 0 current and
          // signal 1 at Timer_s 0, the index moves to 1, is skipped, and signal 2 is returned.
          if(((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).Timer_s == 0) {
              continue;
          } else if(((CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal]).Use_Phase == 0) {
                   if(CommonData.Setting.curr_cnt > 1) continue;
          }
            return true;
        } else {
          // Past the last signal, if cycles remain, the results are saved, the cycle is counted,
          // and the loop restarts at index 0.
          if(CommonData.Setting.curr_cnt < CommonData.Setting.cntMax && !CommonData.Setting.BreakSeans) {
            OnSaveResult();
            CommonData.Setting.curr_cnt++;
            idxSignal = -1;
            CommonData.Setting.SyncSignal_timeStart_ms = 0;
            OnChangedCycle();
          } 
          else {
            idxSignal = -1;
            // In passive start the cycles go on past cntMax, and the count keeps growing; each
            // call's results are saved, as the active unit saves its last one when it stops.
            if(CommonData.Setting.bPassiveStart) {
              OnSaveResult();
              CommonData.Setting.curr_cnt++;
              CommonData.Setting.SyncSignal_timeStart_ms = 0;
              OnChangedCycle();
              continue;
            }
            // With no cycles left and no passive start, the search fails with idxSignal at -1.
            break;
          }
        }
      }
      return false;
    }
    
    // перевод генератора на очередной сигнал
    public void SetNextSignal() {
      CommonData.Signal par = (CommonData.Signal)CommonData.Setting.SignalsRunning[idxSignal];
      // OrderPhase maps a phase number to the phase that follows it. Steps beyond its length are
      // dropped from the end, and each remaining step's NextPhase is parsed from OrderPhase at its
      // numPhase. For example, OrderPhase {"2","0","1"} gives 0→2, 1→0 and 2→1.
      if(par.OrderPhase.Count > 0) {  // удаление не учитываемых фаз
        while(par.OrderPhase.Count < par.StepPhase.Count) {
          par.StepPhase.RemoveAt(par.StepPhase.Count - 1);
        }
        for(int i = 0; i < par.StepPhase.Count; i++) {
          ((CommonData.TStepPhase)par.StepPhase[i]).NextPhase = int.Parse(par.OrderPhase[((CommonData.TStepPhase)par.StepPhase[i]).numPhase].ToString());
        }
      }
      // Each device is given the signal before its phase, and the result table is rebuilt before
      // the phase is set.
      GENERATOR.SetCurSignal(par);

      // установка начальной фазы для нового сигнала
      CommonData.TStepPhase obj = (CommonData.TStepPhase)par.StepPhase[0];
      // The first step's numPhase becomes the starting index into StepPhase, so the signal needs
      // at least one step.
      par.currStepPhase = obj.numPhase;
      ParamEquivalence(par.id_Signal);
      CommonData.Setting.UpdateResultCycle = true;
      long lTimeCur = Environment.TickCount;

      GENERATOR.SetCurPhase();
      METER.SetCurSignal(par);
      METER.SetCurPhase();
      // Listeners receive the name of the signal the generator now holds.
      OnChangedSignal(GENERATOR.DataSignal.Name);
      bChangeSignal = true;
    }

    /// <summary>
    /// Rebuilds CommonData.MetPar.Val for a new signal, keeping only parameters that are not
    /// cancelled and are either statistical (type_Stat above 0) or tied to id_signal.
    /// </summary>
    public void ParamEquivalence(int id_signal) {
      ArrayList al = new ArrayList();
      foreach (DictionaryEntry de in CommonData.Setting.MeasParamValuesRunning)
      {
        if (((CommonData.MeasParam)de.Value).State == CommonData.PARAM_STATE.CANCEL)
          continue;
        if (((CommonData.MeasParam)de.Value).type_Stat > 0
              || ((CommonData.MeasParam)de.Value).id_Signal == id_signal)
        {
          al.Add(((CommonData.MeasParam)de.Value).Signature);
          // A statistical parameter that already has a result keeps it across signals unless
          // UpdateStatParamCycle asks for a reset; every other kept parameter gets a fresh result.
          if (CommonData.MetPar.Val.Contains(((CommonData.MeasParam)de.Value).Signature)
              &&  ((CommonData.MeasParam)de.Value).type_Stat > 0
              && !CommonData.Setting.UpdateStatParamCycle)
            continue;
          CommonData.Result r = new CommonData.Result();
          r.id_param = ((DataStruct.TDataEx)((CommonData.MeasParam)de.Value).d).id_Param;
          r.isNew = false;
          // A typeParam of 2 is passed to NewResult as the one-dimensional case.
          bool param_type_1d = ((DataStruct.TDataEx)((CommonData.MeasParam)de.Value).d).typeParam == 2;
          r.Res = CommonData.MetPar.NewResult((CommonData.MeasParam)de.Value, param_type_1d);
          CommonData.MetPar.Val[((CommonData.MeasParam)de.Value).Signature] = r;
        }
      }
      // The reset request is consumed once, after every statistical parameter has been handled.
      CommonData.Setting.UpdateStatParamCycle = false;
      {
        // Keys missing from al are collected first and removed after the loop, so the dictionary
        // is not changed while it is being enumerated.
        ArrayList list = new ArrayList();
        foreach (DictionaryEntry de in CommonData.MetPar.Val)
        {
          if (!al.Contains(de.Key))
            list.Add(de.Key);
        }
        for (int i = 0; i < list.Count; i++)
          CommonData.MetPar.Val.Remove(list[i]);
      }
    }

    protected void OnStopMeasured() {
      if(StopMeasureEvent != null) StopMeasureEvent(this);
    }
    protected void OnSaveResult() {
      if(SaveResultEvent != null) SaveResultEvent(this);
    }
    protected void OnChangedSignal(string str) {
      if(ChangeSignalEvent != null) ChangeSignalEvent(this, str);
    }
    protected void OnChangedPhase() {
      if(ChangePhaseEvent != null) ChangePhaseEvent(this);
    }
    protected void OnChangedCycle() {
      if(ChangeCycleEvent != null) ChangeCycleEvent(this);
    }

  }   
  
}
