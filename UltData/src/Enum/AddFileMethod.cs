namespace UltData.Enum
{
    public enum AddFileMethod
    {
        AddFromAddView,
        AddFromAddButton = AddFromAddView,
        AddFromMoreButton,
        AddFromDragDrop
    }
}
