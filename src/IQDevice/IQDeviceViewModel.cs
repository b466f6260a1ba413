/*
 * Connects a device configuration model and an ISDU list to an IQGadget. It forwards downloads and
 * events to the gadget and refreshes bound views whenever the gadget reports a change. OnSelected
 * attaches the handlers to the chosen gadget. Each handler logs where relevant and then calls
 * UpdateView, which raises change notifications for a fixed set of property names. The PDIn and
 * PDOut buffers are reset when the device begins communicating. Download and sendEvent need a
 * gadget to have been selected first.
 */
using System;
using System.ComponentModel;
using com.galnoria.iqtools.DataTypes;
using com.galnoria.iqtools.Init;
using com.galnoria.iqtools.Init.Logger;
using com.galnoria.iqtools.IoLinkMasters.Gadget;
using com.galnoria.iqtools.IoLinkMasters.IOLink;
using System.Xml.Serialization;

namespace IQDevice
{
    [Serializable]
    public class IQDeviceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only refreshes the bound view state; the parameter is not read.
        /// </summary>
        private void SendEventExecute(object param)
        {
            UpdateView();
        }
        public DeviceConfigurationViewModel DeviceConfigurationViewModel { get; set; } = new DeviceConfigurationViewModel();

        /// <summary>
        /// Excluded from XML serialization, so input process data is rebuilt at runtime and never
        /// restored from a saved file.
        /// </summary>
        [XmlIgnore]
        public IOLData PDIn = new IOLData();
        [XmlIgnore]
        public IOLData PDOut = new IOLData();

        public IOLEventType EventType { get; set; }
        public IOLEventMode EventMode { get; set; }
        public IOLData EventCode { get; set; } = new IOLData();

        private ISDUList isduList = new ISDUList();
        private IQGadget gadget;
        private string processDataInSet = "";

        public event Action OperateActivated;
        public event Action OperateDisactivated;

        /// <summary>
        /// Output process data is marked read-only as soon as the model is created.
        /// </summary>
        public IQDeviceViewModel()
        {
            PDOut.IsReadonly = true;
        }
        #region Public properties

