/*
 * Turns any nonzero multimedia result into an exception carrying the code.
 */
using System;

namespace WaveLib
{
	internal class WaveOutHelper
	{
		public static void Try(int err)
		{
			if(err != WaveNative.MMSYSERR_NOERROR) 
				throw new Exception(err.ToString());
		}
	}
}
