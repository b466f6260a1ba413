/*
 * One configuration entry pairing a required module attribute, which is the collection key, with a
 * required level attribute.
 */
using System.Configuration;

#nullable disable
namespace com.galnoria.iqtools.Init.Logger;

public class LoggerModuleElement : ConfigurationElement
{
  [ConfigurationProperty("module", DefaultValue = ModuleName.Common, IsRequired = true, IsKey = true)]
  public ModuleName ModuleName
  {
    get => (ModuleName) this["module"];
    set => this["module"] = value;
  }

  [ConfigurationProperty("level", DefaultValue = MsgLevel.Info, IsRequired = true)]
  public MsgLevel Level
  {
    get => (MsgLevel) this["level"];
    set => this["level"] = value;
  }
}
