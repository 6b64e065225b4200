namespace CYSAREX.Foundation
{
    /// <summary>
    /// The register manager that an implementation holds while it is alive.
    /// </summary>
    public interface IRegisterManager
    {
    }
}
