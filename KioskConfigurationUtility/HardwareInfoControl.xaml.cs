/*
 * Shows one selected device's name and serials, and lets the user edit the serial that gets
 * stored. The constructor that takes a KioskHardware expects its DeviceLibrary to be created and
 * configured already. It reads the library's serial and polls the device for its ID. Save writes
 * the row back through the library's Access.
 */
namespace KioskConfigurationUtility
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HardwareInfoControl.xaml
    /// </summary>
    public partial class HardwareInfoControl : UserControl
    {
        private VEDataTypes.iVEHardwareComponent _comp;
        private KioskHardware _hw;

        public HardwareInfoControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// The prefix and suffix wrap the polled ID. For example, prefix "K3MT" with ID "123" and
        /// an empty suffix prefills "K3MT123".
        /// </summary>
        public HardwareInfoControl(KioskHardware hw)
        {
            InitializeComponent();
            _comp = hw.DeviceLibrary;
            _hw = hw;
            deviceName.Content = string.Format("Device Name: {0}", _hw.Name);
            dbSerial.Content = string.Format("API Serial: {0}", _comp.DeviceSerial);
            try
            {
                var deviceID = _comp.PollDeviceForID();
                hwSerial.Content = string.Format("Device Serial: {0}", deviceID);
                EnteredSerial.Text = string.Format("{0}{1}{2}", _hw.Prefix, deviceID, _hw.Suffix);
            }
            catch (Exception)
            {
                // EnteredSerial is not filled on this path, so Save stores whatever text the box
                // already holds.
                hwSerial.Content = "Device Not Found";
            }
        }

        public bool Save()
        {
            _comp.Access.UpdateOrAddHardwareInfo(_hw.Type, _hw.Manufacturer, _hw.ConnectionType, EnteredSerial.Text, _hw.Model, _hw.DBSearchTerm, _hw.SecondaryTerm, _hw.DBExcludeTerm);
            // The result is true on every path that returns; a failing update surfaces as an
            // exception instead.
            return true;
        }
    }
}
