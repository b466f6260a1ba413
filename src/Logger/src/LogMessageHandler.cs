/*
 * Signature of every logger notice event: the severity and the notice text.
 */
#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public delegate void LogMessageHandler(MsgLevel msgLevel, string message);