        public ISDUList ISDUList
        {
            get
            {
                return isduList;
            }
            set
            {
                isduList = value;
                // The notification uses the dotted name, so only listeners matching that exact
                // string react; assigning a new list raises nothing under "ISDUList".
                OnPropertyChanged("ISDUList.ISDUIndices");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public methods
        /// <summary>
        /// Submits, then hands the direct parameter page and each ISDU entry to the gadget.
        /// </summary>
        public void Download()
        {
            // Submitting first commits pending edits, so the packed bytes below reflect what the
            // user entered rather than stale values.
            Submit();
            gadget.Download(DeviceConfigurationViewModel.Download());
            // Each subindex of each index is sent as a separate DownloadISDU call, in list order;
            // an index with no subindices sends nothing.
            foreach (var index in ISDUList.ISDUIndices)
            {
                foreach (var subIndex in index.ISDUSubIndices)
                {
                    gadget.DownloadISDU(subIndex.PackToBytes());
                }
            }
        }

        /// <summary>
        /// Links the model to the gadget, leaving any previous one; null only leaves it.
        /// </summary>
        public void OnSelected(IQGadget gadget)
        {
            UnSubscribeGenericDevice();
            this.gadget = gadget;
            SubscribeGenericDevice();
            UpdateView();
        }

        public void OnDisconnected()
        {
            UpdateView();
        }

        public void sendEvent(IOLEvent Event)
        {
            // Dereferences the gadget directly, so OnSelected must have supplied a non-null gadget
            // before this is called.
            gadget.SendEvent(Event);
        }

        public void Submit()
        {
            DeviceConfigurationViewModel.Submit();
            ISDUList.Submit();
            // Submitting can change the ISDU entries, so the list binding is told to refresh.
            OnPropertyChanged("ISDUList.ISDUIndices");
        }

        public void UpdateView()
        {
            // PDIn and PDOut notify their own listeners before the property names below are
            // raised.
            PDIn.OnChanged();
            PDOut.OnChanged();

            // Every name is raised on each refresh, whether or not its value changed, so bound
            // controls re-evaluate their enabled and visible state together.
            OnPropertyChanged("IsConnected");
            OnPropertyChanged("IsDeviceConfigEnable");
            OnPropertyChanged("isEventSendEnable");
            OnPropertyChanged("IOLStateLabel");
            OnPropertyChanged("IsPDInEnable");
            OnPropertyChanged("IsPDOutEnable");
            OnPropertyChanged("IsPDInControlEnabled");
            OnPropertyChanged("IsPDInValid");
            OnPropertyChanged("ProcessDataInLength");
            OnPropertyChanged("IsUploadEnable");
            OnPropertyChanged("isDownloadEnable");
            OnPropertyChanged("isLoadConfigEnable");
            OnPropertyChanged("IsAddISDUButtonEnabled");
            OnPropertyChanged("IsRemoveISDUButtonEnabled");
            OnPropertyChanged("IsEditISDUButtonEnabled");
            OnPropertyChanged("IsRemoveAllISDUButtonEnabled");
            OnPropertyChanged("EventType");
            OnPropertyChanged("EventMode");
            OnPropertyChanged("EventCode");
        }
        #endregion

        #region Private Methods
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void DisposeMode()
        {
        }

        private void setIOLinkIndicationMode()
        {
        }
        #endregion

        #region Subscribed Event Handlers
        private void ErrorResponseHandler(ushort ErrCode, string ErrMessage)
        {
            // Only the message is logged; the view is then refreshed so controls reflect the
            // failed request.
            ActiveLogger.UILogger.Error(ModuleName.Gadget, ErrMessage, null);
            UpdateView();
        }

        private void ComLostHandler()
        {
            ActiveLogger.UILogger.Error(ModuleName.Gadget, "iqInterface is lost", null);
            UpdateView();
        }

        private void IOLStateChangedHandler(IOLDeviceState oldState, IOLDeviceState newState)
        {
            // The buffers are reset only on the step from a non-communicating to a communicating
            // state, not while the device is already communicating; for example, with
            // PDInLengthBytes 4, PDIn becomes 00 00 00 00 and PDOut becomes empty.
            if (!oldState.IsCommunicatingState() && newState.IsCommunicatingState())
            {
                PDIn.HexArrData.Clear();
                for (int i = 0; i < DeviceConfigurationViewModel.PDInLengthBytes; i++)
                {
                    PDIn.HexArrData.Add((byte)0);
                }

                PDOut.HexArrData.Clear();
            }

            // Any state other than OPERATE raises OperateDisactivated, including moves between two
            // non-OPERATE states, so listeners may receive it repeatedly.
            if (newState == IOLDeviceState.OPERATE)
            {
                OperateActivated?.Invoke();
            }
            else
            {
                OperateDisactivated?.Invoke();
            }

            ActiveLogger.UILogger.Info(ModuleName.Gadget, $"{newState} state is achieved", null);
            UpdateView();
        }

        private void IOLEventSentHandler()
        {
            ActiveLogger.UILogger.Info(ModuleName.Gadget, $"Event is sent", null);
            UpdateView();
        }

        private void PDInValidChangedHandler()
        {
            UpdateView();
        }

        private void PDInChangedHandler()
        {
            ActiveLogger.UILogger.Info(ModuleName.Gadget, "PD In changed: " + PDIn.StringData, null);
            UpdateView();
        }

        private void PDOutValidChangedHandler()
        {
            UpdateView();
        }

        private void PDOutChangedHandler()
        {
            ActiveLogger.UILogger.Info(ModuleName.Gadget, "PD Out changed: " + PDOut.StringData, null);
            UpdateView();
        }


        #endregion

        #region Subscribe to and unsubscribe from observer's events

        private void OnDisposeModeHandler()
        {

            DisposeMode();
            UpdateView();

        }
        /// <summary>
        /// With no gadget selected, nothing is attached, which lets OnSelected(null) simply leave
        /// the previous gadget.
        /// </summary>
        private void SubscribeGenericDevice()
        {
            if (gadget == null)
                return;
            // This list must match UnSubscribeGenericDevice entry for entry; a handler added only
            // here would stay attached to a previous gadget and keep updating this model.
            gadget.ErrorResponse += ErrorResponseHandler;
            gadget.ComLost += ComLostHandler;
            gadget.IOLStateChanged += IOLStateChangedHandler;
            gadget.IOLEventSent += IOLEventSentHandler;
            gadget.PDInChanged += PDInChangedHandler;
            gadget.PDInValidChanged += PDInValidChangedHandler;
            gadget.PDOutChanged += PDOutChangedHandler;
            gadget.PDOutValidChanged += PDOutValidChangedHandler;
            gadget.DisposeMode += OnDisposeModeHandler;
        }
        private void UnSubscribeGenericDevice()
        {
            // Runs before the gadget field is replaced, so the handlers are removed from the
            // gadget they were originally attached to.
            if (gadget == null)
                return;
            gadget.ErrorResponse -= ErrorResponseHandler;
            gadget.ComLost -= ComLostHandler;
            gadget.IOLStateChanged -= IOLStateChangedHandler;
            gadget.IOLEventSent -= IOLEventSentHandler;
            gadget.PDInChanged -= PDInChangedHandler;
            gadget.PDInValidChanged -= PDInValidChangedHandler;
            gadget.PDOutChanged -= PDOutChangedHandler;
            gadget.PDOutValidChanged -= PDOutValidChangedHandler;
            gadget.DisposeMode -= OnDisposeModeHandler;
        }

        #endregion
    }
}
