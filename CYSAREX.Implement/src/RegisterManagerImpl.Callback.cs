namespace CYSAREX.Implement
{
    public partial class RegisterManagerImpl
    {
        /// <summary>
        /// The native callback handle; 0 when none is set.
        /// </summary>
        long m_callBack;
    }
}
