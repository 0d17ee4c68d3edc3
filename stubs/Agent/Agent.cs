// Stand-in for another program's window: a call agent listed under AgentList or a card phone
// listed under CPAgentList. A hidden form titled by its argument prints every WM_COPYDATA it gets
// and sends each line typed on its input back to the last sender as WM_COPYDATA (dwData 0).
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Agent
{
    class Agent : Form
    {
        const int WM_COPYDATA = 0x4A;

        [StructLayout(LayoutKind.Sequential)]
        struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, ref CopyDataStruct lParam);
        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(IntPtr sClassName, string sWindowTitle);

        IntPtr handle;
        IntPtr lastSender;

        Agent(string title)
        {
            Text = title;
            CreateHandle();
            handle = Handle;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                CopyDataStruct cds = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
                lastSender = m.WParam;
                Console.WriteLine("WM_COPYDATA dwData={0} text={1} sender={2}", cds.dwData, cds.lpData, m.WParam);
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }

        void SendLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                CopyDataStruct cds = new CopyDataStruct();
                cds.lpData = line;
                cds.cbData = System.Text.Encoding.Default.GetBytes(line).Length + 1;
                SendMessage(lastSender, WM_COPYDATA, handle, ref cds);
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            Agent agent = new Agent(args[0]);
            // Loading the stand-in library maps the shared region that WM_COPYDATA arrives in.
            FindWindow(IntPtr.Zero, args[0]);
            Thread input = new Thread(agent.SendLines);
            input.IsBackground = true;
            input.Start();
            Console.WriteLine("ready: " + args[0]);
            Application.Run();
        }
    }
}
