namespace CommonRegister.Models
{
    /// <summary>
    /// An argument handed to the view together with the answer the view gives back.
    /// </summary>
    public class VMArg<TArg, TResult>
    {
    }
}
