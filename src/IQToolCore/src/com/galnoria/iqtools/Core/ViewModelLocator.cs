using com.galnoria.iqtools.Init.Logger;

namespace com.galnoria.iqtools.Core
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Creates the view models that the views share: the UI logger, through which the panels
        /// and macros log.
        /// </summary>
        public static void RegisterViewModels()
        {
            ActiveLogger.UILogger = new IQ2UILogger();
        }
    }
}
