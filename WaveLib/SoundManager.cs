/*
 * Runs one wave-out player through start and stop with a 100 ms timer state machine instead of
 * switching it at once. Start and Stop record the target in StateStopSound, clear the running flag
 * and arm the timer. Each tick resets a player that still has queued buffers and drops it once
 * none remain. For a start, it then builds a new player from the analyzer settings.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Microsoft.WindowsCE.Forms;

namespace WaveLib
{
    public enum WaveFormats
		{
		Pcm = 1,
		Float = 3
	}


    public class SoundManager
    {
        public WaveLib.WaveOutPlayer m_Player;
        /// <summary>
        /// One-element array used both as the lock object and as the running flag, which StartSound
        /// sets and StopSound clears.
        /// </summary>
        bool[] bStart;
        System.Windows.Forms.Timer TimerStopSound;
        /// <summary>
        /// Target of the tick state machine: 0 ends playback, 1 ends it and then starts a fresh
        /// player.
        /// </summary>
        int StateStopSound;

        /// <summary>
        /// Остановка звукового устройства
        /// </summary>
        public void Stop()
        {
            StateStopSound = 0;
            StopSound();
        }

        /// <summary>
        /// Остановка звукового устройства. при этом сначала проигрывается все то, что на буфере.
        /// </summary>
        public void StopSound()
        {
            // stop sound
            if (m_Player != null)
            {
                Object oLock;
                lock (oLock = bStart)
                {
                    bStart[0] = false;
                }
            } 
            // The timer is armed even with no player, so a pending start still reaches the null
            // branch of the tick and calls StartSound.
            TimerStopSound.Enabled = true;
        }

        /// <summary>
        /// Запуск архитектуры звукового устройства. Само звуковое устройство стартует только накопления буфера.
        /// </summary>
        public void Start()
        {
            StateStopSound = 1;
            StopSound();
        }

        public int Fs_Hz;
        public int szADC;
        public void StartSound()
        {
            try
            {
                Object oLock;
                lock (oLock = bStart)
                {
                    // Settings are read on every start, so a changed rate or block size takes
                    // effect at the next Start.
                    szADC = CommonData.Setting.Analyzer_param.M_ADC_sz;
                    Fs_Hz = (int)CommonData.Setting.Analyzer_param.Fs_Hz;
                    WaveFormat wf = new WaveFormat(Fs_Hz, 16, 1); // 16 bit mono
                    m_Player = new WaveOutPlayer(wf);
                    bStart[0] = true;
                    // A failed open does not throw; the player keeps the code in Result, so
                    // teardown is scheduled instead.
                    if (m_Player.Result != WaveNative.MMSYSERR_NOERROR)
                    {
                        MessageBox.Show("Звуковое устройство не работает. Error=" + m_Player.Result.ToString(), "Ошибка!");
                        StateStopSound = 0;
                        StopSound();
                    }
                }
            }
            catch
            {
                StateStopSound = 0;
                StopSound();
                // Teardown is scheduled before the exception is passed on.
                throw;
            }
        }

        public SoundManager()
        {
            bStart = new Boolean[1];
            bStart[0] = false;
            TimerStopSound = new System.Windows.Forms.Timer();
            TimerStopSound.Enabled = false;
            StateStopSound = 0;
            TimerStopSound.Tick += new EventHandler(TimerStopSound_Tick);
            TimerStopSound.Interval = 100;
        }

        public void Play()
        {
            if (m_Player != null)
            {
                unsafe
                {
                    // Two bytes per 16-bit sample: with szADC 512 the block is 1024 bytes, and a
                    // 3000-byte FullStr passes two whole blocks.
                    m_Player.AddNewData(FTDI_Device.FT_Common.FullStr, szADC * 2);
                }
            }
        }

        public void RestartPlay()
        {
            if (m_Player != null)
                m_Player.Restart();
        }

        void TimerStopSound_Tick(object sender, EventArgs e)
        {
            switch (StateStopSound)
            {
                case 0://закончить воспроизведение
                    if (m_Player != null)
                    {
                        // Player Stop resets the device, which hands back queued buffers; their
                        // done messages lower all_cnt until a later tick sees zero.
                        if (m_Player.all_cnt > 0)
                        {
                            m_Player.Stop();
                        }
                        else
                        {
                            TimerStopSound.Enabled = false;
                            m_Player = null;
                        }
                    }
                    break;
                case 1://стартовать воспроизведение
                    if (m_Player != null)
                    {
                        if (m_Player.all_cnt > 0)
                        {
                            m_Player.Stop();
                        }
                        else
                        {
                            TimerStopSound.Enabled = false;
                            m_Player = null;
                            // Re-arming lets the next tick take the null branch and start the new
                            // player.
                            TimerStopSound.Enabled = true;
                        }
                    }
                    else
                    {
                        TimerStopSound.Enabled = false;
                        StartSound();
                    }
                    break;
            }
        }
    }
}
