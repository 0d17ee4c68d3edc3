/*
 * Wraps the device-configuration COM class so managed code can call its inquiry, pairing,
 * service-discovery and status methods and subscribe to its four events. Creating an instance
 * makes the runtime instantiate the COM object named by the class Guid. Each extern member has no
 * managed body and is forwarded to that object at call time. Device addresses are passed in as
 * strings.
 */
namespace ObviLin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// ClassInterface None means no class interface is exposed, so clients reach the object only
    /// through IBTDeviceConf and the events interface.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces("ObviLin._IBTDeviceConfEvents\0\0"), Guid("73587366-6EB0-4264-AE16-B0814E92D659")]
    public class BTDeviceConfClass : IBTDeviceConf, BTDeviceConf, _IBTDeviceConfEvents_Event
    {
        /// <summary>
        /// The runtime routes these calls through the object's IBTDeviceConf interface, and DispId
        /// gives each member's dispatch number for late-bound callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern bool StartDeviceInquiry();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        public virtual extern bool StartDeviceParing([In, MarshalAs(UnmanagedType.BStr)] string BTDeviceAddress);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StartServiceDiscovery([In, MarshalAs(UnmanagedType.BStr)] string BTDeviceAddress);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool IsLocalDeviceReady();
        /// <summary>
        /// Both string results come back as BSTRs and are turned into managed strings. This class
        /// only declares them, so the COM object sets their content and format.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetRemoteDeviceInfomation();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string GetNextRemoteDeviceInformation();
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool GetRemoteDeviceConnectionStatus([In, MarshalAs(UnmanagedType.BStr)] string BTAddress);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        public virtual extern bool IsDeviceParing([In, MarshalAs(UnmanagedType.BStr)] string BTDeviceAddress);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int FindScnNumber([In, MarshalAs(UnmanagedType.BStr)] string BTDeviceAddress);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StopDeviceInquire();
        /// <summary>
        /// These events attach to the source interface named in ComSourceInterfaces, and each
        /// handler runs when the COM object raises that event.
        /// </summary>
        public virtual extern event _IBTDeviceConfEvents_BTDeviceResponseEventHandler BTDeviceResponse;
        public virtual extern event _IBTDeviceConfEvents_BTDeviceInquiryCompleteEventHandler BTDeviceInquiryComplete;
        public virtual extern event _IBTDeviceConfEvents_BTDeviceServiceDiscoveryCompleteEventHandler BTDeviceServiceDiscoveryComplete;
        public virtual extern event _IBTDeviceConfEvents_BTStackStatusChangeEventHandler BTStackStatusChange;
    }
}
