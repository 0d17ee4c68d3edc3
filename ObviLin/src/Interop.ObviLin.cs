/*
 * Declares the managed view of a COM Bluetooth device-configuration interface and of two
 * dispatch-only event interfaces, one for device configuration and one for an audio service. A
 * delegate type is declared for each event member. Managed code calls IBTDeviceConf through COM
 * interop, and the runtime converts managed strings to and from BSTRs at each boundary. Event
 * handlers are typed with the delegates, whose parameters match the event interface members one
 * for one.
 */
namespace ObviLin
{
    /// <summary>
    /// ComImport with this Guid makes the runtime bind the interface by IID, so the GUID must stay
    /// identical to the native one. No InterfaceType is given, so the interface is treated as dual,
    /// and vtable calls depend on the declaration order of its members. Reordering, inserting or
    /// removing members shifts every later slot. The DispIds serve late-bound IDispatch callers.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.Guid("F92CD04D-7FDE-4F57-9188-13268B994CC4")]
    public interface IBTDeviceConf
    {
        [System.Runtime.InteropServices.DispId(1)]
        bool StartDeviceInquiry();
        /// <summary>
        /// The address goes in as an input-only BSTR, and nothing is copied back to the managed
        /// string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2)]
        bool StartDeviceParing([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BTDeviceAddress);
        [System.Runtime.InteropServices.DispId(3)]
        bool StartServiceDiscovery([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BTDeviceAddress);
        [System.Runtime.InteropServices.DispId(4)]
        bool IsLocalDeviceReady();
        [System.Runtime.InteropServices.DispId(5)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetRemoteDeviceInfomation();
        [System.Runtime.InteropServices.DispId(6)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetNextRemoteDeviceInformation();
        [System.Runtime.InteropServices.DispId(7)]
        bool GetRemoteDeviceConnectionStatus([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BTAddress);
        [System.Runtime.InteropServices.DispId(8)]
        bool IsDeviceParing([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BTDeviceAddress);
        /// <summary>
        /// Unlike the other query members, this one returns an int rather than a bool, so callers
        /// get a number back instead of a flag.
        /// </summary>
        [System.Runtime.InteropServices.DispId(9)]
        int FindScnNumber([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string BTDeviceAddress);
        [System.Runtime.InteropServices.DispId(10)]
        bool StopDeviceInquire();
    }

    /// <summary>
    /// InterfaceIsIDispatch routes every call through IDispatch::Invoke by DispId. Member order is
    /// therefore irrelevant here, but each DispId must match the numbering the event source uses.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("2346A278-EB31-4F3A-AAAA-6337CCF8DB2E")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IBTAudioServiceEvents
    {
        [System.Runtime.InteropServices.DispId(1)]
        void AudioServiceEventReceived([System.Runtime.InteropServices.In] int event_code);
        [System.Runtime.InteropServices.DispId(2)]
        void AudioServiceConnected([System.Runtime.InteropServices.In] int audio_handle);
        [System.Runtime.InteropServices.DispId(3)]
        void AudioServiceDisconnected([System.Runtime.InteropServices.In] int audio_handle);
        [System.Runtime.InteropServices.DispId(4)]
        void AudioServiceDataReceived([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string message);
    }

    /// <summary>
    /// ComVisible(false) keeps this delegate out of any exported type library. Its parameter list
    /// mirrors AudioServiceConnected, so a method with that shape can be used as its handler.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTAudioServiceEvents_AudioServiceConnectedEventHandler([System.Runtime.InteropServices.In] int audio_handle);

    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTAudioServiceEvents_AudioServiceDataReceivedEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string message);

    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTAudioServiceEvents_AudioServiceDisconnectedEventHandler([System.Runtime.InteropServices.In] int audio_handle);

    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTAudioServiceEvents_AudioServiceEventReceivedEventHandler([System.Runtime.InteropServices.In] int event_code);

    /// <summary>
    /// Follows the same dispatch-only pattern as the audio events: DispIds 1 to 4 must agree with
    /// the source's numbering.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("951DB825-2D07-4C31-8261-E20733463681")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IBTDeviceConfEvents
    {
        /// <summary>
        /// Both BSTR arguments reach managed code as separate strings, the address first and the
        /// name second.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        void BTDeviceResponse([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DeviceAddress, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DeviceName);
        [System.Runtime.InteropServices.DispId(2)]
        void BTDeviceInquiryComplete([System.Runtime.InteropServices.In] bool success);
        /// <summary>
        /// The scn value is passed through as an int with no conversion.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        void BTDeviceServiceDiscoveryComplete([System.Runtime.InteropServices.In] int scn);
        [System.Runtime.InteropServices.DispId(4)]
        void BTStackStatusChange([System.Runtime.InteropServices.In] int newStatus);
    }

    /// <summary>
    /// The bool parameter mirrors BTDeviceInquiryComplete's success argument.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTDeviceConfEvents_BTDeviceInquiryCompleteEventHandler([System.Runtime.InteropServices.In] bool success);

    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTDeviceConfEvents_BTDeviceResponseEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DeviceAddress, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DeviceName);

    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTDeviceConfEvents_BTDeviceServiceDiscoveryCompleteEventHandler([System.Runtime.InteropServices.In] int scn);

    /// <summary>
    /// Mirrors BTStackStatusChange, and newStatus arrives unchanged as an int.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IBTDeviceConfEvents_BTStackStatusChangeEventHandler([System.Runtime.InteropServices.In] int newStatus);
}
