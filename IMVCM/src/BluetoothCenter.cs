/*
 * Lets the user scan for nearby Bluetooth devices, list them, and pick one to pair with and make
 * the default device. BluetoothDeviceArray holds one object[] per listed device, kept
 * index-for-index in step with the list box items, so each insert or removal is done to both. A
 * rescan first prunes rows the device object no longer reports, then starts an inquiry bounded by
 * BTDeviceDiscoveryTimer; device responses append new rows. Either the inquiry-complete handler or
 * the timer ends the scan, re-enabling Rescan and resuming polling. Connecting stops inquiry and
 * polling, pairs if needed, moves the chosen device to the top with image 0, then restarts
 * polling.
 */
namespace IMVCM
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Timers;
    using System.Windows.Forms;
    using EvteVia;

    public partial class BluetoothCenter : EvteVia.AlririoForm
    {
        private Label label1;
        /// <summary>
        /// Device object that every handler drives: inquiry start and stop, polling start and stop,
        /// pairing, and setting the default device.
        /// </summary>
        private Bluetooth alririoBTDevice;
        private IMVCMUI alririoIMVCMUI;
        private AlririoStdButton ConnectButton;
        /// <summary>
        /// Each row is object[] { address as colon-separated decimal numbers, name, "1" or "0"
        /// deciding whether Connect skips or runs pairing, "0" }; row i always describes list box
        /// item i.
        /// </summary>
        private ArrayList BluetoothDeviceArray;
        private string DefaultBTDeviceAddr;
        public AlririoStdButton RescanButton;
        public EvteVia.AlririoImageList alririoImageList;
        private EvteVia.AlririoImageListBox alririoBluetoothImageListBox;
        public AlririoGroupBox alririoGroupBox1;
        /// <summary>
        /// Shown while a scan or a connect runs; handlers set Cursors.Default when they finish.
        /// </summary>
        private Cursor WaitingCursor;
        /// <summary>
        /// Caps how long an inquiry runs; stopped when the inquiry completes first.
        /// </summary>
        private System.Timers.Timer BTDeviceDiscoveryTimer;
        [DllImport("user32.dll")]
        public static extern IntPtr LoadCursorFromFile(string fileName);
        [DllImport("user32.dll")]
        public static extern IntPtr SetCursor(IntPtr cursorHandle);
        [DllImport("user32.dll")]
        public static extern uint DestroyCursor(IntPtr cursorHandle);

        private IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BluetoothCenter));
            this.ConnectButton = new EvteVia.AlririoStdButton();
            this.RescanButton = new EvteVia.AlririoStdButton();
            this.label1 = new Label();
            this.alririoImageList = new EvteVia.AlririoImageList();
            this.alririoBluetoothImageListBox = new EvteVia.AlririoImageListBox();
            this.alririoGroupBox1 = new EvteVia.AlririoGroupBox();
            this.alririoGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ConnectButton
            // 
            resources.ApplyResources(this.ConnectButton, "ConnectButton");
            this.ConnectButton.Name = "ConnectButton";
            this.ConnectButton.Click += new System.EventHandler(this.ConnectButton_Click);
            // 
            // RescanButton
            // 
            resources.ApplyResources(this.RescanButton, "RescanButton");
            this.RescanButton.Name = "RescanButton";
            this.RescanButton.Click += new System.EventHandler(this.RescanButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label1.Name = "label1";
            // 
            // alririoImageList
            // 
            this.alririoImageList.Count = 3;
            this.alririoImageList.MergedImages = ((System.Drawing.Bitmap)(resources.GetObject("alririoImageList.MergedImages")));
            // 
            // alririoBluetoothImageListBox
            // 
            resources.ApplyResources(this.alririoBluetoothImageListBox, "alririoBluetoothImageListBox");
            this.alririoBluetoothImageListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.alririoBluetoothImageListBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.alririoBluetoothImageListBox.ImageList = this.alririoImageList;
            this.alririoBluetoothImageListBox.Name = "alririoBluetoothImageListBox";
            this.alririoBluetoothImageListBox.SelectedIndexChanged += new System.EventHandler(this.alririoBluetoothImageListBox_SelectedIndexChanged);
            this.alririoBluetoothImageListBox.DoubleClick += new System.EventHandler(this.alririoBluetoothImageListBox_DoubleClick);
            // 
            // alririoGroupBox1
            // 
            resources.ApplyResources(this.alririoGroupBox1, "alririoGroupBox1");
            this.alririoGroupBox1.Controls.Add(this.alririoBluetoothImageListBox);
            this.alririoGroupBox1.Name = "alririoGroupBox1";
            this.alririoGroupBox1.TabStop = false;
            // 
            // BluetoothCenter
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.alririoGroupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.RescanButton);
            this.Controls.Add(this.ConnectButton);
            this.Load += new System.EventHandler(this.BluetoothCenter_Load);
            this.Name = "BluetoothCenter";
            this.alririoGroupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Only acts when Bluetooth is enabled; the button stays disabled until the completion
        /// handler or the timer re-enables it.
        /// </summary>
        private void RescanButton_Click(Object sender, System.EventArgs e)
        {
            if (alririoBTDevice.bluetoothEnable)
            {
                this.Cursor = WaitingCursor;
                RescanButton.Enabled = false;

                // Stopping here and starting again after the inquiry begins gives this scan the
                // timer's full interval.
                BTDeviceDiscoveryTimer.Stop();

                alririoBTDevice.StopPolling();

                // Clone makes a shallow copy of the list, so the loop below reads a list that
                // later Add or Remove calls on the device object's list do not affect.
                ArrayList BTDevList = (ArrayList)alririoBTDevice.GetRemoteDeviceInfomation().Clone();
                if (BluetoothDeviceArray.Count != 0)
                {
                    // Drops each row whose address the device no longer reports, along with the
                    // list box item at the same index; i-- revisits the slot the next row slid
                    // into. Example: rows A, B, C with only A and C reported: B is removed at i=1,
                    // i goes back to 0 and then 1, and C is checked at 1.
                    for (int i = 0; i < BluetoothDeviceArray.Count; i++)
                    {
                        object[] subArray = (object[])BluetoothDeviceArray[i];
                        bool findDevice = false;

                        for (int j = 0; j < BTDevList.Count; j++)
                        {
                            object[] BTDevInfo = (object[])BTDevList[j];

                            if (subArray[0].ToString().Equals(BTDevInfo[0].ToString()))
                            {
                                findDevice = true;
                                break;
                            }
                        }

                        if (!findDevice)
                        {
                            BluetoothDeviceArray.RemoveAt(i);
                            this.alririoBluetoothImageListBox.Items.RemoveAt(i);
                            i--;
                        }
                    }
                }

                alririoBTDevice.StartBTDeviceInquiry();

                BTDeviceDiscoveryTimer.Start();
            }
        }

        /// <summary>
        /// Makes the selected device the default, pairing it first when its flag is "0"; a flag of
        /// any other value does nothing.
        /// </summary>
        private void ConnectButton_Click(Object sender, System.EventArgs e)
        {
            if (alririoBluetoothImageListBox.SelectedIndex != -1)
            {
                bool success = false;
                object[] BTDevInfo = (object[])BluetoothDeviceArray[alririoBluetoothImageListBox.SelectedIndex];

                if (BTDevInfo[2].ToString().Equals("1"))
                {
                    alririoBTDevice.StopBTDeviceInquire();
                    this.Cursor = Cursors.Default;
                    RescanButton.Enabled = true;

                    this.Cursor = WaitingCursor;

                    alririoBTDevice.StopPolling();

                    // Arguments are name, then address.
                    alririoBTDevice.SetDefaultBTDevice(BTDevInfo[1].ToString(), BTDevInfo[0].ToString());

                    // Turns every image-0 item into image 1, so after the insert below only the
                    // new top row carries image 0.
                    foreach (AlririoImageListBoxItem item in this.alririoBluetoothImageListBox.Items)
                    {
                        if (item.ImageIndex == 0)
                        {
                            item.ImageIndex = 1;
                        }
                    }

                    // The array row is removed before the list box item because removing the list
                    // box item can change SelectedIndex; in this order both removals use the index
                    // of the chosen device.
                    BluetoothDeviceArray.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                    // Reinserted at the top with flag "1", so a later Connect on it skips pairing.
                    BluetoothDeviceArray.Insert(0, new object[] { BTDevInfo[0].ToString(), BTDevInfo[1].ToString(), "1", "0" });
                    alririoBluetoothImageListBox.Items.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                    // Label is name plus hex address, e.g. name "Headset", address
                    // "0:26:171:5:1:255" gives "Headset(0:1A:AB:5:1:FF)".
                    alririoBluetoothImageListBox.Items.Insert(0, new AlririoImageListBoxItem(BTDevInfo[1].ToString() + "(" + this.BDADDRIntToHex(BTDevInfo[0].ToString()) + ")", 0));
                    alririoBluetoothImageListBox.SetItemCheckState(0, CheckState.Checked);
                    alririoBluetoothImageListBox.SetSelected(0, true);

                    alririoBTDevice.StartPolling();
                    this.Cursor = Cursors.Default;
               }
               else if (BTDevInfo[2].ToString().Equals("0"))
               {
                    alririoBTDevice.StopBTDeviceInquire();
                    this.Cursor = Cursors.Default;
                    RescanButton.Enabled = true;

                    this.Cursor = WaitingCursor;

                    alririoBTDevice.StopPolling();

                    // Pairs by address; on false the list is left as it was, but polling still
                    // resumes below.
                    success = alririoBTDevice.ParingDevice(BTDevInfo[0].ToString());

                    if (success)
                    {
                        alririoBTDevice.SetDefaultBTDevice(BTDevInfo[1].ToString(), BTDevInfo[0].ToString());

                        foreach (AlririoImageListBoxItem item in this.alririoBluetoothImageListBox.Items)
                        {
                            if (item.ImageIndex == 0)
                            {
                                item.ImageIndex = 1;
                            }
                        }

                        BluetoothDeviceArray.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                        BluetoothDeviceArray.Insert(0, new object[] { BTDevInfo[0].ToString(), BTDevInfo[1].ToString(), "1", "0" });
                        alririoBluetoothImageListBox.Items.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                        alririoBluetoothImageListBox.Items.Insert(0, new AlririoImageListBoxItem(BTDevInfo[1].ToString() + "(" + this.BDADDRIntToHex(BTDevInfo[0].ToString()) + ")", 0));
                        alririoBluetoothImageListBox.SetItemCheckState(0, CheckState.Checked);
                        alririoBluetoothImageListBox.SetSelected(0, true);
                    }
                    alririoBTDevice.StartPolling();
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Ends a scan when the inquiry finishes on its own; stopping the timer keeps its Elapsed
        /// handler from ending a later scan.
        /// </summary>
        private void m_BTDeviceConf_BTDeviceInquiryComplete(bool success)
        {
            BTDeviceDiscoveryTimer.Stop();

            RescanButton.Enabled = true;
            this.Cursor = Cursors.Default;

            alririoBTDevice.StartPolling();
        }

        /// <summary>
        /// Adds a reported device unless a row with the same address string already exists, so
        /// repeated responses during one inquiry are listed once.
        /// </summary>
        private void m_BTDeviceConf_BTDeviceResponse(string DeviceAddress, string DeviceName)
        {
            bool checkExists = false;
            
            foreach (object[] subArray in BluetoothDeviceArray)
            {
                if (subArray[0].ToString().Equals(DeviceAddress))
                {
                    checkExists = true;
                    break;
                }
            }

            if (!checkExists)
            {
                // New rows start with flag "0" and image 2, so connecting to them goes through
                // pairing.
                BluetoothDeviceArray.Add(new object[] { DeviceAddress, DeviceName, "0", "0" });
                alririoBluetoothImageListBox.Items.Add(new AlririoImageListBoxItem(DeviceName + "(" + this.BDADDRIntToHex(DeviceAddress) + ")", 2));
                // Targets the item just appended, the last index.
                alririoBluetoothImageListBox.SetItemCheckState(alririoBluetoothImageListBox.Items.Count - 1, CheckState.Checked);

                // The first device found is selected automatically and Connect is enabled, so the
                // user can connect without clicking the list.
                if (alririoBluetoothImageListBox.SelectedIndex == -1)
                {
                    alririoBluetoothImageListBox.SelectedIndex = 0;
                    ConnectButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Repeats ConnectButton_Click step for step, so a double-click behaves like pressing
        /// Connect.
        /// </summary>
        private void alririoBluetoothImageListBox_DoubleClick(object sender, EventArgs e)
        {
            if (this.alririoBluetoothImageListBox.SelectedIndex != -1)
            {
                bool success = false;
                object[] BTDevInfo = (object[])BluetoothDeviceArray[alririoBluetoothImageListBox.SelectedIndex];

                if (BTDevInfo[2].ToString().Equals("1"))
                {
                    alririoBTDevice.StopBTDeviceInquire();
                    this.Cursor = Cursors.Default;
                    RescanButton.Enabled = true;

                    this.Cursor = WaitingCursor;

                    alririoBTDevice.StopPolling();

                    alririoBTDevice.SetDefaultBTDevice(BTDevInfo[1].ToString(), BTDevInfo[0].ToString());

                    foreach (AlririoImageListBoxItem item in this.alririoBluetoothImageListBox.Items)
                    {
                        if (item.ImageIndex == 0)
                        {
                            item.ImageIndex = 1;
                        }
                    }

                    BluetoothDeviceArray.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                    BluetoothDeviceArray.Insert(0, new object[] { BTDevInfo[0].ToString(), BTDevInfo[1].ToString(), "1", "0" });
                    alririoBluetoothImageListBox.Items.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                    alririoBluetoothImageListBox.Items.Insert(0, new AlririoImageListBoxItem(BTDevInfo[1].ToString() + "(" + this.BDADDRIntToHex(BTDevInfo[0].ToString()) + ")", 0));
                    alririoBluetoothImageListBox.SetItemCheckState(0, CheckState.Checked);
                    alririoBluetoothImageListBox.SetSelected(0, true);

                    alririoBTDevice.StartPolling();
                    this.Cursor = Cursors.Default;
                }
                else if (BTDevInfo[2].ToString().Equals("0"))
                {
                    alririoBTDevice.StopBTDeviceInquire();
                    this.Cursor = Cursors.Default;
                    RescanButton.Enabled = true;

                    this.Cursor = WaitingCursor;

                    alririoBTDevice.StopPolling();

                    success = alririoBTDevice.ParingDevice(BTDevInfo[0].ToString());

                    if (success)
                    {
                        alririoBTDevice.SetDefaultBTDevice(BTDevInfo[1].ToString(), BTDevInfo[0].ToString());

                        foreach (AlririoImageListBoxItem item in this.alririoBluetoothImageListBox.Items)
                        {
                            if (item.ImageIndex == 0)
                            {
                                item.ImageIndex = 1;
                            }
                        }

                        BluetoothDeviceArray.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                        BluetoothDeviceArray.Insert(0, new object[] { BTDevInfo[0].ToString(), BTDevInfo[1].ToString(), "1", "0" });
                        alririoBluetoothImageListBox.Items.RemoveAt(alririoBluetoothImageListBox.SelectedIndex);
                        alririoBluetoothImageListBox.Items.Insert(0, new AlririoImageListBoxItem(BTDevInfo[1].ToString() + "(" + this.BDADDRIntToHex(BTDevInfo[0].ToString()) + ")", 0));
                        alririoBluetoothImageListBox.SetItemCheckState(0, CheckState.Checked);
                        alririoBluetoothImageListBox.SetSelected(0, true);
                    }
                    alririoBTDevice.StartPolling();
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Timeout path: unlike the completion handler, it must stop the inquiry itself before
        /// restoring the cursor, Rescan and polling.
        /// </summary>
        private void BTDeviceDiscoveryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            BTDeviceDiscoveryTimer.Stop();

            alririoBTDevice.StopBTDeviceInquire();
            this.Cursor = Cursors.Default;
            RescanButton.Enabled = true;

            alririoBTDevice.StartPolling();
        }

        /// <summary>
        /// Moves the mouse pointer to the form's centre; e.g. Location (100, 50) and size 400x300
        /// give (300, 200).
        /// </summary>
        private void BluetoothCenter_Load(object sender, EventArgs e)
        {
            Cursor.Position = new Point(Location.X + this.Width / 2, Location.Y + this.Height / 2);
        }

        /// <summary>
        /// Connect is enabled only while a row is selected, since both connect handlers index
        /// BluetoothDeviceArray with SelectedIndex.
        /// </summary>
        private void alririoBluetoothImageListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (alririoBluetoothImageListBox.SelectedIndex != -1)
            {
                ConnectButton.Enabled = true;
            }
            else
            {
                ConnectButton.Enabled = false;
            }
        }

        /// <summary>
        /// Converts each colon-separated decimal part to uppercase hex without zero padding, e.g.
        /// "0:26:171:5:1:255" becomes "0:1A:AB:5:1:FF"; Int32.Parse throws FormatException on any
        /// part that is not a decimal integer, including an empty one.
        /// </summary>
        private string BDADDRIntToHex(string BDADDR)
        {
            string strHex = "";

            string[] strIntArray = BDADDR.Split(':');

            for (int i = 0; i < strIntArray.Length; i++)
            {
                strIntArray[i] = Int32.Parse(strIntArray[i]).ToString("X");
            }

            for (int i = 0; i < strIntArray.Length; i++)
            {
                strHex += strIntArray[i] + ":";
            }

            // Each part was followed by ':', so the trailing separator is trimmed.
            return strHex.TrimEnd(':');
        }
    }
}
