namespace IQTrace.Search
{
    /// <summary>
    /// Criteria of one kind of trace object. Equals tests this bundle against the argument, whose
    /// unset fields match anything.
    /// </summary>
    public interface ISearchParametersBundle
    {
        bool Equals(ISearchParametersBundle other);

        ISearchParametersBundle MakeCopy();
    }

    /// <summary>
    /// A panel where the user enters the criteria of one kind of trace object.
    /// </summary>
    public interface ISearchParametersControl
    {
        void Show();

        void Hide();

        ISearchParametersBundle GetSearchParametersBundle();
    }
}
