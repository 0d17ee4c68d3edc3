/*
 * Keeps a default Bluetooth headset connected and turns its button messages into call-control and
 * audio-route changes, using a device-configuration object and an audio-service object from the
 * ObviLin library. The constructor subscribes to both objects' events. StartPolling reads the
 * default device from the registry and starts a background ConnectToHeadset loop, which runs
 * service discovery and then connects. Events from the stack complete that loop: the discovery
 * handler supplies the channel, and the connect event sets ConnectFlag. Losing the link resets the
 * shared flags and, while polling is on, restarts the loop. Button messages are routed through
 * VoIPCallControl and alririoIMVCMUI, which the owner must assign before those events arrive.
 * StopPolling or Dispose tears the connection down.
 */
namespace IMVCM
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using ObviLin;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using System.Text;
    using CopyDataStruct = EnableADR.Program.CopyDataStruct;

    /// <summary>
    /// Derives from Control so that disposing it with its owner runs StopPolling through the
    /// Dispose override.
    /// </summary>
    public class Bluetooth : Control
    {
        /// <summary>
        /// Device-configuration object used for inquiry, pairing checks, the remote-device list and
        /// service discovery; the BTDeviceConfClass property exposes it to callers.
        /// </summary>
        public ObviLin.BTDeviceConfClass m_BTDeviceConf = new BTDeviceConfClass();
        /// <summary>
        /// Message number passed to SendMessage when pushing CopyDataStruct payloads to the windows
        /// listed under CPAgentList.
        /// </summary>
        public const int WM_COPYDATA = 0x4a;
        /// <summary>
        /// Audio-service object that connects to the headset's channel and starts or stops audio;
        /// its four events are handled further down.
        /// </summary>
        private ObviLin.BTAudioServiceClass m_BTAudioService = new BTAudioServiceClass();
        /// <summary>
        /// OnBTHeadsetConnectStatusChange is raised with 0 when a connection is made for a device
        /// other than the phone-name device, and with 1 on connection loss, on StopPolling while
        /// connected and when the stack reports status 0.
        /// </summary>
        public delegate void BTHeadsetConnectStatusChange(int status);
	    public delegate void BTStackStatusChange(int status);
	    public event BTStackStatusChange OnBTStackStatusChange;
	    public event BTHeadsetConnectStatusChange OnBTHeadsetConnectStatusChange;
        [DllImport("VCMBluetooth.dll", CharSet=CharSet.Auto)]
        public static extern int GetRemoteDeviceInformation(StringBuilder RemoteBluetoothDeviceInfo);
        [DllImport("VCMBluetooth.dll", CharSet=CharSet.Auto)]
        public static extern int GetNextRemoteDeviceInformation(int id, StringBuilder NextRemoteBluetoothDeviceInfo);
        /// <summary>
        /// Used with FindWindow so that each window whose title is stored under CPAgentList
        /// receives WM_COPYDATA payloads.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="SendMessage")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, ref CopyDataStruct lParam);
        [DllImport("user32.dll", EntryPoint="FindWindow")]
        private static extern IntPtr FindWindow(IntPtr sClassName, string sWindowTitle);
        /// <summary>
        /// Set by the connect-event handler after ConnectFlag is raised; ConnectToHeadset waits on
        /// it for up to 10 seconds after a connect request is accepted.
        /// </summary>
        private ManualResetEvent ExitEvent;
        private ManualResetEvent DiscoveryExitEvent;
        /// <summary>
        /// Set by the service-discovery-complete handler; ParingDevice and ConnectToHeadset reset
        /// it before starting discovery and wait on it for up to 15 seconds.
        /// </summary>
        private ManualResetEvent ServiceDiscoveryExitEvent;
        /// <summary>
        /// Cache of paired devices, each entry an object[] of address, name, "1" and "0";
        /// GetRemoteDeviceInfomation refills this same instance and returns it.
        /// </summary>
        private ArrayList arraylist_BTDeviceInfo;
        /// <summary>
        /// True once the headset link is up; it ends the ConnectToHeadset loop and keeps
        /// StartPolling from starting another one.
        /// </summary>
        public bool ConnectFlag;
        /// <summary>
        /// Mirrors the audio-service connected and disconnected events; the button handlers call
        /// StartAudioService only while it is false.
        /// </summary>
        public bool AudioServiceStartFlag;
        /// <summary>
        /// Handle saved from AudioServiceConnected and passed to StopAudioService; it is reset to 0
        /// when the link goes down or polling stops.
        /// </summary>
        private int m_audioHandle;
        private string m_DefaultBTDeviceName;
        private string m_DefaultBTDeviceAddr;
        /// <summary>
        /// Passed to every AudioSwitch call in modes 1 and 2; it is not assigned anywhere in this
        /// class.
        /// </summary>
        public string bluetoothAudioDeviceID;
        public bool bluetoothEnable;
        /// <summary>
        /// Service channel found by discovery and used for ConnectToAudioDevice; -1 means no
        /// channel is known yet.
        /// </summary>
        public int iBTDevice_scn;
        public bool ConferenceCallFlag;
        /// <summary>
        /// Dereferenced without null checks in the event handlers and in StopPolling whenever
        /// VoIPCallControl is set, so it must be assigned together with VoIPCallControl.
        /// </summary>
        public IMVCMUI alririoIMVCMUI;
        public IMCallControl VoIPCallControl;
        /// <summary>
        /// Set when StartPolling launches the connect thread and cleared by StopPolling; the
        /// connection-loss handler restarts the connect loop only while it is true.
        /// </summary>
        private bool pollingFlag;
        private bool IsVista;
        /// <summary>
        /// Makes StartPolling read the paired-device list only on its first call.
        /// </summary>
        private bool Initial;
        /// <summary>
        /// Holds the single connect loop; the code starts a new thread only when this is null or
        /// the previous thread has finished.
        /// </summary>
        private Thread connectThread;
        private Mutex connectThreadMutex;
        /// <summary>
        /// Serializes calls to m_BTAudioService_AudioServiceDataReceived_cp2, so only one button
        /// message at a time drives call control.
        /// </summary>
        private Mutex CP2Mutex;

        /// <summary>
        /// Makes the events, lists and locks the members use and subscribes to the stack's events;
        /// the first StartPolling reads the paired list.
        /// </summary>
        public Bluetooth()
        {
            ExitEvent = new ManualResetEvent(false);
            DiscoveryExitEvent = new ManualResetEvent(false);
            ServiceDiscoveryExitEvent = new ManualResetEvent(false);
            arraylist_BTDeviceInfo = new ArrayList();
            connectThreadMutex = new Mutex();
            CP2Mutex = new Mutex();
            m_DefaultBTDeviceName = "";
            m_DefaultBTDeviceAddr = "";
            // -1 marks that no service channel has been discovered yet.
            iBTDevice_scn = -1;
            Initial = true;
            // Windows reports major version 6 or higher from Vista onward.
            IsVista = System.Environment.OSVersion.Version.Major >= 6;
            // The handlers are attached before any stack call is made, so a discovery or status
            // event that arrives early is not lost.
            m_BTDeviceConf.BTDeviceServiceDiscoveryComplete += new _IBTDeviceConfEvents_BTDeviceServiceDiscoveryCompleteEventHandler(m_BTDeviceConf_BTDeviceServiceDiscoveryComplete);
            m_BTDeviceConf.BTStackStatusChange += new _IBTDeviceConfEvents_BTStackStatusChangeEventHandler(m_BTDeviceConf_BTStackStatusChange);
            m_BTAudioService.AudioServiceEventReceived += new _IBTAudioServiceEvents_AudioServiceEventReceivedEventHandler(m_BTAudioService_AudioServiceEventReceived);
            m_BTAudioService.AudioServiceConnected += new _IBTAudioServiceEvents_AudioServiceConnectedEventHandler(m_BTAudioService_AudioServiceConnected);
            m_BTAudioService.AudioServiceDisconnected += new _IBTAudioServiceEvents_AudioServiceDisconnectedEventHandler(m_BTAudioService_AudioServiceDisconnected);
            m_BTAudioService.AudioServiceDataReceived += new _IBTAudioServiceEvents_AudioServiceDataReceivedEventHandler(m_BTAudioService_AudioServiceDataReceived);
            // Sampled once at construction and not updated afterwards; the methods below query
            // IsLocalDeviceReady again each time they need it.
            bluetoothEnable = m_BTDeviceConf.IsLocalDeviceReady();
        }

        public string DefaultDeviceName
        {
            get
            {
                return m_DefaultBTDeviceName;
            }
        }

        public string DefaultDeviceAddr
        {
            get
            {
                return m_DefaultBTDeviceAddr;
            }
        }

        public ObviLin.BTDeviceConfClass BTDeviceConfClass
        {
            get{ return  m_BTDeviceConf;}
        }

        public void StartBTDeviceInquiry()
        {
            m_BTDeviceConf.StartDeviceInquiry();
        }

        public void StopBTDeviceInquire()
        {
            m_BTDeviceConf.StopDeviceInquire();
        }

        /// <summary>
        /// Walks the stack's remote-device enumeration, where each record is "address,name" and a
        /// "none" field ends the walk. For example, with the record "A,Headset" and the address "A"
        /// it returns "Headset", while the record "A," returns "&lt;No Name&gt;". It also returns
        /// "&lt;No Name&gt;" when the local device is not ready or the address is not found. The
        /// code relies on each record containing a comma.
        /// </summary>
        public string GetRemoteDeviceName(string RemoteDeviceAddress)
        {
            string RemoteDeviceName = "<No Name>";
            if (m_BTDeviceConf.IsLocalDeviceReady())
            {
               string BTDevice = m_BTDeviceConf.GetRemoteDeviceInfomation();
               
               string[] arrayBTDevice  = BTDevice.Split(new char[] {','});

                // The enumeration is restarted from its first record on every call, so each lookup
                // is a linear scan.
                while ((arrayBTDevice[0] != "none") && (arrayBTDevice[1] != "none"))
                {

                    if (RemoteDeviceAddress == arrayBTDevice[0])
                    {
                        if (arrayBTDevice[1] != "")
                            RemoteDeviceName = arrayBTDevice[1];
                        break;
                    }

                    BTDevice = m_BTDeviceConf.GetNextRemoteDeviceInformation();
                    arrayBTDevice = BTDevice.Split(new char[] { ',' });
                }
            }
            return RemoteDeviceName;
        
        }

        /// <summary>
        /// Rebuilds the shared cache from the stack's enumeration and keeps only addresses that
        /// IsDeviceParing accepts. An address seen twice is added once. When the local device is
        /// not ready, the list comes back empty.
        /// </summary>
        public ArrayList GetRemoteDeviceInfomation()
        {
            arraylist_BTDeviceInfo.Clear();
            if (m_BTDeviceConf.IsLocalDeviceReady())
            {
                
                string BTDevice = m_BTDeviceConf.GetRemoteDeviceInfomation();
                string[] arrayBTDevice = BTDevice.Split(new char[] { ',' });

                while ((arrayBTDevice[0] != "none") && (arrayBTDevice[1] != "none"))
                {
                    // The duplicate test compares the address held in element 0 of each object[]
                    // entry already in the list.
                    if (!arraylist_BTDeviceInfo.Cast<object[]>().Any(device => (string)device[0] == arrayBTDevice[0]) &&                       
                        m_BTDeviceConf.IsDeviceParing(arrayBTDevice[0]))
                    {
                        arraylist_BTDeviceInfo.Add(new object[] { arrayBTDevice[0], arrayBTDevice[1], "1", "0" });
                    }

                    BTDevice = m_BTDeviceConf.GetNextRemoteDeviceInformation();
                    arrayBTDevice = BTDevice.Split(new char[] { ',' });
                }
            }
            return arraylist_BTDeviceInfo;
        }

        /// <summary>
        /// When pairing starts, this method runs service discovery on the same device and blocks
        /// the caller for up to 15 seconds. It returns true whether or not discovery completes; the
        /// discovery handler stores any channel found in iBTDevice_scn.
        /// </summary>
        public bool ParingDevice(string BTDeviceAddress)
        {
            if (m_BTDeviceConf.StartDeviceParing(BTDeviceAddress))
            {
                ServiceDiscoveryExitEvent.Reset();
                m_BTDeviceConf.StartServiceDiscovery(BTDeviceAddress);
                ServiceDiscoveryExitEvent.WaitOne(15000, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the default device from the IMVCM key under the current user and prefers the name
        /// the stack reports for that address. It then reads the paired list on the first call
        /// only. Finally it starts the connect loop when a default address is set, the paired list
        /// is not empty, the device is paired and no link is up.
        /// </summary>
        public void StartPolling()
        {
            RegistryKey localKey = Registry.CurrentUser;
            if (localKey.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM") != null)
            {
                try
                {
                    object defaultDeviceName = localKey.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM").GetValue("DefaultBTDeviceName");
                    object defaultDeviceAddr = localKey.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM").GetValue("DefaultBTDeviceAddr");

                    // Both values must exist; if either is missing, or reading throws, both fields
                    // are cleared and no connect thread is started.
                    if ((defaultDeviceName != null) && (defaultDeviceAddr != null))
                    {
                        m_DefaultBTDeviceName = defaultDeviceName.ToString();
                        m_DefaultBTDeviceAddr = defaultDeviceAddr.ToString();
                        string strDefaultBTDeviceName = GetRemoteDeviceName(defaultDeviceAddr.ToString());
                        // For example, if the registry holds the name "Old" and the stack reports
                        // "New" for the stored address, the name becomes "New" and
                        // SetDefaultBTDevice writes it back, which also calls AudioSwitch mode 3.
                        // If the stack returns "<No Name>", "Old" is kept and nothing is written.
                        if ((strDefaultBTDeviceName != "") && (strDefaultBTDeviceName != "<No Name>"))
                        {
                            m_DefaultBTDeviceName = strDefaultBTDeviceName;
                            SetDefaultBTDevice(m_DefaultBTDeviceName, m_DefaultBTDeviceAddr);
                        }                        
                    }
                    else
                    {
                        m_DefaultBTDeviceName = "";
                        m_DefaultBTDeviceAddr = "";
                    }                   
                }
                catch (Exception)
                {
                    m_DefaultBTDeviceName = "";
                    m_DefaultBTDeviceAddr = "";
                }
            }

            if (Initial)
            {
                GetRemoteDeviceInfomation();
                Initial = false;
            }
            
            // The count comes from the cache, which this method fills only on its first call;
            // later calls see whatever GetRemoteDeviceInfomation last stored.
            if (m_DefaultBTDeviceAddr != "" && arraylist_BTDeviceInfo.Count != 0)
            {
                // Waits at most about ten seconds, in one-second steps, for the local radio to
                // report ready, then carries on either way.
                for (int i = 0; i < 10; i++)
                {
                    if (m_BTDeviceConf.IsLocalDeviceReady())
                    {
                        break;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
                
                
                if ((m_BTDeviceConf.IsDeviceParing(m_DefaultBTDeviceAddr)) && (ConnectFlag == false))
                {
                   
                    pollingFlag = true;
                    // A new connect thread is created only when none exists or the last one has
                    // finished, so two connect loops never run at once.
                    if (connectThread == null)
                    {
                        connectThread = new Thread(new ThreadStart(ConnectToHeadset));
                        connectThread.Start();                 
                    }
                    else if (!connectThread.IsAlive)
                    {
                        connectThread = new Thread(new ThreadStart(ConnectToHeadset));
                        connectThread.Start();
                       
                    }
                                              
                }              
            }
        }
        
        /// <summary>
        /// Clears pollingFlag first, so a connection-loss event arriving during teardown does not
        /// restart the connect loop. It then stops the thread, moves audio off a Bluetooth route,
        /// disconnects if connected, and resets the channel, handle and flags. When it was
        /// connected it blocks for three seconds.
        /// </summary>
        public void StopPolling()
        {
            pollingFlag = false;
            if (connectThread != null)
            {
                if (connectThread.IsAlive)
                {
                    connectThread.Abort();
                }
                connectThread = null;
            }

            if (VoIPCallControl != null)
            {              
                // The route counts as Bluetooth when the current audio device ID contains
                // "BTAUDIO" or the BTHENUM prefix; in that case mode 2 is applied.
                if (VoIPCallControl.IsAudioSwitch == true &&
                  (alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTAUDIO") != -1 ||
                   alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTHENUM\\{24DF01A9-3E4F-4C9F-9F66-5AA8AB14F8F4}") != -1))
                    VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                
            }            
            // The stop sequence releases the audio handle first and then drops the device link.
            if ((m_DefaultBTDeviceAddr != null) && ConnectFlag == true)
            {
                m_BTAudioService.StopAudioService(m_audioHandle);
                m_BTAudioService.DisconnectAudioDevice();
                OnBTHeadsetConnectStatusChange(1);
                Thread.Sleep(3000);
                
            }
            m_audioHandle = 0;
            iBTDevice_scn = -1;
            
            ConnectFlag = false;            
            AudioServiceStartFlag = false;            
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it if absent, so this also works on a first run.
        /// VoIPCallControl must be set, because AudioSwitch is called with mode 3 and empty strings
        /// after the fields are updated.
        /// </summary>
        public void SetDefaultBTDevice(string BTDeviceName,string BTDeviceAddress)
        {
            RegistryKey localKey = Registry.CurrentUser;
            
            localKey.CreateSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM").SetValue("DefaultBTDeviceName", BTDeviceName);
            localKey.CreateSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM").SetValue("DefaultBTDeviceAddr", BTDeviceAddress);

            m_DefaultBTDeviceAddr = BTDeviceAddress;
            m_DefaultBTDeviceName = BTDeviceName;

            VoIPCallControl.AudioSwitch(3, "", "");

        }



        /// <summary>
        /// Handles stack event codes: exactly 0x200 takes the connect path, any code with bit
        /// 0x8000 set takes the loss path, and all other codes are ignored.
        /// </summary>
        private void m_BTAudioService_AudioServiceEventReceived(int event_code)
        {

            if (event_code == 0x200)
            {
                LogToFile("receive 0x200 event code");
                //connect
                if (!DefaultDeviceName.Contains("Alririo Xpress VoIP Phone"))
                {
                    // The phone-name device gets no status-0 event here; the WM_COPYDATA messages
                    // below notify the listed windows instead.
                    OnBTHeadsetConnectStatusChange(0);
                }
                if (ConnectFlag == false)
                {
                    // Runs only on the first 0x200 after a disconnect, so repeated 0x200 events do
                    // not restart audio or signal ExitEvent again.
                    ConnectFlag = true;
                    LogToFile("bt connection is established");
                    if(m_DefaultBTDeviceName.IndexOf("HBH")!=-1)
                         m_BTAudioService.StartAudioService();
                    Thread.Sleep(3000);
                    // Set after the three-second pause, which wakes ConnectToHeadset from its
                    // 10-second wait; the loop then sees ConnectFlag and exits.
                    ExitEvent.Set();
                }

                if (DefaultDeviceName.Contains("Alririo Xpress VoIP Phone"))
                {
                    // Values under CPAgentList hold window titles; the current-user key is tried
                    // first and the local-machine key is used as a fallback.
                    RegistryKey localKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\CPAgentList");
                    if (localKey == null)
                        localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\CPAgentList");
                    if (localKey != null)
                    {
                        string[] localValueName = localKey.GetValueNames();
                        CopyDataStruct WmCopyDataEnable;
                        WmCopyDataEnable.dwData = new IntPtr(0x10);
                        WmCopyDataEnable.lpData = "enable";
                        // cbData counts the string's bytes in the default code page plus one for
                        // the terminator: "enable" gives 6 + 1 = 7, and the empty string gives 1.
                        WmCopyDataEnable.cbData = Encoding.Default.GetBytes("enable").Length + 1;
                        CopyDataStruct WmCopyDataSignalsource;
                        WmCopyDataSignalsource.dwData = new IntPtr(0x11);
                        WmCopyDataSignalsource.lpData = "";
                        WmCopyDataSignalsource.cbData = Encoding.Default.GetBytes("").Length + 1;
                        // Each listed window gets the 0x10 message with "enable" and then the 0x11
                        // message with an empty string, in that order.
                        for (int iCounter = 0; iCounter < localValueName.Length; iCounter++)
                        {
                            IntPtr handle;
                            handle = FindWindow(IntPtr.Zero, localKey.GetValue(localValueName[iCounter]).ToString());
                            SendMessage(handle, WM_COPYDATA, alririoIMVCMUI.Handle, ref WmCopyDataEnable);
                            SendMessage(handle, WM_COPYDATA, alririoIMVCMUI.Handle, ref WmCopyDataSignalsource);
                        }                        
                        localKey.Close();
                        LogToFile("send 0x10 0x11 enable message to card phone");
                    }                    
                
                }
            
            }
            else if ((event_code & 0x8000) == 0x8000)
            {
                //on connect lost
                LogToFile("receive 0x8000 event code");
                // The loss path raises status 1, moves audio off a Bluetooth route, stops the
                // audio service and disconnects. It then clears ConnectFlag and
                // AudioServiceStartFlag whatever the calls return, and resets the handle and
                // channel so the next connect runs a fresh discovery.
                OnBTHeadsetConnectStatusChange(1);
                if (VoIPCallControl.IsAudioSwitch == true &&
                    (alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTAUDIO") != -1
                    || alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTHENUM\\{24DF01A9-3E4F-4C9F-9F66-5AA8AB14F8F4}") != -1)) 
                    VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                
                if (AudioServiceStartFlag == true)
                {
                    if (m_BTAudioService.StopAudioService(m_audioHandle) == true)
                    {
                        AudioServiceStartFlag = false;
                    }
                }
                AudioServiceStartFlag = false;
                if (m_BTAudioService.DisconnectAudioDevice() == true)
                {
                    ConnectFlag = false;
                }
                ConnectFlag = false;
                //reset audio_handle
                m_audioHandle = 0;
                
                iBTDevice_scn = -1;
                // The three-second pause comes before the connect loop is restarted below.
                Thread.Sleep(3000);
                
                // The loop is restarted only if polling is still on, which StopPolling clears
                // before it disconnects.
                if (pollingFlag == true)
                {                
                    if (connectThread == null)
                    {
                        connectThread = new Thread(new ThreadStart(ConnectToHeadset));
                        connectThread.Start(); 
                    }
                    else if (!connectThread.IsAlive)
                    {
                        connectThread = new Thread(new ThreadStart(ConnectToHeadset));
                        connectThread.Start();

                    }
                                   
                } 

                if (DefaultDeviceName.Contains("Alririo Xpress VoIP Phone"))
                {
                    RegistryKey localKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\CPAgentList");
                    if (localKey == null)
                        localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\CPAgentList");
                    if (localKey != null)
                    {
                        string[] localValueName = localKey.GetValueNames();                       
                      
                        
                        CopyDataStruct WmCopyDataDisable;
                        WmCopyDataDisable.dwData = new IntPtr(0x10);
                        WmCopyDataDisable.lpData = "disable";
                        // "disable" is 7 bytes, so cbData is 8; only the 0x10 message is sent on
                        // loss.
                        WmCopyDataDisable.cbData = Encoding.Default.GetBytes("disable").Length + 1;
                        for (int iCounter = 0; iCounter < localValueName.Length; iCounter++)
                        {
                            IntPtr handle;
                            handle = FindWindow(IntPtr.Zero, localKey.GetValue(localValueName[iCounter]).ToString());
                            SendMessage(handle, WM_COPYDATA, alririoIMVCMUI.Handle, ref WmCopyDataDisable);
                        }
                        localKey.Close();

                    }
                  }
            }
        }

        /// <summary>
        /// Takes an object[] whose first element is the button message, for example "ok_button" or
        /// "cancel_button", and holds CP2Mutex for the whole body. It acts only when the default
        /// device name contains the phone-name string. It reads the call state of the Skype, MSN
        /// and EVC controllers and picks an AutomaticCallControl call, an AudioSwitch mode, or
        /// both.
        /// </summary>
        public void m_BTAudioService_AudioServiceDataReceived_cp2(Object parameter)
        {

            string message = ((object[])parameter)[0].ToString();

            CP2Mutex.WaitOne();

            if (DefaultDeviceName.Contains("Alririo Xpress VoIP Phone"))
            {
                // An "ok_button" press while the switch is on but the current device is not a
                // Bluetooth one applies mode 2 and skips all call handling.
                if ((message == "ok_button") &&
                    (VoIPCallControl.IsAudioSwitch == true) &&
                    (alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTAUDIO") == -1)
                    && (alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTHENUM\\{24DF01A9-3E4F-4C9F-9F66-5AA8AB14F8F4}") == -1))
                {
                    VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                }
                else
                {

                    if (VoIPCallControl != null)
                    {
                        bool skypeActiveCall = false;
                        bool MSNActiveCall = false;
                        bool EVCIncomingCall = false;
                        bool EVCOutgoingCall = false;
                        bool SkypeIncomingCall = false;
                        bool MSNOutgoingCall = false;
                        bool SkypeOutgoingCall = false;
                        // Skype state is read only when its controller exists and SkypeChecked is
                        // set; its array holds active, outgoing and incoming flags in that order.
                        if ((VoIPCallControl.SkypeController != null) && (VoIPCallControl.SkypeChecked == true))
                        {
                            object[] SkypeCurentStatus = (object[])VoIPCallControl.SkypeController.GetCurrentCallStatus();
                            skypeActiveCall = (bool)SkypeCurentStatus[0];
                            SkypeOutgoingCall = (bool)SkypeCurentStatus[1];
                            SkypeIncomingCall = (bool)SkypeCurentStatus[2];
                        }
                        // MSN state is read under the same rule; its array holds active and
                        // outgoing flags.
                        if ((VoIPCallControl.MSNController != null) && (VoIPCallControl.MSNChecked == true))
                        {
                            object[] MSNCurentStatus = (object[])VoIPCallControl.MSNController.GetCurrentCallStatus();
                            MSNActiveCall = (bool)MSNCurentStatus[0];
                            MSNOutgoingCall = (bool)MSNCurentStatus[1];
                        }
                        // The EVC controller is always queried; its array holds the incoming flag
                        // first and the outgoing flag second, unlike the other two.
                        object[] EVCCurentStatus = (object[])VoIPCallControl.EVCController.GetCurrentCallStatus();
                        EVCIncomingCall = (bool)EVCCurentStatus[0];
                        EVCOutgoingCall = (bool)EVCCurentStatus[1];



                        // An EVC call takes precedence over Skype or MSN. With the switch off,
                        // "ok_button" advances an outgoing call, starts audio and applies mode 1,
                        // and "cancel_button" acts only on an incoming call. With the switch on,
                        // "ok_button" acts on an outgoing call, and "cancel_button" on an incoming
                        // call applies mode 2 only when AutomaticCallControl returns 1.
                        if (EVCOutgoingCall || EVCIncomingCall)
                        {
                            if (VoIPCallControl.IsAudioSwitch == false)
                            {


                                if (message == "ok_button")
                                {
                                    if (EVCOutgoingCall)
                                        VoIPCallControl.AutomaticCallControl();
                                    if (AudioServiceStartFlag == false)
                                        m_BTAudioService.StartAudioService();
                                    VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                }
                                else if (message == "cancel_button")
                                {
                                    if (EVCIncomingCall == true)
                                        VoIPCallControl.AutomaticCallControl();

                                }
                            }
                            else
                            {
                                if (message == "ok_button")
                                {
                                    if (EVCOutgoingCall)
                                        VoIPCallControl.AutomaticCallControl();

                                }
                                else if (message == "cancel_button")
                                {
                                    if (EVCIncomingCall)
                                    {
                                        int return_value;
                                        return_value = VoIPCallControl.AutomaticCallControl();
                                        if (return_value == 1)
                                        {
                                            if (AudioServiceStartFlag == false)
                                                m_BTAudioService.StartAudioService();
                                            VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                        }
                                    }
                                }

                            }
                        }

                        else
                        {

                            // With the switch off and an active Skype or MSN call, "ok_button"
                            // moves audio to mode 1, and "cancel_button" runs call control and
                            // then applies mode 2 if the switch has come on.
                            if ((VoIPCallControl.IsAudioSwitch == false) && (skypeActiveCall || MSNActiveCall))
                            {
                                if (message == "ok_button")
                                {
                                    if (AudioServiceStartFlag == false)
                                        m_BTAudioService.StartAudioService();
                                    if (VoIPCallControl.IsAudioSwitch == false)
                                        VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                }
                                else if (message == "cancel_button")
                                {
                                    VoIPCallControl.AutomaticCallControl();
                                    if (VoIPCallControl.IsAudioSwitch == true)
                                        VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                }
                            }
                            else
                            {
                                if (message == "ok_button")
                                {
                                    // "ok_button" acts only when an outgoing call is still ringing
                                    // and none is active: call control first, then audio start and
                                    // mode 1.
                                    if (MSNOutgoingCall || SkypeOutgoingCall)
                                    {
                                        if (!(MSNActiveCall || skypeActiveCall))
                                        {
                                            VoIPCallControl.AutomaticCallControl();
                                            if (AudioServiceStartFlag == false)
                                                m_BTAudioService.StartAudioService();
                                            if (VoIPCallControl.IsAudioSwitch == false)
                                                VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                        }
                                    }

                                }
                                else if (message == "cancel_button")
                                {
                                    if (MSNActiveCall || skypeActiveCall)
                                    {
                                        int return_value;
                                        return_value = VoIPCallControl.AutomaticCallControl();
                                        if (return_value == 1)
                                        {
                                            if (VoIPCallControl.IsAudioSwitch)
                                                VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);

                                        }
                                    }
                                }


                                // Runs after the ok/cancel handling above. For example, with no
                                // call at all and the switch off, "ok_button" does nothing above
                                // and then reaches this block, which starts audio if needed and
                                // applies mode 1. With the switch on, "cancel_button" applies mode
                                // 2 here.
                                if ((EVCOutgoingCall == false) && (EVCIncomingCall == false) && (MSNActiveCall == false)
                                    && (MSNOutgoingCall == false) && (skypeActiveCall == false) && (SkypeOutgoingCall == false)
                                    && (SkypeIncomingCall == false))
                                {
                                    if (AudioServiceStartFlag == false)
                                        m_BTAudioService.StartAudioService();
                                    if (!VoIPCallControl.IsAudioSwitch && message == "ok_button")
                                    {
                                        VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);

                                    }
                                    else if ((VoIPCallControl.IsAudioSwitch == true) && (message == "cancel_button"))
                                    {
                                        VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                    }

                                }
                            }


                        }
                    }
                }
            }

            // The release happens on the thread that acquired the lock, as a Mutex requires.
            CP2Mutex.ReleaseMutex();

        }

        /// <summary>
        /// Reacts only to the exact line "AT+CKPD=200\r", including the trailing carriage return,
        /// and only for devices whose name lacks the phone-name string. Skype and MSN state is read
        /// whenever their controllers exist, without the Checked tests the cp2 handler uses.
        /// </summary>
        private void m_BTAudioService_AudioServiceDataReceived(string message)
        {
        
            //receive message from BT
            if (message == "AT+CKPD=200\r")
            {
                if (!DefaultDeviceName.Contains("Alririo Xpress VoIP Phone"))
                {
                    if (VoIPCallControl.IsAudioSwitch == true &&
                        (alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTAUDIO") == -1)
                        && (alririoIMVCMUI.CurrentUsedAudioDeviceID.IndexOf("BTHENUM\\{24DF01A9-3E4F-4C9F-9F66-5AA8AB14F8F4}") == -1))
                    {
                        // With the switch on but a non-Bluetooth device current, the press only
                        // applies mode 2.
                        VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                        return;
                    }
                    else
                    {
                        if (VoIPCallControl != null)
                        {
                            bool skypeActiveCall = false;
                            bool MSNActiveCall = false;
                            bool EVCIncomingCall = false;
                            bool EVCOutgoingCall = false;

                            if (VoIPCallControl.SkypeController != null)
                            {
                                object[] SkypeCurentStatus = (object[])VoIPCallControl.SkypeController.GetCurrentCallStatus();
                                skypeActiveCall = (bool)SkypeCurentStatus[0];

                            }
                            if (VoIPCallControl.MSNController != null)
                            {
                                object[] MSNCurentStatus = (object[])VoIPCallControl.MSNController.GetCurrentCallStatus();
                                MSNActiveCall = (bool)MSNCurentStatus[0];
                            }
                            object[] EVCCurentStatus = (object[])VoIPCallControl.EVCController.GetCurrentCallStatus();
                            EVCIncomingCall = (bool)EVCCurentStatus[0];
                            EVCOutgoingCall = (bool)EVCCurentStatus[1];

                            if (EVCOutgoingCall || EVCIncomingCall)
                            {

                                // For an EVC call with the switch off, audio is moved to mode 1
                                // before AutomaticCallControl is called for an outgoing call; the
                                // cp2 handler calls them in the opposite order.
                                if (VoIPCallControl.IsAudioSwitch == false)
                                {
                                    if (AudioServiceStartFlag == false)
                                        m_BTAudioService.StartAudioService();
                                    VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                    if (EVCOutgoingCall == true)
                                    {
                                        VoIPCallControl.AutomaticCallControl();

                                    }
                                }

                                else
                                {

                                    // With the switch on, AutomaticCallControl always runs, but
                                    // its result is used only for an incoming call: 1 applies mode
                                    // 2 if audio is started, 2 applies mode 1 if the switch is
                                    // off, and any other value toggles the switch.
                                    int return_value;
                                    return_value = VoIPCallControl.AutomaticCallControl();
                                    if (EVCIncomingCall == true)
                                    {
                                        if (return_value == 1)
                                        {
                                            if (AudioServiceStartFlag == true)
                                                VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                        }
                                        else if (return_value == 2)
                                        {
                                            if (AudioServiceStartFlag == false)
                                                m_BTAudioService.StartAudioService();
                                            if (VoIPCallControl.IsAudioSwitch == false)
                                                VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                        }
                                        else
                                        {
                                            if (AudioServiceStartFlag == false)
                                                m_BTAudioService.StartAudioService();
                                            if (!VoIPCallControl.IsAudioSwitch)
                                                VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                            else
                                                VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                        }
                                    }

                                }

                            }

                            else
                            {
                                // An active Skype or MSN call with the switch off only moves audio
                                // to mode 1 and returns, without calling AutomaticCallControl.
                                if ((VoIPCallControl.IsAudioSwitch == false))
                                {
                                    if (skypeActiveCall || MSNActiveCall)
                                    {
                                        if (AudioServiceStartFlag == false)
                                            m_BTAudioService.StartAudioService();
                                        VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                        return;
                                    }
                                }


                                int return_value;
                                // Otherwise call control runs and its result picks the route. For
                                // example, with no call and the switch off, a value other than 1
                                // or 2 starts audio and applies mode 1. A result of 1 with audio
                                // started applies mode 2.
                                return_value = VoIPCallControl.AutomaticCallControl();
                                if (return_value == 1)
                                {
                                    if (AudioServiceStartFlag == true)
                                        VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                }
                                else if (return_value == 2)
                                {
                                    if (AudioServiceStartFlag == false)
                                        m_BTAudioService.StartAudioService();
                                    if (VoIPCallControl.IsAudioSwitch == false)
                                        VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                }
                                else
                                {
                                    if (AudioServiceStartFlag == false)
                                        m_BTAudioService.StartAudioService();
                                    if (VoIPCallControl.IsAudioSwitch == true)
                                        VoIPCallControl.AudioSwitch(2, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                    else
                                        VoIPCallControl.AudioSwitch(1, bluetoothAudioDeviceID, m_DefaultBTDeviceName);
                                }

                            }

                        }
                    }
                 
                }
                

            }

        }

        /// <summary>
        /// The saved handle is the one StopAudioService receives later; setting the flag keeps the
        /// button handlers from starting audio a second time.
        /// </summary>
        private void m_BTAudioService_AudioServiceConnected(int audio_handle)
        {
            //save audio_handle
            m_audioHandle = audio_handle;
            LogToFile("AudioServiceStartFlag = true");
            AudioServiceStartFlag = true;

        }
        private void m_BTAudioService_AudioServiceDisconnected(int audio_handle)
        {
            // Only the flag is cleared; m_audioHandle keeps its value until a disconnect or
            // StopPolling resets it.
            AudioServiceStartFlag = false;
            LogToFile("AudioServiceStartFlag = false");
        }

        /// <summary>
        /// Runs on connectThread and repeats until ConnectFlag is true, leaving early if the
        /// default device is no longer paired. Each pass discovers the channel, waiting up to 15
        /// seconds. If a channel was found and ConnectToAudioDevice returns 0, it waits up to 10
        /// seconds for ExitEvent. For example, if discovery reports channel 3 and the connect is
        /// accepted, the 0x200 event sets ConnectFlag and ExitEvent and the loop ends. A timeout or
        /// a nonzero result simply starts another pass.
        /// </summary>
        private void ConnectToHeadset()
        {
            do
            {
                    if (!m_BTDeviceConf.IsDeviceParing(m_DefaultBTDeviceAddr))
                        break;

                //do serivce discovery to get connect channel	    
                iBTDevice_scn = -1;
                // The channel is cleared on every pass, so each attempt uses a freshly discovered
                // channel and never a stale one.
                if (iBTDevice_scn == -1)
                {
                    ServiceDiscoveryExitEvent.Reset();
                    m_BTDeviceConf.StartServiceDiscovery(m_DefaultBTDeviceAddr);
                    ServiceDiscoveryExitEvent.WaitOne(15000, false);
                }
                if (iBTDevice_scn != -1)
                {
                    ExitEvent.Reset();
                    int result = m_BTAudioService.ConnectToAudioDevice(m_DefaultBTDeviceAddr, iBTDevice_scn);
                    if (result == 0)
                    {
                        ExitEvent.WaitOne(10000, false);
                    }
                }
            } while (ConnectFlag != true);
        }

        /// <summary>
        /// A stack status of 0 reports the headset as lost and stops polling before the status is
        /// passed on; every status, 0 included, is forwarded to OnBTStackStatusChange.
        /// </summary>
        private void m_BTDeviceConf_BTStackStatusChange(int newStatus)
        {

            if (newStatus == 0)
            {
                OnBTHeadsetConnectStatusChange(1);
                StopPolling();                
            }

            OnBTStackStatusChange(newStatus);
        }

        /// <summary>
        /// StopPolling runs before the base disposal, so the connect thread is stopped and any link
        /// dropped while the object is still usable; this may block for three seconds if connected.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            StopPolling();
            
            base.Dispose(disposing);
        }
        

        /// <summary>
        /// The channel is stored before the event is set, so a waiter woken by Set reads the new
        /// value and not -1.
        /// </summary>
        private void m_BTDeviceConf_BTDeviceServiceDiscoveryComplete(int scn)
        {
            iBTDevice_scn = scn;
            ServiceDiscoveryExitEvent.Set();
        }

        /// <summary>
        /// Appends one line to a file under the user's application-data folder, made of the local
        /// time, five spaces and the message. Missing folders are created first. Any failure during
        /// the write is swallowed, so logging never interrupts the caller.
        /// </summary>
        public void LogToFile(string message)
        {
            RegistryKey localKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\alririo\AlririoVoIP\IMVCM\Log");
            // Logging happens only when the TalroVel log value exists under the current user.
            if (localKey != null && (localKey.GetValue("TalroVelLog") != null))
            {
                string logFileLocation = System.Environment.GetEnvironmentVariable("appdata");

                string logFileFolder = @"\Alririo\TalroVel";

                try
                {
                    if (!System.IO.Directory.Exists(logFileLocation + logFileFolder))
                    {
                        System.IO.Directory.CreateDirectory(logFileLocation + logFileFolder);
                    }
                    logFileLocation = logFileLocation + logFileFolder + "\\AlririoVCMlog.txt";

                    // Opening with append set to true keeps earlier log lines; the writer is
                    // closed after each line.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(logFileLocation, true);

                    sw.WriteLine(DateTime.Now + "     " + message);

                    sw.Close();
                }
                catch (Exception)
                {
                }
            }
            // The key is closed whether or not logging was enabled.
            if (localKey != null)
                localKey.Close();
        }
    }
}
