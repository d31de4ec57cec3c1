using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CommonData;
using FTDI_Device;
using WaveLib;
using Xunit;

namespace TDA9.Tests
{
    // Sound monitoring under Mono: SoundManager and WaveOutPlayer over the waveOut stand-in.
    public class PlatformTests : IDisposable
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        readonly Analyzer analyzer = Setting.Analyzer_param;
        readonly byte[] fullStr = FT_Common.FullStr;

        public void Dispose()
        {
            Setting.Analyzer_param = analyzer;
            FT_Common.FullStr = fullStr;
            File.Delete(Path.Combine(Folder, "waveOut.wav"));
        }

        // Sound monitoring: SoundManager plays the meter's last samples (FT_Common.FullStr); the
        // device's sound is waveOut.wav beside the program.
        static SoundManager StartSound(byte[] samples)
        {
            Setting.Analyzer_param = new Analyzer();
            Setting.Analyzer_param.Fs_Hz = 8000;
            Setting.Analyzer_param.M_ADC_sz = samples.Length / 2;
            FT_Common.FullStr = samples;
            SoundManager sound = new SoundManager();
            sound.Start();
            Pump(() => sound.m_Player != null);
            return sound;
        }

        static void Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        // Stopping returns the buffer still playing, so the player is dropped at once.
        [Fact]
        public void StopCutsThePlayingBufferShort()
        {
            SoundManager sound = StartSound(new byte[16000]); // 1 s
            sound.Play();
            Assert.Equal(1, sound.m_Player.all_cnt);
            Stopwatch watch = Stopwatch.StartNew();
            sound.Stop();
            Pump(() => sound.m_Player == null);
            Assert.True(watch.ElapsedMilliseconds < 900);
            Assert.True(new FileInfo(Path.Combine(Folder, "waveOut.wav")).Length < 44 + 16000);
        }

        // A player let go while its buffer plays stops it and closes the device.
        [Fact]
        public void DisposeStopsAndClosesAPlayingPlayer()
        {
            WaveOutPlayer player = new WaveOutPlayer(new WaveFormat(8000, 16, 1));
            player.AddNewData(new byte[16000], 16000);
            Assert.Equal(1, player.all_cnt);
            player.Dispose();
            Assert.True(new FileInfo(Path.Combine(Folder, "waveOut.wav")).Length < 44 + 16000);
        }
    }
}
