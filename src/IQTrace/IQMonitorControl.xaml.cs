/*
 * Shows a trace monitor. While capture is live, a one-shot timer pulls pending messages from the
 * view model, inserts them at the top of TraceView on the GUI thread, and trims the list to an
 * item limit that shrinks when drawing is slow. A second one-shot timer stops capture when disk
 * space turns critical. Errors raised by the view model are held in a string and handled at the
 * next tick by stopping with a failure entry. When stopped, segment navigation, loading and redraw
 * refill the tree through FillTraceData. Search walks the matches among the displayed items before
 * reading other segments in the chosen direction.
 */
using com.galnoria.iqtools.Core;
using com.galnoria.iqtools.Init;
using com.galnoria.iqtools.Init.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.galnoria.iqtools.IoLink.Model;
using com.galnoria.iqtools.IoLink.Parser;
using com.galnoria.iqtools.Utils;
using com.galnoria.iqtools.IoLinkMasters.IQMonitor;
using com.galnoria.iqtools.DataTypes;
using com.galnoria.iqtools.UserControls;
using System.Diagnostics;
using System.Windows.Media;
using com.galnoria.iqtools.Main.IQMonitor;
using System.Timers;
using System.Threading;
using com.galnoria.iqtools.Main.src.IQTrace.Setting;
using com.galnoria.iqtools.Configuration;
using IQTrace.Search;

namespace IQTrace
{
    /// <summary>
    /// Interaction logic for iQMonitorControl.xaml
    /// </summary>
    public partial class IQMonitorControl : UserControl
    {
        /// <summary>
        /// Module tag passed to the ActiveLogger.Info calls in this control.
        /// </summary>
        private const ModuleName _currentModule = ModuleName.Monitor;        
        private System.Windows.Input.Cursor def_cursor;

        /// <summary>
        /// Parent for the message boxes and dialogs this control opens, assigned through SetOwner.
        /// </summary>
        public Window owner;

        private IQMonitorViewModel _viewModel;

        /// <summary>
        /// Interval of the trace update timer until drawing gets too slow; at that point
        /// UpdatePeriodCriticalms replaces it.
        /// </summary>
        private const int UpdatePeriodms = 300;
        private const int UpdatePeriodCriticalms = 1000;

        /// <summary>
        /// Upper item limit for the live view. MaxDisplayItems starts at this value and is set back
        /// to it each time capture starts.
        /// </summary>
        private const int DisplayItemsLimit = 1000;

        private List<TreeViewItem> _tracePreviewItems = new List<TreeViewItem>();

        /// <summary>
        /// One-shot ticks: each live tick restarts the timer at the end of its GUI work, so the
        /// next tick normally comes one interval after the previous drawing finished.
        /// </summary>
        private System.Timers.Timer _traceUpdateTimer = new System.Timers.Timer(UpdatePeriodms);

        /// <summary>
        /// Disk-space check every 5000 ms; it is also one-shot and restarted by its handler while
        /// capture is live.
        /// </summary>
        private System.Timers.Timer _diskSpaceUpdateTimer = new System.Timers.Timer(5000);

        /// <summary>
        /// Error text from the view model's MonitorError event, where non-empty means capture
        /// failed. The trace tick and the start/stop handler read it and clear it.
        /// </summary>
        private string _monitorFailedString = String.Empty;

        /// <summary>
        /// Current live-view limit, halved or cut to 2 when drawing is slow. It is also passed to
        /// ProcessPendingMessages as the request size.
        /// </summary>
        private int MaxDisplayItems = DisplayItemsLimit;

