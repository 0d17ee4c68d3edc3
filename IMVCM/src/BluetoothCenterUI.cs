/*
 * A dialog that lists Bluetooth devices known to the Bluetooth wrapper, scans for new ones, and
 * makes a chosen device the default, pairing it first if it is not yet paired. Device records in
 * an ArrayList and rows in the ListView are kept index-aligned, with the default device at index
 * 0. Rescan removes records the wrapper no longer reports, then starts an inquiry and a 30-second
 * timer. Discovery events add rows, and either inquiry completion or the timer ends the scan:
 * Rescan is re-enabled, the cursor is reset and polling restarts, with off-thread UI changes
 * passed through Invoke to one string-keyed dispatcher. The file also declares the marshaling
 * layout of the shell's NOTIFYICONDATA structure.
 */
using System;
using System.Threading;
using System.Management;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices; 

using Microsoft.Win32;
using Alririo.Empowering.Windows.Forms;


namespace IMVCM
{
	/// <summary>
	/// A dialog built on the Alririo forms library; it owns the discovery timer and shares the
	/// Bluetooth wrapper passed in by its caller.
	/// </summary>
	public class BluetoothCenterUI : Alririo.Empowering.Windows.Forms.Dialog
	{
        [DllImport("user32.dll",EntryPoint="LoadCursorFromFile")] public static extern 
        IntPtr LoadCursorFromFile(string fileName);	
        [DllImport("user32.dll",EntryPoint="SetCursor")] public static extern 
        IntPtr SetCursor(IntPtr cursorHandle);
        [DllImport("user32.dll",EntryPoint="DestroyCursor")] public static extern
        uint DestroyCursor(IntPtr cursorHandle);
        /// <summary>
        /// Blocks until no Plug and Play device installation events are pending, or until the
        /// timeout in milliseconds runs out.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "CMP_WaitNoPendingInstallEvents", CharSet = CharSet.Auto)]
        public static extern uint CMP_WaitNoPendingInstallEvents(uint dwTimeout);
		
		private Bluetooth alririoBTDevice;
        private IMVCMUI alririoIMVCMUI;
        /// <summary>
        /// Each record is object[] { address, name, paired flag "1" or "0", a fourth value always
        /// written as "0" here }, stored at the same index as its row in BluetoothDeviceList.
        /// </summary>
        private System.Collections.ArrayList BluetoothDeviceArray;
        /// <summary>
        /// Read once in the constructor to find which reported device goes first; Connect does not
        /// update it.
        /// </summary>
        private string DefaultBTDeviceAddr;
 
        private Cursor WaitingCursor;
        private System.Timers.Timer BTDeviceDiscoveryTimer;

        /// <summary>
        /// Resource texts for the Status column: statusDefault marks the current default,
        /// statusReady a paired device, statusNew one found by the current scan.
        /// </summary>
        private string statusReady;
        private string statusDefault;
        private string statusNew;

        /// <summary>
        /// These three images are added to imageList1 in this order, so ImageIndex 0, 1 and 2 mean
        /// default, paired and newly found.
        /// </summary>
        private Image CurrentUseImage;
        private Image PairedImage;
        private Image NewImage;
        
        /// <summary>
        /// Signature for Invoke, which runs updateBluetoothCenterUIControl on the form's UI thread.
        /// </summary>
        private delegate void UIStatusUpdateWithParamsCallback(Control updateControl, string updateProperty, object updates);
        /// <summary>
        /// True on Windows Vista and later (OS major version 6 and up). On those systems the code
        /// never calls StopBTDeviceInquire, and it resolves missing names and re-enables Connect
        /// when a scan ends.
        /// </summary>
        private bool IsVista = System.Environment.OSVersion.Version.Major >= 6;

        private System.Resources.ResourceManager resources;
        private System.ComponentModel.IContainer components;
        private Alririo.Empowering.Windows.Forms.Label label1;
        private Alririo.Empowering.Windows.Forms.ListView BluetoothDeviceList;
        private Alririo.Empowering.Windows.Forms.Label ListViewLabel;
        private Alririo.Empowering.Windows.Forms.Button ConnectButton;
        private Alririo.Empowering.Windows.Forms.Button RescanButton;
        private System.Windows.Forms.ColumnHeader Device;
        private System.Windows.Forms.ColumnHeader Status;
        private System.Windows.Forms.ImageList imageList1;

