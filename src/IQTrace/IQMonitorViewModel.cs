using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.galnoria.iqtools.Core;
using com.galnoria.iqtools.Init.Logger;
using com.galnoria.iqtools.IoLink.Model;
using com.galnoria.iqtools.IoLink.Parser;
using IQTrace;
using MonitorDevice = com.galnoria.iqtools.IoLinkMasters.IQMonitor.IQMonitor;
using UtilsClass = com.galnoria.iqtools.Utils.Utils;

namespace com.galnoria.iqtools.Main.IQMonitor
{
    public enum MonitorStates
    {
        Stopped,
        LiveUpdate,
    }

    /// <summary>
    /// Live capture from the monitor device and the saved trace, in segments of SegmentSize
    /// records, each in its own segment_NNNN.txt file of the capture's folder.
    /// </summary>
    public class IQMonitorViewModel : INotifyPropertyChanged
    {
        private const ModuleName _currentModule = ModuleName.MonitorViewModel;

        private readonly object _sync = new object();
        private volatile MonitorStates _monitorState = MonitorStates.Stopped;
        private MonitorDevice _monitor;
        private TraceParser _parser;
        private ParseOptions _parseOptions;
        private string _traceFolder;
        private List<List<byte>> _segmentRecords = new List<List<byte>>();
        private Queue<TraceObject> _pendingObjects = new Queue<TraceObject>();
        private StreamWriter _pdWriter;
        private bool _searchButtonsEnabled = true;

        public IQMonitorViewModel(Window owner)
        {
            UpdateWorkingFolder(SystemConfig.Settings.TracePathFolder);
        }

        public event Action<string> MonitorError;

        public event PropertyChangedEventHandler PropertyChanged;

        public MonitorStates MonitorState => _monitorState;

        /// <summary>
        /// Folder under which each capture gets its own trace_yyyyMMdd_HHmmss folder.
        /// </summary>
        public string WorkingDirectory { get; private set; }

        public List<TreeViewItem> RootItemList { get; private set; } = new List<TreeViewItem>();

        public List<TraceSegment> Segments { get; private set; } = new List<TraceSegment>();

        /// <summary>
        /// Index in Segments of the shown segment, -1 when none is shown.
        /// </summary>
        public int CurrentSegmentIndex { get; private set; } = -1;

        public ObservableCollection<TraceEvent> UiTriggerEventsHelper { get; } = new ObservableCollection<TraceEvent>();

        public bool IsRedrawEnabled => !IsLive && CurrentSegmentIndex >= 0;

        public bool IsPrevSegmentEnabled => !IsLive && CurrentSegmentIndex > 0;

        public bool IsNextSegmentEnabled => !IsLive && CurrentSegmentIndex >= 0 && CurrentSegmentIndex < Segments.Count - 1;

        public bool IsSwitchSegmentEnabled => !IsLive && Segments.Count > 0;

        public bool SearchButtonsEnabled
        {
            get => _searchButtonsEnabled;
            set
            {
                _searchButtonsEnabled = value;
                OnPropertyChanged("SearchButtonsEnabled");
            }
        }

        public string SegmentsInfoString
        {
            get
            {
                lock (_sync)
                {
                    if (IsLive)
                        return "Capturing: " + Segments.Count + " segment(s) saved";
                    if (CurrentSegmentIndex < 0)
                        return "No trace segment";
                    TraceSegment segment = Segments[CurrentSegmentIndex];
                    return string.Format("Segment {0} of {1}: {2} ... {3}", CurrentSegmentIndex + 1, Segments.Count,
                        UtilsClass.TimeToShowVal(segment.EnterTimestampMicroSec), UtilsClass.TimeToShowVal(segment.ExitTimestampMicroSec));
                }
            }
        }

        private bool IsLive => _monitorState == MonitorStates.LiveUpdate;

