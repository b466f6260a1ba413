using System.Configuration;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

/// <summary>
/// Configuration collection of per-module levels, keyed by ModuleName.
/// </summary>
public class LoggerElementCollection : ConfigurationElementCollection
{
  public const string LoggerElementCollectionString = "LoggerConfiguration";

  protected override ConfigurationElement CreateNewElement()
  {
    return (ConfigurationElement) new LoggerModuleElement();
  }

  protected override object GetElementKey(ConfigurationElement element)
  {
    return (object) (element as LoggerModuleElement).ModuleName;
  }

  public LoggerModuleElement this[ModuleName module]
  {
    get => (LoggerModuleElement) base.BaseGet((object) module);
    // Replaces any existing entry. BaseAdd keys the new entry by the element's own ModuleName, not
    // by the indexer argument.
    set
    {
      if (this.BaseGet((object) module) != null)
        this.BaseRemove((object) module);
      this.BaseAdd((ConfigurationElement) value, false);
    }
  }

  public void Add(LoggerModuleElement element) => this.BaseAdd((ConfigurationElement) element);

  public void Clear() => this.BaseClear();
}
