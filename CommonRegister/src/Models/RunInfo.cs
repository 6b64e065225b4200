namespace CommonRegister.Models
{
    /// <summary>
    /// Progress of a running register operation.
    /// </summary>
    public class RunInfo
    {
    }
}
