using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using SkypeControl;

namespace SkypeControl
{
	internal class SkypeClient : Form
	{
		#region Private data

		// Window message identifier used for Skype API stuff
		//
		uint UM_VCMDiscovery = 0;

		#endregion
		private System.ComponentModel.IContainer components;
		
		#region Public data and functions


		public CallCollection ActiveCallList = new CallCollection();

		ManualResetEvent ExitEvent = new ManualResetEvent(false);

		private IntPtr myVCMProxyHandle = IntPtr.Zero;
		public SkypeConnectionStatus ConnectionStatus = SkypeConnectionStatus.conUnknown;
		public SkypeAPIAttachmentStatus APIAttachmentStatus = SkypeAPIAttachmentStatus.apiAttachUnknown;

		// request Skype API send its window message
		//
		public SkypeClient()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Every process that registers the same name gets the same id, which lets both sides
			// agree on the discovery message.
			UM_VCMDiscovery = Platform.RegisterWindowMessage(Constants.VCMDiscovery);

			// The handle is forced into existence now, so Connect and Invoke work before the form
			// is ever shown.
			this.CreateHandle();
		}

		// Request APIs to send its window message to our form by broadcasting
		// VCMDiscovery window message to all top-level windows in the system.
		//
		public bool Connect()
		{
			IntPtr retvalue;
			// wParam carries our handle so the peer knows where to reply. The timeout is 100 ms.
			IntPtr sent = Platform.SendMessageTimeout (
				Platform.HWND_BROADCAST, UM_VCMDiscovery,
				this.Handle,		// wParam
				IntPtr.Zero,		// lParam
				Platform.SendMessageTimeoutFlags.SMTO_NORMAL,
				100,			// 100 ms timeout
				out retvalue);

			// SendMessageTimeout returns nonzero if successful.
			//
			if ( sent != IntPtr.Zero )
				return true;

			return false;

		}

		public void GetConnectionStatus()
		{
			Command("GET CONNSTATUS");
		}

		public void GetAPIAttachmentStatus()
		{
			Command("GET APIATTACHMENTSTATUS");
		}

		public CallCollection GetActiveCallList()
		{
			Command("SEARCH ACTIVECALLS");
			return ActiveCallList;
		}

		#endregion

		#region SkypeResponse event handling

		// Delegates
		//
		delegate void SendCommandCallback(string command);

		private void SendCommand(string theCommand)
		{
			// WM_COPYDATA
			//
			Platform.CopyDataStruct cds = new Platform.CopyDataStruct();
			cds.dwData = (UIntPtr)1;
			cds.lpData = theCommand;
			// cbData counts the terminating null that ANSI marshaling appends. For example, "GET
			// CONNSTATUS" is 14 characters, so cbData is 15 when every character is single-byte.
			cds.cbData = cds.lpData.Length + 1;
			Platform.SendMessage (myVCMProxyHandle , Platform.WM_COPYDATA, this.Handle, ref cds);
		}

		// SendCommand: send Skype API commands (w/strings) to Skype API via WM_COPYDATA
		//
		public bool Command(string theCommand)
		{
			SendCommandCallback mycallback = new SendCommandCallback(SendCommand);
			// Invoke runs SendCommand on the thread that owns the window handle and blocks until
			// it returns. On that thread it runs inline.
			this.Invoke (mycallback, new Object[] {theCommand});
			return true;
		}


		#endregion

		#region QueryInterface implementation
		//
		// Event handling
		//
		
		// SkypeResponse
		//
		public event SkypeResponseHandler SkypeResponse;
		public event SkypeAPIStatusChangedHandler APIStatusChanged;
		public event SkypeCallStatusChangeHandler CallStatusChanged;
		public event SkypeConnectionStatusChangeHandler ConnectionStatusChanged;

		#endregion


