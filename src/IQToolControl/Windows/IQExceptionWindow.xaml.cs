/*
 * A window that shows an exception's message in one control and its full ToString text in another;
 * ToString adds the type, any inner exceptions and the stack trace.
 */
using System;
using System.Windows;

namespace IQToolControl.Windows
{
    /// <summary>
    /// Shows an exception's message and stack trace.
    /// </summary>
    public partial class IQExceptionWindow : Window
    {
        public IQExceptionWindow(Exception exception)
        {
            InitializeComponent();
            MessageTextBlock.Text = exception.Message;
            StackTraceTextBox.Text = exception.ToString();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close is the button's only action, and no result is set on the window.
            Close();
        }
    }
}