        public RawMessageDirectionTypes DirectionType { get; set; }
        /// <summary>
        /// Control whose parameters bundle starts each search in DoSearch;
        /// SearchKindRadioButton_Checked sets it.
        /// </summary>
        public ISearchParametersControl ActiveSearchControl { get; set; }
        public IQMonitorControl()
        {
            InitializeComponent();
            def_cursor = this.Cursor;
            // The view model receives the application's main window.
            _viewModel = new IQMonitorViewModel(Application.Current.MainWindow);
            
            DataContext = _viewModel;
            testTextBox.DataContext = _viewModel;

            _traceUpdateTimer.Elapsed += TraceUpdateTimer_Elapsed;
            // Because AutoReset is off, the handler alone decides whether another tick follows.
            _traceUpdateTimer.AutoReset = false;

            // The handler only records the message; acting on it waits for the next trace tick.
            _viewModel.MonitorError += MonitorErrorHandler;

            _diskSpaceUpdateTimer.Elapsed += DiskSpaceUpdateTimer_Elapsed;
            _diskSpaceUpdateTimer.AutoReset = false;

            // Selects the message search kind at start-up.
            MessageSearchRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Because AutoReset is false, the check repeats only while
        /// the monitor stays in live update, since the restart below is inside that branch. A path
        /// whose free space cannot be read throws in FileUtils, which ends the checks.
        /// </summary>
        private void DiskSpaceUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_viewModel.MonitorState == MonitorStates.LiveUpdate)
            {
                FileUtils.DiskSpaceLevels diskFreeState = FileUtils.GetDiskSpaceLevelFromPath(_viewModel.WorkingDirectory, 5, 5);
                if (diskFreeState == FileUtils.DiskSpaceLevels.Critical)
                {
                    Utils.ToGuiThreadSync(() =>
                    {
                        // A non-null sender makes the stop path list the recorded root items
                        // instead of a 'Monitor failed' entry, unless an error is also pending.
                        StartStopButton_Click(new object(), new RoutedEventArgs());
                        System.Windows.MessageBox.Show(owner, "Disk free space is very low (less 5%). Monitor stop capturing", "Monitor error", MessageBoxButton.OK, MessageBoxImage.Error);
                    
                    });
                }
                _diskSpaceUpdateTimer.Start();
            }
        }
        public void Closing()
        {
            // Stops the view model's capture when the host closes.
            _viewModel.Stop(false, true);
        }

        private void MonitorErrorHandler(string errorMessage)
        {
            // Runs on whatever thread the view model raises MonitorError on; the trace tick picks
            // up the text later.
            _monitorFailedString = errorMessage;
        }

        private static Nullable<DateTime> _uiUpdateThreadFinishTime = DateTime.MinValue;