        /// <summary>
        /// Lists the paired devices, the default one first, and follows the device inquiry of the
        /// Bluetooth link's stack.
        /// </summary>
        public BluetoothCenterUI(Bluetooth alririoBTDevice, IMVCMUI alririoIMVCMUI)
        {
            // Must run before imageList1 and the list view are used below.
            InitializeComponent();
            this.alririoBTDevice = alririoBTDevice;
            this.alririoIMVCMUI = alririoIMVCMUI;

            resources = new System.Resources.ResourceManager(typeof(BluetoothCenterUI));
            statusReady = resources.GetString("statusReady");
            statusDefault = resources.GetString("statusDefault");
            statusNew = resources.GetString("statusNew");
            CurrentUseImage = (Image)resources.GetObject("CurrentUseImage");
            PairedImage = (Image)resources.GetObject("PairedImage");
            NewImage = (Image)resources.GetObject("NewImage");
            imageList1.Images.Add(CurrentUseImage);
            imageList1.Images.Add(PairedImage);
            imageList1.Images.Add(NewImage);

            WaitingCursor = Cursors.WaitCursor;
            // 30000 ms, so a scan ends after 30 seconds at most. With no SynchronizingObject,
            // Elapsed runs on a thread-pool thread, which is why its handler uses Invoke.
            BTDeviceDiscoveryTimer = new System.Timers.Timer(30000);
            BTDeviceDiscoveryTimer.Elapsed += new System.Timers.ElapsedEventHandler(BTDeviceDiscoveryTimer_Elapsed);

            BluetoothDeviceArray = new System.Collections.ArrayList();
            DefaultBTDeviceAddr = alririoBTDevice.DefaultDeviceAddr;
            // Element 0 is the address as colon-separated decimal numbers, and element 1 is the
            // device name.
            foreach (object[] device in alririoBTDevice.GetRemoteDeviceInfomation())
            {
                bool isDefault = device[0].ToString() == DefaultBTDeviceAddr;
                ListViewItem item = new ListViewItem(device[1] + "(" + BDADDRIntToHex(device[0].ToString()) + ")");
                item.ImageIndex = isDefault ? 0 : 1;
                item.SubItems.Add(isDefault ? statusDefault : statusReady);
                // For example, if the default is the third device reported, the list goes [X],
                // then [X, Y], then [D, X, Y]. Later devices are appended after it.
                int index = isDefault ? 0 : BluetoothDeviceArray.Count;
                // Devices from this list are recorded as paired ("1"), so Connect skips pairing
                // for them.
                BluetoothDeviceArray.Insert(index, new object[] { device[0].ToString(), device[1].ToString(), "1", "0" });
                BluetoothDeviceList.Items.Insert(index, item);
            }

            // From here on, the stack's inquiry events update the list. These handlers check
            // InvokeRequired before touching controls.
            alririoBTDevice.BTDeviceConfClass.BTDeviceResponse += new ObviLin._IBTDeviceConfEvents_BTDeviceResponseEventHandler(m_BTDeviceConf_BTDeviceResponse);
            alririoBTDevice.BTDeviceConfClass.BTDeviceInquiryComplete += new ObviLin._IBTDeviceConfEvents_BTDeviceInquiryCompleteEventHandler(m_BTDeviceConf_BTDeviceInquiryComplete);
        }

