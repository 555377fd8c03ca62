/*
 * Callback the installers use to set a named display cell for one device.
 */
using System.Drawing;

namespace ValdeTra.Consts
{
    public delegate void UpdateCellContent(string cellName, string deviceId, string value, Color forceColor = default);
}
