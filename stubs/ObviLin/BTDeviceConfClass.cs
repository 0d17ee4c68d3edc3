// Part of the ObviLin stand-in: the device-configuration class of the Bluetooth stack, over the
// devices of the settings file. Its events reach the interop's sink helpers through its connection
// point.
namespace ObviLin
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    public class BTDeviceConfClass : IBTDeviceConf, BTDeviceConf, _IBTDeviceConfEvents_Event, IConnectionPointContainer
    {
        internal static BTDeviceConfClass Last;
        private readonly ConnectionPoint events = new ConnectionPoint();
        private readonly _IBTDeviceConfEvents_EventProvider provider;
        private List<string[]> records = new List<string[]>();
        private int next;
        private volatile bool inquiring;
        internal bool stackUp = true;

        public BTDeviceConfClass()
        {
            provider = new _IBTDeviceConfEvents_EventProvider(this);
            Last = this;
        }

        /// <summary>
        /// riid is ignored here too: any interface ID gets this point, unlike a COM container,
        /// which answers CONNECT_E_NOCONNECTION for one it lacks.
        /// </summary>
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = events;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        internal void Raise(Action<_IBTDeviceConfEvents> raise)
        {
            events.Raise(raise);
        }

        /// <summary>Reports each device of the settings file, then completes, on a thread of its own.</summary>
        public virtual bool StartDeviceInquiry()
        {
            if (!stackUp)
                return false;
            inquiring = true;
            new Thread(() =>
            {
                foreach (string[] device in Devices.Read())
                {
                    Thread.Sleep(300);
                    if (!inquiring)
                        return;
                    string[] found = device;
                    events.Raise<_IBTDeviceConfEvents>(sink => sink.BTDeviceResponse(found[0], found[1]));
                }
                inquiring = false;
                events.Raise<_IBTDeviceConfEvents>(sink => sink.BTDeviceInquiryComplete(true));
            }) { IsBackground = true }.Start();
            return true;
        }

        public virtual bool StopDeviceInquire()
        {
            inquiring = false;
            return true;
        }

        public virtual bool StartDeviceParing(string BTDeviceAddress)
        {
            return stackUp && Devices.Pair(BTDeviceAddress);
        }

        /// <summary>Reports the channel of a paired device in range, or -1.</summary>
        public virtual bool StartServiceDiscovery(string BTDeviceAddress)
        {
            string[] device = Devices.Find(BTDeviceAddress);
            int scn = (stackUp && device != null && device[2] == "1") ? int.Parse(device[3]) : -1;
            events.Raise<_IBTDeviceConfEvents>(sink => sink.BTDeviceServiceDiscoveryComplete(scn));
            return true;
        }

        public virtual bool IsLocalDeviceReady()
        {
            return stackUp;
        }

        /// <summary>The first device as "address,name,paired", or "none,none" when there is none.</summary>
        public virtual string GetRemoteDeviceInfomation()
        {
            records = Devices.Read();
            next = 0;
            return GetNextRemoteDeviceInformation();
        }

        public virtual string GetNextRemoteDeviceInformation()
        {
            if (next >= records.Count)
                return "none,none";
            string[] device = records[next++];
            return device[0] + "," + device[1] + "," + device[2];
        }

        public virtual bool GetRemoteDeviceConnectionStatus(string BTAddress)
        {
            return BTAudioServiceClass.Connected == BTAddress;
        }

        public virtual bool IsDeviceParing(string BTDeviceAddress)
        {
            string[] device = Devices.Find(BTDeviceAddress);
            return device != null && device[2] == "1";
        }

        public virtual int FindScnNumber(string BTDeviceAddress)
        {
            string[] device = Devices.Find(BTDeviceAddress);
            return device == null ? -1 : int.Parse(device[3]);
        }

        public event _IBTDeviceConfEvents_BTDeviceResponseEventHandler BTDeviceResponse
        {
            add { provider.BTDeviceResponse += value; }
            remove { provider.BTDeviceResponse -= value; }
        }

        public event _IBTDeviceConfEvents_BTDeviceInquiryCompleteEventHandler BTDeviceInquiryComplete
        {
            add { provider.BTDeviceInquiryComplete += value; }
            remove { provider.BTDeviceInquiryComplete -= value; }
        }

        public event _IBTDeviceConfEvents_BTDeviceServiceDiscoveryCompleteEventHandler BTDeviceServiceDiscoveryComplete
        {
            add { provider.BTDeviceServiceDiscoveryComplete += value; }
            remove { provider.BTDeviceServiceDiscoveryComplete -= value; }
        }

        public event _IBTDeviceConfEvents_BTStackStatusChangeEventHandler BTStackStatusChange
        {
            add { provider.BTStackStatusChange += value; }
            remove { provider.BTStackStatusChange -= value; }
        }
    }
}
