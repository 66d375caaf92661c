/*
 * Sequentially laid out interop struct pairing a position count with a native pointer.
 */
using System.Runtime.InteropServices;
using System;



namespace Prinovex.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct StoreInfo
    {
        [MarshalAs(UnmanagedType.I4)]
        public int NumOfPostions;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr PostionsPtr;
    }
}
