/*
 * Contract shared by the text logger and the UI logger. It has one method per MsgLevel, each
 * taking a module tag, text and an optional exception, plus per-module level settings and an event
 * for notices the logger raises itself.
 */
using System;
using System.Collections.Generic;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

internal interface ILogger
{
  event LogMessageHandler LogMessageReceived;

  void Trace(ModuleName moduleName, string message, Exception exception = null);

  void Debug(ModuleName moduleName, string message, Exception exception = null);

  void Info(ModuleName moduleName, string message, Exception exception = null);

  void Warning(ModuleName moduleName, string message, Exception exception = null);

  void Error(ModuleName moduleName, string message, Exception exception = null);

  void Critical(ModuleName moduleName, string message, Exception exception = null);

  void SetLogLevels(Dictionary<ModuleName, MsgLevel> moduleLevelMap);
}
