/*
 * Logs T1 on through the data layer against the configurable service and checks the result, the
 * recorded calls and the session kept in the context.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Xunit;

namespace M4A.Tests.DataAccess
{
    /// <summary>
    /// The logon of the M4A data layer (007 InternetCommunication) over the server's WCF service.
    /// </summary>
    public class InternetCommunicationLogOnTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with its own server and
        /// context.
        /// </summary>
        private readonly FakeMobileService server = new FakeMobileService();

        private readonly DataAccessContext context = new DataAccessContext();

        private async Task<LogOnFinishedEventArgs> LogOnAsync(bool forceLogin = false)
        {
            // A new communication object is made for each logon, but the context is shared, so
            // SessionId carries over between logons within one test.
            var communication = new InternetCommunicationDatabaseLoggerProxy(this.server, this.context, null, this.server, this.server, null, null);
            LogOnFinishedEventArgs finished = null;
            communication.LogOnFinished += (s, e) => finished = e;
            await communication.BeginLogOn(4711, 1234, "T1", "D100", 1111, "device", "sim", "1.0", forceLogin);
            // LoggedIn must be true exactly when the result is Ok.
            Assert.Equal(finished.Result == LogOnResult.Ok, communication.LoggedIn);
            return finished;
        }

        [Fact]
        public async Task A_vehicle_logged_in_elsewhere_stops_the_logon_unless_it_is_forced()
        {
            this.server.DuplicateAnswer = "Vehicle T1 is logged in on another device";
            this.server.LoginAnswer = "session-1";

            Assert.Equal(LogOnResult.DuplicatedVehicleLogin, (await this.LogOnAsync()).Result);
            // Without forcing, a duplicate stops the logon before LoginAdv is called.
            Assert.DoesNotContain("LoginAdv T1", this.server.Calls);

            Assert.Equal(LogOnResult.Ok, (await this.LogOnAsync(forceLogin: true)).Result);
            Assert.Equal("session-1", this.context.SessionId);
        }

        [Theory]
        [InlineData("session-1", LogOnResult.Ok)]
        [InlineData("UnknownDriver", LogOnResult.UnknownDriver)]
        [InlineData("", LogOnResult.Failed)]
        public async Task The_login_answer_is_a_session_or_the_reason_of_a_refusal(string answer, LogOnResult expected)
        {
            this.server.LoginAnswer = answer;

            Assert.Equal(expected, (await this.LogOnAsync()).Result);
            // A refused login leaves SessionId empty; an accepted one stores the answer.
            Assert.Equal(expected == LogOnResult.Ok ? answer : string.Empty, this.context.SessionId);
        }
    }
}
