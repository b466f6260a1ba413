using System.Windows;
using com.galnoria.iqtools.Configuration;

namespace com.galnoria.iqtools.Main.src.IQTrace.Setting
{
    /// <summary>
    /// Edits the trace folder and whether process data is saved to file; ShowDialog gives true on OK.
    /// </summary>
    public partial class MonitorSettingsWindow : Window
    {
        public MonitorSettingsWindow(Window owner, MonitorSettings settings)
        {
            InitializeComponent();
            Owner = owner;
            TracePathFolderTextBox.Text = settings.TracePathFolder;
            SavePd2FileCheckBox.IsChecked = settings.SavePd2File;
        }

        public string GetTracePathFolder()
        {
            return TracePathFolderTextBox.Text;
        }

        public bool GetSavePd2File()
        {
            return SavePd2FileCheckBox.IsChecked == true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
