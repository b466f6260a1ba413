using System;
using System.Windows;
using com.galnoria.iqtools.Init.Logger;

namespace com.galnoria.iqtools.UserControls
{
    public static class PropertyHelper
    {
        /// <summary>
        /// Runs the action; an exception is logged, its message shown under the caption, and the
        /// fail action run.
        /// </summary>
        public static void UIAction(Window owner, string caption, Action action, Action failAction = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ActiveLogger.UILogger.Error(ModuleName.TOOL, caption, ex);
                MessageBox.Show(owner, ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                failAction?.Invoke();
            }
        }
    }
}
