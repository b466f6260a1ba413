/*
 * One row of the UI log list, holding module, time, level and text, with brushes derived from the
 * level for display.
 */
using System;
using System.Windows.Media;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public class IQLoggerItem
{
  public ModuleName Module { get; set; }

  public DateTime MessageTime { get; set; }

  public MsgLevel MessageLevel { get; set; }

  public string MessageString { get; set; }

  /// <summary>
  /// Text brush: black for Trace, Debug and Info, dark orange for Warning, and white for Error and
  /// Critical to contrast with their red background.
  /// </summary>
  public Brush MessageLevelColor
  {
    get
    {
      switch (this.MessageLevel)
      {
        case MsgLevel.Info:
        case MsgLevel.Debug:
        case MsgLevel.Trace:
          return Brushes.Black;
        case MsgLevel.Warning:
          return Brushes.DarkOrange;
        default:
          return Brushes.White;
      }
    }
  }

  public Brush MessageColorBackground
  {
    get
    {
      switch (this.MessageLevel)
      {
        case MsgLevel.Info:
        case MsgLevel.Debug:
        case MsgLevel.Trace:
        case MsgLevel.Warning:
          return Brushes.White;
        default:
          return Brushes.Red;
      }
    }
  }

  public IQLoggerItem()
  {
  }

  public IQLoggerItem(
    ModuleName moduleName,
    DateTime messageTime,
    MsgLevel messageLevel,
    string messageString)
  {
    this.Module = moduleName;
    this.MessageTime = messageTime;
    this.MessageLevel = messageLevel;
    this.MessageString = messageString;
  }

  /// <summary>
  /// Fields are separated by spaces in the order module, time, level, text. IQ2UILogger.ToString
  /// lists one item per line under its header.
  /// </summary>
  public override string ToString()
  {
    return this.Module.ToString() + " " + this.MessageTime.ToString() + " " + this.MessageLevel + " " + this.MessageString;
  }
}
