/*
 * Presents one IQ device view model as an editing panel: the model becomes the DataContext, its
 * process-data and event-code arrays go to data controls, and its ISDU list is mirrored in a tree
 * built by hand. Buttons open dialogs for device configuration, ISDU add and edit, and saving or
 * loading, and each ISDU dialog rebuilds the tree when it closes. The model's operate
 * notifications are raised again as bubbling routed events. SetGadget and SetOwner supply the
 * device and the owner window for dialogs. A gadget set later reaches the current model through
 * OnSelected, and a model loaded later receives the stored gadget in SetModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using Microsoft.Win32;
using IQToolControl.Controls;
using System.Windows.Media.Animation;
using com.galnoria.iqtools.UserControls;
using IQTool.Command;
using com.galnoria.iqtools.IoLinkMasters.Gadget;
using com.galnoria.iqtools.IoLinkMasters.IOLink;

namespace IQDevice
{
    /// <summary>
    /// Interaction logic for IQDeviceControl.xaml
    /// </summary>
	public partial class IQDeviceControl : UserControl
    {
        /// <summary>
        /// Bubbling lets any ancestor element handle the model's operate state changes without
        /// holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent OperateActivatedEvent = EventManager.RegisterRoutedEvent("OperateActivated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IQDeviceControl));
        public static readonly RoutedEvent OperateDisactivatedEvent = EventManager.RegisterRoutedEvent("OperateDisactivated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IQDeviceControl));

		/// <summary>
		/// The wrapper maps += and -= onto AddHandler and RemoveHandler, so both XAML attributes
		/// and code can subscribe to the routed event.
		/// </summary>
		public event RoutedEventHandler OperateActivated
		{
			add { AddHandler(OperateActivatedEvent, value); }
			remove { RemoveHandler(OperateActivatedEvent, value); }
		}
		public event RoutedEventHandler OperateDisactivated
		{
			add { AddHandler(OperateDisactivatedEvent, value); }
			remove { RemoveHandler(OperateDisactivatedEvent, value); }
		}

        /// <summary>
        /// The initializer runs before the constructor, so the SetModel call there receives the
        /// instance already in this field, and gadget is still null at that point.
        /// </summary>
        private IQDeviceViewModel _viewModel = new IQDeviceViewModel();
        private IQGadget gadget;

        private Cursor def_cursor;
        private System.Windows.Window owner;

        public IQDeviceControl()
        {
			InitializeComponent();
            // Each combo box lists every defined value of its enum.
            EventTypeComboBox.ItemsSource = Enum.GetValues(typeof(IOLEventType));
            EventModeComboBox.ItemsSource = Enum.GetValues(typeof(IOLEventMode));
            SetModel(_viewModel);
        }

        /// <summary>
        /// Links the panel, and each model it shows, to the interface device.
        /// </summary>
        public void SetGadget(IQGadget _gadget)
        {
            // The gadget is kept so that a model loaded later through SetModel can be connected to
            // the same device.
            gadget = _gadget;
            _viewModel.OnSelected(gadget);
        }

        public void SetOwner(System.Windows.Window _owner)
        {
            owner = _owner;
        }

        private void SetModel(IQDeviceViewModel _IQDevice)
        {
            // The outgoing model is detached from the device before the switch, so the gadget is
            // passed to the model being shown.
            _viewModel.OnSelected(null);
            _viewModel = _IQDevice;
            _viewModel.OnSelected(gadget);
            // These lambdas turn the model's plain delegates into routed events raised from this
            // control.
            _viewModel.OperateActivated += () => RaiseEvent(new RoutedEventArgs(OperateActivatedEvent));
            _viewModel.OperateDisactivated += () => RaiseEvent(new RoutedEventArgs(OperateDisactivatedEvent));
            this.DataContext = _viewModel;
            // The tree and the three data controls are not bound, so each one is pointed at the
            // new model by hand.
            UpdateISDUTreeView();
            PDInDataControl.Data = _viewModel.PDIn;
            PDOutDataControl.Data = _viewModel.PDOut;
            EventCodeControl.Data = _viewModel.EventCode;
            // Called last, once the DataContext and every control refer to the new model.
            _viewModel.UpdateView();
        }

        private void UpdateISDUTreeView()
        {
            // Rebuilding from scratch discards the previous selection; callers that rely on it
            // must read it first.
            ISDUTreeView.Items.Clear();
            // Each index becomes a top-level node with its subindices as children. DataContext
            // holds the model object, so the button handlers can tell by its type which kind of
            // node is selected.
            foreach (var _ISDU in  _viewModel.ISDUList.ISDUIndices)
            {
                TreeViewItem ti= new TreeViewItem { Header = _ISDU.ToString() };
                ti.DataContext = _ISDU;
                foreach (var _subidx in _ISDU.ISDUSubIndices)
                {
                    TreeViewItem tisub = new TreeViewItem { Header = _subidx.ToString() };
                    tisub.DataContext = _subidx;
                    ti.Items.Add(tisub);
                }
                ISDUTreeView.Items.Add(ti);
                // Expansion state lives on the model index, so it survives the full rebuild that
                // every add, edit or remove performs.
                ti.IsExpanded = _ISDU.IsExpanded;
                ti.Expanded += (s, e1) => { _ISDU.IsExpanded = true; };
                ti.Collapsed += (s, e1) => { _ISDU.IsExpanded = false; };
            }
        }

        private void DeviceConfigButton_Click(object sender, RoutedEventArgs e)
        {
            DeviceConfigWindow cw = new DeviceConfigWindow(_viewModel);
            cw.Owner = owner;
            cw.ShowDialog();
        }

        private void AddNewISDUButton_Click(object sender, RoutedEventArgs e)
        {
            ISDUSubIndex ISDUsubIndex = new ISDUSubIndex();
            // With nothing selected, the new subindex keeps its default values.
            if (ISDUTreeView.SelectedItem != null)
            {
                object DC = ((TreeViewItem)ISDUTreeView.SelectedValue).DataContext;
                if (DC is ISDUIndex)
                {
                    // With an index node selected, only the index number carries over into the new
                    // entry.
                    ISDUsubIndex.Index = ((ISDUIndex)DC).Index;
                }
                if (DC is ISDUSubIndex)
                {
                    // With a subindex selected, the new entry starts as a copy of it, so the
                    // dialog opens with its index and values prefilled.
                    ISDUsubIndex = (ISDUSubIndex)((ISDUSubIndex)DC).Clone();     
                }       
            }
            ISDUWindow isw = new ISDUWindow(_viewModel.ISDUList, ISDUsubIndex, ISDUAction.AddNew);
            // The tree is rebuilt from the model when the dialog closes, because the list holds no
            // change notification the tree could follow.
            isw.Closed += (s, e1) => { UpdateISDUTreeView();  };
            isw.Owner = owner;
            // Show rather than ShowDialog keeps the panel usable while the dialog is open, but the
            // tree only catches up once the dialog closes.
            isw.Show();
        }

        private void EditISDUButton_Click(object sender, RoutedEventArgs e)
        {
            if (ISDUTreeView.SelectedItem == null)
            {
                return;
            }
            Object DC = ((TreeViewItem)ISDUTreeView.SelectedValue).DataContext;
            // Only subindex nodes can be edited, so an index node that is selected is ignored.
            if (DC is ISDUSubIndex)
            {
                ISDUSubIndex ss = (ISDUSubIndex)DC;
                // The selected entry itself is passed here, unlike the clone used when adding.
                ISDUWindow isw = new ISDUWindow(_viewModel.ISDUList, ss, ISDUAction.Edit);
                isw.Closed += (s, e1) => { UpdateISDUTreeView(); };
                isw.Owner = owner;
                isw.Show();
            }
        }

        private void RemoveISDUButton_Click(object sender, RoutedEventArgs e)
        {
            if (ISDUTreeView.SelectedItem == null)
            {
                return;
            }
            // Both values start at zero. For example, selecting subindex 3 of index 16 passes (16,
            // 3), and selecting index 16 passes (16, 0).
            UInt16 idx = 0;
            byte  subidx = 0;
            Object DC = ((TreeViewItem)ISDUTreeView.SelectedValue).DataContext;
            if (DC is ISDUIndex)
            {
                idx = ((ISDUIndex)DC).Index;
            }
            if (DC is ISDUSubIndex)
            {
                ISDUSubIndex ss = (ISDUSubIndex)DC;
                idx = ss.Index;
                subidx = ss.SubIndex;
            }
            try
            {
                // An index of 0 means nothing usable was selected; reserved index 0 is never in
                // the list because AddISDU rejects it.
                if (idx != 0)
                {
                    // Subindex 0 removes the whole index; the final argument validates the
                    // remaining list and restores the removed entries if validation fails.
                    _viewModel.ISDUList.RemoveISDU(idx, subidx, true);
                }
            }
            catch (Exception ex)
            {
                // After the message the handler still clears the selection and rebuilds, so the
                // tree shows whatever state the list ended in.
                MessageBox.Show(owner, "Can not perform ISDU action: " + ex.Message, "Erorr", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            ((TreeViewItem)ISDUTreeView.SelectedItem).IsSelected=false;
            // The tree is rebuilt whether the removal succeeded or not.
            UpdateISDUTreeView();
        }

        private void RemoveAllISDUButton_Click(object sender, RoutedEventArgs e)
        {
             // The whole list is cleared with no confirmation, and the tree is then rebuilt to
             // match.
             _viewModel.ISDUList.RemoveAll();
            UpdateISDUTreeView();          
        }

        private void LoadConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // This is opened with false and no model, whereas the save handler passes true and the
            // current model.
            SaveLoadConfigWindow slcw = new SaveLoadConfigWindow(false, null);
            slcw.Closed += (s, e1) =>
            {
                // IQDevice is set only when a configuration was read, so a cancelled load keeps
                // the current model.
                if (slcw.IQDevice != null)
                {
                    // SetModel detaches the old model from the gadget, attaches the loaded one,
                    // and rebuilds the tree and data controls.
                    SetModel(slcw.IQDevice);
                    com.galnoria.iqtools.Init.Logger.ActiveLogger.UILogger.Error(com.galnoria.iqtools.Init.Logger.ModuleName.TOOL, "Configuration is loaded from file: " + slcw.SaveLoadPath, null);
                }
            };
            slcw.Owner = owner;
            slcw.Show();
        }

        private void SaveConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // The current model goes to the window so its configuration can be written.
            SaveLoadConfigWindow slcw = new SaveLoadConfigWindow(true, _viewModel);
            slcw.Closed += (s, e1) =>
            {
                // IQDevice stays set only when the configuration was written to the file.
                if (slcw.IQDevice != null)
                {
                    com.galnoria.iqtools.Init.Logger.ActiveLogger.UILogger.Error(com.galnoria.iqtools.Init.Logger.ModuleName.TOOL, "New configuration is saved to file: " + slcw.SaveLoadPath, null);
                }
            };
            slcw.Owner = owner;
            slcw.Show();
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures from the model are caught and shown as a message box.
                _viewModel.Download();
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, "Can not download configuration: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SendEventButton_Click(object sender, RoutedEventArgs e)
        {
            // The event is built from the type and mode held by the model and the bytes held in
            // the event-code editor.
            _viewModel.sendEvent(new IOLEvent(_viewModel.EventType, _viewModel.EventMode, _viewModel.EventCode.HexArrData));
        }
    }
}
