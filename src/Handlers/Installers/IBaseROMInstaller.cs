/*
 * Contract for the device-specific installers: one blocking call runs the requested ROM, GApps and
 * kernel steps for a device id, reports through the two callbacks and returns a bool.
 */
using ValdeTra.Consts;

namespace ValdeTra.Handlers.Installers
{
    public interface IBaseROMInstaller
    {
        bool StartInstall(string deviceId, 
            UpdateProgressOnUI progress, 
            UpdateCellContent updateCell,
            bool isInstallROM = false, 
            string romPath = "", 
            bool isInstallGapps = false, 
            string gappsPath = "",
            bool isInstallKernel = false, 
            string kernelPath = "",
            string twrpPath = "",
            bool isFormatData = false);
    }
}