		// WndProc of the Hidden Window
		//
		protected override void WndProc(ref Message m)
		{
			// Our own broadcast comes back to this window too. A wParam equal to our handle marks
			// it as ours, so it is not taken as an attach reply.
			if ((uint)m.Msg == UM_VCMDiscovery)
			{
				if ( m.WParam != this.Handle ) 
				{
					// an API is sending us a window message.
					//
					APIAttachmentStatus = (SkypeAPIAttachmentStatus)(int)m.LParam;
					// The peer's handle becomes the only target of SendCommand and the only
					// WM_COPYDATA sender accepted below.
					myVCMProxyHandle = m.WParam;
					GetConnectionStatus();
				}
				// A result of 1 tells the sender the message was handled.
				m.Result = (IntPtr)1;
			}
			else if ( (uint)m.Msg == Platform.WM_COPYDATA && m.WParam == myVCMProxyHandle )
			{
				// Process the incoming response, by raising event.
				//

				// Type to StructType conversion
				//
				Platform.CopyDataStruct cds = (Platform.CopyDataStruct)m.GetLParam(typeof(Platform.CopyDataStruct));

				String response = cds.lpData;

				// PROCESS SOME KNOWN RESPONSES
				//
				if (response.IndexOf("Calls: ") == 0) 
				{
					// It is GET ACTIVECALLS
					//
					string[] theInfo = response.Replace("Calls: ","").Split(' ');
					// The list is cleared first, so it holds only the latest reply. A non-numeric
					// token makes int.Parse throw partway through, which leaves a partial list.
					ActiveCallList.Clear();
					// Tokens come in groups of four: id, progress, type and conference id. Integer
					// division drops a trailing partial group, so 9 tokens give 2 calls. An empty
					// list ("Calls: ") splits into one empty token, so nothing is added.
					for (int i = 0 ; i < theInfo.Length/4 ; i++)
					{
						Call theCall = new Call(
							int.Parse(theInfo[i*4]),
							(SkypeCallProgress)int.Parse(theInfo[i*4+1]),
							(SkypeCallType)int.Parse(theInfo[i*4+2]),
							int.Parse(theInfo[i*4+3]));
						ActiveCallList.Add(theCall);
					}
				}
				else if ( response.IndexOf("ConnectionStatus: ") == 0)
				{
					ConnectionStatus = (SkypeConnectionStatus)int.Parse(response.Replace("ConnectionStatus: ",""));
				}
				else if ( response.IndexOf("APIAttachmentStatus: ") == 0)
				{
					APIAttachmentStatus = (SkypeAPIAttachmentStatus)int.Parse(response.Replace("APIAttachmentStatus: ",""));
				}
				else if (response.IndexOf("CallStatusChanged: ") == 0)
				{
					string[] tokens = response.Replace("CallStatusChanged: ","").Split(' ');
					// Five tokens are the four Call fields plus the new progress. Any other count
					// is ignored without raising an event.
					if ( tokens.Length == 5)
					{
						Call theCall = new Call(
							int.Parse(tokens[0]),
							(SkypeCallProgress)int.Parse(tokens[1]),
							(SkypeCallType)int.Parse(tokens[2]),
							int.Parse(tokens[3]));
						// GetActiveCallList returns this same collection, so the reference does
						// not change. The contents are rebuilt when the "Calls: " reply arrives.
						ActiveCallList = GetActiveCallList();
						CallStatusChanged.Invoke(theCall,(SkypeCallProgress)int.Parse(tokens[4]));
					}
				}
				else if (response.IndexOf("ConnectionStatusChangeMessage: ") == 0)
				{
					ConnectionStatus = (SkypeConnectionStatus)int.Parse(response.Replace("ConnectionStatusChangeMessage: ",""));
					ConnectionStatusChanged(ConnectionStatus);
				}
				else if (response.IndexOf("APIStatusChangedMessage: ") == 0) 
				{
					APIAttachmentStatus = (SkypeAPIAttachmentStatus)int.Parse(response.Replace("APIStatusChangedMessage: ",""));
					APIStatusChanged(APIAttachmentStatus);
				}

				// This is raised for every reply, including those already handled above.
				if ( SkypeResponse != null )
				{
					// Trigger SkypeResponse event
					//
					SkypeResponse(this,new SkypeResponseEventArgs(response));
				}

				// m.Result = 1
				// meaning that SkypeControl has processed the message
				//
				m.Result = (IntPtr)1;
			}
			else
				base.WndProc (ref m);
		}
	
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Text = "SkypeClient";
		}
		#endregion
	}
}
