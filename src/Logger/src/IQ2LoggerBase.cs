/*
 * Writes timestamped log lines to one file held in static state that every derived logger shares.
 * InitializeLogger opens the file, resets each module's threshold to Warning and starts a
 * five-second disk-space poll. _Write drops messages below the module threshold, or below Warning
 * while disk space is low, then writes the line and echoes it to the console under a lock. The
 * poll raises LogBaseMessageReceived only when the level changes between available and low.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public abstract class IQ2LoggerBase
{
  /// <summary>
  /// Serializes writes so lines from different threads do not interleave. The lock is re-entrant,
  /// so _Write can call _WriteException while holding it.
  /// </summary>
  private static object m_locker = new object();
  private static string _folderPath = string.Empty;
  private static string _filePath = string.Empty;
  /// <summary>
  /// Has an entry for every ModuleName only after InitializeLogger, and before that the lookup in
  /// _Write throws KeyNotFoundException.
  /// </summary>
  private static ConcurrentDictionary<ModuleName, MsgLevel> _moduleLevelMap = new ConcurrentDictionary<ModuleName, MsgLevel>();
  private static FileUtils.DiskSpaceLevels _lastdiskSpaceLevel = FileUtils.DiskSpaceLevels.Available;
  /// <summary>
  /// Fires 5000 ms after each Start. AutoReset is false and the handler restarts the timer itself,
  /// so checks never overlap.
  /// </summary>
  private static System.Timers.Timer _diskSpaceUpdateTimer = new System.Timers.Timer(5000.0);
  private static StreamWriter _streamWriter = null;

  public static event LogMessageHandler LogBaseMessageReceived;

  public static void InitializeLogger(string folderPath, string applicationName)
  {
    lock (IQ2LoggerBase.m_locker)
    {
      if (IQ2LoggerBase._streamWriter != null)
        IQ2LoggerBase._streamWriter.Close();
      IQ2LoggerBase._folderPath = folderPath;
      folderPath = Path.Combine(folderPath, "Log");
      if (!Directory.Exists(folderPath))
        Directory.CreateDirectory(folderPath);
      // The name is applicationName followed by zero-padded day, month, four-digit year, hour and
      // minute, as in MyApp_dd_MM_yyyy_HH_mm.log. Because the writer appends, a second start
      // within the same minute continues the same file.
      IQ2LoggerBase._filePath = Path.Combine(folderPath, string.Format("{0}_{1:D2}_{2:D2}_{3:D4}_{4:D2}_{5:D2}.log", applicationName, DateTime.Now.Date.Day, DateTime.Now.Date.Month, DateTime.Now.Date.Year, DateTime.Now.Hour, DateTime.Now.Minute));
      IQ2LoggerBase._streamWriter = new StreamWriter(IQ2LoggerBase._filePath, true);
      foreach (ModuleName module in Enum.GetValues(typeof (ModuleName)))
        IQ2LoggerBase._moduleLevelMap[module] = MsgLevel.Warning;
      // Written at Warning, the lowest level that the reset map lets through.
      IQ2LoggerBase._Write(ModuleName.Common, MsgLevel.Warning, string.Format("{0} was initialized", applicationName));
      IQ2LoggerBase._diskSpaceUpdateTimer.Elapsed += IQ2LoggerBase.DiskSpaceUpdateTimer_Elapsed;
      IQ2LoggerBase._diskSpaceUpdateTimer.AutoReset = false;
      IQ2LoggerBase._diskSpaceUpdateTimer.Start();
      // Only the instance being created subscribes afterwards, so earlier loggers are released.
      IQ2LoggerBase.LogBaseMessageReceived = null;
    }
  }

  private static void DiskSpaceUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
  {
    // Checks free space on the log file's drive: at or below 10% is Warning, and at or below 5% is
    // Critical.
    FileUtils.DiskSpaceLevels diskSpaceLevelFromPath = FileUtils.GetDiskSpaceLevelFromPath(IQ2LoggerBase._filePath, 10, 5);
    if (diskSpaceLevelFromPath == FileUtils.DiskSpaceLevels.Warning || diskSpaceLevelFromPath == FileUtils.DiskSpaceLevels.Critical)
    {
      // A notice fires only on a change between Available and low. A move from Warning to Critical
      // sends nothing and leaves the stored level at Warning.
      if (IQ2LoggerBase._lastdiskSpaceLevel == FileUtils.DiskSpaceLevels.Available)
      {
        IQ2LoggerBase._lastdiskSpaceLevel = diskSpaceLevelFromPath;
        IQ2LoggerBase.LogBaseMessageReceived?.Invoke(MsgLevel.Critical, "Disk free space is low. Only error messages will be stored in log");
      }
    }
    else if (IQ2LoggerBase._lastdiskSpaceLevel != FileUtils.DiskSpaceLevels.Available)
    {
      IQ2LoggerBase._lastdiskSpaceLevel = FileUtils.DiskSpaceLevels.Available;
      IQ2LoggerBase.LogBaseMessageReceived?.Invoke(MsgLevel.Info, "Disk free space is is available. Log will will be completely activated");
    }
    IQ2LoggerBase._diskSpaceUpdateTimer.Start();
  }

  protected static void _Write(
    ModuleName moduleName,
    MsgLevel level,
    string message,
    Exception exception = null)
  {
    // Parsed as (disk low AND level below Warning) OR level below the module threshold. With the
    // default Warning threshold, Info is dropped and Error is written. While disk space is low,
    // Trace, Debug and Info are dropped even if a module threshold allows them.
    if ((IQ2LoggerBase._lastdiskSpaceLevel == FileUtils.DiskSpaceLevels.Warning || IQ2LoggerBase._lastdiskSpaceLevel == FileUtils.DiskSpaceLevels.Critical) && level < MsgLevel.Warning || level < IQ2LoggerBase._moduleLevelMap[moduleName])
      return;
    lock (IQ2LoggerBase.m_locker)
    {
      // Line layout: time with milliseconds, thread id right-aligned in five columns, level and
      // module upper-cased and padded to at least eight characters, then the message.
      IQ2LoggerBase._streamWriter.Write(DateTime.Now.ToString(" yyyy-MM-dd HH:mm:ss,fff"));
      IQ2LoggerBase._streamWriter.Write(" [Thread: {0,5}] ", Thread.CurrentThread.ManagedThreadId.ToString());
      IQ2LoggerBase._streamWriter.Write(" [{0, -8}] ", level.ToString().ToUpper());
      IQ2LoggerBase._streamWriter.Write(" [{0, -8}] ", moduleName.ToString().ToUpper());
      IQ2LoggerBase._streamWriter.WriteLine(message);
      if (exception != null)
        IQ2LoggerBase._WriteException(exception);
      IQ2LoggerBase._streamWriter.Flush();
      switch (level)
      {
        case MsgLevel.Warning:
          Console.ForegroundColor = ConsoleColor.DarkYellow;
          break;
        case MsgLevel.Error:
        case MsgLevel.Critical:
          Console.ForegroundColor = ConsoleColor.Red;
          break;
        default:
          Console.ForegroundColor = ConsoleColor.White;
          break;
      }
      if (exception != null)
        Console.WriteLine(exception.Message);
      Console.WriteLine(message);
    }
  }

  private static void _WriteException(Exception exception)
  {
    lock (IQ2LoggerBase.m_locker)
    {
      IQ2LoggerBase._streamWriter.Write(exception.GetType().ToString() + " : " + exception.Message);
      // Inner exceptions are written first, recursively, on the same line after " ----> ", so each
      // outer stack trace follows the inner chain and its end marker.
      if (exception.InnerException != null)
      {
        IQ2LoggerBase._streamWriter.Write(" ----> ");
        IQ2LoggerBase._WriteException(exception.InnerException);
        IQ2LoggerBase._streamWriter.WriteLine("   --- End of inner exception stack trace.");
      }
      if (exception.InnerException == null)
        IQ2LoggerBase._streamWriter.WriteLine();
      if (exception.StackTrace == null)
        return;
      IQ2LoggerBase._streamWriter.WriteLine(exception.StackTrace);
    }
  }

  /// <summary>
  /// This is an instance method but it updates the static map, so it affects every logger. Modules
  /// missing from the argument keep their level, and the next InitializeLogger resets them all to
  /// Warning.
  /// </summary>
  public void SetLogLevels(Dictionary<ModuleName, MsgLevel> moduleLevelMap)
  {
    foreach (KeyValuePair<ModuleName, MsgLevel> keyValuePair in moduleLevelMap)
      IQ2LoggerBase._moduleLevelMap[keyValuePair.Key] = keyValuePair.Value;
  }
}
