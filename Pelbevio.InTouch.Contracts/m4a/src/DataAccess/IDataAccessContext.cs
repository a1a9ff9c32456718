namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// The session of the logged-in vehicle, shared by the data layer; empty when logged out.
    /// </summary>
    public interface IDataAccessContext
    {
        string SessionId { get; set; }
    }
}
