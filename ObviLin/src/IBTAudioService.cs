/*
 * Declares the dual COM interface that the audio class is called through. The runtime maps each
 * member to a vtable slot by declaration order and to IDispatch by its DispId.
 */
namespace ObviLin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// As a dual interface, its slots follow the three of IUnknown and the four of IDispatch, so
    /// ConnectToAudioDevice sits at slot index 7. Reordering the members would call the wrong
    /// native method.
    /// </summary>
    [ComImport, Guid("6FAC16FB-9DAA-42AE-BE90-647D2135E60D"), TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable))]
    public interface IBTAudioService
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        int ConnectToAudioDevice([In, MarshalAs(UnmanagedType.BStr)] string BTDeviceAddress, [In] int input_scn);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        bool StartAudioService();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool StopAudioService([In] int audio_handle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        bool DisconnectAudioDevice();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsAudioDeviceConnected();
    }
}
