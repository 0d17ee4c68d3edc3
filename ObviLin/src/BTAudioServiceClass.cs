/*
 * Binds the audio COM class to managed code. Constructing it makes the runtime create the COM
 * object named by the class Guid. Every method and event here is extern with no managed body and
 * is forwarded to that object. Calls go through IBTAudioService and events through
 * _IBTAudioServiceEvents_Event.
 */
namespace ObviLin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// The ComSourceInterfaces string is a null-separated list ended by a double null. It names the
    /// outgoing interface that the events below subscribe to through connection points.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("D07AE221-3B04-4C57-843A-BB74F879AC5C"), ComSourceInterfaces("ObviLin._IBTAudioServiceEvents\0\0")]
    public class BTAudioServiceClass : IBTAudioService, BTAudioService, _IBTAudioServiceEvents_Event
    {
        /// <summary>
        /// Strings cross as BSTRs, and bool results default to VARIANT_BOOL in COM interop.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern int ConnectToAudioDevice([In, MarshalAs(UnmanagedType.BStr)] string BTDeviceAddress, [In] int input_scn);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StartAudioService();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StopAudioService([In] int audio_handle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern bool DisconnectAudioDevice();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool IsAudioDeviceConnected();
        /// <summary>
        /// Adding a handler subscribes to the COM object's event source, and removing it
        /// unsubscribes.
        /// </summary>
        public virtual extern event _IBTAudioServiceEvents_AudioServiceEventReceivedEventHandler AudioServiceEventReceived;
        public virtual extern event _IBTAudioServiceEvents_AudioServiceConnectedEventHandler AudioServiceConnected;
        public virtual extern event _IBTAudioServiceEvents_AudioServiceDisconnectedEventHandler AudioServiceDisconnected;
        public virtual extern event _IBTAudioServiceEvents_AudioServiceDataReceivedEventHandler AudioServiceDataReceived;
    }
}
