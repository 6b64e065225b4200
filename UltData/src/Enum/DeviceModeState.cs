namespace UltData.Enum
{
    public enum DeviceModeState
    {
        RecoveryExitPrepair,
        RecoveryExitSuccess,
        RecoveryIsExit,
        DFU
    }
}
