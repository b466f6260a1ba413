using System.ComponentModel;
using System.Windows;
using com.galnoria.iqtools.Init.Logger;
using com.galnoria.iqtools.IoLinkMasters.Gadget;

namespace IQTool
{
    /// <summary>
    /// The device panel and the monitor panel, with the log list below them.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DevicePanel.SetOwner(this);
            DevicePanel.SetGadget(new IQGadget());
            MonitorPanel.SetOwner(this);
            ActiveLogger.LogMessageReceived += ActiveLogger_LogMessageReceived;
        }

        /// <summary>
        /// The text logger's notices (Critical when disk space runs low, Info when it is back).
        /// </summary>
        private void ActiveLogger_LogMessageReceived(MsgLevel msgLevel, string message)
        {
            if (msgLevel == MsgLevel.Critical)
                ActiveLogger.UILogger.Critical(ModuleName.Logger, message);
            else
                ActiveLogger.UILogger.Info(ModuleName.Logger, message);
        }

        private void ClearLogButton_Click(object sender, RoutedEventArgs e)
        {
            ActiveLogger.UILogger.Clear();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MonitorPanel.Closing();
        }
    }
}
