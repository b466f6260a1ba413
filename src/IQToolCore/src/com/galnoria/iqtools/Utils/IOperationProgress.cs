namespace com.galnoria.iqtools.Utils
{
    /// <summary>
    /// Told how far a long operation has come.
    /// </summary>
    public interface IOperationProgress
    {
        void ReportProgress(int done, int total);
    }
}
