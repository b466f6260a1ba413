/*
 * Text logger instance: each level method passes its fixed MsgLevel to the shared static _Write in
 * IQ2LoggerBase. Disk-space notices from the static base event are re-raised on this instance's
 * own LogMessageReceived, which ActiveLogger subscribes to.
 */
using System;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public class IQ2LoggerText : IQ2LoggerBase, ILogger
{
  /// <summary>
  /// The base must be initialized before subscribing. Initializing drops the subscriptions of
  /// earlier instances, so the static event holds only the newest one.
  /// </summary>
  public IQ2LoggerText(string folderPath, string applicationName)
  {
    IQ2LoggerBase.InitializeLogger(folderPath, applicationName);
    IQ2LoggerBase.LogBaseMessageReceived += this.IQ2LoggerText_LogBaseMessageReceived;
  }

  private void IQ2LoggerText_LogBaseMessageReceived(MsgLevel msgLevel, string message)
  {
    // If there is no subscriber, the notice is dropped.
    this.LogMessageReceived?.Invoke(msgLevel, message);
  }

  public event LogMessageHandler LogMessageReceived;

  /// <summary>
  /// Filtering by module threshold and by disk-space level happens inside _Write, not here.
  /// </summary>
  public void Trace(ModuleName moduleName, string message, Exception exception = null)
  {
    IQ2LoggerBase._Write(moduleName, MsgLevel.Trace, message, exception);
  }

  public void Debug(ModuleName moduleName, string message, Exception exception = null)
  {
    IQ2LoggerBase._Write(moduleName, MsgLevel.Debug, message, exception);
  }

  public void Info(ModuleName moduleName, string message, Exception exception = null)
  {
    IQ2LoggerBase._Write(moduleName, MsgLevel.Info, message, exception);
  }

  public void Warning(ModuleName moduleName, string message, Exception exception = null)
  {
    IQ2LoggerBase._Write(moduleName, MsgLevel.Warning, message, exception);
  }

  public void Error(ModuleName moduleName, string message, Exception exception = null)
  {
    IQ2LoggerBase._Write(moduleName, MsgLevel.Error, message, exception);
  }

  public void Critical(ModuleName moduleName, string message, Exception exception = null)
  {
    IQ2LoggerBase._Write(moduleName, MsgLevel.Critical, message, exception);
  }
}
