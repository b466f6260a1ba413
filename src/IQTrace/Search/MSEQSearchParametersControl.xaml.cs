using System.Windows;
using System.Windows.Controls;

namespace IQTrace.Search
{
  /// <summary>
  /// Interaction logic for MSEQSearchParametersControl.xaml
  /// </summary>
  public partial class MSEQSearchParametersControl : UserControl, ISearchParametersControl
  {
    public MSEQSearchParametersControl()
    {
      InitializeComponent();
      DataContext = new MSEQSearchParameters();
    }
    /// <summary>
    /// Called to show the search control
    /// </summary>
    public void Show()
    {
      // Each show discards earlier criteria, and it does so before the panel becomes visible.
      DataContext = new MSEQSearchParameters();        // start with a fresh context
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
      // Unlike the other panels this hands out a new object built from the context, so it is
      // separate from the instance the panel binds to.
      return new MSEQSearchParameters(DataContext as MSEQSearchParameters);
    }

  }
}