        /// <summary>
        /// Runs when the stack reports the end of an inquiry. It performs the same wrap-up as
        /// BTDeviceDiscoveryTimer_Elapsed, except that it does not stop the inquiry itself.
        /// </summary>
        private void m_BTDeviceConf_BTDeviceInquiryComplete(bool success)
        {
            object[] m_UIStatus_WithParams = new object[3];
            // The inquiry is finished, so the pending timeout is no longer needed.
            BTDeviceDiscoveryTimer.Stop();			
			
            //	執行inquiry的流程控制
            if (IsVista == true)
            {
                // On Vista and later, names still shown as "<No Name>" are requested again by
                // address, now that the inquiry is over.
                for (int i = 0; i < BluetoothDeviceArray.Count; i++)
                {
                    object[] BluetoothDeviceParams = (object[])BluetoothDeviceArray[i];
                    if (BluetoothDeviceParams[1].ToString() == "<No Name>")
                    {
                        ((object[])BluetoothDeviceArray[i])[1] = alririoBTDevice.GetRemoteDeviceName(BluetoothDeviceParams[0].ToString());
                        // Re-read the record. This is the same array object held in
                        // BluetoothDeviceArray, so the fallback name set below is stored in the
                        // record as well.
                        BluetoothDeviceParams = (object[])BluetoothDeviceArray[i];
                        if (BluetoothDeviceList.InvokeRequired)
                        {

                          if (BluetoothDeviceParams[1].ToString() == "<No Name>")
                          {
                            BluetoothDeviceParams[1] = "Alririo Bluetooth VoIP Phone";
                          }
                            m_UIStatus_WithParams[0] = BluetoothDeviceList;
                            m_UIStatus_WithParams[1] = "ListViewItemTextUpdate";
                            m_UIStatus_WithParams[2] = new object[] { i, BluetoothDeviceParams[1] + "(" + BDADDRIntToHex(BluetoothDeviceParams[0].ToString()) + ")" };
                            // Invoke waits until the UI thread has applied the update, so the same
                            // parameter array can be reused for the next call.
                            this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
                        }
                    }
                }

                // The dispatcher enables Connect only if exactly one row is selected at that
                // moment.
                if (ConnectButton.InvokeRequired)
                {
                    m_UIStatus_WithParams[0] = ConnectButton;
                    m_UIStatus_WithParams[1] = "ConnectButtonEnable";
                    m_UIStatus_WithParams[2] = true;
                    this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
                }
            }            

            if (RescanButton.InvokeRequired)
            {
                m_UIStatus_WithParams[0] = RescanButton;
                m_UIStatus_WithParams[1] = "ButtonEnable";
                m_UIStatus_WithParams[2] = true;
                this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
            }

            // A null control sends the call to the form-level branch. There, "Cursor" always
            // restores the default cursor, whatever value is passed.
            m_UIStatus_WithParams[0] = null;
            m_UIStatus_WithParams[1] = "Cursor";
            m_UIStatus_WithParams[2] = Cursors.Default;
            this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);

            // Polling resumes after every scan, whether it ended by completion or by timeout.
            alririoBTDevice.StartPolling();
        }

        /// <summary>
        /// Called for each device the inquiry reports. Addresses already in BluetoothDeviceArray
        /// are ignored, so a device reported twice gets only one row.
        /// </summary>
        private void m_BTDeviceConf_BTDeviceResponse(string DeviceAddress, string DeviceName)
        {
            object[] m_UIStatus_WithParams;
            int i;
            bool DeviceExist = false;


            for (i = 0; i < BluetoothDeviceArray.Count; i++)
            {
                object[] devices = (object[])BluetoothDeviceArray[i];
                if (devices[0].ToString() == DeviceAddress)
                {
                    DeviceExist = true;
                    break;
                }
            }
            if (DeviceExist == false)
            {
                // New devices are recorded as unpaired ("0"), so Connect pairs them before making
                // them the default.
                BluetoothDeviceArray.Add(new object[] { DeviceAddress, DeviceName, "0", "0" });
                ListViewItem NewDevice = new ListViewItem(DeviceName + "("+ BDADDRIntToHex(DeviceAddress) + ")");
                // Image 2 and statusNew mark devices found by this scan.
                NewDevice.ImageIndex = 2;
                NewDevice.SubItems.Add(statusNew);

                if (BluetoothDeviceList.InvokeRequired)
                {
                    m_UIStatus_WithParams = new object[3];
                    m_UIStatus_WithParams[0] = BluetoothDeviceList;
                    m_UIStatus_WithParams[1] = "ListViewItemAdd";
                    m_UIStatus_WithParams[2] = NewDevice;
                    this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
                }
            }
        }


