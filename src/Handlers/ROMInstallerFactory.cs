/*
 * Picks an installer by the device id's length: 16 and 12 characters each have their own, any
 * other non-empty id gets the Sargo one, and null or empty gives null.
 */
using ValdeTra.Handlers.Installers;

namespace ValdeTra.Handlers
{
    public class ROMInstallerFactory
    {
        public static IBaseROMInstaller GetRomInstallerByDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return null;
            }

            if (deviceId.Length == 16)
            {
                return new StarlteROMInstaller();
            }

            if (deviceId.Length == 12)
            {
                return new TissotROMInstaller();
            }

            return new SargoROMInstaller();
        }
    }
}
