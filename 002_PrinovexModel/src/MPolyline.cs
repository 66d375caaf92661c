/*
 * Pairs a point count with a native pointer for unmanaged polyline data.
 */
using System;

namespace Prinovex.Model
{
    public struct MPolyline
    {
        public int NumOfPoints;
        public IntPtr PtrPoints;
    }
}
