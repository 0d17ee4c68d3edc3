namespace IMVCM
{
    using System;

    /// <summary>
    /// Answers and ends the IM clients' calls and moves the call audio. Skype is served through
    /// SkypeController; MSN is not on this machine, so MSNController stays null and MSN unchecked.
    /// </summary>
    public class IMCallControl
    {
        public bool IsAudioSwitch;
        public bool SkypeChecked = true;
        public bool MSNChecked = false;
        public SkypeController SkypeController;
        public IMClientController MSNController = null;
        public IMClientController EVCController = new IMClientController();
        private IMVCMUI alririoIMVCMUI;

        public IMCallControl(IMVCMUI alririoIMVCMUI, SkypeController skypeController)
        {
            this.alririoIMVCMUI = alririoIMVCMUI;
            SkypeController = skypeController;
        }

        /// <summary>
        /// Sends the function number and the device id to the call agents as EnableADR does: 1 moves
        /// the call audio to the device, 2 moves it back to the built-in one.
        /// </summary>
        public void AudioSwitch(int functionIdentifier, string DeviceID, string DeviceName)
        {
            EnableADR.Program.AudioSwitch(functionIdentifier, DeviceID, DeviceName);
            if (functionIdentifier == 1)
            {
                IsAudioSwitch = true;
                alririoIMVCMUI.CurrentUsedAudioDeviceID = DeviceID;
            }
            else if (functionIdentifier == 2)
            {
                IsAudioSwitch = false;
                alririoIMVCMUI.CurrentUsedAudioDeviceID = "";
            }
        }

        /// <summary>
        /// Answers a ringing incoming call (returns 2), else ends a call in progress or being placed
        /// (returns 1), else returns 0. EVC comes first (its flags: incoming, outgoing), then the
        /// checked clients (their flags: active, outgoing, incoming).
        /// </summary>
        public int AutomaticCallControl()
        {
            object[] EVCStatus = (object[])EVCController.GetCurrentCallStatus();
            if ((bool)EVCStatus[0] && EVCController.AnswerCall())
                return 2;
            if ((bool)EVCStatus[1] && EVCController.EndCall())
                return 1;
            if (SkypeController != null && SkypeChecked)
            {
                object[] SkypeStatus = (object[])SkypeController.GetCurrentCallStatus();
                if ((bool)SkypeStatus[2] && SkypeController.AnswerCall())
                    return 2;
                if (((bool)SkypeStatus[0] || (bool)SkypeStatus[1]) && SkypeController.EndCall())
                    return 1;
            }
            if (MSNController != null && MSNChecked)
            {
                object[] MSNStatus = (object[])MSNController.GetCurrentCallStatus();
                if ((bool)MSNStatus[2] && MSNController.AnswerCall())
                    return 2;
                if (((bool)MSNStatus[0] || (bool)MSNStatus[1]) && MSNController.EndCall())
                    return 1;
            }
            return 0;
        }
    }
}
