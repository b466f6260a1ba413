/*
 * Logger for a WPF view. Every call is forwarded to ActiveLogger for the file, and Info and higher
 * calls also add an IQLoggerItem to LogItems, newest first and capped at MaxLogSize. List changes
 * are queued on the Application dispatcher so they run on the UI thread, and the LogItems
 * PropertyChanged notice is throttled to 200 ms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public class IQ2UILogger : ILogger, INotifyPropertyChanged
{
  private const int UpdatePeriodMs = 200;
  private DateTime _uiUpdateTime = DateTime.MinValue;
  private int _maxLogSize = 100;
  private ObservableCollection<IQLoggerItem> _logItems = new ObservableCollection<IQLoggerItem>();

  public int MaxLogSize
  {
    get => this._maxLogSize;
    set => this._maxLogSize = value;
  }

  public ObservableCollection<IQLoggerItem> LogItems
  {
    get => this._logItems;
    set
    {
      this._logItems = value;
      this.OnPropertyChanged("LogItems");
    }
  }

  public void Clear()
  {
    // Needs Application.Current. The clear runs later on the dispatcher, so items queued before it
    // are removed and items queued after it stay.
    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
    {
      this._logItems.Clear();
      this.OnPropertyChanged("LogItems");
    }));
  }

  public event LogMessageHandler LogMessageReceived;

  public void Trace(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Trace(moduleName, message, exception);
  }

  public void Debug(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Debug(moduleName, message, exception);
  }

  public void Info(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Info(moduleName, message, exception);
    // The UI item is added whatever the file filter decides, so a message dropped from the file
    // can still appear here.
    this.addNewItem(moduleName, MsgLevel.Info, message);
  }

  public void Warning(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Warning(moduleName, message, exception);
    this.addNewItem(moduleName, MsgLevel.Warning, message);
  }

  public void Error(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Error(moduleName, message, exception);
    // Only Error and Critical show the exception message in the UI text, appended after a space.
    if (exception != null)
      message = message + " " + exception.Message;
    this.addNewItem(moduleName, MsgLevel.Error, message);
  }

  public void Critical(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Critical(moduleName, message, exception);
    if (exception != null)
      message = message + " " + exception.Message;
    this.addNewItem(moduleName, MsgLevel.Critical, message);
  }

  public void SetLogLevels(Dictionary<ModuleName, MsgLevel> moduleLevelMap)
  {
  }

  private void addNewItem(ModuleName moduleName, MsgLevel level, string message)
  {
    this.addNewItemUiContext(new IQLoggerItem(moduleName, DateTime.Now, level, message));
  }

  private void addNewItemUiContext(IQLoggerItem newLogItem)
  {
    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
    {
      this._logItems.Insert(0, newLogItem);
      // Index 0 holds the newest item, so the last one is the oldest and is the one removed. With
      // MaxLogSize 100, the 101st insert drops one item.
      if (this._logItems.Count > this.MaxLogSize)
        this._logItems.RemoveAt(this.LogItems.Count - 1);
      // Adds within 200 ms of the last notice skip it. For example, adds at 0, 50 and 150 ms raise
      // it once, and the first add after 200 ms raises it again.
      if ((DateTime.Now - this._uiUpdateTime).TotalMilliseconds < UpdatePeriodMs)
        return;
      this.OnPropertyChanged("LogItems");
      this._uiUpdateTime = DateTime.Now;
    }));
  }

  public event PropertyChangedEventHandler PropertyChanged;

  protected void OnPropertyChanged(string name)
  {
    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
  }

  public override string ToString()
  {
    if (this.LogItems.Any())
    {
      return this._logItems.Aggregate("Module: Time: Level: Message:", (current, iqLoggerItem) => current + Environment.NewLine + iqLoggerItem.ToString());
    }
    return string.Empty;
  }
}
