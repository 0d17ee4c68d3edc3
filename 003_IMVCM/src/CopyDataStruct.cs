namespace IMVCM
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// WM_COPYDATA's COPYDATASTRUCT: dwData is pointer-sized, cbData counts the bytes of lpData
    /// with its terminating null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
