// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow and Message of the .NET Compact Framework:
// a window that only receives messages. Its handle (Hwnd) is the address of its window procedure,
// which native code (the coredll stand-in's waveOut) calls to send it a message. The message
// reaches WndProc on the thread that created the window when that thread has a synchronization
// context (a Windows Forms message loop), as a posted message would; otherwise on the sending
// thread.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
    }

    public class MessageWindow : IDisposable
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        // Held for as long as the window lives, because native code keeps its address.
        private WindowProc proc;
        private SynchronizationContext context;
        private IntPtr hwnd;

        public MessageWindow()
        {
            proc = new WindowProc(Receive);
            hwnd = Marshal.GetFunctionPointerForDelegate(proc);
            context = SynchronizationContext.Current;
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        private IntPtr Receive(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wParam;
            m.LParam = lParam;
            if (context == null) Dispatch(m);
            else context.Post(delegate { Dispatch(m); }, null);
            return IntPtr.Zero;
        }

        private void Dispatch(Message m)
        {
            // A disposed window takes no more messages.
            if (hwnd != IntPtr.Zero) WndProc(ref m);
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            hwnd = IntPtr.Zero;
        }
    }
}
