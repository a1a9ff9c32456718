/*
 * Holds the current vehicle session's company id, vehicle login and session id in volatile fields,
 * which are read without locking and written together under a lock.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess
{
    internal class DataAccessContext : IDataAccessContext
    {
        /// <summary>
        /// The lock object is static, so updates from every instance of this class are serialized
        /// against each other.
        /// </summary>
        private static readonly object locker = new object();

        private volatile int companyId;

        private volatile string vehicleLogin;

        private volatile string sessionId;

        public int CompanyId
        {
            get { return this.companyId; }
            private set { this.companyId = value; }
        }

        public string VehicleLogin
        {
            get { return this.vehicleLogin; }
            private set { this.vehicleLogin = value; }
        }

        public string SessionId
        {
            get { return this.sessionId; }
            private set { this.sessionId = value; }
        }

        public void Update(IVehicleSession newSession)
        {
            // A null session or a missing vehicle or company gives company id -1, and the other
            // overload turns a null login or session id into an empty string.
            this.Update(newSession?.Vehicle?.Company?.CompanyId ?? -1, newSession?.Vehicle?.Login, newSession?.SessionId);
        }

        public void Update(int newCompanyId, string newVehicleLogin, string newSessionId)
        {
            lock (locker)
            {
                this.CompanyId = newCompanyId;
                this.VehicleLogin = newVehicleLogin ?? string.Empty;
                this.SessionId = newSessionId ?? string.Empty;
            }
        }
    }
}