        /// <summary>
        /// An empty folder means the Traces folder under the user's application data folder.
        /// </summary>
        public void UpdateWorkingFolder(string tracePathFolder)
        {
            WorkingDirectory = string.IsNullOrEmpty(tracePathFolder) ? Path.Combine(MonitorOptions.userPath, "Traces") : tracePathFolder;
            Directory.CreateDirectory(WorkingDirectory);
        }

        /// <summary>
        /// Starts a capture when stopped, else stops it; isFailed tells that the monitor failed.
        /// </summary>
        public void StartStopExecute(bool isFailed)
        {
            if (IsLive)
            {
                Stop(isFailed, false);
                return;
            }
            _traceFolder = Path.Combine(WorkingDirectory, "trace_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            Directory.CreateDirectory(_traceFolder);
            _parseOptions = CreateParseOptions();
            _parser = new TraceParser(_parseOptions);
            Segments = new List<TraceSegment>();
            _segmentRecords = new List<List<byte>>();
            RootItemList = new List<TreeViewItem>();
            CurrentSegmentIndex = -1;
            ClearPendingQueue();
            if (SystemConfig.Settings.SavePd2File)
                _pdWriter = new StreamWriter(Path.Combine(_traceFolder, "pd.txt"));
            _monitor = new MonitorDevice();
            _monitor.RawMessageReceived += RawMessageReceived;
            _monitor.Error += message => MonitorError?.Invoke(message);
            _monitorState = MonitorStates.LiveUpdate;
            _monitor.Start();
            ActiveLogger.Info(_currentModule, "Monitor started, trace folder " + _traceFolder);
        }

        /// <summary>
        /// Writes the last part of the capture as a segment and, unless the monitor failed or the
        /// program closes, shows that segment. Does nothing when no capture runs.
        /// </summary>
        public void Stop(bool isFailed, bool isClosing)
        {
            if (!IsLive)
                return;
            _monitor.Stop();
            _monitorState = MonitorStates.Stopped;
            lock (_sync)
            {
                if (_segmentRecords.Count > 0)
                    SaveSegment();
                _pdWriter?.Dispose();
                _pdWriter = null;
            }
            ClearPendingQueue();
            ActiveLogger.Info(_currentModule, "Monitor stopped, " + Segments.Count + " segment(s) saved");
            if (!isFailed && !isClosing && Segments.Count > 0)
                LoadSegment(Segments.Count - 1);
        }

        /// <summary>
        /// Runs on the monitor's thread: keeps the record for its segment and queues what it parses to.
        /// </summary>
        private void RawMessageReceived(List<byte> record)
        {
            lock (_sync)
            {
                _segmentRecords.Add(record);
                foreach (TraceObject traceObject in _parser.Parse(record))
                {
                    _pendingObjects.Enqueue(traceObject);
                    TraceMessage message = traceObject as TraceMessage;
                    if (_pdWriter != null && message != null && message.PDOutput != null)
                        _pdWriter.WriteLine(UtilsClass.TimeToShowVal(message.Timestamp) + " out: " + message.PDOutput + " in: " + message.PDInput);
                }
                if ((ulong)_segmentRecords.Count >= _parseOptions.SegmentSize)
                    SaveSegment();
            }
        }

        private void SaveSegment()
        {
            string path = Path.Combine(_traceFolder, string.Format("segment_{0:D4}.txt", Segments.Count + 1));
            TracePersistance.SaveRawToHexTxt(_segmentRecords, path, null);
            Segments.Add(MakeSegment(path, _segmentRecords));
            _segmentRecords = new List<List<byte>>();
        }

        private static TraceSegment MakeSegment(string path, List<List<byte>> records)
        {
            return new TraceSegment
            {
                FilePath = path,
                EnterTimestampMicroSec = records.Count > 0 ? TraceParser.ReadTimestamp(records[0]) : 0,
                ExitTimestampMicroSec = records.Count > 0 ? TraceParser.ReadTimestamp(records[records.Count - 1]) : 0,
            };
        }

        /// <summary>
        /// Takes what was parsed since the last call and gives tree items for at most the newest
        /// maxItems of it, oldest first.
        /// </summary>
        public List<TreeViewItem> ProcessPendingMessages(int maxItems)
        {
            List<TraceObject> pending;
            lock (_sync)
            {
                pending = _pendingObjects.ToList();
                _pendingObjects.Clear();
            }
            return MakeItems(pending.Skip(Math.Max(0, pending.Count - maxItems)));
        }

        public void ClearPendingQueue()
        {
            lock (_sync)
            {
                _pendingObjects.Clear();
            }
        }

        /// <summary>
        /// Items show the object's text and keep the object as DataContext; events also go to
        /// UiTriggerEventsHelper.
        /// </summary>
        private List<TreeViewItem> MakeItems(IEnumerable<TraceObject> traceObjects)
        {
            List<TreeViewItem> items = new List<TreeViewItem>();
            foreach (TraceObject traceObject in traceObjects)
            {
                if (traceObject is TraceEvent traceEvent)
                    UiTriggerEventsHelper.Add(traceEvent);
                items.Add(new TreeViewItem { Header = traceObject.ToString(), DataContext = traceObject });
            }
            return items;
        }

        /// <summary>
        /// Lists the segment files of a saved capture and shows the first one.
        /// </summary>
        public void LoadTrace(string folder)
        {
            Segments = new List<TraceSegment>();
            try
            {
                foreach (string path in Directory.GetFiles(folder, "segment_*.txt").OrderBy(p => p))
                    Segments.Add(MakeSegment(path, TracePersistance.LoadRawFromHexTxt(path)));
            }
            catch (Exception ex)
            {
                ActiveLogger.Error(_currentModule, "Cannot load trace from " + folder, ex);
                Segments = new List<TraceSegment>();
            }
            LoadSegment(Segments.Count > 0 ? 0 : -1);
        }

        public void LoadSegment(int index)
        {
            CurrentSegmentIndex = index;
            ReloadSegment();
        }

        public void LoadPrevSegment()
        {
            if (CurrentSegmentIndex > 0)
                LoadSegment(CurrentSegmentIndex - 1);
        }

        public void LoadNextSegment()
        {
            if (CurrentSegmentIndex < Segments.Count - 1)
                LoadSegment(CurrentSegmentIndex + 1);
        }

        /// <summary>
        /// Builds the items of the shown segment again; an unreadable segment gives none.
        /// </summary>
        public void ReloadSegment()
        {
            RootItemList = CurrentSegmentIndex < 0 ? new List<TreeViewItem>() : MakeItems(ReadSegment(CurrentSegmentIndex));
        }

        /// <summary>
        /// The trace objects of a segment file, parsed with the current options; empty when the
        /// file cannot be read.
        /// </summary>
        public List<TraceObject> ReadSegment(int index)
        {
            try
            {
                TraceParser parser = new TraceParser(CreateParseOptions());
                return TracePersistance.LoadRawFromHexTxt(Segments[index].FilePath).SelectMany(parser.Parse).ToList();
            }
            catch (Exception ex)
            {
                ActiveLogger.Error(_currentModule, "Cannot read trace segment " + Segments[index].FilePath, ex);
                return new List<TraceObject>();
            }
        }

        public void UpdateSegmentButtons()
        {
            OnPropertyChanged("IsRedrawEnabled");
            OnPropertyChanged("IsPrevSegmentEnabled");
            OnPropertyChanged("IsNextSegmentEnabled");
            OnPropertyChanged("IsSwitchSegmentEnabled");
            OnPropertyChanged("SegmentsInfoString");
        }

        /// <summary>
        /// Options from the saved monitor options, or the defaults when there are none.
        /// </summary>
        private static ParseOptions CreateParseOptions()
        {
            MonitorOptions options;
            try
            {
                options = MonitorOptions.LoadFromXmlFile();
            }
            catch (Exception)
            {
                options = new MonitorOptions();
            }
            return options.GetParseOptions(RawMessageDirectionTypes.MasterThenDevice, SystemConfig.MonitorParserConfiguration);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
