using System;
using System.Collections;
using System.Threading;

namespace Meter
{
	/// <summary>
	/// Обеспечивает измерительный сеанс модемного сигнала DTMF.
	/// </summary>
	public class Met_Demod_DTMF : Met_
	{
		int	prevDTMF_sz, cnt_prevDTMF; 
		int ret_code;
		bool waitNextPhase;
		int cnt_repeat;
		int readyResult;
		bool bWaitQuote;
		int tmWaitQuote;
		bool bWaitSync;

		public Hashtable DTMF_sync;
		public Hashtable ReceiveValues_Modem;
		public byte rec_uid_pack_Modem;
		public short ReceiveCnt_Block_Modem;

		/// <summary>
		/// Конструктор
		/// </summary>
		public Met_Demod_DTMF()
		{
			ReceiveValues_Modem = new Hashtable();
			rec_uid_pack_Modem = 0;
			ReceiveCnt_Block_Modem = 0;
		}

		/// <summary>
		/// Устанавливает начальные значения сигнала.
		/// </summary>
		/// <param name="_data">Сигнал с настроенными параметрами.</param>
		public void ResettingSignal(CommonData.Signal _data)
		{
			base.Reset(_data);
			Calc.DTMF_sz = -1;
			cnt_repeat = 0;
			if (CommonData.Setting.bPassiveStart)		
				Calc.SetResult("State_Signal","","жду соединения");
			else
				Calc.SetResult("State_Signal","","передача блоков");
			Calc.InitPulseDetct(512, 0, 15000);		// заодно отмечаем, что можно перекрывать сеанс по пустой команде.
			bWaitQuote = false;	// если перекрыли сеанс - не ждем квитанцию.
			tmWaitQuote = 0;
			CommonData.DTMF_Modem.ReceiveValues = ReceiveValues_Modem;
			CommonData.DTMF_Modem.rec_uid_pack = rec_uid_pack_Modem;
			CommonData.DTMF_Modem.ReceiveCnt_Block = ReceiveCnt_Block_Modem;
		}

		/// <summary>
		/// Устанавливает начальные значения для фазы сигнала.
		/// </summary>
		public void ResettingPhase()
		{
			base.ResetPhase();
			Calc.DTMF_sz = -1;
			waitNextPhase = false;
		}

		/// <summary>
		/// Осуществляет сеанс проведения измерения.
		/// </summary>
		/// <param name="data">Представляет фазу сигнала.</param>
		public override void Measure(CommonData.TStepPhase data)
		{
			base.Measure(data);

			cur_T_s += T_s;
			Calc.SetResult("Timer_s","",cur_T_s);
			
			Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz * 8);
			Calc.SetResult("Spectr_dBm_25Hz","",Calc.Spectr_dBm,Calc.Spectr_Hz);

			t_s_Phase +=  T_s;
			// Если сигнал ТДЛП и обнаружен тональный сигнал, значит начался другой сеанс отналичия - завершаем текущий.
			if ( DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_IP && Calc.CheckPulseDetct())
			{
				BreakPhase(data);
				DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.BreakSignal;
				Calc.DTMF_sz = -1;
				return;
			}

			if (data.Gen_On)	// Если генератор активен, просто занимаемся определением длительности пустого сеанса. Когда включится передача также считаем временной буфер.
			{
				bWaitQuote = false;
				tmWaitQuote = 0;
				bWaitSync = false;
				return;
			}
			if (waitNextPhase)	// Если ждем перехода на следующую фазу просто отслеживаем время исполнения фазы.
				return;
			// На пассиве для объединенного сигнала ДУС перезапускаем сигнал если пришли на шаблон.
			if ( CommonData.Setting.bPassiveStart)
				if ( DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_DR || DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_IP)
					if ( data.numPhase == 2)		// Вторая фаза - ждем событие.
					{
						Calc.SetResult("State_Signal","","перезагрузка шаблона");
						BreakCycle(data);
						data.NextPhase = -1;
						Calc.DTMF_sz = -1;
						return;
					}

