/*
 * Severities in ascending order, which filters compare numerically, with Trace lowest.
 */
#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public enum MsgLevel
{
  Trace,
  Debug,
  Info,
  Warning,
  Error,
  Critical,
}
