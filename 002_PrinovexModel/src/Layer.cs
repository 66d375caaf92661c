/*
 * Declares sequentially laid out structs for passing to unmanaged code. Layer pairs an integer
 * label with an ImageBridge value marshaled inline, and LayerInfo pairs a layer count with a
 * native pointer.
 */
using System;
using System.Runtime.InteropServices;


namespace Prinovex.Model
{ 
    /// <summary>
    /// Layer構造体（ポインタだけ登録）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Layer
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Label;

        [MarshalAs(UnmanagedType.Struct)]
        public ImageBridge Image;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LayerInfo
    {
        [MarshalAs(UnmanagedType.I4)]
        public int NumOfLayers;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr LayersPtr;
    }
}