			if ( Calc.DTMF_sz == -1)	// начало приема блока.
			{
				prevDTMF_sz = 0;
				cnt_prevDTMF = 0;
				Calc.DTMF_Rx_init(CommonData.Setting.Analyzer_param.M_ADC_sz, CommonData.Setting.Analyzer_param.Fs_Hz, CommonData.DTMF_Modem.cntFullModemSymbols, 0);
			}	
			// Poll the decoder once per Measure call. Progress means either more symbols than last
			// time or ret_code 1; anything else is treated as a stall or an empty event below.
			ret_code = Calc.DTMF_Rx();
			if ( prevDTMF_sz < Calc.DTMF_sz || ret_code == 1)
			{
				cnt_prevDTMF = 0;
				//если двигается прием то увеличиваем время ожидания на временной вынос от спутника.
				if ( data.TimerEnd_ms - Environment.TickCount < 20000 ) 
				{
					data.TimerEnd_ms += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
					CommonData.Setting.bTimeEndSignalUpdate = true;
					// This accumulates rather than assigns, so several extensions within one
					// signal add up. Some reply branches below assign it outright and discard what
					// was accumulated.
					CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// для обновления одной фазы не существет!
				}
				prevDTMF_sz = Calc.DTMF_sz;
				// A block is acted on only when exactly cntFullModemSymbols symbols were decoded
				// and the decoder returned 1. A partial count with ret_code 1 falls through to the
				// sync-symbol check instead.
				if ( Calc.DTMF_sz == CommonData.DTMF_Modem.cntFullModemSymbols && ret_code == 1)
				{
					// несем валидный блок. для уже все проверено остается интерпретировать и навесить действия.
					// перевод в строку.
					string strRecDTMF = "";
					// Symbol codes 10..15 map to A, B, C, D, *, #. Codes 0..9 are appended as
					// their decimal digit, so the string has one character per symbol, e.g.
					// {1,14,10} gives "1*A".
					for ( int k = 0; k < Calc.DTMF_sz; k++)
						if ( Calc.DTMF_Sym[k] == 10 )	// A
							strRecDTMF += "A";
						else if ( Calc.DTMF_Sym[k] == 11 )	// B
							strRecDTMF += "B";
						else if ( Calc.DTMF_Sym[k] == 12 )	// C
							strRecDTMF += "C";
						else if ( Calc.DTMF_Sym[k] == 13 )	// D
							strRecDTMF += "D";
						else if ( Calc.DTMF_Sym[k] == 14 )	// *
							strRecDTMF += "*";
						else if ( Calc.DTMF_Sym[k] == 15 )	// #
							strRecDTMF += "#";
						else
							strRecDTMF += Calc.DTMF_Sym[k].ToString();
					// распаковать
					short curNomBlock = -1;
					short cntBlock = -1;
					bool isQuote = false;
					int intRet = CommonData.DTMF_Modem.UnPackDTMF(strRecDTMF, ref cntBlock, ref curNomBlock, ref isQuote);
					// The received-data state is copied back only for a non-zero result.
					// ResettingSignal pushes these three fields into DTMF_Modem again, so what was
					// received survives the next signal reset.
					if ( intRet != 0)
					{
						rec_uid_pack_Modem = CommonData.DTMF_Modem.rec_uid_pack;	// для вхд/исх - сохранили список принятых данных
						ReceiveValues_Modem = CommonData.DTMF_Modem.ReceiveValues;
						ReceiveCnt_Block_Modem = CommonData.DTMF_Modem.ReceiveCnt_Block;	// последний принятый блок
					}
					// Any decoded full block, even one that fails CRC, counts as contact. The
					// repeat counter and the acknowledgement wait are cleared before the result is
					// examined.
					cnt_repeat = 0;	// пришел блок - обнуляем счетчик повторов ожидание квитанции
					bWaitQuote = false;
					tmWaitQuote = 0;
					if ( isQuote)		// даже если это квитанция перезагружать область первых сообщений не требуется 
						Calc._ClQual_Param.Count_AccessCalls_cnt = 0;

					string strMsg, strSend;	// при необходимости создавать свои сообщения
					CommonData.TStepPhase curStepPhase;
					// Each intRet is a protocol event. Branches that answer all follow one
					// pattern: delay the phase switch by 500 ms, set waitNextPhase so later calls
					// only track time, point NextPhase at the reply phase, and fill that phase
					// with one packed block.
					switch ( intRet)
					{
						case -1:	//  Ошибка CRC16
							Calc.SetResult("State_Signal","","Ошибка CRC16...");
							// Setting DTMF_sz to -1 makes the next call re-initialise the
							// receiver, which is how reception restarts after a bad block.
							Calc.DTMF_sz = -1;
							return;
						case 27:	// ошибка версии - отправили код ответа, установили завершение сигнала
							Calc.SetResult("State_Signal","","Ошибка версии модема");
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)27);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							// StepPhase holds the phase objects themselves. Changing curStepPhase
							// changes the phase that will run next, which is how the reply content
							// gets injected.
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							curStepPhase.NextPhase = 0;		
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							// The reply phase gets 500 ms more than CreateDTMF computed for its
							// symbols, so it does not end on the last tone.
							curStepPhase.Timer_ms += 500;
							CommonData.Setting.bTimeEndSignalUpdate = true;
							// This is an assignment, not +=, so the signal deadline becomes just
							// this reply phase plus 20000 ms of margin.
							CommonData.Setting.deltaTimeEndSignalUpdate = curStepPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							// The 1000 ms sleep blocks the measuring thread after every reply is
							// set up.
							Thread.Sleep( 1000);
							return;
						case 17:	// новое имя области шаблонов
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)17);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							// NextPhase -1 on the reply phase means it sends and then waits, with
							// no fixed follow-on phase.
							curStepPhase.NextPhase = -1;		// по сути отправляем и ждем.
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							Thread.Sleep( 1000);
							return;
						case 1:		// Шаблон найден - переходим на следующую фазу.
							Calc.SetResult("State_Signal","","шаблон найден");
							data.NextPhase = 3;
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							Thread.Sleep( 1000);
							return;
						case -2:		// потерян блок - генерим запрос потерянного блока.
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)2);
							// The repeat request is the single code byte 2 followed by
							// msg_RepeatBlock, both built by DTMF_Modem.
							strMsg += CommonData.DTMF_Modem.msg_RepeatBlock;
							Calc.SetResult("State_Signal","","потеря " + CommonData.DTMF_Modem.RepeatBlock);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							Thread.Sleep( 1000);
							return;
						case -4:		// пришел неполный блок - делаем повтор.
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							// Block n in arrRepeatBlock is resent by the phase at PrevPhase + n -
							// 1. This assumes the transmission started at PrevPhase with block 1
							// there. For example, with PrevPhase 2 and blocks {3,5}, phases 4 and
							// 6 are replayed, 4 chains to 6, and 6 returns to the current phase.
							int curPhase = data.PrevPhase;		// с какой фазы начали наш сигнал передавать файл?
							string strRet = "";
							// The signal deadline is rebuilt from zero as the sum of the replayed
							// phases' timers plus 20000 ms.
							CommonData.Setting.deltaTimeEndSignalUpdate = 0;
							// If arrRepeatBlock is empty, the loop never runs and data.NextPhase
							// keeps its old value. Only the 20000 ms margin is then added.
							for ( int i = 0; i < CommonData.DTMF_Modem.arrRepeatBlock.Count; i++)
							{	// делаем запрос нескольких блоков на повтор.
								if ( strRet != "" )
									strRet += ",";
								strRet += CommonData.DTMF_Modem.arrRepeatBlock[i].ToString();
								// int.Parse of ToString lets the ArrayList hold boxed numbers of
								// any integer type.
								int numP = curPhase + int.Parse(CommonData.DTMF_Modem.arrRepeatBlock[i].ToString()) - 1;
								curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[numP];
								if ( i == CommonData.DTMF_Modem.arrRepeatBlock.Count - 1)
									curStepPhase.NextPhase = data.numPhase;		// последняя фаза возвращает нас в режим ожиданий.
								else
									curStepPhase.NextPhase = curPhase + int.Parse(CommonData.DTMF_Modem.arrRepeatBlock[i+1].ToString()) - 1;
								if ( i == 0)
									data.NextPhase = numP;		// переходим на генерирование первой фазы блока.
								CommonData.Setting.deltaTimeEndSignalUpdate += curStepPhase.Timer_ms;
							}
							Calc.SetResult("State_Signal","","повтор " + strRet);
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							CommonData.Setting.bTimeEndSignalUpdate = true;
							Thread.Sleep( 1000);
							return;
						case 8:		// Соединение установлено 
							Calc.SetResult("State_Signal","","соед.установлено");
							data.NextPhase = -1;
							NextPhase(data);	// будем доигрывать до конца, а не скакать сразу на следующий сигнал.
							Calc.DTMF_sz = -1;
							// 1 - начало отсчета синхросигнала 
							CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + (int)(Calc.Recgn_Tim_s*1000) + 15*(CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms);
							return;
						case 3:		// Обработали пришедший блок - переходим на следующую фазу.
							NextPhase(data);
							Calc.DTMF_sz = -1;
							return;
						case 7:		// Обновление
							Calc.SetResult("State_Signal","","обновление исх-вх");
							BreakCycle(data);
							data.NextPhase = -1;
							Calc.DTMF_sz = -1;
							return;
						case 4:		// После принятого синхросигнала ждем квитанцию. Пришла квитанция - перезагружаем счетчик.
							Calc.SetResult("State_Signal","","перезагрузка шаблона");
							BreakCycle(data);
							data.NextPhase = -1;
							return;
						case 6:
							// шаблон не найден, перешлем диагностическую информацию.
							Calc.SetResult("State_Signal","","шаблон не найден");
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)6);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							curStepPhase.NextPhase = 0;		// Закончили на заключительную фазу.
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate = curStepPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							Thread.Sleep( 1000);
							return;
						case 10:		// Запрос на маски/шаблон (активная сторона).
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							string strMasks = "";
							int cntMask = 0;
							// Only masks with ID_exists == -1 are requested. The count is capped
							// at (cntModemSymbols - 4)/4 because each entry takes four symbols
							// after a four-symbol header. For example, with 32 symbols at most 7
							// masks fit. Masks beyond that cap are left for a later request.
							foreach (DictionaryEntry de in CommonData.DTMF_Modem.ReceiveTemplateMask)
							{
								if ( ((CommonData.DTMF_Modem.ID_ReceiveMask)de.Value).ID_exists == -1 )
								{
									if ( cntMask >= (CommonData.DTMF_Modem.cntModemSymbols - 4)/4 )
										break;
									cntMask++;
									CommonData.DTMF_Modem.AddVal4ToMsg(ref strMasks, (short)((CommonData.DTMF_Modem.ID_ReceiveMask)de.Value).ID_receive);
								}
							}
							strMsg = "";
							// If no mask is missing, code 12 asks for the whole template instead
							// of code 10 with a list.
							if ( cntMask > 0)
							{
								CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)10);
								CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)cntMask);
								strMsg += strMasks;
								Calc.SetResult("State_Signal","","запрос масок");
							}
							else
							{
								Calc.SetResult("State_Signal","","запрос шаблона");
								CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)12);
							}
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate = curStepPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							Thread.Sleep( 1000);
							return;
						case 11:		// передача масок.
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							// The passive side simply steps to the next phase. The active side's
							// route is set through the NextPhase of the last mask phase below.
							data.NextPhase = (data.numPhase+1);		// переход для пассивной стороны просто на следующую фазу. А вот для активной придется идти сложнее - организовано все ожиданием параметра -1
							// ищем если есть маски для активной стороны.
							int nextPhase_actPh = -1;
							// A -1 entry in OrderPhase marks the waiting phase after the mask
							// phases. The last entry is excluded from the search. If no -1 entry
							// is found, nextPhase_actPh stays -1.
							for ( int i = data.numPhase+1; i < DataSignal.OrderPhase.Count - 1; i++ )
								if ( int.Parse(DataSignal.OrderPhase[i].ToString()) == -1)
								{
									nextPhase_actPh = i;	// контрольная остановка,если маски найдены.
									break;
								}
							strMsg = "";
							CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)11);
							// The count is cast to byte, so more than 255 requested masks would
							// wrap.
							CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)CommonData.DTMF_Modem.arrRepeatBlock.Count);
							for ( int i = 0; i < CommonData.DTMF_Modem.arrRepeatBlock.Count; i++)
								CommonData.DTMF_Modem.PackMask(ref strMsg, (CommonData.DTMF_Modem.SendMask)CommonData.DTMF_Modem.TemplateMask[int.Parse(CommonData.DTMF_Modem.arrRepeatBlock[i].ToString())]);
							ArrayList blocks = new ArrayList();
							// The mask message may span several blocks. Each block fills one
							// consecutive phase starting after the current one, and the phases are
							// chained, so StepPhase must have enough phases after numPhase.
							CommonData.DTMF_Modem.GetCountBlock(ref blocks, strMsg);	//масок может быть много!
							// будем всегда двигаться со след фазы.
							int first_TemplPhase = data.numPhase + 1;
							for ( int i=0; i < blocks.Count; i++)
							{
								int curF = first_TemplPhase + i;
								curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[curF];
								if ( i == blocks.Count - 1)
									curStepPhase.NextPhase = nextPhase_actPh;
								else
									curStepPhase.NextPhase = curF + 1;
								curStepPhase.Gen_Symbol = blocks[i].ToString();
								CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
								curStepPhase.Timer_ms += 500;
							}
							Calc.SetResult("State_Signal","","передача масок ");
							Thread.Sleep( 1000);
							return;
						case 13:		// передача шаблонов - переходим на последнюю фазу шаблонов.
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							int last_TemplPhase = (data.numPhase+1);
							// This searches backwards for the last -1 marker after the current
							// phase. The template's last phase is the one just before it, and the
							// next phase is that phase's PrevPhase. With no marker, numPhase+1 is
							// used.
							for ( int i = DataSignal.OrderPhase.Count - 2; i > data.numPhase; i-- )
								if ( int.Parse(DataSignal.OrderPhase[i].ToString()) == -1)
								{
									last_TemplPhase = i - 1;	// контрольная остановка,если маски найдены.
									break;
								}
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[last_TemplPhase];
							data.NextPhase = curStepPhase.PrevPhase;
							Calc.SetResult("State_Signal","","передача шаблона ");
							Thread.Sleep( 1000);
							return;
						case 9:		// проверка масок пассивной стороны! - просто переходим на следующую фазу..
							Calc.SetResult("State_Signal","","проверка масок");
							NextPhaseDelay(data, 500);
							data.NextPhase = (data.numPhase + 1);
							waitNextPhase = true;
							Thread.Sleep( 1000);
							return;
						case 5:		// Запрос синхросигнала (пассивная сторона) - переход до следующих обработках.
							Calc.SetResult("State_Signal","","жду синхросигнал");
							NextPhaseDelay(data, 500);	// дал полсекунды на перекодировку синхросигнала в первый символ #
							waitNextPhase = true;
							// The phase before the final one is the one reserved for waiting for
							// the sync signal.
							data.NextPhase = DataSignal.StepPhase.Count - 2;	// одна фаза отведена под ожидание синхросигнала
							bWaitSync = true;
							return;
						case 14:		// Восстановиться из состояния обновить и продолжить работу.
							Calc.SetResult("State_Signal","","перезагрузка пассивного");
							// The 40000 ms delay gives the far station time to recover before
							// phase 0 runs again.
							NextPhaseDelay(data, 40000);
							waitNextPhase = true;
							data.NextPhase = 0;		// просто переход на следующую фазу- подождем пока спутник  восстановится после 10 секундной паузы.
							if ( DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_IP)
								RepeatSeansDelay(data, 40000);
							return;
						// Codes 20, 21 and 26 stop the cycle and raise a message box through
						// Setting. Nothing is sent back to the other side.
						case 20:
							Calc.SetResult("State_Signal","","Ошибка структуры БД");
							BreakCycle(data);
							CommonData.Setting.bShowMessage = true;	
							CommonData.Setting.strMessage = "Структура БД на пассивном не совпадает с активным.";
							CommonData.Setting.strCapt = "Исполнение прервано!";
							return;					
						case 21:
							Calc.SetResult("State_Signal","","Нет файла P862");
							BreakCycle(data);
							CommonData.Setting.bShowMessage = true;	
							CommonData.Setting.strMessage = "Файл сигнала P862 на пассивном не найден.";
							CommonData.Setting.strCapt = "Исполнение прервано!";
							return;
						case 26:
							Calc.SetResult("State_Signal","","ошибка версии модема");
							BreakCycle(data);
							CommonData.Setting.bShowMessage = true;	
							CommonData.Setting.strMessage = "Версия ПО на Вхд не совпадает с версией ПО на Исх. Обновите версию ПО на Вхд.";
							CommonData.Setting.strCapt = "Исполнение прервано!";
							return;
						case 15:		// Шаблон принят - после окончания шаблонов - отправляем квитанцию.
							Calc.SetResult("State_Signal","","шаблон принят");
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)15);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							// After the acknowledgement is sent, the phase after the reply phase
							// runs, which receives normally.
							curStepPhase.NextPhase = data.NextPhase + 1;	// после отправки распознаем в обычном режиме..
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate = curStepPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							Thread.Sleep( 1000);
							return;
						case 19:
							// не совпадает структура БД, перешлем диагностическую информацию.
							Calc.SetResult("State_Signal","","Ошибка структуры БД");
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)19);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							curStepPhase.NextPhase = 0;		// Закончили на заключительную фазу.
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate = curStepPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							Thread.Sleep( 1000);
							return;
						case 22: // Р862.В4.MET.CALLS_CONFIRM	  (ID_block -1): Файл .р862 не найден.
							Calc.SetResult("State_Signal","","Нет файла P862");
							NextPhaseDelay(data, 500);
							waitNextPhase = true;
							data.NextPhase = 1;		// отправляем ответ.
							strMsg  = "";CommonData.DTMF_Modem.AddVal2ToMsg(ref strMsg, (byte)22);
							strSend = "";CommonData.DTMF_Modem.GetOneBlock(ref strSend, strMsg);
							curStepPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							curStepPhase.NextPhase = 0;		// Закончили на заключительную фазу.
							curStepPhase.Gen_Symbol = strSend;
							CommonData.DTMF_Modem.CreateDTMF(curStepPhase);	// инициализируем параметры.
							curStepPhase.Timer_ms += 500;
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate = curStepPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
							Thread.Sleep( 1000);
							return;
						case 0:		// Конец сигнала.
							// curNomBlock and cntBlock stay at -1 unless UnPackDTMF filled them.
							Calc.SetResult("State_Signal","","принят " + curNomBlock.ToString() + " из " + cntBlock.ToString());
							Calc.DTMF_sz = -1;
							return;
						default:
							Calc.DTMF_sz = -1;
							return;
					}
				} // прием полного блока.
				// если мы пришли на фазу "жду синхросигнала" на пассивной стороне нужно определить появление символов синхросигнала.
				if ( data.PrevPhase == 1)
				{
					string strRecDTMF = "";
					// Only runs of 4 to 29 symbols are matched against the sync patterns. Shorter
					// runs are too ambiguous, and longer ones are block data.
					if ( Calc.DTMF_sz > 3 && Calc.DTMF_sz < 30)
					{	// а это в принципе все видимые элементы, осталось найти в списке присланных!
						for ( int k = 0; k < Calc.DTMF_sz; k++)
							if ( Calc.DTMF_Sym[k] == 10 )	// A
								strRecDTMF += "A";
							else if ( Calc.DTMF_Sym[k] == 11 )	// B
								strRecDTMF += "B";
							else if ( Calc.DTMF_Sym[k] == 12 )	// C
								strRecDTMF += "C";
							else if ( Calc.DTMF_Sym[k] == 13 )	// D
								strRecDTMF += "D";
							else if ( Calc.DTMF_Sym[k] == 14 )	// *
								strRecDTMF += "*";
							else if ( Calc.DTMF_Sym[k] == 15 )	// #
								strRecDTMF += "#";
							else
								strRecDTMF += Calc.DTMF_Sym[k].ToString();	// добавили символ в строку.
						// Any "00" in the run is taken as trailing zero symbols, and the whole
						// check is skipped for this call.
						if (strRecDTMF.IndexOf("00") > -1 )
							return;				// отсекаем нулевые символы прибавляющиеся в конце.
						
						// The index of the sync fragment that matched says how far into the sync
						// sequence reception is. The remaining (11 - i) symbol periods are waited
						// before switching phase. For example, with i = 3 and 80 ms symbols, the
						// wait is 640 ms.
						for ( int i = 0 ; i < CommonData.DTMF_Modem.DTMF_sync2.Count; i++)
							if ( strRecDTMF.IndexOf(CommonData.DTMF_Modem.DTMF_sync2[i].ToString()) > -1 )
							{
								// если обнаружили кусок строки - ждем один символ и начинаем прием блока.
								// меняем фазу
								// выставляем ожидание = символ СИНХР. в;
								int delay_ms1 = (11-i) * (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms);
								Calc.SetResult("State_Signal","","соед.установлено");
								data.NextPhase = -1;
								NextPhaseDelay(data, delay_ms1);
								waitNextPhase = true;
								Calc.DTMF_sz = -1;
								// Here the reference uses the time elapsed in this phase, unlike
								// code 8, which uses the decoder's recognition time.
								CommonData.Setting.SyncSignal_timeStart_ms = CommonData.Setting.CODEC_timeStart_ms + (int)(t_s_Phase*1000) + delay_ms1;
								bWaitSync = false;
								return;
							}
						return;
					}
				}
			}	// одиночные пакки будем мочить уже в части без валидных символов.
			else
			{
				// The symbol count stopped growing after some symbols had arrived. The half block
				// is discarded and reception restarts, with the same deadline extension as while
				// receiving.
				if ( prevDTMF_sz > 0)		// был прием, прервался на полу-блоке.
				{
					if ( data.TimerEnd_ms - Environment.TickCount < 20000 ) 
					{
						data.TimerEnd_ms += 20000;	// на время одного символа 1.4 сек / учитвается возможная задержка между платами.
						CommonData.Setting.bTimeEndSignalUpdate = true;
						CommonData.Setting.deltaTimeEndSignalUpdate += 20000;	// для обновления одной фазы не существет!
					}
					cnt_prevDTMF = 0;
					Calc.SetResult("State_Signal","","разрыв передачи");
					Calc.DTMF_sz = -1;
					return;
				}
				if ( Calc.DTMF_sz == 0 )	// пустое событие
				{
					// Waiting for an acknowledgement applies only on the active side for
					// DIS_IP/DIS_DR, or on the passive side for the IVKE signals. Other signals
					// fall through to the timeout check.
					if ( (!CommonData.Setting.bPassiveStart && 
						(DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_IP || DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_DR)) ||
						(CommonData.Setting.bPassiveStart && 
						(DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_UIP_IVKE || DataSignal.id_Signal == (int)CommonData.ID_Signal.DIS_UDR_IVKE)) )
												// приняли блок - проводим процедуру ожидания квитанции.
					{
						Calc.SetResult("State_Signal","","жду квитанцию");
						// The wait starts on the first empty event and lasts WaitQuote_ms.
						// TickCount wraps after about 24.9 days, and the comparison does not allow
						// for that.
						if ( !bWaitQuote)	// устанавливаем ожидание квитанции - проработает пять секунд.
						{
							bWaitQuote = true;
							tmWaitQuote = Environment.TickCount + CommonData.DTMF_Modem.WaitQuote_ms;
						}
						if ( Environment.TickCount <= tmWaitQuote)
							return;
						// время ожидания кончилось - устанавливаем передачу блоков.
						if ( cnt_repeat > 5)		// скоко повторов - 5.
						{
							CommonData.Setting.bShowMessage = true;	
							CommonData.Setting.strMessage = "Проведено 5 попыток соединения.Не могу получить квитанции! ";
							CommonData.Setting.strCapt = "Исполнение прервано!";
							BreakPhase(data);
							DataSignal.CYCLE_STATE_Signal = CommonData.CYCLE_STATE.BreakSignal;
							Calc.DTMF_sz = -1;
							return;
						}
						// иначе на вторую фазу(передачи)
						data.NextPhase = data.numPhase - 1;
						NextPhase(data);	// будем доигрывать до конца, а не скакать сразу на следующий сигнал.
						Calc.DTMF_sz = -1;
						Calc.SetResult("State_Signal","","повтор " + (data.numPhase - data.PrevPhase).ToString() + " пакета");
						cnt_repeat++;
						return;
					}
				}
				// With no activity and less than 2 s left on the phase, the session is repeated.
				if ( data.TimerEnd_ms - Environment.TickCount < 2000 )
					RepeatSeans(data);
			}
		}
	}
}
