//=================================================================================================
using System;
using CommonData;
//-------------------------------------------------------------------------------------------------
namespace Meter	{
	public class Met_ECHO_TDA9 : Met_	{
	//-------------------------------------------------------------------------------------------------
		public	void	ResettingSignal			(Signal	_data)	{
				base.Reset(_data);// Номер сигнала изменится
				Setting.bSaveSyncPhase_timeStart=true;// сохранять время начала в Syn
				}//	ResettingSignal
	//-------------------------------------------------------------------------------------------------
		public	void	ResettingPhase()	{
				// Clears the fill positions for the period buffer and the frame, and restarts the
				// reference phase at zero, so the first block of a new phase starts clean.
				base.ResetPhase();

				Calc.Echo_Sign_sz	=	0;
				// значения
				Calc.Echo_Phs0_rad=0;
				Calc.Echo_ptr=0;
				// квант
				Calc.Echo_Prd_1=Setting.Analyzer_param.Fs_Hz / DataPhase.Gen_F[0];
				Calc.Echo_Prd_n=(int)Calc.Echo_Prd_1;
				Calc.Echo_Prd_t=Calc.Echo_Prd_1 - Calc.Echo_Prd_n;
				Calc.Echo_Prd_sz=Calc.Echo_Prd_n;
				if(Calc.Echo_Prd_t > 0)	{	Calc.Echo_Prd_sz++;	}
				Calc.Echo_Prd_Hz=Setting.Analyzer_param.Fs_Hz / Calc.Echo_Prd_sz;
				Calc.Echo_Prd_s=1 / Calc.Echo_Prd_Hz;
				Calc.Echo_Prd_ms=1000 / Calc.Echo_Prd_Hz;
				// Sized one past Prd_sz so that Echo_Sign_V[Prd_n] exists even when t is 0 and sz
				// equals n; that last sample then gets zero weight in Measure.
				Calc.Echo_Sign_V=new float[Calc.Echo_Prd_sz + 1];
				// кадр
				Calc.Echo_sz=(int)((DataPhase.Gen_Pulse_ms + DataPhase.Gen_Pause_ms) / Calc.Echo_Prd_s / 1000 + 0.5f);
				Calc.Echo_Pulse_sz=(int)(DataPhase.Gen_Pulse_ms / Calc.Echo_Prd_s / 1000 + 0.5f);
				Calc.Echo_Pause_sz=(int)(DataPhase.Gen_Pause_ms / Calc.Echo_Prd_s / 1000 + 0.5f);
				Calc.Echo_fal_nrm=Calc.Echo_Pulse_sz;
				Calc.Echo_dBm=new float[Calc.Echo_sz];
				Calc.Echo_ms=new float[Calc.Echo_sz];
				// Нормали: заново только в фазе, где сигнал меряет (849 - прием, 852 - передача)
				if(MetPar.Val["Echo_dB"] != null && DataPhase.Gen_On == (DataSignal.id_Signal == 852))	{
				Calc.SetArr(Calc.Echo_ms, Calc.Echo_dBm, Calc.Echo_sz, "Echo_dB");	}
				// сброс
				for(int i=0; i < Calc.Echo_sz; i++)	{
				// The time axis puts zero at index Echo_fal_nrm, and points before it get negative
				// times.
				Calc.Echo_ms[i]		=	(i - Calc.Echo_fal_nrm) * Calc.Echo_Prd_ms;
				Calc.Echo_dBm[i]	=	-100000000;
				}
				if(DataPhase.Gen_On)	{
				Calc.SetResult("State_Signal","","передача сигнала");}
				else	{
				Calc.SetResult("State_Signal","","прием сигнала");}
				}//	ResettingPhase
	//-------------------------------------------------------------------------------------------------
		public	override	void	Measure(TStepPhase	data)	{

		float	src,	x,	y;
		float	a1=0;

		base.Measure(data);
		// Time keeps growing on every call, even when the phase is then skipped.
		cur_T_s							+=	T_s;
		Calc.SetResult("Timer_s","",cur_T_s);

		if(data.Gen_On)	{	if(DataSignal.id_Signal  == 849)	return;	}
		else					{	if(DataSignal.id_Signal  == 852)			return;	}

		Calc.oscillogram_V_ms(Calc.FFT);
				Calc.SetResult("Osc_V","",Calc.Osc_V,Calc.Osc_ms);
				Calc.SetResult("Freq_Hz","",data.Gen_F[0]);
		int	i,j,k,l;
				float	ss = 2 / Calc.Echo_Prd_1;
				double	dphs = Calc.PI2 / Calc.Echo_Prd_1;
		// Samples fill one period at a time. Each full period gives one point of the frame.
		for (i = 0; i < Calc.sz_Osc_V; i++) {
		Calc.Echo_Sign_V[Calc.Echo_Sign_sz] = 0.6081f * Calc.Osc_V[i];
		Calc.Echo_Sign_sz++;
		if (Calc.Echo_Sign_sz >= Calc.Echo_Prd_sz) {
		Calc.Echo_Sign_sz = 0;

		j = 0;
		x = 0;
		y = 0;
		// Single-frequency DFT over the whole samples, then the fractional sample weighted by
		// Prd_t. The phase carries over between periods and is wrapped at PI2.
		for (; j < Calc.Echo_Prd_n; j++) {
		x += Calc.Echo_Sign_V[j] * (float)Math.Cos(Calc.Echo_Phs0_rad);
		y -= Calc.Echo_Sign_V[j] * (float)Math.Sin(Calc.Echo_Phs0_rad);
		Calc.Echo_Phs0_rad += dphs;
		if (Calc.Echo_Phs0_rad > Calc.PI2)		Calc.Echo_Phs0_rad -= Calc.PI2;
		}
		x += Calc.Echo_Sign_V[j] * (float)Math.Cos(Calc.Echo_Phs0_rad) * Calc.Echo_Prd_t;
		y -= Calc.Echo_Sign_V[j] * (float)Math.Sin(Calc.Echo_Phs0_rad) * Calc.Echo_Prd_t;
		// ss = 2 / Prd_1 turns the sum into an amplitude.
		src = (float)Math.Sqrt(x * x + y * y) * ss;
		Calc.Echo_dBm[Calc.Echo_ptr] = Calc.V_to_dB(src);
		Calc.Echo_ptr++;
		// A full frame has been collected, so the analysis runs once and Echo_ptr restarts.
		if (Calc.Echo_ptr >= Calc.Echo_sz) {
		// поиск максимума
		src = Calc.Echo_dBm[0];
		j=1;
		for (; j < Calc.Echo_sz; j++) {
		if (src < Calc.Echo_dBm[j])
		src = Calc.Echo_dBm[j];
		}
		int	fal = 0;
		float	hmx = src - 10;
		float	[]	tatt = new float[2];
		float[]	rate=new float[2];
		int	lenrep = 3;
		float	yp, ym, tyz=-1000, yz;
		// поиск местоположения сигнала
		for (j = 0; j < Calc.Echo_sz; j++) {
		k = j - 1;	if (k < 0)	k += Calc.Echo_sz;
		ym = Calc.Echo_dBm[k];
		yz	=	-1000;
		for (l = 1; l <= lenrep; l++) {
		k = j + l;	if (k >= Calc.Echo_sz)	k -= Calc.Echo_sz;
		yz = System.Math.Max(yz, Calc.Echo_dBm[k]);
		}
		yp = ym - yz;
		if (ym > hmx && tyz < yp) {
		tyz = yp;
		fal = j;
		}
		}
		// From here on, index Echo_fal_nrm is treated as the fall.
		Calc.CyclShift(Calc.Echo_dBm, Calc.Echo_sz, Calc.Echo_fal_nrm, fal);
		Calc.SetResult("Echo_dB","",Calc.Echo_dBm,Calc.Echo_ms);
		// определение отражения
		int rpts = 4;
		// Pulse level is the mean of the four points just before the fall.
		int	p = Calc.Echo_fal_nrm - 1;
		a1 = 0;
		for(; p >= Calc.Echo_fal_nrm - rpts; p--)
		{
		a1 += Calc.Echo_dBm[p];
		}
		a1 /= rpts;
		// поиск импульса
		int rptsc1, rptsc2, cr, lsearch, lenprepulse;
		rptsc1 = 4;
		rptsc2 = 4;
		lsearch = 0;
		int sead, seade;
		sead = Calc.Echo_fal_nrm + rptsc1;
		seade = Calc.Echo_fal_nrm + Calc.Echo_Pause_sz - rptsc2;
		if (seade < sead + 1)	seade = sead + 1;
		tyz = 0;
		// Candidate l runs through the pause window. The level before l is the mean of up to
		// Pulse_sz points, starting no earlier than sead; the first candidate has none and is
		// skipped. An echo is found when that mean is more than 5 dB above the next five points.
		for (l = sead; l < seade; l++)
		{
		k = l;
		lenprepulse = k - Calc.Echo_Pulse_sz; if (lenprepulse < sead) 	lenprepulse = sead;
		tyz=0;
		fal=0;
		for(;lenprepulse < k;lenprepulse++)	{
		tyz += Calc.Echo_dBm[lenprepulse];
		fal++;
		}
		if(fal > 0)	tyz/=fal;
		else	{ tyz = Calc.Echo_dBm[k]; continue; }
		cr = l + 1 + rptsc2;
		yz = Calc.Echo_dBm[l + 1];
		// The look-ahead would pass the end of the frame, so the level becomes the mean of the
		// whole window and the search stops without a find.
		if (cr >= Calc.Echo_sz) { lsearch = 0;// конец интервала (вне интервала)
		tyz=0;
		fal=0;
		for (lenprepulse = sead; lenprepulse < seade; lenprepulse++)
		{
		tyz += Calc.Echo_dBm[lenprepulse];
		fal++;
		}
		tyz/=fal;
		break;
		}
		for (j = l + 2; j <= cr; j++) {
		yz = System.Math.Max(yz, Calc.Echo_dBm[j]);
		}
		yp = tyz - yz;
		if (yp > 5)
		{
		lsearch = 1;// Найден сигнал перед импульсом отражения
		break;
		}
		}
		// Attenuation is pulse level minus echo level, never below 0.
		tatt[0]	=	a1 - tyz;
		if(tatt[0] < 0)	tatt[0]=0;
		// определение задержки отражения
		rate[0]=0;
		if(lsearch == 1) {
		yz=0;
		fal=0;
		// The delay counts only if the points after the echo up to seade are on average more than
		// 5 dB below it. Delay = (l - Echo_fal_nrm) * Prd_ms.
		for (j = l + 1; j <= seade; j++)
		{
		yz += Calc.Echo_dBm[j];
		fal++;
		}
		if(fal >= 1)	{
		yz/=fal;
		if(tyz - yz > 5)
		rate[0]	=	(l - Calc.Echo_fal_nrm) * Calc.Echo_Prd_ms;
		}
		}

		Calc.SetResult("Echo_Att_dB","",tatt[0]);
		Calc.SetResult("Echo_Delay_ms","",rate[0]);
		Calc.SetResult("Echo_Rate_dB","",tatt,rate);
		// Stays at the fill value unless an Echo_Rate_dB norm curve exists. Otherwise it is the
		// attenuation minus the value Calc.noline01 gives for the delay.
		float res = -100000000;
		if(	MetPar.Val["Echo_Rate_dB"] != null
		   &&
		   ((Result)MetPar.Val["Echo_Rate_dB"]).Res.Norm_L != null
		   &&
		   ((Result)MetPar.Val["Echo_Rate_dB"]).Res.sz_Norm_L > 0)	{
		int	lens = ((float[])((Result)MetPar.Val["Echo_Rate_dB"]).Res.Norm_L).Length;
		if(lens > 0)	{
		float[]	normx = (float[])((Result)MetPar.Val["Echo_Rate_dB"]).Res.Norm_L_X;
		float[]	normy = (float[])((Result)MetPar.Val["Echo_Rate_dB"]).Res.Norm_L;
		float	normdy = Calc.noline01(rate[0],lens,normx,normy);
		res = tatt[0] - normdy;
		}
		}
		// The same reserve goes to a different class depending on whether the generator is on.
		if(data.Gen_On) {
					Calc.SetResult("ReservRate_dB","Class_Echo_ReservAtt_G",res);
		} else {
					Calc.SetResult("ReservRate_dB","Class_Echo_ReservAtt_M",res);
		}
		Calc.Echo_ptr = 0;
		}

		}
		}

		}//	Measure
	//-------------------------------------------------------------------------------------------------
	//=================================================================================================
		}//	class
	}//	namespace
//=================================================================================================
