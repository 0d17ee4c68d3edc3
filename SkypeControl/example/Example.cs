// SkypeControl's example: attaches a SkypeProxy to the IM client's API proxy, prints every reply
// and status-changed event, prints the active call list on "calls", and sends each other typed line
// as a command.
using System;
using System.Threading;
using System.Windows.Forms;
using SkypeControl;

namespace SkypeControlExample
{
    class Example
    {
        [STAThread]
        static void Main()
        {
            SkypeProxy proxy = null;
            SynchronizationContext windowContext = null;
            ManualResetEvent created = new ManualResetEvent(false);
            // The proxy's window gets its replies on the thread that created it, so that thread pumps messages.
            Thread window = new Thread(() =>
            {
                proxy = new SkypeProxy();
                windowContext = SynchronizationContext.Current;
                proxy.SkypeResponse += (sender, e) => Console.WriteLine("SkypeResponse: " + e.Response);
                proxy.CallStatusChanged += (call, status) => Console.WriteLine("CallStatusChanged: call {0} {1}", call.ID, status);
                proxy.ConnectionStatusChanged += status => Console.WriteLine("ConnectionStatusChanged: " + status);
                proxy.APIStatusChanged += status => Console.WriteLine("APIStatusChanged: " + status);
                created.Set();
                Application.Run();
            });
            window.SetApartmentState(ApartmentState.STA);
            window.IsBackground = true;
            window.Start();
            created.WaitOne();

            Console.WriteLine("Connect: " + proxy.Connect());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line == "calls")
                {
                    Console.WriteLine("APIAttachmentStatus: {0}, ConnectionStatus: {1}", proxy.APIAttachmentStatus, proxy.ConnectionStatus);
                    // The window thread rebuilds the call list on each reply, so the list is read there.
                    windowContext.Send(state =>
                    {
                        foreach (Call call in proxy.GetActiveCallList())
                            Console.WriteLine("call {0} {1} {2} {3}", call.ID, call.Status, call.Type, call.ConferenceID);
                    }, null);
                }
                else if (line != "")
                    proxy.SendCommand(line);
            }
        }
    }
}
