namespace ObviLin
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The managed face of the audio-service events; the runtime routes its add and remove to
    /// _IBTAudioServiceEvents_EventProvider, which connects sinks through the connection point.
    /// </summary>
    [ComEventInterface(typeof(_IBTAudioServiceEvents), typeof(_IBTAudioServiceEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IBTAudioServiceEvents_Event
    {
        event _IBTAudioServiceEvents_AudioServiceEventReceivedEventHandler AudioServiceEventReceived;
        event _IBTAudioServiceEvents_AudioServiceConnectedEventHandler AudioServiceConnected;
        event _IBTAudioServiceEvents_AudioServiceDisconnectedEventHandler AudioServiceDisconnected;
        event _IBTAudioServiceEvents_AudioServiceDataReceivedEventHandler AudioServiceDataReceived;
    }
}
