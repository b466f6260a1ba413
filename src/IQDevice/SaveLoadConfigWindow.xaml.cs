/*
 * Dialog that saves an IQDeviceViewModel to an XML file, or loads one from a file, as chosen by
 * the constructor flag. The path comes from a file dialog through SaveLoadPath, and the window
 * binds to itself as DataContext. OK serializes or deserializes with XmlSerializer and then
 * closes. The caller reads the public IQDevice field after closing. That field is set to null on
 * any failure, and also by OnClosed whenever OK was not pressed.
 */
namespace IQDevice
{
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Xml.Serialization;

    using com.galnoria.iqtools.UserControls;

    using Microsoft.Win32;

    public partial class SaveLoadConfigWindow : Window, INotifyPropertyChanged
    {
        private bool IsSave = false;
        /// <summary>
        /// Lets OnClosed tell a close by OK apart from Cancel or the title-bar close.
        /// </summary>
        private bool isOkPressed = false;
        private string saveLoadPath;

        /// <summary>
        /// After the window closes this holds the model that was saved or loaded, or null if the
        /// save or load failed or the window was closed without OK.
        /// </summary>
        public IQDeviceViewModel IQDevice;

        public string SaveLoadPath
        {
            get
            {
                    return saveLoadPath;
            }
            set
            {
                    saveLoadPath = value;
            }
        }
        
        public SaveLoadConfigWindow(bool isSave, IQDeviceViewModel _IQDevice)
        {
            this.IsSave = isSave;
            this.IQDevice = _IQDevice;
            InitializeComponent();
            this.Title = IsSave ? "Save XML Configuration" : "Load XML Configuration";
            this.Icon = BitmapFrame.Create(IQToolResourceManager.GetUri("IconUrl"));
            this.DataContext = this;

            this.PropertyChanged += new PropertyChangedEventHandler(propertyChangedCallback);
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            // Both dialog kinds share the FileDialog base, so one set of settings serves both
            // modes.
            FileDialog dlf;
            if (IsSave)
            {
                dlf = new SaveFileDialog();
            }
            else
            {
                dlf = new OpenFileDialog();
            }
            
            dlf.FileName = "DeviceConfig";
            dlf.DefaultExt = ".xml";
            dlf.Filter = "XML documents (.xml)|*.xml";

            // ShowDialog returns false or null when cancelled. Only true updates the path, so a
            // cancel keeps any earlier choice.
            bool? result = dlf.ShowDialog();

            if (result == true)
            {
                this.SaveLoadPath = dlf.FileName;
                // Raises the change so bindings on SaveLoadPath pick up the new value.
                OnPropertyChanged("SaveLoadPath");
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsSave)
            {
                try
                {
                    // If no path was chosen, SaveLoadPath is null and StreamWriter throws; the
                    // catch reports that as a save failure.
                    XmlSerializer serializer = new XmlSerializer(typeof(IQDeviceViewModel));
                    using TextWriter textWriter = new StreamWriter(SaveLoadPath);
                    serializer.Serialize(textWriter, this.IQDevice);
                    textWriter.Close();
                }
                catch (System.Exception exc)
                {
                    this.IQDevice = null;
                    MessageBox.Show(this, "Can not save configuration to xml file: " + exc.Message, "Erorr", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(IQDeviceViewModel));
                    using TextReader textReader = new StreamReader(SaveLoadPath);
                    this.IQDevice = (IQDeviceViewModel)serializer.Deserialize(textReader);
                    textReader.Close();
                    // Runs after the reader is closed. If it throws, the loaded model is
                    // discarded, the same as for a parse error.
                    this.IQDevice.Submit();
                }
                catch (System.Exception exc)
                {
                    this.IQDevice = null;
                    MessageBox.Show(this, "Can not load configuration from xml file: " + exc.Message, "Erorr", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                
            }

            // Set even after a failure. IQDevice is already null from the catch, so OnClosed
            // leaves it null either way.
            isOkPressed = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void propertyChangedCallback(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Cancel and the title-bar close both arrive here with isOkPressed still false, so the
            // caller sees null.
            if (!isOkPressed)
            {
                this.IQDevice = null;
            }
            base.OnClosed(e);
        }

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
