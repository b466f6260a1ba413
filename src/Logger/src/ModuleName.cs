/*
 * Tags naming the part of the program a message comes from. InitializeLogger gives each value a
 * Warning threshold, and the file shows the name upper-cased.
 */
#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public enum ModuleName
{
  Logger,
  Common,
  Gadget,
  Monitor,
  Master,
  GenericDevice,
  IoLinkCommunication,
  Serial,
  Ethernet,
  CancelableLoopThread,
  MessageParser,
  Configuration,
  DeviceViewModel,
  DeviceConfigurationViewModel,
  MasterViewModel,
  MonitorViewModel,
  PortConfigViewModel,
  Macros,
  DeviceControl,
  MasterControl,
  MainWindow,
  ParameterCommunicator,
  CommandCommunicator,
  MessageCommunicator,
  Test,
  Initializator,
  StatusBarViewModel,
  DataStorage,
  CodeGenerator,
  App,
  TOOL,
  Environment,
}