        private void TraceUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A tick that arrives after capture has left live update drops the pending queue
            // instead of drawing it (else branch).
            if (_viewModel.MonitorState == MonitorStates.LiveUpdate)
            {
                if (!String.IsNullOrEmpty(_monitorFailedString))
                {
                    Utils.ToGuiThreadSync(() =>
                    {
                        // A null sender makes the stop path show a 'Monitor failed' entry in place
                        // of the recorded items.
                        StartStopButton_Click(null, new RoutedEventArgs());
                        System.Windows.MessageBox.Show(owner, _monitorFailedString, "Monitor error", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    _monitorFailedString = String.Empty;
                    // Returning skips the timer restart, so no further ticks follow the failure.
                    return;
                }
                // The drawing work is handed to the GUI thread, where TraceView may be changed.
                Utils.ToGuiThreadSync(() =>
                {
                    var sw = Stopwatch.StartNew();
                    
                    var itemList = _viewModel.ProcessPendingMessages(MaxDisplayItems);

                    // A batch at least as large as the limit replaces the whole view, and only its
                    // last MaxDisplayItems entries are kept. For example, 1500 items with a limit
                    // of 1000 keep indices 500 to 1499, and the old items are cleared.
                    if (itemList.Count >= MaxDisplayItems)
                    {
                        itemList = itemList.GetRange(itemList.Count - MaxDisplayItems, MaxDisplayItems);
                        TraceView.Items.Clear();

                    }
                    else if ((TraceView.Items.Count > 0) &&
                       (TraceView.Items.Count + itemList.Count > MaxDisplayItems))
                    {
                        // Otherwise room is made by removing from the end, where the oldest items
                        // sit because new ones go to index 0. With 900 shown, 200 new and a limit
                        // of 1000, indices 899 down to 801 are removed.
                        for (int i = TraceView.Items.Count - 1; i > MaxDisplayItems - itemList.Count; i--)
                        {
                            TraceView.Items.RemoveAt(i);
                        }
                    }
                    foreach (var item in itemList)
                    {
                        // Stops inserting as soon as capture leaves live update, for example when
                        // it is stopped in the middle of a batch.
                        if (_viewModel.MonitorState != MonitorStates.LiveUpdate)
                        {
                            break;
                        }
                        // Each item is inserted at index 0, so the last item of the batch ends up
                        // at the top.
                        TraceView.Items.Insert(0, item);

                        var elapsed = sw.Elapsed;
                        // Once a tick has spent over 150 ms, the limit shrinks and the rest of the
                        // batch is dropped. From 1000 the halvings go 500, 250, 125, 62, 31, 15.
                        // Since 15 is not above 20, the next slow tick sets the limit to 2 and
                        // slows the timer to 1000 ms; at 2, a slow tick just stops drawing.
                        if (elapsed.TotalMilliseconds > 150)
                        {
                            if (MaxDisplayItems > 20)
                            {
                                MaxDisplayItems /= 2;
                                ActiveLogger.UILogger.Info(ModuleName.Environment, $"The quantity of messages is too high. Displaying realtime messages witll be descreased to : {MaxDisplayItems}");
                                string text = string.Format("{0:00}:{1:00}:{2:00}.{3:00}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds);
                                ActiveLogger.Info(_currentModule, "time to draw messages is too high - descrease showing messages: " + text);
                                // The view is emptied, so it holds no more than the new, smaller
                                // limit.
                                TraceView.Items.Clear();
                                break;
                            }
                            else if (MaxDisplayItems == 2)
                            {
                                break;
                            }
                            else
                            {
                                MaxDisplayItems = 2;
                                _traceUpdateTimer.Interval = UpdatePeriodCriticalms;
                                ActiveLogger.UILogger.Warning(ModuleName.Environment, $"The quantity of messages is too high. Update realtime messages witll be slowly");

                                break;
                            }
                        }
                        
                    }
                    // The timer restarts only while capture is still live, so stopping during
                    // drawing ends the loop. The segment info and events list are refreshed on
                    // each live tick.
                    if (_viewModel.MonitorState == MonitorStates.LiveUpdate)
                    {
                        _traceUpdateTimer.Start();
                        SegmentsInfoStringTextBlock.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
                        EventsListView.Items.Refresh();

                    }
                    itemList.Clear();
                    itemList = null;
                    sw.Reset();
                });
            }
            else
            {
                _viewModel.ClearPendingQueue();
            }
        }        

        public void SetOwner(Window window)
        {
            this.owner = window;
        }

        private void TraceView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
           
        }

        private void RedrawButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the view first, then reloads the current segment in the view model before
            // refilling.
            TraceView.Items.Clear();
            _viewModel.ReloadSegment();
            FillTraceData();
        }
            
        private void StartStopButton_Click(object sender, RoutedEventArgs e)
        {
           
            // Takes the start path when stopped and the stop path otherwise.
            if (_viewModel.MonitorState == MonitorStates.Stopped)
            {
                // Refuses to start on a Critical disk level and unchecks the toggle so it matches
                // the stopped state.
                FileUtils.DiskSpaceLevels diskFreeState = FileUtils.GetDiskSpaceLevelFromPath(_viewModel.WorkingDirectory, 5, 5);
                if (diskFreeState == FileUtils.DiskSpaceLevels.Critical)
                {                    
                    System.Windows.MessageBox.Show(owner, "Disk free space is very low. To prevent system instability the monitor works only, if free space is more then 5% ",
                        "Monitor error", MessageBoxButton.OK, MessageBoxImage.Error);
                    StartStopButton.IsChecked = false;
                    return;
                }
                else
                {
                    // The start steps run through PropertyHelper.UIAction together with
                    // failAction, which empties the view and unchecks the toggle. The limit is
                    // reset so that an earlier slowdown does not carry into the new capture. The
                    // error string is cleared only after StartStopExecute has received its state.
                    Action monitorAction = () =>
                    {
                        _viewModel.StartStopExecute(!String.IsNullOrEmpty(_monitorFailedString));
                        MaxDisplayItems = DisplayItemsLimit;
                        TraceView.Items.Clear();
                        _monitorFailedString = String.Empty;
                        // Both timers start only after the view is cleared, so the first tick
                        // draws into an empty tree.
                        _traceUpdateTimer.Start();
                        StartStopButton.IsChecked = true;
                        _diskSpaceUpdateTimer.Start();
                    };
                    Action failAction = () =>
                    {
                        TraceView.Items.Clear();
                        StartStopButton.IsChecked = false;
                    };
                    PropertyHelper.UIAction(Application.Current.MainWindow, "Cannot start monitor", monitorAction, failAction);
                }
            }            
            else
            {
                // Stop path: stops the update timer and rebuilds the view for the stopped state.
                _viewModel.StartStopExecute(!String.IsNullOrEmpty(_monitorFailedString));
                _traceUpdateTimer.Stop();
                TraceView.Items.Clear();

                // A null sender (the error path of the tick handler) or a pending error shows a
                // single 'Monitor failed' entry. Otherwise the view model's root items, if any,
                // are shown.
                if (sender == null || !String.IsNullOrEmpty(_monitorFailedString))
                {
                    TreeViewItem errorItem = new TreeViewItem();
                    errorItem.Header = "Monitor failed";
                    TraceView.Items.Add(errorItem);
                }
                else if (!_viewModel.RootItemList.IsNullOrEmpty<TreeViewItem>())
                {
                    foreach (TreeViewItem item in _viewModel.RootItemList)
                    {
                        TraceView.Items.Add(item);
                    }
                }
                StartStopButton.IsChecked = false;
            }
            // Button states and the segment info are refreshed on both paths.
            this.ForceBindingUpdate();
        }        

        private void SaveRawTrace(List<List<Byte>> rawTrace, String path, IOperationProgress progress)
        {
            TracePersistance.SaveRawToHexTxt(rawTrace, path, progress);
        }


        private void SaveXMLTrace(String path, IOperationProgress progress)
        {

        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs a full collection, waits for finalizers, then collects again so objects
            // released by finalizers are reclaimed too.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.ShowNewFolderButton = false;

            // The dialog opens at the view model's working directory and offers no button for
            // creating folders.
            folderDialog.SelectedPath = _viewModel.WorkingDirectory;
            if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return; // If user cancels

            String path = folderDialog.SelectedPath;
            if (path == null) return;
            _viewModel.LoadTrace(path);

            // FillTraceData shows a red placeholder entry if the load produced no root items.
            FillTraceData();
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the current parser configuration. Only an OK result saves the edited
            // one, inside UIAction with the message 'Cannot save parameters'.
            MonitorOptionsWindow setingsWindow = new MonitorOptionsWindow(owner, SystemConfig.MonitorParserConfiguration);
            if (setingsWindow.ShowDialog() == true)
            {
                Action action = () =>
                {
                    SystemConfig.WriteMonitorParserConfiguration(setingsWindow.MonitorParserConfiguration);
                };

                PropertyHelper.UIAction(owner, "Cannot save parameters", action);
            }
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // Moves the view model one segment back, then redraws from its RootItemList.
            _viewModel.LoadPrevSegment();
            FillTraceData();
        }

        private void FillTraceData()
        {
            // Rebuilds the tree from scratch from RootItemList. When IsNullOrEmpty reports the
            // list empty, a single white-on-red placeholder entry is shown.
            TraceView.Items.Clear();
            if (_viewModel.RootItemList.IsNullOrEmpty<TreeViewItem>())
            {
                TreeViewItem item = new TreeViewItem();
                item.Header = "Loading saved data invalid or not available";
                item.Foreground = Brushes.White;
                item.Background = Brushes.Red;
                TraceView.Items.Add(item);
            }
            else
            {
                foreach (TreeViewItem item in _viewModel.RootItemList)
                {
                    TraceView.Items.Add(item);
                }
            }
            // Segment buttons and bindings are updated after the items are in place.
            _viewModel.UpdateSegmentButtons();
            this.ForceBindingUpdate();
        }

        private void ForceBindingUpdate()
        {
            // Pulls source values into these targets explicitly, so the buttons' IsEnabled and the
            // segment info text match the view model after each load or start/stop.
            PrevButton.GetBindingExpression(FrameworkElement.IsEnabledProperty).UpdateTarget();
            NextButton.GetBindingExpression(FrameworkElement.IsEnabledProperty).UpdateTarget();            
            RedrawButton.GetBindingExpression(FrameworkElement.IsEnabledProperty).UpdateTarget();
            SwitchSegButton.GetBindingExpression(FrameworkElement.IsEnabledProperty).UpdateTarget();
            SegmentsInfoStringTextBlock.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
        }
                
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {            
            _viewModel.LoadNextSegment();
            FillTraceData();
        }
        
        private void SwitchSegButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog lists the view model's segments; SelectedSegment stays -1 unless OK was
            // pressed.
            TraceSegmentWindow wnd = new TraceSegmentWindow(_viewModel.Segments);
            wnd.Owner = owner;
            wnd.ShowDialog();
            if (wnd.SelectedSegment >= 0)
            {
                SwitchSegment(wnd.SelectedSegment);
                // Clearing the current search makes the next Find collect its matches from the
                // newly shown segment.
                _currentSearch = null;
            }
        }
        
