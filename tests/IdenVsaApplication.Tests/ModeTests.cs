using Xunit;
using Xsa.Host;

namespace IdenVsaApplication.Tests
{
    public class ModeTests
    {
        [Fact]
        public void Loads()
        {
            Mode mode = Mode.Load("IdenVsa.mode");
            Assert.Equal("IDEN", mode.Application.Name);
        }
    }
}
