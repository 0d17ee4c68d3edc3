// Stand-in for the IM client's API proxy that SkypeControl talks to. A hidden window answers the
// VCMDiscovery broadcast with the same message (wParam its own handle, lParam the attach status,
// 0 for success) and the commands that arrive as WM_COPYDATA with the replies SkypeClient parses,
// from a table of calls. Lines typed on its input change the table and the connection status:
//   ring           an incoming call rings in
//   call           an outgoing call is placed
//   answer <id>    the other side answers a call
//   end <id>       a call ends
//   status <n>     the connection status becomes n
// Each change is pushed to the attached client as "CallStatusChanged: <id> <progress> <type>
// <conference> <new progress>" or "ConnectionStatusChangeMessage: <n>". The numbers are those of
// SkypeControl's enums.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VCMProxy
{
    class VCMProxy : Form
    {
        const int WM_COPYDATA = 0x4A;
        const int Ringing = 4, Routing = 1, InProgress = 5, Finished = 7;
        const int IncomingP2P = 2, OutgoingP2P = 3;
        const int Online = 3;

        [StructLayout(LayoutKind.Sequential)]
        struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        static extern uint RegisterWindowMessage(string lpString);
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hwnd, uint wMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern IntPtr SendCopyData(IntPtr hwnd, uint wMsg, IntPtr wParam, ref CopyDataStruct lParam);

        class Call
        {
            public int ID, Progress, Type;
        }

        readonly uint discovery = RegisterWindowMessage("VCMDiscovery");
        readonly List<Call> calls = new List<Call>();
        IntPtr handle;
        IntPtr client;
        int connectionStatus = Online;
        int nextID = 1;

        VCMProxy()
        {
            Text = "VCMProxy";
            CreateHandle();
            handle = Handle;
        }

        void Reply(string text)
        {
            Console.WriteLine("-> " + text);
            CopyDataStruct cds = new CopyDataStruct();
            cds.dwData = (IntPtr)1;
            cds.lpData = text;
            cds.cbData = Encoding.Default.GetBytes(text).Length + 1;
            SendCopyData(client, WM_COPYDATA, handle, ref cds);
        }

        /// <summary>Sets a call's progress, tells the client, and drops the call once it has ended.</summary>
        void Change(Call call, int progress)
        {
            int old = call.Progress;
            call.Progress = progress;
            if (progress == Finished)
                calls.Remove(call);
            Reply(string.Format("CallStatusChanged: {0} {1} {2} 0 {3}", call.ID, old, call.Type, progress));
        }

        Call Find(string id)
        {
            return calls.Find(c => c.ID.ToString() == id);
        }

        void Command(string command)
        {
            Console.WriteLine("<- " + command);
            string[] words = command.Split(' ');
            if (command == "GET CONNSTATUS")
                Reply("ConnectionStatus: " + connectionStatus);
            else if (command == "GET APIATTACHMENTSTATUS")
                Reply("APIAttachmentStatus: 0");
            else if (command == "SEARCH ACTIVECALLS")
            {
                List<string> numbers = new List<string>();
                foreach (Call call in calls)
                    numbers.Add(string.Format("{0} {1} {2} 0", call.ID, call.Progress, call.Type));
                Reply("Calls: " + string.Join(" ", numbers));
            }
            else if (words.Length == 4 && words[0] == "ALTER" && words[1] == "CALL" && Find(words[2]) != null)
            {
                if (words[3] == "ANSWER")
                    Change(Find(words[2]), InProgress);
                else if (words[3] == "HANGUP")
                    Change(Find(words[2]), Finished);
            }
        }

        void Typed(string line)
        {
            string[] words = line.Split(' ');
            if (words[0] == "ring" || words[0] == "call")
            {
                Call call = new Call();
                call.ID = nextID++;
                call.Type = words[0] == "ring" ? IncomingP2P : OutgoingP2P;
                call.Progress = words[0] == "ring" ? Ringing : Routing;
                calls.Add(call);
                Reply(string.Format("CallStatusChanged: {0} {1} {2} 0 {1}", call.ID, call.Progress, call.Type));
            }
            else if (words.Length == 2 && words[0] == "answer" && Find(words[1]) != null)
                Change(Find(words[1]), InProgress);
            else if (words.Length == 2 && words[0] == "end" && Find(words[1]) != null)
                Change(Find(words[1]), Finished);
            else if (words.Length == 2 && words[0] == "status")
            {
                connectionStatus = int.Parse(words[1]);
                Reply("ConnectionStatusChangeMessage: " + connectionStatus);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if ((uint)m.Msg == discovery && m.WParam != handle)
            {
                client = m.WParam;
                Console.WriteLine("attached " + client);
                SendMessage(client, discovery, handle, IntPtr.Zero);
                m.Result = (IntPtr)1;
            }
            else if (m.Msg == WM_COPYDATA && m.WParam == client)
            {
                CopyDataStruct cds = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
                lock (calls)
                    Command(cds.lpData);
                m.Result = (IntPtr)1;
            }
            else
                base.WndProc(ref m);
        }

        void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lock (calls)
                    Typed(line.Trim());
        }

        [STAThread]
        static void Main()
        {
            VCMProxy proxy = new VCMProxy();
            Thread input = new Thread(proxy.ReadInput);
            input.IsBackground = true;
            input.Start();
            Console.WriteLine("ready");
            Application.Run();
        }
    }
}
