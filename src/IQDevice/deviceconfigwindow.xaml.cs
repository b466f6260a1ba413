/*
 * Dialog that edits a device's configuration on a copy of its view model. The change only reaches
 * the device when OK passes validation.
 */
using com.galnoria.iqtools.UserControls;
using com.galnoria.iqtools.IoLinkMasters.IOLink;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IQDevice
{
    /// <summary>
    /// Interaction logic for DeviceConfigWindow.xaml
    /// </summary>
    public partial class DeviceConfigWindow : Window
    {
        DeviceConfigurationViewModel _deviceConfigurationViewModel;
        IQDeviceViewModel iqdevice;
        public DeviceConfigWindow(IQDeviceViewModel _iqdevice)
        {
            iqdevice = _iqdevice;
            // Editing a clone means Cancel, or closing the window, discards all changes.
            _deviceConfigurationViewModel = (DeviceConfigurationViewModel)iqdevice.DeviceConfigurationViewModel.Clone();
            InitializeComponent();
            this.Icon = BitmapFrame.Create(IQToolResourceManager.GetUri("IconUrl"));
            this.DataContext = _deviceConfigurationViewModel;
            RevisionComboBox.ItemsSource = Enum.GetValues(typeof(RevisionIdIOL));
            // Input and output units share one enum list, and both OD size boxes share ODSizes.
            PDInUnitComboBox.ItemsSource = PDOutUnitComboBox.ItemsSource = Enum.GetValues(typeof(PDLenUnit));
            ODSizePreoperateComboBox.ItemsSource = ODSizeOperateComboBox.ItemsSource = _deviceConfigurationViewModel.ODSizes;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// If Submit throws, its message is shown and the dialog stays open. On success, the edited
        /// copy replaces the device's view model.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceConfigurationViewModel.Submit();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            iqdevice.DeviceConfigurationViewModel = _deviceConfigurationViewModel;
            this.Close();
        }
    }
}