        /// <summary>
        /// Timeout path for a scan with no completion event within 30 seconds. Before Vista it
        /// stops the inquiry explicitly, then does the same wrap-up as
        /// m_BTDeviceConf_BTDeviceInquiryComplete.
        /// </summary>
        private void BTDeviceDiscoveryTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            object[] m_UIStatus_WithParams = new object[3];
            BTDeviceDiscoveryTimer.Stop();
            if (IsVista == false)
            {
                alririoBTDevice.StopBTDeviceInquire();
            }
            //	執行inquiry的流程控制
            if (IsVista == true)
            {
                // Same name resolution as in m_BTDeviceConf_BTDeviceInquiryComplete, including the
                // fixed fallback name.
                for (int i = 0; i < BluetoothDeviceArray.Count; i++)
                {
                    object[] BluetoothDeviceParams = (object[])BluetoothDeviceArray[i];
                    if (BluetoothDeviceParams[1].ToString() == "<No Name>")
                    {
                        ((object[])BluetoothDeviceArray[i])[1] = alririoBTDevice.GetRemoteDeviceName(BluetoothDeviceParams[0].ToString());
                        BluetoothDeviceParams = (object[])BluetoothDeviceArray[i];
                        if (BluetoothDeviceList.InvokeRequired)
                        {

                            if (BluetoothDeviceParams[1].ToString() == "<No Name>")
                            {
                            BluetoothDeviceParams[1] = "Alririo Bluetooth VoIP Phone";
                            }
                            m_UIStatus_WithParams[0] = BluetoothDeviceList;
                            m_UIStatus_WithParams[1] = "ListViewItemTextUpdate";
                            m_UIStatus_WithParams[2] = new object[] { i, BluetoothDeviceParams[1] + "(" + BDADDRIntToHex(BluetoothDeviceParams[0].ToString()) + ")" };
                            this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
                        }
                    }
                }

                if (ConnectButton.InvokeRequired)
                {
                    m_UIStatus_WithParams[0] = ConnectButton;
                    m_UIStatus_WithParams[1] = "ConnectButtonEnable";
                    m_UIStatus_WithParams[2] = true;
                    this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
                }
            }

