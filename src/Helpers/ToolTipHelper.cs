/*
 * Creates WinForms tooltips with balloon, always-show and icon settings, and attaches text to a
 * control.
 */
using System.Windows.Forms;

namespace ValdeTra.Helpers
{
    public static class ToolTipHelper
    {
        /// <summary>
        /// The defaults give an info-icon balloon that shows even when the form is not active.
        /// </summary>
        public static ToolTip GenerateToolTip(ToolTipIcon icon = ToolTipIcon.Info, bool isBallon = true, bool isShowAlways = true)
        {
            return new ToolTip()
            {
                IsBalloon = isBallon,
                ShowAlways = isShowAlways,
                ToolTipIcon = icon
            };
        }

        public static void SetToolTipToControl(ToolTip toolTip, ref Control yourControl, string textToShow)
        {
            //Set up tool tip
            toolTip.SetToolTip(yourControl, textToShow);
        }
    }
}
