namespace UltData.Enum
{
    public enum ConvertProcedureType
    {
        Ready,
        QueueWaiting,
        Converting,
        ConvertSuccess,
        ConvertFail
    }
}
