namespace CommonRegister.Models
{
    /// <summary>
    /// The view data that a register view-model callback carries.
    /// </summary>
    public class ViewDataBase
    {
    }
}
