/*
 * Defines three search-criteria bundles for trace events, ISDU services and M-sequence messages,
 * each edited by a GUI through string and enum properties. Empty text, -1, a zero qualifier,
 * UNKNOWN, BOTH and null byte lists all mean "any value". Equals treats its argument as the
 * pattern, so the receiver matches when it agrees with every criterion the argument sets.
 * Constructors that take a trace model fill a bundle from that record through the public setters,
 * while copy constructors and MakeCopy assign the fields directly. Every setter raises change
 * notifications for all properties of its bundle through UpdateView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using com.galnoria.iqtools.IoLink.Model;
using Utils = com.galnoria.iqtools.Utils;

namespace IQTrace.Search {
  //#############################################################################
  /// <summary>
  /// Represents object for search an events in the trace
  /// </summary>
  public class EventsSearchParameters : ISearchParametersBundle, IEquatable<ISearchParametersBundle>, INotifyPropertyChanged {
    /// <summary>
    /// -1 marks an unset code, which EventCode shows as empty text and Equals treats as "any".
    /// </summary>
    private int _eventCode = -1;
    /// <summary>
    /// There is no separate unset marker, so a qualifier of 0 is both the default value and the
    /// wildcard in Equals.
    /// </summary>
    private byte _eventQualifier = 0;
    private EventInstance _eventInstance = EventInstance.UNKNOWN;
    private EventSource _eventSource = EventSource.UNKNOWN;
    private EventType _eventType = EventType.UNKNOWN;
    private EventMode _eventMode = EventMode.UNKNOWN;

    /// <summary>
    /// Event code
    /// </summary>
    public String EventCode {
      get {
        if (_eventCode == -1) {
          return "";
        }
        // Formats as four lowercase hex digits, so 26 becomes "0x001a".
        return String.Format("0x{0:x4}", _eventCode);
      }
      set {
        // Non-empty text must contain an 'x', and the hex digits after it are parsed; for example,
        // "0x001A" gives 26.
        if (value == "")
          _eventCode = -1;
        else
          _eventCode = Int32.Parse(value.Split('x')[1], System.Globalization.NumberStyles.HexNumber);
        UpdateView();
      }
    }

    /// <summary>
    /// Event Qualifier
    /// </summary>
    public String EventQualifier {
      get {
        // The qualifier is always formatted, so both an empty entry and 0 read back as "0x00".
        return String.Format("0x{0:x2}", _eventQualifier);
      }
      set {
        // Text after the 'x' is parsed with Byte.Parse, so anything above FF throws an
        // OverflowException and the old value is kept.
        if (value == "")
          _eventQualifier = 0;
        else
          _eventQualifier = Byte.Parse(value.Split('x')[1], System.Globalization.NumberStyles.HexNumber);
        UpdateView();
      }
    }

    /// <summary>
    /// Event instance
    /// </summary>
    public EventInstance EventInstance {
      get { return _eventInstance; }
      set {
        _eventInstance = value;
        UpdateView();
      }
    }

    /// <summary>
    /// Event source
    /// </summary>
    public EventSource EventSource {
      get { return _eventSource; }
      set {
        _eventSource = value;
        UpdateView();
      }
    }

    /// <summary>
    /// Event type
    /// </summary>
    public EventType EventType {
      get { return _eventType; }
      set {
        _eventType = value;
        UpdateView();
      }
    }

    /// <summary>
    /// Event mode
    /// </summary>
    public EventMode EventMode {
      get { return _eventMode; }
      set {
        _eventMode = value;
        UpdateView();
      }
    }

    public EventsSearchParameters() {
    }

    /// <summary>
    /// Goes through the setters, so the model's code and qualifier text must follow the "0x..."
    /// form for the parse to succeed.
    /// </summary>
    public EventsSearchParameters(TraceEvent model) {
      EventSource = model.Source;
      EventCode = model.Code;
      EventInstance = model.Instance;
      EventMode = model.Mode;
      EventQualifier = model.Qualifier;
      EventType = model.Type;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="copy">The original object to copy</param>
    public EventsSearchParameters(EventsSearchParameters copy) {
      // Copies the fields directly and raises no notifications.
      _eventCode = copy._eventCode;
      _eventInstance = copy._eventInstance;
      _eventMode = copy._eventMode;
      _eventQualifier = copy._eventQualifier;
      _eventSource = copy._eventSource;
      _eventType = copy._eventType;
    }

    /// <summary>
    /// Determines whether two objects equal.
    /// </summary>
    /// <param name="other">Object for comparison with the current one.</param>
    /// <returns>
    /// true if the specified object is equal (value of each members) to the current object; otherwise, false.
    /// </returns>
    public bool Equals(ISearchParametersBundle other) {
      // Not symmetric: each field of other that is left at its wildcard is skipped. If other sets
      // only code 0x0010, any receiver with that code matches whatever its source or type is,
      // while the reverse call may fail.
      if (other is EventsSearchParameters) {
        EventsSearchParameters otherObj = other as EventsSearchParameters;
        if ((otherObj._eventCode != -1) && (_eventCode != otherObj._eventCode))
          return false;
        if ((otherObj._eventInstance != EventInstance.UNKNOWN) &&
            (_eventInstance != otherObj._eventInstance))
          return false;
        if ((otherObj._eventMode != EventMode.UNKNOWN) && (_eventMode != otherObj._eventMode))
          return false;
        if ((otherObj._eventQualifier != 0) && (_eventQualifier != otherObj._eventQualifier))
          return false;
        if ((otherObj._eventSource != EventSource.UNKNOWN) && (_eventSource != otherObj._eventSource))
          return false;
        if ((otherObj._eventType != EventType.UNKNOWN) && (_eventType != otherObj._eventType))
          return false;
        return true;//It is everything is OK.
      } else {
        return false;//Objects is not of the same type
      }
    }

    /// <summary>
    /// Update the view of the filter element in the GUI
    /// </summary>
    private void UpdateView() {
      // Raises all six names on any change, so each bound control reads back its value in
      // normalized form, for example "0x1a" shown as "0x001a".
      OnPropertyChanged("EventCode");
      OnPropertyChanged("EventQualifier");
      OnPropertyChanged("EventInstance");
      OnPropertyChanged("EventSource");
      OnPropertyChanged("EventType");
      OnPropertyChanged("EventMode");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(String name) {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null) {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }
    public ISearchParametersBundle MakeCopy() {
      // Returns an independent bundle built by the copy constructor.
      return new EventsSearchParameters(this);
    }
  }//End of class EventsSearchParameters
  //#############################################################################
  /// <summary>
  /// Represent object for search an ISDU in the trace
  /// </summary>
  public class ISDUSearchParameters : ISearchParametersBundle, IEquatable<ISearchParametersBundle>, INotifyPropertyChanged {
    /// <summary>
    /// BOTH, the two -1 values and a null data list act as wildcards in Equals; _withError has no
    /// wildcard.
    /// </summary>
    private ISDUReqType _searchReqType = ISDUReqType.BOTH;
    private int _searchIndex = -1;
    private int _searchSubIndex = -1;
    private bool _withError = false;
    private int _errorCode = -1;
    private List<byte> _searchData = null;

    /// <summary>
    /// Data of the ISDU
    /// </summary>
    public String SearchData {
      get {
        if (_searchData == null)
          return "";
        else
          return Utils.Utils.getByteStringFromByteArray(_searchData).ToUpper();
      }
      set {
        // Empty text clears the data back to the wildcard; any other text is parsed by the shared
        // helper.
        if (value == "")
          _searchData = null;
        else
          _searchData = Utils.Utils.parseByteStringToByteArray(value);
        UpdateView();
      }
    }

    /// <summary>
    /// Type of the request
    /// </summary>
    public ISDUReqType SearchReqType {
      get { return _searchReqType; }
      set { _searchReqType = value; UpdateView(); }
    }

    /// <summary>
    /// Index of the ISDU service
    /// </summary>
    public String SearchIndex {
      get {
        if (_searchIndex == -1)
          return "";
        else
          return String.Format("0x{0:x4}", _searchIndex);
      }
      set {
        if (value == "")
          _searchIndex = -1;
        else
          _searchIndex = Int32.Parse(value.Split('x')[1], System.Globalization.NumberStyles.HexNumber);
        UpdateView();
      }
    }

    /// <summary>
    /// Subindex of the ISDU service
    /// </summary>
    public String SearchSubIndex {
      get {
        if (_searchSubIndex == -1)
          return "";
        else
          return String.Format("0x{0:x2}", _searchSubIndex);
      }
      set {
        if (value == "")
          _searchSubIndex = -1;
        else
          _searchSubIndex = Int32.Parse(value.Split('x')[1], System.Globalization.NumberStyles.HexNumber);
        UpdateView();
      }
    }

    /// <summary>
    /// Flag of error
    /// </summary>
    public bool WithError {
      get { return _withError; }
      set {
        _withError = value;
        UpdateView();
      }
    }

    /// <summary>
    /// ErrorCode of the ISDU service
    /// </summary>
    public String ErrorCode {
      get {
        if (_errorCode == -1)
          return "";
        else
          return _errorCode.ToString();
      }
      set {
        // The error code is decimal, not hex. TryParse writes straight into the field, and on
        // failure the code is reset to -1, so "abc" reads back as empty and "12" as 12.
        if ((value == "") || (!Int32.TryParse(value, out _errorCode)))
          _errorCode = -1;
        UpdateView();
      }
    }

    public ISDUSearchParameters() {
    }

    /// <summary>
    /// Each setter parses the model's text, so its index, subindex and data must be in the same
    /// form the user would type.
    /// </summary>
    public ISDUSearchParameters(TraceISDU model) {
      ErrorCode = model.ErrorCode;
      WithError = model.IsError;
      SearchIndex = model.Index;
      SearchSubIndex = model.SubIndex;
      SearchReqType = model.ReqType;
      SearchData = model.Data;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="copy">The original object to copy</param>
    public ISDUSearchParameters(ISDUSearchParameters copy) {
      _errorCode = copy._errorCode;
      // The copy gets its own list instance, so later reassignment or parsing on either bundle
      // does not touch the other.
      if (copy._searchData != null)
        _searchData = new List<byte>(copy._searchData);
      _searchIndex = copy._searchIndex;
      _searchSubIndex = copy._searchSubIndex;
      _searchReqType = copy._searchReqType;
      _withError = copy._withError;
    }

    /// <summary>
    /// Determines whether two objects equal.
    /// </summary>
    /// <param name="other">Object for comparison with the current one.</param>
    /// <returns>
    /// true if the specified object is equal (value of each members) to the current object; otherwise, false.
    /// </returns>
    public bool Equals(ISearchParametersBundle other) {
      if (other is ISDUSearchParameters) {
        ISDUSearchParameters otherObj = other as ISDUSearchParameters;
        // When the pattern has data, the receiver's bytes must match it exactly in length and
        // order; a shorter or longer sequence fails.
        if ((otherObj._searchData != null) && ((_searchData == null) ||
            (! otherObj._searchData.SequenceEqual(_searchData))))
          return false;
        if ((otherObj._searchIndex != -1) && (_searchIndex != otherObj._searchIndex))
          return false;
        if ((otherObj._searchSubIndex != -1) && (_searchSubIndex != otherObj._searchSubIndex))
          return false;
        if ((otherObj._searchReqType != ISDUReqType.BOTH) && (_searchReqType != otherObj._searchReqType))
          return false;
        if ((otherObj._errorCode != -1) && (_errorCode != otherObj._errorCode))
          return false;
        // WithError has no wildcard, so a pattern with false matches only bundles without an
        // error.
        if (otherObj._withError != _withError)
          return false;
        return true; //It is everything is OK.
      } else {
        return false; //Objects is not of the same type
      }
    }

    /// <summary>
    /// Update the view of the filter element in the GUI
    /// </summary>
    private void UpdateView() {
      OnPropertyChanged("SearchData");
      OnPropertyChanged("SearchReqType");
      OnPropertyChanged("SearchIndex");
      OnPropertyChanged("SearchSubIndex");
      OnPropertyChanged("WithError");
      OnPropertyChanged("ErrorCode");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(String name) {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null) {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }
    public ISearchParametersBundle MakeCopy() {
      return new ISDUSearchParameters(this);
    }
  }//End of class ISDUSearchParameters
  //#############################################################################
  public class MSEQSearchParameters : ISearchParametersBundle, IEquatable<ISearchParametersBundle>, INotifyPropertyChanged {
    /// <summary>
    /// BOTH, UNKNOWN, IL_MT_UNKNOWN and null lists are wildcards in Equals, while both flags are
    /// always compared.
    /// </summary>
    private MessageDirection _messageDirection = MessageDirection.BOTH;
    private MessageChannel _messageChannel = MessageChannel.BOTH;
    private List<byte> _processData = null;
    private bool _eventFlag = false;
    private bool _pdValidityFlag = false;
    private MSeqType _mseqType = MSeqType.UNKNOWN;
    private MesType _serviceType = MesType.IL_MT_UNKNOWN;
    private List<byte> _onRequestData = null;

    public MessageDirection MessageDirection {
      get { return _messageDirection; }
      set {
        _messageDirection = value;
        UpdateView();
      }
    }

    public MessageChannel MessageChannel {
      get { return _messageChannel; }
      set {
        _messageChannel = value;
        UpdateView();
      }
    }
    public String ProcessData {
      get {
        if (_processData == null)
          return "";
        else
          return Utils.Utils.getByteStringFromByteArray(_processData).ToUpper();
      }
      set {
        if (value == "")
          _processData = null;
        else
          _processData = Utils.Utils.parseByteStringToByteArray(value);
        UpdateView();
      }
    }

    public bool EventFlag {
      get { return _eventFlag; }
      set {
        _eventFlag = value;
        UpdateView();
      }
    }

    public bool PDValidityFlag {
      get { return _pdValidityFlag; }
      set {
        _pdValidityFlag = value;
        UpdateView();
      }
    }

    public MSeqType MseqType {
      get { return _mseqType; }
      set {
        _mseqType = value;
        UpdateView();
      }
    }

    public MesType ServiceType {
      get { return _serviceType; }
      set {
        _serviceType = value;
        UpdateView();
      }
    }

    public String OnRequestData {
      get {
        if (_onRequestData == null)
          return "";
        else
          return Utils.Utils.getByteStringFromByteArray(_onRequestData).ToUpper();
      }
      set {
        if (value == "")
          _onRequestData = null;
        else
          _onRequestData = Utils.Utils.parseByteStringToByteArray(value);
        UpdateView();
      }
    }

    public MSEQSearchParameters() {
    }

    /// <summary>
    /// Fills the bundle through the setters from one trace message, copying each strings before it
    /// is parsed.
    /// </summary>
    public MSEQSearchParameters(TraceMessage model) {
      EventFlag = model.eventFlag;
      MessageChannel = model.ch;
      MessageDirection = model.dir;
      MseqType = model.mseqType;
      // PDValidityFlag takes the model's pdInvalid value unchanged.
      PDValidityFlag = model.pdInvalid;
      // An OUTPUT message takes PDInput and an INPUT message takes PDOutput; any other direction,
      // or a null source, leaves process data null, which acts as a wildcard.
      if ((model.dir == MessageDirection.OUTPUT) && (model.PDInput != null))
        ProcessData = String.Copy(model.PDInput);
      else if ((model.dir == MessageDirection.INPUT) && (model.PDOutput != null))
        ProcessData = String.Copy(model.PDOutput);
      ServiceType = model.type;
      if (model.OnRequestData != null)
        OnRequestData = String.Copy(model.OnRequestData);
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="copy">The original object to copy</param>
    public MSEQSearchParameters(MSEQSearchParameters copy) {
      // Copies the fields directly without notifications, and both byte lists get their own
      // instances.
      _eventFlag = copy._eventFlag;
      _messageChannel = copy._messageChannel;
      _messageDirection = copy._messageDirection;
      _mseqType = copy._mseqType;
      if (copy._onRequestData != null)
        _onRequestData = new List<byte>(copy._onRequestData);
      _pdValidityFlag = copy._pdValidityFlag;
      if (copy._processData != null)
        _processData = new List<byte>(copy._processData);
      _serviceType = copy._serviceType;
    }
    /// <summary>
    /// Determines whether two objects equal.
    /// </summary>
    /// <param name="other">Object for comparison with the current one.</param>
    /// <returns>
    /// true if the specified object is equal (value of each members) to the current object; otherwise, false.
    /// </returns>
    public bool Equals(ISearchParametersBundle other) {
      if (other is MSEQSearchParameters) {
        MSEQSearchParameters otherObj = other as MSEQSearchParameters;
        // The event flag and the validity flag have no wildcard, so a pattern with both false
        // matches only messages where both are false.
        if (otherObj._eventFlag != _eventFlag)
          return false;
        if ((otherObj._messageChannel != MessageChannel.BOTH) &&
            (_messageChannel != otherObj._messageChannel))
          return false;
        if ((otherObj._messageDirection != MessageDirection.BOTH) &&
            (_messageDirection != otherObj._messageDirection))
          return false;
        if ((otherObj._mseqType != MSeqType.UNKNOWN) &&
            (_mseqType != otherObj._mseqType))
          return false;
        // When the pattern has on-request data or process data, the receiver needs an exactly
        // equal byte sequence, and a receiver with null fails.
        if ((otherObj._onRequestData != null) &&
            ((_onRequestData == null) || (! otherObj._onRequestData.SequenceEqual(_onRequestData))))
          return false;
        if (otherObj._pdValidityFlag != _pdValidityFlag)
          return false;
        if ((otherObj._serviceType != MesType.IL_MT_UNKNOWN) &&
            (_serviceType != otherObj._serviceType))
          return false;
        if ((otherObj._processData != null) &&
            ((_processData == null) || (! otherObj._processData.SequenceEqual(_processData))))
          return false;
        return true; // It is everything is OK.
      } else {
        return false; // Objects is not of the same type
      }
    }

    /// <summary>
    /// Update the view of the filter element in the GUI
    /// </summary>
    private void UpdateView() {
      // Raises all eight names whenever any single setter runs.
      OnPropertyChanged("MessageDirection");
      OnPropertyChanged("MessageChannel");
      OnPropertyChanged("ProcessData");
      OnPropertyChanged("EventFlag");
      OnPropertyChanged("PDValidityFlag");
      OnPropertyChanged("MseqType");
      OnPropertyChanged("ServiceType");
      OnPropertyChanged("OnRequestData");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(String name) {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null) {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }
    public ISearchParametersBundle MakeCopy() {
      // Returns an independent bundle built by the copy constructor.
      return new MSEQSearchParameters(this);
    }
  }
}
