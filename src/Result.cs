namespace Tobii.EyeX.Integration.Framework
{
    /// <summary>
    /// The result of an operation
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Success must stay zero and existing values fixed, because results travel serialized
        /// between processes.
        /// </summary>
        Success = 0,
        NotSupported = 1,
        NotAvailable = 2,
        Error = 3,
        Timeout = 4
    }
}
