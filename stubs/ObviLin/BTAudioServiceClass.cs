// Part of the ObviLin stand-in: the audio service of the Bluetooth stack. Connecting to a paired
// device of the settings file on its channel raises event 0x200; starting and stopping the service
// raise AudioServiceConnected and AudioServiceDisconnected. The first instance reads the program's
// input for the headset's lines (see Headset).
namespace ObviLin
{
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    public class BTAudioServiceClass : IBTAudioService, BTAudioService, _IBTAudioServiceEvents_Event, IConnectionPointContainer
    {
        internal static BTAudioServiceClass Last;
        internal static volatile string Connected;
        private readonly ConnectionPoint events = new ConnectionPoint();
        private readonly _IBTAudioServiceEvents_EventProvider provider;

        public BTAudioServiceClass()
        {
            provider = new _IBTAudioServiceEvents_EventProvider(this);
            if (Last == null)
                new Thread(Headset.ReadInput) { IsBackground = true }.Start();
            Last = this;
        }

        /// <summary>
        /// riid is ignored, so every interface ID gets this one point, where a COM container gives
        /// CONNECT_E_NOCONNECTION for an interface it has no connection point for.
        /// </summary>
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = events;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        internal void Raise(Action<_IBTAudioServiceEvents> raise)
        {
            events.Raise(raise);
        }

        public virtual int ConnectToAudioDevice(string BTDeviceAddress, int input_scn)
        {
            string[] device = Devices.Find(BTDeviceAddress);
            if (BTDeviceConfClass.Last == null || !BTDeviceConfClass.Last.stackUp || device == null || device[2] != "1" || device[3] != input_scn.ToString())
                return 1;
            Connected = BTDeviceAddress;
            Raise(sink => sink.AudioServiceEventReceived(0x200));
            return 0;
        }

        public virtual bool StartAudioService()
        {
            if (Connected == null)
                return false;
            Raise(sink => sink.AudioServiceConnected(1));
            return true;
        }

        public virtual bool StopAudioService(int audio_handle)
        {
            Raise(sink => sink.AudioServiceDisconnected(audio_handle));
            return true;
        }

        public virtual bool DisconnectAudioDevice()
        {
            Connected = null;
            return true;
        }

        public virtual bool IsAudioDeviceConnected()
        {
            return Connected != null;
        }

        public event _IBTAudioServiceEvents_AudioServiceEventReceivedEventHandler AudioServiceEventReceived
        {
            add { provider.AudioServiceEventReceived += value; }
            remove { provider.AudioServiceEventReceived -= value; }
        }

        public event _IBTAudioServiceEvents_AudioServiceConnectedEventHandler AudioServiceConnected
        {
            add { provider.AudioServiceConnected += value; }
            remove { provider.AudioServiceConnected -= value; }
        }

        public event _IBTAudioServiceEvents_AudioServiceDisconnectedEventHandler AudioServiceDisconnected
        {
            add { provider.AudioServiceDisconnected += value; }
            remove { provider.AudioServiceDisconnected -= value; }
        }

        public event _IBTAudioServiceEvents_AudioServiceDataReceivedEventHandler AudioServiceDataReceived
        {
            add { provider.AudioServiceDataReceived += value; }
            remove { provider.AudioServiceDataReceived -= value; }
        }
    }
}
