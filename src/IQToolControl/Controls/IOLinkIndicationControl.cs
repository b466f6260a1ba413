using System.Windows.Controls;

namespace IQToolControl.Controls
{
    /// <summary>
    /// Place of the IO-Link state indication on the device panel.
    /// </summary>
    public class IOLinkIndicationControl : UserControl
    {
    }
}
