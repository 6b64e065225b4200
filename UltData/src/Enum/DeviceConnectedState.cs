namespace UltData.Enum
{
    public enum DeviceConnectedState
    {
        Disconnect,
        Connecting,
        Normal,
        Locked,
        NotTrust,
        Locked_NotTrust,
        Recovery,
        DFU,
        ManagerDisconnect
    }
}
