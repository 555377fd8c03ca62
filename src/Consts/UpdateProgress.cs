/*
 * Callback the installers call to report each step's status text for a device.
 */
using System.Drawing;

namespace ValdeTra.Consts
{
    public delegate void UpdateProgressOnUI(string deviceId, string message, Color forceColor = default);
}
