/*
 * Reports drive size and free space by drive letter, and classes a path's free space as Available,
 * Warning or Critical against two percentage thresholds. The text logger polls
 * GetDiskSpaceLevelFromPath for its log file. A path maps to a drive only through its first
 * character.
 */
using System;
using System.IO;

#nullable disable
namespace com.galnoria.iqtools.Init;

public static class FileUtils
{
  public static long GetDriveSize(char driveLetter)
  {
    long driveSize = -1;
    // Only ready drives whose name starts with exactly this letter count, compared
    // case-sensitively. The -1 start value means no drive matched, which throws
    // ArgumentOutOfRangeException.
    foreach (DriveInfo drive in DriveInfo.GetDrives())
    {
      if (drive.IsReady && drive.Name[0] == driveLetter)
        driveSize = drive.TotalSize;
    }
    return driveSize != -1L ? driveSize : throw new ArgumentOutOfRangeException($"Drive [{driveLetter}] has not found");
  }

  public static long GetDriveFreeSpace(char driveLetter)
  {
    long driveFreeSpace = -1;
    foreach (DriveInfo drive in DriveInfo.GetDrives())
    {
      if (drive.IsReady && drive.Name[0] == driveLetter)
        driveFreeSpace = drive.TotalFreeSpace;
    }
    return driveFreeSpace != -1L ? driveFreeSpace : throw new ArgumentOutOfRangeException($"Drive [{driveLetter}] has not found");
  }

  public static char GetDriveLetterFromPath(string path)
  {
    if (string.IsNullOrEmpty(path))
      throw new ArgumentNullException("Path is empty");
    // UNC paths such as \\server\share start with a backslash and are rejected.
    return !char.IsLetter(path[0]) ? throw new ArgumentOutOfRangeException("Path [" + path + "] is invalid or UNC(not supported)") : path[0];
  }

  public static long GetDriveFreeSpaceFromPath(string path)
  {
    return FileUtils.GetDriveFreeSpace(FileUtils.GetDriveLetterFromPath(path));
  }

  public static FileUtils.DiskSpaceLevels GetDiskSpaceLevel(
    char driveLetter,
    int warningPercentage,
    int criticalPercentage)
  {
    if (warningPercentage < 0 && warningPercentage > 100)
      throw new ArgumentOutOfRangeException($"Warning Percantage is invalid [{warningPercentage}], can be 0..100");
    if (criticalPercentage < 0 && criticalPercentage > 100)
      throw new ArgumentOutOfRangeException($"Warning Percantage is invalid [{criticalPercentage}], can be 0..100");
    if (criticalPercentage > warningPercentage)
      throw new ArgumentOutOfRangeException($"Warning Percantage[{warningPercentage}] is lower, then critical [{criticalPercentage}] ");
    // Example with thresholds 10 and 5: 40 GB free of 500 GB is 8%, above 5 but not above 10, so
    // Warning. 20 GB free is 4%, so Critical, and exactly 5% is also Critical.
    double freeSpacePercentage = FileUtils.GetDriveFreeSpace(driveLetter) * 100.0 / FileUtils.GetDriveSize(driveLetter);
    if (freeSpacePercentage > warningPercentage)
      return FileUtils.DiskSpaceLevels.Available;
    return freeSpacePercentage <= warningPercentage && freeSpacePercentage > criticalPercentage ? FileUtils.DiskSpaceLevels.Warning : FileUtils.DiskSpaceLevels.Critical;
  }

  public static FileUtils.DiskSpaceLevels GetDiskSpaceLevelFromPath(
    string path,
    int warningPercentage,
    int criticalPercentage)
  {
    return FileUtils.GetDiskSpaceLevel(FileUtils.GetDriveLetterFromPath(path), warningPercentage, criticalPercentage);
  }

  public enum DiskSpaceLevels
  {
    Available,
    Warning,
    Critical,
  }
}
