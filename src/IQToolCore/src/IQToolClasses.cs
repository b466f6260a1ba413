/*
 * Describes macros as named, ordered lists of named actions, each carrying named, typed byte
 * arguments, and saves or loads whole macros as XML. Argument bytes travel through XML as a string
 * attribute that IOLData converts in byte-array form. A macro plays by passing actions one at a
 * time to an IQActionPerformer. Each ActionPerformed event that names the current action moves on
 * to the next one. After the last action the macro calls ClearActionPerformed on the performer and
 * raises Performed.
 */
using com.galnoria.iqtools.DataTypes;
using com.galnoria.iqtools.Init;
using com.galnoria.iqtools.Init.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace IQToolCore.IQToolClasses
{
    [Serializable]
    public class IQActionArg
    {
        [XmlAttribute("Name")]
        public string Name = "";
        [XmlAttribute("Type")]
        public IOLDataType Type;
        [XmlIgnore]
        public List<byte> Value = new List<byte>();
        /// <summary>
        /// XML form of Value, always converted as BYTE_ARRAY whatever Type says; setting it
        /// replaces Value with a newly parsed list.
        /// </summary>
        [XmlAttribute("Value")]
        public string ValueStr
        {
            get => IOLData.ByteListToString(Value, IOLDataType.BYTE_ARRAY);
            set => Value = IOLData.StringToByteList(value, IOLDataType.BYTE_ARRAY);
        }
        public IQActionArg() { }
        public IQActionArg(string _name, IOLDataType _type,IList<byte> data):this()
        {
            Name = _name;
            Type = _type;
            // Copies the bytes, so later changes to the caller's list do not reach this argument.
            Value = new List<byte>(data);
        }
        public IQActionArg(string _name, IOLDataType _type, IOLData data) : this(_name, _type, data.HexArrData) { }
        /// <summary>
        /// Takes the argument type from the data itself.
        /// </summary>
        public IQActionArg(string _name,IOLData data) : this(_name, data.Type, data) { }
    }
    [Serializable]
    public class IQAction
    {
        [XmlAttribute("Name")]
        public string Name = "";
        [XmlElement("Arg",typeof(IQActionArg))]
        public List<IQActionArg> Args = new List<IQActionArg>();
        public IQAction() { }
        public IQAction(string _name,params IQActionArg[] _args)
        {
            Name = _name;
            Args = new List<IQActionArg>(_args);
        }
        public IQActionArg this[string argName]
        {
            get
            {
                // When several arguments share a name, the first in list order wins; null means no
                // match.
                var finded = Args.FindAll(arg => arg.Name == argName);
                if (finded.Count > 0)
                    return finded[0];
                return null;
            }
        }
    }
    [Serializable]
    public class IQMacro
    {
        [XmlAttribute("Name")]
        public string Name = "";
        [XmlElement("Action", typeof(IQAction))]
        public List<IQAction> Actions = new List<IQAction>();
        public IQMacro() { }
        public IQMacro(string name):this()
        {
            Name = name;
        }
        /// <summary>
        /// Appends to the left operand and returns that same instance, so `macro += action` changes
        /// the macro in place.
        /// </summary>
        public static IQMacro operator +(IQMacro macro,IQAction action)
        {
            macro.Actions.Add(action);
            return macro;
        }

        /// <summary>
        /// Save macro to file
        /// </summary>
        /// <returns> if error return false </returns>
        public bool saveToXML(string path)
        {
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(IQMacro));
                // If Serialize throws, the writer is still closed, but the file may be left partly
                // written; the method then returns false.
                using TextWriter txtWriter = new StreamWriter(path);
                mySerializer.Serialize(txtWriter, this);
                txtWriter.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads macro from xml
        /// </summary>
        /// <returns> if error return null</returns>
        public static IQMacro loadFromXML(string path)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(IQMacro));
                using TextReader reader = new StreamReader(path);
                IQMacro m = (IQMacro)ser.Deserialize(reader);
                reader.Close();
                return m;
            }
            catch
            {
                return null;
            }
        }

        public IQAction this[string actionName]
        {
            get
            {
                var finded = Actions.FindAll(action => action.Name == actionName);
                if (finded.Count > 0)
                    return finded[0];
                return null;
            }
        }
        /// <summary>
        /// Raised once, after the enumerator runs past the last action.
        /// </summary>
        public event Action Performed;
        public void ClearPerformed()
        {
            // Drops every subscriber, so a reused macro does not notify earlier listeners.
            Performed = null;
        }

        /// <summary>
        /// Performs first action and other actions through ActionPerformer
        /// </summary>
        public void perform(IQActionPerformer performer)
        {
            // The lambda captures this local, so each MoveNext inside it advances the same
            // position across events. Before the first MoveNext and after the end, Current is
            // null. Actions must not change during playback, or MoveNext throws.
            var action_enumerator = Actions.GetEnumerator();
            ActionPerformedHandler performHandler = null;
            performHandler = (actionName) =>
            {
                // A null name is the starting call. Any other name advances only if it matches the
                // current action; other events are ignored. For actions A and B: null performs A,
                // "A" performs B, and "B" moves past the end, so the macro stops.
                if ((actionName == null) || 
                    (action_enumerator.Current != null && action_enumerator.Current.Name == actionName))
                {
                    // With an empty Actions list, this first MoveNext fails and the macro stops at
                    // once.
                    action_enumerator.MoveNext();
                    if (action_enumerator.Current != null)
                        performer.PerformAction(action_enumerator.Current);
                    else
                    {
                        ActiveLogger.UILogger.Info(ModuleName.Macros, $"Stop macro {Name}");
                        performer.ClearActionPerformed();
                        if (Performed != null)
                            Performed();
                    }
                }
            };
            // Subscribing before the first call lets a performer that raises ActionPerformed
            // inside PerformAction still advance the macro.
            performer.ActionPerformed += performHandler;
            ActiveLogger.UILogger.Info(ModuleName.Macros, $"Start macro {Name}");
            performHandler(null);
        }
    }
    /// <summary>
    /// string param is action name
    /// </summary>
    public delegate void ActionPerformedHandler(string actionName);
    public interface IQActionPerformer
    {
        void StartWriteMacro(string name);
        void AddDelayMS(ushort delay_ms);
        IQMacro  StopWriteMacro();
        /// <summary>
        /// IQMacro.perform needs ActionPerformed raised with this action's Name once the action
        /// finishes; otherwise playback stalls.
        /// </summary>
        void PerformAction(IQAction action);
        event ActionPerformedHandler ActionPerformed;
        void ClearActionPerformed();
    }
}