            if (RescanButton.InvokeRequired)
            {
                m_UIStatus_WithParams[0] = RescanButton;
                m_UIStatus_WithParams[1] = "ButtonEnable";
                m_UIStatus_WithParams[2] = true;
                this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);
            }

            m_UIStatus_WithParams[0] = null;
            m_UIStatus_WithParams[1] = "Cursor";
            m_UIStatus_WithParams[2] = Cursors.Default;
            this.Invoke(new UIStatusUpdateWithParamsCallback(updateBluetoothCenterUIControl), m_UIStatus_WithParams);

            alririoBTDevice.StartPolling();
        }

        /// <summary>
        /// Turns a colon-separated decimal address into two-digit uppercase hex fields, e.g.
        /// "0:17:233:1:2:3" becomes "00:11:E9:01:02:03".
        /// </summary>
        private string BDADDRIntToHex(string BDADDR)
        {
            string[] BDADDRSplit = BDADDR.Split(':');
            for (int i = 0; i < BDADDRSplit.Length; i++)
            {
                // Int32.Parse throws FormatException if a field is not a decimal number.
                BDADDRSplit[i] = System.Int32.Parse(BDADDRSplit[i]).ToString("X");
                if (BDADDRSplit[i].Length == 1)
                {
                    // Adding the int 0 to the string pads a single hex digit, e.g. "B" becomes
                    // "0B". Values above 255 would stay three digits long.
                    BDADDRSplit[i] = 0 + BDADDRSplit[i];
                }
            }

            string strBDADDR = "";
            for (int j = 0; j < BDADDRSplit.Length; j++)
            {
                strBDADDR = strBDADDR + BDADDRSplit[j] + ':';
            }

            // Each field was appended with a trailing ':', so the last one is trimmed off.
            return strBDADDR.TrimEnd(':');
        }

        /// <summary>
        /// Makes the single selected device the default, moving it to the top of both the record
        /// list and the list view. Polling is stopped for the change and restarted afterwards.
        /// </summary>
        private void ConnectButton_Click(object sender, EventArgs e)
        {
            if (BluetoothDeviceList.SelectedItems.Count == 1)
            {
                // The selected row index is used directly as a record index, which depends on the
                // two lists staying aligned.
                object[] DeviceParam = (object[])BluetoothDeviceArray[BluetoothDeviceList.SelectedIndices[0]];
                // Already paired, so the device can be made the default without pairing.
                if (DeviceParam[2].ToString() == "1")	//pairing==1
                {
                    if (IsVista == false)
                        alririoBTDevice.StopBTDeviceInquire();
                    // The default cursor set here is replaced by the wait cursor before the UI is
                    // repainted, and restored at the end of the branch.
                    this.Cursor = Cursors.Default;
                    RescanButton.Enabled = true;
                    this.Cursor = WaitingCursor;
                    alririoBTDevice.StopPolling();
                    alririoBTDevice.SetDefaultBTDevice(DeviceParam[1].ToString(), DeviceParam[0].ToString());
                    foreach (ListViewItem eachItem in BluetoothDeviceList.Items)
                    {
                        // Demotes the previous default row to a paired row, so only one row at a
                        // time shows image 0.
                        if (eachItem.ImageIndex == 0)
                        {
                            eachItem.ImageIndex = 1;
                            eachItem.SubItems[1].Name = statusReady;
                            eachItem.SubItems[1].Text = statusReady;
                        }
                    }

                    // The record is removed before the row. SelectedIndices[0] still points at
                    // this row until the row itself is removed, so the later index would be
                    // invalid if the order were swapped.
                    BluetoothDeviceArray.RemoveAt(BluetoothDeviceList.SelectedIndices[0]);
                    // The moved record is stored as paired and placed first, matching the row
                    // inserted at index 0.
                    BluetoothDeviceArray.Insert(0, new object[] { DeviceParam[0].ToString(), DeviceParam[1].ToString(), "1", "0" });
                    BluetoothDeviceList.Items.RemoveAt(BluetoothDeviceList.SelectedIndices[0]);
                    ListViewItem DefaultDevice = new ListViewItem(DeviceParam[1].ToString() + "(" + BDADDRIntToHex(DeviceParam[0].ToString())+ ")");
                    DefaultDevice.ImageIndex = 0;
                    DefaultDevice.SubItems.Add(statusDefault);
                    BluetoothDeviceList.Items.Insert(0, DefaultDevice);
                    // Selecting the new top row raises SelectedIndexChanged, which decides whether
                    // Connect stays enabled.
                    BluetoothDeviceList.Items[0].Selected = true;
                    // Refreshes the wrapper's device information. The returned list is not used
                    // here.
                    alririoBTDevice.GetRemoteDeviceInfomation();
                    alririoBTDevice.StartPolling();
                    this.Cursor = Cursors.Default;
                }
                else if (DeviceParam[2].ToString() == "0")	//pairing==0
                {
                    if (IsVista == false)
                        alririoBTDevice.StopBTDeviceInquire();
                    this.Cursor = Cursors.Default;
                    RescanButton.Enabled = true;
                    this.Cursor = WaitingCursor;
                    alririoBTDevice.StopPolling();
                    // If pairing fails, the rows stay as they were, but the install wait, refresh
                    // and polling restart below still run.
                    if (alririoBTDevice.ParingDevice(DeviceParam[0].ToString()) == true)
                    {
                        alririoBTDevice.SetDefaultBTDevice(DeviceParam[1].ToString(), DeviceParam[0].ToString());
                        foreach (ListViewItem eachItem in BluetoothDeviceList.Items)
                        {
                            if (eachItem.ImageIndex == 0)
                            {
                                eachItem.ImageIndex = 1;
                                eachItem.SubItems[1].Name = statusReady;
                                eachItem.SubItems[1].Text = statusReady;
                            }
                        }
                        BluetoothDeviceArray.RemoveAt(BluetoothDeviceList.SelectedIndices[0]);
                        BluetoothDeviceArray.Insert(0, new object[] { DeviceParam[0].ToString(), DeviceParam[1].ToString(), "1", "0" });
                        BluetoothDeviceList.Items.RemoveAt(BluetoothDeviceList.SelectedIndices[0]);
                        ListViewItem DefaultDevice = new ListViewItem(DeviceParam[1].ToString() + "(" + BDADDRIntToHex(DeviceParam[0].ToString())+")");
                        DefaultDevice.ImageIndex = 0;
                        DefaultDevice.SubItems.Add(statusDefault);
                        BluetoothDeviceList.Items.Insert(0, DefaultDevice);
                        BluetoothDeviceList.Items[0].Selected = true;
                    }
                    // Waits up to 15 seconds for Plug and Play installs to finish after pairing,
                    // before the device information is refreshed.
                    CMP_WaitNoPendingInstallEvents(15000);
                    alririoBTDevice.GetRemoteDeviceInfomation();
                    alririoBTDevice.StartPolling();
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Does nothing while the wrapper reports Bluetooth as disabled.
        /// </summary>
        private void RescanButton_Click(object sender, EventArgs e)
        {
            if (alririoBTDevice.bluetoothEnable == true)
            {
                this.Cursor = WaitingCursor;
                RescanButton.Enabled = false;
                BTDeviceDiscoveryTimer.Stop();
                // The timer and polling are stopped first, so a scan still running from before
                // cannot end in the middle of this new one.
                alririoBTDevice.StopPolling();
               
                // Works on a copy of the wrapper's current device list for the comparison below.
                System.Collections.ArrayList APIInfoList = (System.Collections.ArrayList)alririoBTDevice.GetRemoteDeviceInfomation().Clone();
                if (BluetoothDeviceArray.Count != 0)
                {
                    for (int j = 0; j < BluetoothDeviceArray.Count; j++)
                    {
                        object[] BluetoothDeviceParams = (object[])BluetoothDeviceArray[j];
                        bool DeviceExist = false;
                        for (int k = 0; k < APIInfoList.Count; k++)
                        {
                            object[] BluetoothDeviceParamsAPI = (object[])APIInfoList[k];
                            if (BluetoothDeviceParams[0].ToString() == BluetoothDeviceParamsAPI[0].ToString())
                            {
                                DeviceExist = true;
                                break;
                            }
                        }
                        if (DeviceExist == false)
                        {
                            // Removes the record and its row together, keeping the lists aligned.
                            // j-- revisits the index that the next entry moved into. For example,
                            // with [A, B, C] and the wrapper reporting only A and C, removing B at
                            // 1 brings C to 1, and C is checked next.
                            BluetoothDeviceArray.RemoveAt(j);
                            BluetoothDeviceList.Items.RemoveAt(j);
                            j--;
                        }
                    }
                }

                // Results come back through BTDeviceResponse. The scan ends on
                // BTDeviceInquiryComplete, or after 30 seconds when the timer elapses.
                alririoBTDevice.StartBTDeviceInquiry();
                BTDeviceDiscoveryTimer.Start();
            }
        }
	
	    /// <summary>
	    /// Applies a UI change named by updateProperty. It runs on the UI thread through Invoke,
	    /// and unknown names change nothing.
	    /// </summary>
	    private void updateBluetoothCenterUIControl(Control updateControl, string updateProperty, object updates)
        {
            if (updateControl != null) // ControlUpdate
            {
                if (updateProperty == "ConnectButtonEnable")
                {
                    // Connect is enabled only when exactly one row is selected; otherwise the
                    // request is ignored.
                    if (BluetoothDeviceList.SelectedItems.Count == 1)
                        ((Alririo.Empowering.Windows.Forms.Button)updateControl).Enabled = (bool)updates;
                }
                else if (updateProperty == "ButtonEnable")
                {
                    ((Alririo.Empowering.Windows.Forms.Button)updateControl).Enabled = (bool)updates;
                }
                else if (updateProperty == "ListViewItemAdd")
                {
                    ((Alririo.Empowering.Windows.Forms.ListView)updateControl).Items.Add((ListViewItem)updates);
                }
                else if (updateProperty == "ListViewItemTextUpdate")
                {
                    // updates is object[] { row index, new text }.
                    object[] parms = (object[])updates;
                    ((Alririo.Empowering.Windows.Forms.ListView)updateControl).Items[(int)parms[0]].Text = parms[1].ToString();
                }
            }
            else // ApplicationUpdate
            {
                // Form-level updates; the only one handled resets the cursor to the default.
                if (updateProperty == "Cursor")
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Enables Connect only when exactly one row is selected and its text has no "&lt;No
        /// Name&gt;". For a single "&lt;No Name&gt;" row the button keeps its current state, and
        /// any other selection count disables it.
        /// </summary>
        private void BluetoothDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.ListView)sender).SelectedIndices.Count == 1)
            {
                if (((System.Windows.Forms.ListView)sender).SelectedItems[0].Text.IndexOf("<No Name>") == -1)
                {
                    ConnectButton.Enabled = true;
                }
            }
            else
            {
                ConnectButton.Enabled = false;
            }            
        }
		
        /// <summary>
        /// When the dialog was cancelled on systems before Vista, any running inquiry is stopped
        /// before the form's components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.DialogResult == DialogResult.Cancel)
            {
                if (IsVista == false)
                    alririoBTDevice.StopBTDeviceInquire();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BluetoothCenterUI));
            this.label1 = new Alririo.Empowering.Windows.Forms.Label();
            this.BluetoothDeviceList = new Alririo.Empowering.Windows.Forms.ListView();
            this.Device = new System.Windows.Forms.ColumnHeader();
            this.Status = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ListViewLabel = new Alririo.Empowering.Windows.Forms.Label();
            this.ConnectButton = new Alririo.Empowering.Windows.Forms.Button();
            this.RescanButton = new Alririo.Empowering.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(207)))), ((int)(((byte)(218)))));
            this.label1.DrawLine = false;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(62)))), ((int)(((byte)(104)))));
            this.label1.Image = null;
            this.label1.Image2 = null;
            this.label1.ImageCount = 0;
            this.label1.Name = "label1";
            // 
            // BluetoothDeviceList
            // 
            this.BluetoothDeviceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Device,
            this.Status});
            this.BluetoothDeviceList.ColumnSplitter = true;
            resources.ApplyResources(this.BluetoothDeviceList, "BluetoothDeviceList");
            this.BluetoothDeviceList.FullRowSelect = true;
            this.BluetoothDeviceList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.BluetoothDeviceList.Name = "BluetoothDeviceList";
            this.BluetoothDeviceList.SmallImageList = this.imageList1;
            this.BluetoothDeviceList.UseCompatibleStateImageBehavior = false;
            this.BluetoothDeviceList.View = System.Windows.Forms.View.Details;
            this.BluetoothDeviceList.SelectedIndexChanged += new System.EventHandler(this.BluetoothDeviceList_SelectedIndexChanged);
            // 
            // Device
            // 
            resources.ApplyResources(this.Device, "Device");
            // 
            // Status
            // 
            resources.ApplyResources(this.Status, "Status");
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ListViewLabel
            // 
            resources.ApplyResources(this.ListViewLabel, "ListViewLabel");
            this.ListViewLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(207)))), ((int)(((byte)(218)))));
            this.ListViewLabel.DrawLine = false;
            this.ListViewLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(62)))), ((int)(((byte)(104)))));
            this.ListViewLabel.Image = null;
            this.ListViewLabel.Image2 = null;
            this.ListViewLabel.ImageCount = 0;
            this.ListViewLabel.Name = "ListViewLabel";
            // 
            // ConnectButton
            // 
            this.ConnectButton.AutoResizeWithText = true;
            this.ConnectButton.ButtonIcon = null;
            this.ConnectButton.DisableTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(168)))), ((int)(((byte)(168)))));
            resources.ApplyResources(this.ConnectButton, "ConnectButton");
            this.ConnectButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.ConnectButton.Name = "ConnectButton";
            this.ConnectButton.TextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
            this.ConnectButton.UseVisualStyleBackColor = true;
            this.ConnectButton.Click += new System.EventHandler(this.ConnectButton_Click);
            // 
            // RescanButton
            // 
            this.RescanButton.AutoResizeWithText = true;
            this.RescanButton.ButtonIcon = null;
            this.RescanButton.DisableTextColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(168)))), ((int)(((byte)(168)))));
            resources.ApplyResources(this.RescanButton, "RescanButton");
            this.RescanButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.RescanButton.Name = "RescanButton";
            this.RescanButton.TextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
            this.RescanButton.UseVisualStyleBackColor = true;
            this.RescanButton.Click += new System.EventHandler(this.RescanButton_Click);
            // 
            // BluetoothCenterUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.RescanButton);
            this.Controls.Add(this.ConnectButton);
            this.Controls.Add(this.ListViewLabel);
            this.Controls.Add(this.BluetoothDeviceList);
            this.Controls.Add(this.label1);
            this.Name = "BluetoothCenterUI";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
    }

    /// <summary>
    /// Managed layout of the shell's NOTIFYICONDATA structure. Sequential layout keeps field order
    /// for marshaling, and CharSet.Auto selects the wide-character form on NT-based Windows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class NOTIFYICONDATA
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uID;
        public int uFlags;
        public int uCallbackMessage;
        public IntPtr hIcon;
        /// <summary>
        /// Each ByValTStr string is marshaled inline as a fixed character buffer: 128 for the tip,
        /// 256 for the balloon text and 64 for its title.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szTip;
        public int dwState;
        public int dwStateMask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szInfo;
        /// <summary>
        /// One field that holds either the balloon timeout or the version, depending on the call it
        /// is used with.
        /// </summary>
        public uint uTimeoutOrVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szInfoTitle;
        public int dwInfoFlags;

        public NOTIFYICONDATA()
        {
            // Sets cbSize to the marshaled size of this layout, so the structure is
            // self-describing when passed to the shell.
            cbSize = Marshal.SizeOf(typeof(NOTIFYICONDATA));
        }
    }
}
