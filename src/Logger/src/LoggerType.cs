/*
 * Backend choices for ActiveLogger.InitializeLogger, which accepts only Text.
 */
#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public enum LoggerType
{
  Text,
}
