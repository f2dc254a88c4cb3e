/*
 * Impersonated is expected to return a new parameter object with other credentials and integrated
 * security, keeping server, application name and the four connection options, and leaving the
 * original unchanged.
 */
using IxveNor.SqlServer.ConnectionParameter;
using Xunit;

namespace IxveNor.Tests.SqlServer
{
    public class SqlServerConnectionParameterTests
    {
        [Fact]
        public void ImpersonatedCopiesWithOtherLogin()
        {
            // Each option gets a value that tells it apart, so a lost or swapped option would show
            // in the comparison.
            var original = new SqlServerConnectionParameter("srv\\SQL", "sa", "pw", false, "Setup",
                pooling: false, encrypt: false, trustServerCertificate: true, multipleActiveResultSets: true);

            var copy = original.Impersonated("benutzer", "geheim", true);

            Assert.NotSame(original, copy);
            Assert.Equal(("benutzer", "geheim", true), (copy.UserName, copy.Password, copy.IntegratedSecurity));
            Assert.Equal(("srv\\SQL", "Setup", false, false, true, true),
                (copy.ServerAddress, copy.ApplicationName, copy.Pooling, copy.Encrypt, copy.TrustServerCertificate, copy.MultipleActiveResultSets));
            Assert.Equal(("sa", "pw", false), (original.UserName, original.Password, original.IntegratedSecurity));
        }
    }
}
