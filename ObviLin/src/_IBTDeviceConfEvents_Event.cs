namespace ObviLin
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The managed face of the device-configuration events; the runtime routes its add and remove
    /// to _IBTDeviceConfEvents_EventProvider, which connects sinks through the connection point.
    /// </summary>
    [ComEventInterface(typeof(_IBTDeviceConfEvents), typeof(_IBTDeviceConfEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IBTDeviceConfEvents_Event
    {
        event _IBTDeviceConfEvents_BTDeviceResponseEventHandler BTDeviceResponse;
        event _IBTDeviceConfEvents_BTDeviceInquiryCompleteEventHandler BTDeviceInquiryComplete;
        event _IBTDeviceConfEvents_BTDeviceServiceDiscoveryCompleteEventHandler BTDeviceServiceDiscoveryComplete;
        event _IBTDeviceConfEvents_BTStackStatusChangeEventHandler BTStackStatusChange;
    }
}
