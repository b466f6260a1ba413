/*
 * Static front for the program's logging. InitializeLogger builds the only supported backend, a
 * text logger, stores it in a private field, and routes every level method and SetLogLevels to it.
 * Until InitializeLogger has run, each of these calls returns without doing anything. Disk-space
 * notices raised by the backend come back through Logger_LogMessageReceived and are passed on
 * through the static LogMessageReceived event.
 */
using System;
using System.Collections.Generic;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public static class ActiveLogger
{
  private static ILogger _logger;

  public static IQ2UILogger UILogger { get; set; }

  public static event LogMessageHandler LogMessageReceived;

  public static void InitializeLogger(
    LoggerType loggerType,
    string folderPath,
    string applicationName)
  {
    // Only LoggerType.Text is accepted, and any other value throws before the current logger is
    // replaced.
    if (loggerType != LoggerType.Text)
      throw new NotImplementedException($"log format [{loggerType}] is not supported");
    // Calling this again builds a new text logger, which reopens the shared log file and clears
    // the base event, so only the newest instance relays notices.
    ActiveLogger._logger = new IQ2LoggerText(folderPath, applicationName);
    ActiveLogger._logger.LogMessageReceived += ActiveLogger.Logger_LogMessageReceived;
  }

  /// <summary>
  /// Relays disk-space notices from the text logger to subscribers.
  /// </summary>
  private static void Logger_LogMessageReceived(MsgLevel msgLevel, string message)
  {
    ActiveLogger.LogMessageReceived?.Invoke(msgLevel, message);
  }

  public static void Trace(ModuleName moduleName, string message, Exception exception = null)
  {
    // Null until InitializeLogger runs, and each forwarding method drops its call in that case.
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.Trace(moduleName, message, exception);
  }

  public static void Debug(ModuleName moduleName, string message, Exception exception = null)
  {
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.Debug(moduleName, message, exception);
  }

  public static void Info(ModuleName moduleName, string message, Exception exception = null)
  {
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.Info(moduleName, message, exception);
  }

  public static void Warning(ModuleName moduleName, string message, Exception exception = null)
  {
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.Warning(moduleName, message, exception);
  }

  public static void Error(ModuleName moduleName, string message, Exception exception = null)
  {
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.Error(moduleName, message, exception);
  }

  public static void Critical(ModuleName moduleName, string message, Exception exception = null)
  {
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.Critical(moduleName, message, exception);
  }

  public static void SetLogLevels(Dictionary<ModuleName, MsgLevel> moduleLevelMap)
  {
    if (ActiveLogger._logger == null)
      return;
    ActiveLogger._logger.SetLogLevels(moduleLevelMap);
  }
}
