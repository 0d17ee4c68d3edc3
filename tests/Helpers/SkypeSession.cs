using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SkypeControl;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IMVCM.Tests
{
    /// <summary>
    /// The VCMProxy stand-in as the peer, and code run on a thread of its own that pumps messages,
    /// as the program's window thread does.
    /// </summary>
    class SkypeSession : IDisposable
    {
        public readonly Program Peer = Processes.Start("stubs/VCMProxy", "VCMProxy.exe", "");
        readonly Thread thread;
        Form pump;

        public SkypeSession()
        {
            Peer.WaitFor("ready");
            ManualResetEvent started = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                pump = new Form();
                // Reading Handle creates the window now, so Invoke works as soon as the
                // constructor returns.
                IntPtr created = pump.Handle;
                started.Set();
                // With no main form, the loop runs until Dispose invokes ExitThread on it.
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            started.WaitOne();
        }

        /// <summary>Runs code on the pumping thread and gives its result.</summary>
        public T OnWindowThread<T>(Func<T> code)
        {
            return (T)pump.Invoke(code);
        }

        public static bool Until(Func<bool> condition)
        {
            for (int waited = 0; waited < 10000; waited += 50)
            {
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }

        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(IntPtr sClassName, string sWindowTitle);
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, ref CopyData lParam);

        struct CopyData
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>Sends a reply to the proxy's SkypeClient window as if the stand-in had sent it.</summary>
        public static void ReplyAsPeer(SkypeProxy proxy, string reply)
        {
            // The proxy's client window is held in a private field, which is read by reflection.
            Form client = (Form)typeof(SkypeProxy).GetField("mySkypeClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
            CopyData data = new CopyData();
            data.lpData = reply;
            // The extra byte counts the terminating null of the ANSI string that the field is
            // marshalled to.
            data.cbData = reply.Length + 1;
            // 0x4A is WM_COPYDATA, and the VCMProxy window found by title is passed as the sender.
            SendMessage(client.Handle, 0x4A, FindWindow(IntPtr.Zero, "VCMProxy"), ref data);
        }

        public void Dispose()
        {
            pump.Invoke(new MethodInvoker(Application.ExitThread));
            thread.Join(5000);
            Peer.Dispose();
        }
    }
}
