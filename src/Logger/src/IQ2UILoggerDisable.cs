/*
 * UI logger variant whose Info does nothing and whose other methods only forward to ActiveLogger,
 * adding no list items. These methods hide the base ones rather than override them, so they run
 * only when called through an IQ2UILoggerDisable reference, while calls through IQ2UILogger or
 * ILogger reach the base methods.
 */
using System;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public class IQ2UILoggerDisable : IQ2UILogger
{
  public new void Trace(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Trace(moduleName, message, exception);
  }

  public new void Debug(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Debug(moduleName, message, exception);
  }

  public new void Info(ModuleName moduleName, string message, Exception exception = null)
  {
  }

  public new void Warning(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Warning(moduleName, message, exception);
  }

  public new void Error(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Error(moduleName, message, exception);
  }

  public new void Critical(ModuleName moduleName, string message, Exception exception = null)
  {
    ActiveLogger.Critical(moduleName, message, exception);
  }
}
