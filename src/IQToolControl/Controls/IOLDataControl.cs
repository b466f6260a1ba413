using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using com.galnoria.iqtools.DataTypes;

namespace IQToolControl.Controls
{
    /// <summary>
    /// Shows an IOLData as hex text and writes what is typed back to it. The text is read-only
    /// while the data is, and follows the data's OnChanged.
    /// </summary>
    public class IOLDataControl : UserControl
    {
        private readonly TextBox _textBox = new TextBox { MinWidth = 100 };

        public IOLDataControl()
        {
            _textBox.SetBinding(TextBox.TextProperty, new Binding("StringData") { ValidatesOnExceptions = true });
            _textBox.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadonly"));
            Content = _textBox;
        }

        public IOLData Data
        {
            get => _textBox.DataContext as IOLData;
            set => _textBox.DataContext = value;
        }
    }
}
