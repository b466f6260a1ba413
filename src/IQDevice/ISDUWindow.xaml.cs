/*
 * Dialog for adding or editing one ISDU sub-index in an ISDUList. It edits a clone of the given
 * entry, bound as DataContext, so the caller's entry stays unchanged until OK succeeds. On OK the
 * data text is parsed into the clone, and the clone is added to the list. In Edit mode the clone
 * is first checked with Submit, and the entry with the same index and sub-index is removed. Any
 * exception keeps the window open and shows an error box.
 */
using System.Windows.Input;

namespace IQDevice
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    using com.galnoria.iqtools.UserControls;
    using IQTool.Command;

    public partial class ISDUWindow : Window
    {
        private ISDUList ISDUList;
        private ISDUSubIndex ISDUSubIndex;
        
        public ISDUWindow(ISDUList _ISDUList, ISDUSubIndex _ISDUSubIndex, ISDUAction _action)
        {
            this.ISDUList = _ISDUList;
            // Cloning here means Cancel leaves the list's own entry untouched.
            this.ISDUSubIndex = (ISDUSubIndex)_ISDUSubIndex.Clone();
            this.ISDUSubIndex.Action = _action;
            InitializeComponent();
            this.Icon = BitmapFrame.Create(IQToolResourceManager.GetUri("IconUrl"));
            this.DataContext = this.ISDUSubIndex;
            this.ISDUSubIndex.PropertyChanged += new PropertyChangedEventHandler(propertyChangedCallback);

            // The set-to-device option is shown only when editing.
            IsSetToDeviceCheckBox.Visibility = IsSetToDeviceLabel.Visibility = (ISDUSubIndex.Action == ISDUAction.Edit) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Empty text is rejected here. Other bad text throws from the DataStr setter and is
            // reported by the catch below.
            if (DataTextBox.Text.Length == 0)
            {
                MessageBox.Show(this, "Can not perform ISDU action: ISDU data can not be empty", "Erorr", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            try
            {
                this.ISDUSubIndex.DataStr = DataTextBox.Text;

                if (this.ISDUSubIndex.Action == ISDUAction.Edit)
                {
                    ISDUSubIndex.Submit();
                    this.ISDUList.RemoveISDU(this.ISDUSubIndex.Index, this.ISDUSubIndex.SubIndex, false);
                }
                else
                {
                    // A new entry takes its maximum length from the data entered, e.g. three bytes
                    // set MaxLength to "3".
                    this.ISDUSubIndex.MaxLength = this.ISDUSubIndex.Data.Count.ToString();
                }
                this.ISDUList.AddISDU(ISDUSubIndex);
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(this, "Can not perform ISDU action: " + exc.Message, "Erorr", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void propertyChangedCallback(object sender, PropertyChangedEventArgs e)
        {
        }

        private void IsSetToDeviceLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the label flips its check box, and an indeterminate (null) state stays
            // null; the two handlers below do the same for their boxes.
            IsSetToDeviceCheckBox.IsChecked = IsSetToDeviceCheckBox.IsChecked == null ? null : !(IsSetToDeviceCheckBox.IsChecked ?? false);
        }

        private void ReadLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ReadCheckBox.IsChecked = ReadCheckBox.IsChecked == null ? null : !(ReadCheckBox.IsChecked ?? false);
        }

        private void WriteLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WriteCheckBox.IsChecked = WriteCheckBox.IsChecked == null ? null : !(WriteCheckBox.IsChecked ?? false);
        }
    }
}
