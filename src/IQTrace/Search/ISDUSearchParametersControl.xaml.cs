using System.Windows;
using System.Windows.Controls;

namespace IQTrace.Search
{
  /// <summary>
  /// Interaction logic for ISDUSearchParametersControl.xaml
  /// </summary>
  public partial class ISDUSearchParametersControl : UserControl, ISearchParametersControl
  {
    public ISDUSearchParametersControl()
    {
      InitializeComponent();
      // The constructor sets a context so the bindings have a target before the first call to
      // Show.
      DataContext = new ISDUSearchParameters();
    }
    /// <summary>
    /// Called to show the search control
    /// </summary>
    public void Show()
    {
      // Each show discards earlier criteria, and it does so before the panel becomes visible.
      DataContext = new ISDUSearchParameters();        // start with a fresh context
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
      // The cast throws if the context is not a bundle; the caller gets the live bound object.
      return (ISearchParametersBundle)DataContext;
    }

  }
}
