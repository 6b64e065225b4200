using System;

namespace UltData.Enum
{
    /// <summary>
    /// CreateProcess creation flags the program uses.
    /// </summary>
    [Flags]
    public enum ProcessCreationFlags : uint
    {
        NORMAL_PRIORITY_CLASS = 0x00000020,
        CREATE_DEFAULT_ERROR_MODE = 0x04000000,
        CREATE_NO_WINDOW = 0x08000000
    }
}
