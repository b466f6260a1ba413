/*
 * Configuration collection of per-module logger entries, keyed by ModuleName, so each module has
 * at most one entry.
 */
using System.Configuration;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public class LoggerElementCollection : ConfigurationElementCollection
{
  public const string LoggerElementCollectionString = "LoggerConfiguration";

  protected override ConfigurationElement CreateNewElement()
  {
    return new LoggerModuleElement();
  }

  protected override object GetElementKey(ConfigurationElement element)
  {
    return (element as LoggerModuleElement).ModuleName;
  }

  public LoggerModuleElement this[ModuleName module]
  {
    get => (LoggerModuleElement) base.BaseGet(module);
    set
    {
      // Setting an entry first removes any existing one for that module, so the new element
      // replaces it instead of clashing on the key.
      if (this.BaseGet(module) != null)
        this.BaseRemove(module);
      this.BaseAdd(value, false);
    }
  }

  public void Add(LoggerModuleElement element) => this.BaseAdd(element);

  public void Clear() => this.BaseClear();
}
