using System.Runtime.InteropServices;

namespace std
{
    /// <summary>
    /// Layout of the engine's 32-bit wide string: a 16-byte buffer that holds up to 7 characters
    /// inline and otherwise a pointer to them, then the length and the capacity in characters.
    /// </summary>
    public unsafe struct WideString
    {
        public _Bxty _Bx;
        public uint _Mysize;
        public uint _Myres;

        [StructLayout(LayoutKind.Explicit, Size = 16)]
        public struct _Bxty
        {
            [FieldOffset(0)] public fixed char _Buf[8];
            [FieldOffset(0)] public char* _Ptr;
        }
    }

    /// <summary>
    /// Layout of the engine's 32-bit narrow string: up to 15 bytes inline from the start of the
    /// struct, otherwise a pointer to them, then the length and the capacity in bytes.
    /// </summary>
    public unsafe struct NarrowString
    {
        public _Bxty _Bx;
        public uint _Mysize;
        public uint _Myres;

        [StructLayout(LayoutKind.Explicit, Size = 16)]
        public struct _Bxty
        {
            [FieldOffset(0)] public byte* _Ptr;
        }
    }
}