        private void SwitchSegment(Int32 segIndex)
        {
            // segIndex is a position in _viewModel.Segments, as returned by the dialog or by
            // IndexOf in DoSearch.
            _viewModel.LoadSegment(segIndex);
            FillTraceData();
        }

        #region SEARCH
        /// <summary>
        /// Displayed items that match the current search, in display order.
        /// </summary>
        List<TreeViewItem> _searchMatchedList;        
        /// <summary>
        /// Position in _searchMatchedList; it is -1 or Count before the first step.
        /// </summary>
        Int32 _searchMatchedListIndex;
        /// <summary>
        /// Search run last; null forces a new search on the next Find.
        /// </summary>
        ISearchParametersBundle _currentSearch;

        /// <summary>
        /// Shows the search control of the chosen kind and hides the others.
        /// </summary>
        private void SearchKindRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Any sender other than the ISDU and Event buttons selects the message (MSEQ) control.
            ISearchParametersControl chosen = sender == ISDUSearchRadioButton ? ISDUSearchControl
                : sender == EventSearchRadioButton ? (ISearchParametersControl)EventSearchControl : MSEQSearchControl;
            foreach (ISearchParametersControl control in new ISearchParametersControl[] { MSEQSearchControl, ISDUSearchControl, EventSearchControl })
            {
                if (control == chosen)
                    control.Show();
                else
                    control.Hide();
            }
            ActiveSearchControl = chosen;
        }

        private void FindPrevObjButton_Click(object sender, RoutedEventArgs e)
        {
            // Search buttons are disabled while DoSearch runs and enabled again afterwards.
            _viewModel.SearchButtonsEnabled = false;
            DoSearch(true);
            _viewModel.SearchButtonsEnabled = true;
        }

        private void FindNextObjButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SearchButtonsEnabled = false;
            DoSearch(false);
            _viewModel.SearchButtonsEnabled = true;           
        }

       
        
        #region SEARCH UTILS

        /// <summary>
        /// Collects the displayed items whose trace object matches the current search, and returns how
        /// many matched. The index starts at -1 for a forward search and at the match count for a
        /// backward one, so that the first Find next gives the first match and the first Find previous the last.
        /// </summary>
        private Int32 SearchMatchedInDisplayedSegment(Boolean isPrevious)
        {
            // Only the top-level items of TraceView are tested, through their DataContext.
            _searchMatchedList = TraceView.Items.OfType<TreeViewItem>().Where(item => IsSearchMatch(item.DataContext, _currentSearch)).ToList();
            _searchMatchedListIndex = isPrevious ? _searchMatchedList.Count : -1;
            return _searchMatchedList.Count;

        }

        /// <summary>
        /// The object is made into the bundle of its kind, which is tested against the search.
        /// </summary>
        private static Boolean IsSearchMatch(object traceObject, ISearchParametersBundle searchBundle)
        {
            // An object of any other type, including null, gives no bundle and never matches. What
            // counts as a match is decided by the bundle's Equals.
            ISearchParametersBundle bundle = traceObject is TraceMessage message ? new MSEQSearchParameters(message)
                : traceObject is TraceISDU isdu ? new ISDUSearchParameters(isdu)
                : traceObject is TraceEvent traceEvent ? (ISearchParametersBundle)new EventsSearchParameters(traceEvent) : null;
            return bundle != null && bundle.Equals(searchBundle);
        }

        private Boolean IsNewSearchNeeded(ISearchParametersBundle searchBundle)
        {
            // A null or unequal current search is replaced by MakeCopy of the new bundle, and the
            // caller then recollects matches. An equal bundle keeps stepping through the existing
            // matches.
            if (_currentSearch == null || !_currentSearch.Equals(searchBundle))
            {
                _currentSearch = searchBundle.MakeCopy();
                return true;
            }
            return false;
        }

        private TraceSegment SearchFurtherSegments(ISearchParametersBundle searchBundle)
        {
            // Reads later segments in index order and returns the first one with a match, or null.
            // For example, at index 2 of 5 segments, segments 3 and then 4 are read.
            for (int i = _viewModel.CurrentSegmentIndex + 1; i < _viewModel.Segments.Count; i++)
            {
                if (_viewModel.ReadSegment(i).Any(traceObject => IsSearchMatch(traceObject, searchBundle)))
                    return _viewModel.Segments[i];
            }
            return null;
        }

        private TraceSegment SearchPreviousSegments(ISearchParametersBundle searchBundle)
        {
            // Works like SearchFurtherSegments but goes back toward 0; at index 2, segments 1 and
            // then 0 are read.
            for (int i = _viewModel.CurrentSegmentIndex - 1; i >= 0; i--)
            {
                if (_viewModel.ReadSegment(i).Any(traceObject => IsSearchMatch(traceObject, searchBundle)))
                    return _viewModel.Segments[i];
            }
            return null;
        }

        private TreeViewItem TryGetFromDisplayedSegment(Boolean isPrev, Boolean roundedSearch)
        {
            // With no matches, or no search collected yet, it returns null without moving the
            // index.
            if (_searchMatchedList != null && _searchMatchedList.Count > 0)
            {
                if (isPrev)
                {
                    _searchMatchedListIndex--;
                }
                else
                {
                    _searchMatchedListIndex++;
                }
                // Past the end, a rounded search wraps to the first match; otherwise the index is
                // held at the last match and null tells the caller to try other segments. For
                // example, with 3 matches at index 2, Find next makes 3, which becomes 2 with null
                // returned, or 0 when rounded.
                if (_searchMatchedListIndex >= _searchMatchedList.Count)
                {
                    if (roundedSearch)
                    {
                        _searchMatchedListIndex = 0;
                    }
                    else
                    {
                        _searchMatchedListIndex = _searchMatchedList.Count - 1;
                        return null;
                    }
                }
                // Mirror case before the first match: wraps to the last match, or holds at 0 and
                // returns null.
                if (_searchMatchedListIndex < 0)
                {
                    if (roundedSearch)
                    {
                        _searchMatchedListIndex = _searchMatchedList.Count - 1;
                    }
                    else
                    {
                        _searchMatchedListIndex = 0;
                        return null;
                    }
                }
                return _searchMatchedList[_searchMatchedListIndex];
            }
            return null;
        }

        private void DoSearch(Boolean isPrevious)
        {
            // ActiveSearchControl must be set before a Find, since its bundle starts every search.
            ISearchParametersBundle nextSearch = this.ActiveSearchControl.GetSearchParametersBundle();
            if (IsNewSearchNeeded(nextSearch))
            {
                // SearchMatchedInDisplayedSegment prepares the new search on the displayed items.
                // Its count is never negative, so the branch below is skipped.
                if (SearchMatchedInDisplayedSegment(isPrevious) < 0)
                {

                    TraceSegment segment = isPrevious
                        ? SearchPreviousSegments(nextSearch)
                        : SearchFurtherSegments(nextSearch);

                    if (segment != null)
                    {
                        SwitchSegment(_viewModel.Segments.IndexOf(segment));
                        SearchMatchedInDisplayedSegment(isPrevious);
                    }
                }
            }

            // Steps within the displayed segment without wrapping, so reaching its end moves the
            // search on to another segment rather than back to the first match.
            TreeViewItem viewObj = TryGetFromDisplayedSegment(isPrevious, false);
            if (viewObj == null)
            {
                // Another segment with a match is loaded and its displayed items are collected
                // again. The index starts at -1 or Count, so the rounded step lands on the first
                // or last match.
                TraceSegment segment = isPrevious ? SearchPreviousSegments(nextSearch) : SearchFurtherSegments(nextSearch);
                if (segment != null)
                {
                    SwitchSegment(_viewModel.Segments.IndexOf(segment));
                    SearchMatchedInDisplayedSegment(isPrevious);
                    viewObj = TryGetFromDisplayedSegment(isPrevious, true);
                }
                else
                {
                    // Nothing was found in this direction, so no item is highlighted. The index
                    // stays held at the edge, so a repeated Find searches the other segments
                    // again.
                    System.Windows.MessageBox.Show("Not Found", "Info", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }
            }

            // This is null when the loaded segment's displayed items hold no match;
            // HighlightFoundItem ignores null.
            HighlightFoundItem(viewObj);
        }

        private void HighlightFoundItem(TreeViewItem item)
        {
            if (item != null)
            {
                // Expands the whole subtree of the match, scrolls it into view, focuses it and
                // selects it.
                item.ExpandSubtree();
                item.BringIntoView();
                item.Focus();
                item.IsSelected = true;
            }
        }
        #endregion SEARCH UTILS

        #endregion SEARCH


        #region UI Events Table
        private void ClearTriggerEventsButton_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the list view after clearing so the removed trigger events disappear.
            _viewModel.UiTriggerEventsHelper.Clear();
            EventsListView.Items.Refresh();            
        }
        #endregion


        private void MonitorSetting_Button_Click(object sender, RoutedEventArgs e)
        {
            MonitorSettingsWindow settingsWindow = new MonitorSettingsWindow(owner, SystemConfig.Settings);
            if (settingsWindow.ShowDialog() == true)
            {
                Action action = () =>
                {
                    // Only the trace folder and the pd2 flag are taken from the window.
                    MonitorSettings rtSettings = new MonitorSettings()
                    {
                        TracePathFolder = settingsWindow.GetTracePathFolder(),
                        SavePd2File = settingsWindow.GetSavePd2File()
                    };
                    SystemConfig.WriteMonitorSettingsConfiguration(rtSettings);
                    // Runs only after the write returns; if writing throws, the view model keeps
                    // its old folder.
                    _viewModel.UpdateWorkingFolder(rtSettings.TracePathFolder);
                };
                PropertyHelper.UIAction(owner, "Cannot save parameters", action);
            }
        }
    }
}
