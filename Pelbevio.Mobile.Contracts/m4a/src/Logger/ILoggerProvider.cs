namespace Pelbevio.Mobile.Contracts.Logger
{
    /// <summary>
    /// Hands out the log of a declaring type to classes that take their logging as a dependency.
    /// </summary>
    public interface ILoggerProvider
    {
        ILog GetLogger<T>();
    }
}
