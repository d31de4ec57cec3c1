using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.API;
using NewPocketControls;
using Xunit;

namespace TDA9.Tests
{
    // The Windows CE platform under Mono: the single-instance mark and the controls' resources.
    public class PlatformTests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        const string SecondCopy = @"
using System;
using System.Runtime.InteropServices.API;
class SecondCopy
{
    static void Main(string[] args)
    {
        APIsUser32.CreateFileMapping(new IntPtr(APIsConst.INVALID_HANDLE_VALUE), IntPtr.Zero, APIsConst.PAGE_READWRITE, 0, 128, args[0]);
        Console.WriteLine(APIsUser32.GetLastError());
        Console.ReadLine();
    }
}";

        // A second running copy finds the first one's mapping (Form1.CheckAlreadyStartProgramm),
        // and the mark goes when the copy that holds it ends.
        [Fact]
        public void SecondCopyFindsTheMappingOnlyWhileTheFirstRuns()
        {
            string name = "TDA9Test" + Guid.NewGuid().ToString("N");
            string src = Path.Combine(Folder, "SecondCopy.cs");
            File.WriteAllText(src, SecondCopy);
            Process mcs = Process.Start("mcs", "-r:\"" + Path.Combine(Folder, "TDA9.dll") + "\" -out:\"" + Path.Combine(Folder, "SecondCopy.exe") + "\" \"" + src + "\"");
            mcs.WaitForExit();
            Assert.Equal(0, mcs.ExitCode);

            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "SecondCopy.exe") + "\" " + name);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            Process first = Process.Start(info);
            try
            {
                Assert.Equal("0", first.StandardOutput.ReadLine());
                IntPtr h = APIsUser32.CreateFileMapping(new IntPtr(APIsConst.INVALID_HANDLE_VALUE), IntPtr.Zero, APIsConst.PAGE_READWRITE, 0, 128, name);
                Assert.Equal(APIsConst.ERROR_ALREADY_EXISTS, APIsUser32.GetLastError());
                APIsUser32.CloseHandle(h);
            }
            finally
            {
                first.StandardInput.Close();
                first.WaitForExit();
            }
            IntPtr again = APIsUser32.CreateFileMapping(new IntPtr(APIsConst.INVALID_HANDLE_VALUE), IntPtr.Zero, APIsConst.PAGE_READWRITE, 0, 128, name);
            Assert.Equal(0, APIsUser32.GetLastError());
            APIsUser32.CloseHandle(again);
            File.Delete(Path.Combine(Path.GetTempPath(), name));
        }

        // Each control reads its images from its embedded resources when it is built.
        [Fact]
        public void ControlsBuildWithTheirImages()
        {
            new ComBox().Dispose();
            new TimeIntervalEdit().Dispose();
            new TimeEdit().Dispose();
            new NewPocketControls.UpDownSpinEdit().Dispose();
        }
    }
}
