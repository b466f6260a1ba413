/*
 * A modal dialog that binds its controls to a new copy of the given parser configuration, so edits
 * made before the dialog is cancelled never reach the caller's object. Clicking OK sets
 * DialogResult to true, which closes a window opened with ShowDialog. The caller then reads the
 * edited copy from MonitorParserConfiguration.
 */
using System.Windows;
using com.galnoria.iqtools.DataTypes.Configurations.Monitor;

namespace com.galnoria.iqtools.Main.src.IQTrace.Setting
{
    /// <summary>
    /// Edits a copy of the parser configuration; ShowDialog gives true on OK.
    /// </summary>
    public partial class MonitorOptionsWindow : Window
    {
        public MonitorParserConfiguration MonitorParserConfiguration { get; }

        public MonitorOptionsWindow(Window owner, MonitorParserConfiguration parserConfiguration)
        {
            InitializeComponent();
            Owner = owner;
            MonitorParserConfiguration = new MonitorParserConfiguration
            {
                PDInLength = parserConfiguration.PDInLength,
                PDOutLength = parserConfiguration.PDOutLength,
                ODLengthPreoper = parserConfiguration.ODLengthPreoper,
                ODLengthOper = parserConfiguration.ODLengthOper,
            };
            DataContext = MonitorParserConfiguration;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
