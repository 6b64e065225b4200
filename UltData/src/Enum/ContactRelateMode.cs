namespace UltData.Enum
{
    public enum ContactRelateMode
    {
        None,
        OverView,
        ShowContact,
        ShowCall
    }
}
