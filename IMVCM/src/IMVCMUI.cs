namespace IMVCM
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using EvteVia;
    using SkypeControl;
    using CopyDataStruct = EnableADR.Program.CopyDataStruct;

    /// <summary>
    /// The program's hidden main window. It creates and joins the Bluetooth link, the call control
    /// and the info bar, shows the headset link and the IM status on the bar, and hands the card
    /// phone's buttons to the Bluetooth link.
    /// </summary>
    public class IMVCMUI : Form
    {
        public string CurrentUsedAudioDeviceID = "";
        public Bluetooth alririoBluetooth;
        public IMCallControl VoIPCallControl;
        public AlririoInfoBar alririoInfoBar;
        private SkypeProxy skypeProxy;

        public IMVCMUI()
        {
            this.Text = "IMVCM";
            this.ShowInTaskbar = false;
            this.CreateHandle();

            skypeProxy = new SkypeProxy();
            skypeProxy.SkypeResponse += new SkypeResponseHandler(skypeProxy_SkypeResponse);
            VoIPCallControl = new IMCallControl(this, new SkypeController(skypeProxy));

            alririoInfoBar = new AlririoInfoBar();
            alririoInfoBar.RecalculateInfoWindowSize();
            alririoInfoBar.InfoWindows[0].Index = 0;
            alririoInfoBar.InfoWindows[1].Index = 0;

            alririoBluetooth = new Bluetooth();
            alririoBluetooth.Visible = false;
            alririoBluetooth.alririoIMVCMUI = this;
            alririoBluetooth.VoIPCallControl = VoIPCallControl;
            // The code's own checks know a Bluetooth audio device by "BTAUDIO" in its id.
            alririoBluetooth.bluetoothAudioDeviceID = "BTAUDIO";
            alririoBluetooth.OnBTHeadsetConnectStatusChange += new Bluetooth.BTHeadsetConnectStatusChange(alririoBluetooth_OnBTHeadsetConnectStatusChange);
            alririoBluetooth.OnBTStackStatusChange += new Bluetooth.BTStackStatusChange(alririoBluetooth_OnBTStackStatusChange);
            this.Controls.Add(alririoBluetooth);

            alririoInfoBar.Show();
            skypeProxy.Connect();
            if (alririoBluetooth.bluetoothEnable)
                alririoBluetooth.StartPolling();
        }

        /// <summary>Sets an area of the info bar on the bar's own thread.</summary>
        private void ShowInfo(int area, int index)
        {
            alririoInfoBar.BeginInvoke(new MethodInvoker(delegate { alririoInfoBar.InfoWindows[area].Index = index; }));
        }

        /// <summary>Status 0: the headset link is up; 1: it is lost.</summary>
        private void alririoBluetooth_OnBTHeadsetConnectStatusChange(int status)
        {
            ShowInfo(0, status == 0 ? 1 : 0);
        }

        /// <summary>Status 0: the Bluetooth stack is down, so the call audio is the built-in device's.</summary>
        private void alririoBluetooth_OnBTStackStatusChange(int status)
        {
            if (status == 0)
                ShowInfo(0, 0);
        }

        /// <summary>Every reply may change the calls: the IM status area follows Skype's.</summary>
        private void skypeProxy_SkypeResponse(object theSender, SkypeResponseEventArgs theEventArgs)
        {
            int index = 0;
            if (skypeProxy.APIAttachmentStatus == SkypeAPIAttachmentStatus.apiAttachSuccess)
            {
                object[] status = (object[])VoIPCallControl.SkypeController.GetCurrentCallStatus();
                index = (bool)status[0] ? 3 : (bool)status[2] ? 2 : 1;
            }
            if (alririoInfoBar.InfoWindows[1].Index != index)
                alririoInfoBar.InfoWindows[1].Index = index;
        }

        /// <summary>The card phones' buttons arrive as WM_COPYDATA, and are handled on a thread of their own.</summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == Bluetooth.WM_COPYDATA)
            {
                CopyDataStruct cds = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
                if (cds.lpData == "ok_button" || cds.lpData == "cancel_button")
                    new Thread(new ParameterizedThreadStart(alririoBluetooth.m_BTAudioService_AudioServiceDataReceived_cp2)).Start(new object[] { cds.lpData });
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
