namespace UltData.Base
{
    /// <summary>
    /// Marks the view models of the program's pages.
    /// </summary>
    public interface IVM
    {
    }
}
