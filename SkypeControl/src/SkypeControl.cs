/*
 * Wraps a window-based SkypeClient behind a public proxy that re-raises its four events and
 * exposes its connection and attachment state as read-only properties. Connect broadcasts a
 * registered discovery message, and when the API window answers, SkypeClient stores that window's
 * handle and exchanges text commands and responses with it through WM_COPYDATA. SkypeClient parses
 * each response by its prefix into status fields, the shared active-call list and events, which
 * reach the proxy's subscribers through the handlers below. The rest of the file holds the Call
 * record, the Win32 declarations used for messaging, and the enums that parsed integers are cast
 * to.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SkypeControl
{
	//
	// Skype Status Changed Event handler delegates
	//
	// SkypeResponseHandler
	//
	public delegate void SkypeResponseHandler (object theSender, SkypeResponseEventArgs theEventArgs);

	// SkypeAPIStatusChangedHandler
	//
	public delegate void SkypeAPIStatusChangedHandler(SkypeAPIAttachmentStatus Status);

	// SkypeCallStatusChangeHandler
	//
	public delegate void SkypeCallStatusChangeHandler(Call ChangedCall, SkypeCallProgress Status);

	// SkypeConnectionStatusChangeHandler
	//
	public delegate void SkypeConnectionStatusChangeHandler(SkypeConnectionStatus Status);


	// SkypeProxy Class
	//
	public class SkypeProxy
	{
		/// <summary>
		/// Makes GetActiveCallList send SEARCH ACTIVECALLS only on its first call; later calls
		/// return whatever list the client's WndProc last built.
		/// </summary>
		bool IsInitial = true;

		/// <summary>
		/// Created with the proxy; its constructor registers the discovery message and creates the
		/// window handle, so responses arrive through that window's WndProc.
		/// </summary>
		private SkypeClient mySkypeClient = new SkypeClient();

		//
		// Event handling delegates
		//
		// SkypeResponseHandler
		//
		public event SkypeResponseHandler SkypeResponse;

		// SkypeCallStatusChangeHandler
		//
		public event SkypeCallStatusChangeHandler CallStatusChanged;

		// SkypeConnectionStatusChangeHandler
		//
		public event SkypeConnectionStatusChangeHandler ConnectionStatusChanged;

		// SkypeAPIStatusChangedHandler
		//
		public event SkypeAPIStatusChangedHandler APIStatusChanged;

		/// <summary>
		/// Holds what SkypeClient last stored, from the discovery reply's lParam or a parsed status
		/// response; it stays apiAttachUnknown until one of these arrives.
		/// </summary>
		public SkypeAPIAttachmentStatus APIAttachmentStatus {
			get {return mySkypeClient.APIAttachmentStatus;}
		}
		public SkypeConnectionStatus ConnectionStatus { 
			get {return mySkypeClient.ConnectionStatus;}
		}

		/// <summary>
		/// Subscribes once to each client event, so callers receive every notification from the
		/// proxy and never touch SkypeClient directly.
		/// </summary>
		public SkypeProxy()
		{
			mySkypeClient.SkypeResponse +=new SkypeResponseHandler(mySkypeClient_SkypeResponse);
			mySkypeClient.CallStatusChanged +=new SkypeCallStatusChangeHandler(mySkypeClient_CallStatusChanged);
			mySkypeClient.ConnectionStatusChanged +=new SkypeConnectionStatusChangeHandler(mySkypeClient_ConnectionStatusChanged);
			mySkypeClient.APIStatusChanged +=new SkypeAPIStatusChangedHandler(mySkypeClient_APIStatusChanged);
		}

		#region Event Handlers
		
		// SkypeResponse event handler
		//
		void mySkypeClient_SkypeResponse(object theSender, SkypeResponseEventArgs theEventArgs)
		{
			// The sender is replaced with the proxy, so subscribers see the proxy rather than the
			// internal form.
			if ( SkypeResponse != null )
			{
				// trigger <SkypeResponse>
				//
				SkypeResponse(this, theEventArgs);
			}
		}


		// SkypeCallStatusChange event handler
		//
		void mySkypeClient_CallStatusChanged(Call ChangedCall, SkypeCallProgress Status)
		{
			if ( CallStatusChanged != null )
			{
				// trigger <CallStatusChanged>
				//
				CallStatusChanged(ChangedCall,Status);
			}
		}

		// SkypeConnectionStatusChange event handler
		//
		void mySkypeClient_ConnectionStatusChanged(SkypeConnectionStatus Status)
		{
			if ( ConnectionStatusChanged != null )
			{
				// trigger <ConnectionStatusChanged>
				//
				ConnectionStatusChanged(Status);
			}
		}

		// SkypeAPIStatusChange event handler
		//
		void mySkypeClient_APIStatusChanged(SkypeAPIAttachmentStatus Status)
		{
			if ( APIStatusChanged != null ) 
			{
				// trigger <APIStatusChanged>
				//
				APIStatusChanged(Status);
			}
		}
		#endregion

		#region Public functions 

		// Connect the SkypeProxy to Skype, if available.
		//
		// @param returns TRUE if successful.
		//
		public bool Connect()
		{
			// True only means the broadcast SendMessageTimeout returned nonzero within 100 ms;
			// attachment happens later, when the API window answers with the discovery message.
			return mySkypeClient.Connect();
		}

		// Send a command to the Skype API
		//
		// @param theCommand		The Skype API command you want to send.
		// @param returns			TRUE if successfully sent.
		//
		public bool SendCommand(String theCommand)
		{
			// Runs SendCommand on the form's thread through Invoke and sends the text to the
			// stored API window; the result is true whatever SendMessage returns.
			return mySkypeClient.Command(theCommand);
		}

		// return active call list
		//
		// @param returns			CallCollection
		//
		public CallCollection GetActiveCallList()
		{
			// The list's contents come from WndProc parsing a "Calls: " response, four integers
			// per call: "Calls: 12 5 1 0" gives ID 12, prgInProgress, ctypOutgoingPSTN, conference
			// 0, and trailing tokens short of a group of four are dropped by the integer division.
			if (IsInitial) 
			{
				mySkypeClient.ActiveCallList = mySkypeClient.GetActiveCallList();
				IsInitial = false;
			}
			return mySkypeClient.ActiveCallList;
		}

		// update active call list
		//
		// @param id				Call id whose status is needed to set.
		// @param status			Call Status.
		//
		public void UpdateActiveCallList(int id, SkypeCallProgress status)
		{
			// Changes only the cached entry's Status; the -1 check skips ids not in the list, so
			// no call is ever added here.
			int index = mySkypeClient.ActiveCallList.SearchFromID(id);
			if (index != -1) {
				mySkypeClient.ActiveCallList[index].Status = status;
			}
		}
		#endregion	
	}

	// SkypeResponseEventArgs
	//
	public class SkypeResponseEventArgs : System.EventArgs
	{
		// SkypeResponse event argument data
		//
		public String Response;

		public SkypeResponseEventArgs(String theResponse)
		{
			Response = theResponse;
		}
	}
	/// <summary>
	/// Holds one call with its four fields in the same order as the four tokens per call in a
	/// parsed response.
	/// </summary>
	public class Call
	{
		private int                 id;
		private SkypeCallProgress   status;
		private SkypeCallType       type;
		private int                 conferenceID;
	
		public int ID
		{
			get{ return id; }
			set{ id = value; }
		}
		public SkypeCallProgress Status
		{
			get{ return status; }
			set{ status = value; }
		}
		public SkypeCallType Type
		{
			get{ return type; }
			set{ type = value; }
		}
		public int ConferenceID
		{
			get{ return conferenceID; }
			set{ conferenceID = value; }
		}

		public Call(int ID, SkypeCallProgress Status, SkypeCallType Type, int ConferenceID)
		{
			this.ID = ID;
			this.Status = Status;
			this.Type = Type;
			this.ConferenceID = ConferenceID;
		}

		/// <summary>
		/// Leaves every field at 0, which for the enums is prgUnplaced and ctypIncomingPSTN rather
		/// than the Unknown members.
		/// </summary>
		public Call()
		{}
	}
	/// <summary>
	/// Names passed to RegisterWindowMessage; SkypeClient registers VCMDiscovery and matches
	/// incoming messages against the returned id.
	/// </summary>
	class Constants
	{
		// SkypeControlAPIDiscover
		//
		public const string SkypeControlAPIDiscover = "SkypeControlAPIDiscover";

		// SkypeControlAPIAttach
		//
		public const string SkypeControlAPIAttach = "SkypeControlAPIAttach";

		// SkypeControlAPIAttachFromProxy
		//
		public const string SkypeControlAPIAttachFromProxy = "SkypeControlAPIAttachFromProxy";

		// VCMDiscovery
		//
		// Window message name to discover API on startup.
		//
		public const string VCMDiscovery = "VCMDiscovery";
		public Constants()
		{}
	}
	class Platform
	{
		[DllImport("USER32.DLL")]
		public static extern uint RegisterWindowMessage(string lpString);

		/// <summary>
		/// Win32 broadcast handle, used by Connect to reach every top-level window.
		/// </summary>
		public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

		[DllImport("USER32.DLL")]
		public static extern IntPtr SendMessageTimeout ( IntPtr windowHandle,
														 uint Msg,
														 IntPtr wParam,
														 IntPtr lParam,
														 SendMessageTimeoutFlags flags,
														 uint timeout,
														 out IntPtr result);
		//
		// WM_COPYDATA
		//
		public static readonly uint WM_COPYDATA = 0x004A;
		/// <summary>
		/// Mirrors the Win32 COPYDATASTRUCT; lpData is marshalled as an ANSI string pointer, and
		/// SendCommand sets cbData to length plus one for the terminating null, so "GET CONNSTATUS"
		/// gives 15.
		/// </summary>
		public struct CopyDataStruct 
		{  
			public UIntPtr dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)] public string lpData; 
		} 

		[DllImport("USER32.DLL",CharSet=CharSet.Ansi)]
		public static extern IntPtr SendMessage ( IntPtr hwnd,
												UInt32 wMsg,
												IntPtr wParam,
												ref CopyDataStruct lParam );
		
		[DllImport("USER32.DLL",CharSet=CharSet.Ansi)]
		public static extern IntPtr SendMessageTimeout ( IntPtr windowHandle,
														 uint Msg,
														 IntPtr wParam,
														 ref CopyDataStruct lParam,
														 SendMessageTimeoutFlags flags,
														 uint timeout,
														 out IntPtr result);

	 	/// <summary>
	 	/// Values can be combined; Connect passes SMTO_NORMAL, which is zero.
	 	/// </summary>
	 	[Flags]
		public enum SendMessageTimeoutFlags : uint
		{
			SMTO_NORMAL				= 0x0,
			SMTO_BLOCK				= 0x1,
			SMTO_ABORTIFHUNG		= 0x2,
			SMTO_NOTIMEOUTIFNOTHUNG = 0x8
		}
	}
	/// <summary>
	/// WndProc casts raw integers to this type, so values without a member still pass; the
	/// unnumbered members take 1, 2 and 3.
	/// </summary>
	public enum SkypeAPIAttachmentStatus
	{
		apiAttachUnknown	= -1,
		apiAttachSuccess	= 0,
		apiAttachPendingAuth,
		apiAttachRefused,
		apiAttachNotAvailable,
		apiAttachAPIAvail	= 0x8001
	}
	public enum SkypeAttachStatus : uint
	{
		Success					= 0x0000,
		PendingAuthorizaion,
		Refused,
		NotAvailable,
		Available				= 0x8001
	}
	/// <summary>
	/// Members count up from prgUnplaced = 0, so a response value of 7 maps to prgFinished.
	/// </summary>
	public enum SkypeCallProgress
	{
		prgUnknown = -1,
		prgUnplaced,
		prgRouting,
		prgEarlyMedia,
		prgFailed,
		prgRinging,
		prgInProgress,
		prgOnHold,
		prgFinished,
		prgMissed,
		prgRefused,
		prgBusy,
		prgCancelled,
		prgRemoteHold,
		prgLocalHold,
		prgBufferingGreeting,
		prgPlayingGreeting,
		prgRecordingVoiceMail,
		prgUploadingVoiceMail,
		prgSentVoiceMail,
		prgCancelledVoiceMail,
		prgFailedVoiceMail
	}
	public enum SkypeCallType
	{
		ctypUnknown = -1,
		ctypIncomingPSTN,
		ctypOutgoingPSTN,
		ctypIncomingP2P,
		ctypOutgoingP2P
	}
	/// <summary>
	/// ConnectionStatus stays conUnknown until a ConnectionStatus or ConnectionStatusChangeMessage
	/// response is parsed; a value of 3 maps to conOnline.
	/// </summary>
	public enum SkypeConnectionStatus
	{
		conUnknown = -1,
		conOffline,
		conConnecting,
		conPausing,
		conOnline,
		conLoggedOut
	}
	public enum SkypeOnlineStatus
	{
		olsUnknown = -1,
		olsOffline,
		olsOnline,
		olsAway,
		olsNotAvail,
		olsDoNotDisturb,
		olsInvisible,
		olsSkypeMe,
		olsLoggedOut
	}
	public enum VCMAttachStatus : uint
	{
		Success				= 0x0000,
		Available			= 0x8001
	}
}
