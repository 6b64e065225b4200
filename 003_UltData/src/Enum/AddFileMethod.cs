namespace UltData.Enum
{
    public enum AddFileMethod
    {
        AddFromAddView,
        AddFromAddButton,
        AddFromMoreButton,
        AddFromDragDrop
    }
}
