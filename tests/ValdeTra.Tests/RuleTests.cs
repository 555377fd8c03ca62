using ValdeTra.Handlers;
using ValdeTra.Handlers.Installers;
using Xunit;

namespace ValdeTra.Tests
{
    public class RuleTests
    {
        [Fact]
        public void InstallerFactoryPicksTheFamilyBySerialLength()
        {
            Assert.IsType<StarlteROMInstaller>(ROMInstallerFactory.GetRomInstallerByDeviceId("ce0917193a2a1b0c"));
            Assert.IsType<TissotROMInstaller>(ROMInstallerFactory.GetRomInstallerByDeviceId("a1b2c3d4e5f6"));
            Assert.IsType<SargoROMInstaller>(ROMInstallerFactory.GetRomInstallerByDeviceId("89PX0ABCD1"));
            Assert.Null(ROMInstallerFactory.GetRomInstallerByDeviceId(""));
        }
    }
}
