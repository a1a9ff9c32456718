namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Interface represents server vehicle session which is used on the server.
    /// Because of that the token is added because server must have posibility 
    /// to generate the token for the session which is used for authorization.
    /// </summary>
    public interface IServerVehicleSession : IVehicleSession
    {
        /// <summary>
        /// Token associated with the session.
        /// Token can be generated also on the server.
        /// </summary>
        string Token { get; set; }
    }
}
