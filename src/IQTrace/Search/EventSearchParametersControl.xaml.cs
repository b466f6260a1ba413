using System.Windows;
using System.Windows.Controls;

namespace IQTrace.Search
{
  /// <summary>
  /// Interaction logic for EventSearchParametersControl.xaml
  /// </summary>
  public partial class EventSearchParametersControl : UserControl, ISearchParametersControl
  {
    public EventSearchParametersControl()
    {
      InitializeComponent();
      // The constructor sets a context so the bindings have a target before the first call to
      // Show.
      DataContext = new EventsSearchParameters();
    }
    /// <summary>
    /// Called to show the search control
    /// </summary>
    public void Show()
    {
      // Replacing the context on each show discards criteria typed earlier; the new object must
      // exist before the panel becomes visible.
      DataContext = new EventsSearchParameters();        // start with a fresh context
      Visibility = Visibility.Visible;
    }
    /// <summary>
    /// Called to hide the search control
    /// </summary>
    public void Hide()
    {
      Visibility = Visibility.Collapsed;
    }
    /// <summary>
    /// Returns the current search parameters
    /// </summary>
    public ISearchParametersBundle GetSearchParametersBundle()
    {
      // Returns the live bound object, so later edits in the panel change what the caller holds.
      return (ISearchParametersBundle)DataContext;
    }

  }
}
