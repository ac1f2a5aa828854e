/*
 * Configuration window that selects kiosk hardware models and service credentials, stores them
 * through iDataLayerWrapper, and then collects device serials. The constructor fills each combo
 * box from fixed lists, preselects the stored model or endpoint, and loads the kiosk ID and
 * options. Saving is deferred: Button_Click only sets flags, and the one-second DispatcherTimer
 * runs SaveAllChanges on a later tick. The first save, made on the selections tab, writes
 * credentials, hardware and options, then sets configured and moves to the info tab. The second
 * save writes the serials from each HardwareInfoControl and starts the confirmation and shutdown
 * countdown.
 */
namespace KioskConfigurationUtility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using VEDataTypes;
    using ESetupOptions = DBDataLayerV2.DatabaseDataAccessV2.ESetupOptions;

  
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private iDataLayerWrapper Access { get; set; }
        /// <summary>
        /// Counts timer ticks. It is reset to 0 when a save is requested and when the final save
        /// completes, and the confirmation and shutdown steps are timed from it.
        /// </summary>
        private int TimerTime;
        private bool SaveChanges;
        private bool ShowConfirmation;
        /// <summary>
        /// Set by the first save; until then, selecting the info tab bounces back to the selections
        /// tab.
        /// </summary>
        private bool configured;
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// The financial password read at startup. It is written back after the credential loop
        /// whenever chkPreserveFinPass is checked.
        /// </summary>
        private String oldFinancialPassword = String.Empty;

        /// <summary>
        /// Combo boxes whose items are KioskHardware entries. Both the save and the info tab
        /// iterate over them.
        /// </summary>
        private List<ComboBox> hwinfoBoxes = new List<ComboBox>();
        /// <summary>
        /// Combo boxes whose items are KioskCredential entries, saved in the first pass of
        /// SaveAllChanges.
        /// </summary>
        private List<ComboBox> servCredBoxes = new List<ComboBox>();

        public MainWindow()
        {
            InitializeComponent();
            Topmost = true;
            // Timer_Tick runs all deferred work at this interval, so saves and the shutdown are
            // paced in whole seconds.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
            cmboRemoteAcc.SelectedIndex = 0;
            cmboRemoteDEX.SelectedIndex = 0;
            // Created before any of the Get calls below, because they all read through it.
            Access = new DBLayerV2Utilities.Utilities.dlDexAccess(new KioskUI.Types.Logger(LoggingLevel.INFORMATION));
            var type = "MagStripeReader";

            KioskHardware[] magtek = new KioskHardware[] 
            {
                new KioskHardware(typeof(Talmemex.Devices.Readers.MagStripeReader.MagTekMagnePrintScanner), "MagTek MagnePrint Scanner", type, "MagTek", "USB+DLL", "SecurMag", "POS HID", String.Empty, String.Empty, "K3MT", ""),
            };
           
            hwinfoBoxes.Add(cmboMagstripe);
            cmboMagstripe.ItemsSource = magtek;
            // With SelectedValuePath set to "Model", the stored model string picks the matching
            // entry. If nothing matches, SelectedValue stays null and the first entry is chosen
            // instead.
            cmboMagstripe.SelectedValuePath = "Model";
            cmboMagstripe.SelectedValue = Access.GetHardwareModel(type);
            if (cmboMagstripe.SelectedValue == null)
            {
                cmboMagstripe.SelectedIndex = 0;
            }

            type = "BillValidator";
            KioskHardware[] apex = new KioskHardware[] 
            {
                new KioskHardware(null, "Mei AE2812U5M", type, "MEI", "USB", "AE2812U5M", "MEI Inc. Series 2000 Bill Acceptor", "", "", "", ""),
                new KioskHardware(null, "Pyramid Apex", type, "Pyramid", "USB", "Apex", "USB Serial Port", String.Empty, "PID_6001+VESB", "", ""),
                new KioskHardware(null, "Pyramid Spectre", type, "Pyramid", "USB", "Spectre", "USB Serial Port", String.Empty, "PID_6001+VESB", "", ""),
            };

            hwinfoBoxes.Add(cmboValidator);
            cmboValidator.ItemsSource = apex;
            cmboValidator.SelectedValuePath = "Model";
            cmboValidator.SelectedValue = Access.GetHardwareModel(type);
            if (cmboValidator.SelectedValue == null)
            {
                cmboValidator.SelectedIndex = 0;
            }

            type = "DexPort";
            KioskHardware[] ve = new KioskHardware[] 
            {
                new KioskHardware(null, "VE1015234", type, "VEI", "USB", "VE1015234", "USB Serial Port", "PID_6001+VESB2", "", "", "")
            };

            hwinfoBoxes.Add(cmboDex);
            cmboDex.ItemsSource = ve;
            cmboDex.SelectedValuePath = "Model";
            cmboDex.SelectedValue = Access.GetHardwareModel(type);
            if (cmboDex.SelectedValue == null)
            {
                cmboDex.SelectedIndex = 0;
            }

            type = "BarcodeScanner";
            KioskHardware[] bar = new KioskHardware[] 
            {
                new KioskHardware(null, "Motorola CDC USB Device", type, "Motorola", "HID", "Motorola", "Motorola CDC USB Device", "", "", "", ""),
            };

            hwinfoBoxes.Add(cmboBarcode);
            cmboBarcode.ItemsSource = bar;
            cmboBarcode.SelectedValuePath = "Model";
            cmboBarcode.SelectedValue = Access.GetHardwareModel(type);
            if (cmboBarcode.SelectedValue == null)
            {
                cmboBarcode.SelectedIndex = 0;
            }

            type = "TemperatureSensorBoard";
            KioskHardware[] temp = new KioskHardware[] 
            {
                 new KioskHardware(null, "VE1015234", type, "VEI", "USB", "VE1015234", "USB Serial Port", "PID_6001+VESB1", "", "", "")
            };

            hwinfoBoxes.Add(cmboTempSense);
            cmboTempSense.ItemsSource = temp;
            cmboTempSense.SelectedValuePath = "Model";
            cmboTempSense.SelectedValue = Access.GetHardwareModel(type);
            if (cmboTempSense.SelectedValue == null)
            {
                cmboTempSense.SelectedIndex = 0;
            }
           

            type = "Financial_Login";
            KioskCredential[] fin = new KioskCredential[] 
            {
                new KioskCredential("PRODUCTION_USERNAME", "PRODUCTION_PASSWORD", type, 1, "https://ec.usatech.com:9443/soap/ec2", String.Empty, false, "USAT Production"),
                new KioskCredential("TEST_USERNAME", "TEST_PASSWORD", type, 1, "https://ec-ecc.usatech.com:9443/soap/ec2", "-----BEGIN CERTIFICATE-----\r\nMIIDojCCAoqgAwIBAgIQepBTtxKxT65DpcZaiQDcvTANBgkqhkiG9w0BAQUFADBRMRMwEQYKCZIm\r\niZPyLGQBGRYDY29tMRcwFQYKCZImiZPyLGQBGRYHdXNhdGVjaDEhMB8GA1UEAxMYVVNBIFRlY2hu\r\nb2xvZ2llcyBSb290IENBMB4XDTA2MDMxNjE2MTkzNloXDTE3MDcxMTE4MTAxNlowUTETMBEGCgmS\r\nJomT8ixkARkWA2NvbTEXMBUGCgmSJomT8ixkARkWB3VzYXRlY2gxITAfBgNVBAMTGFVTQSBUZWNo\r\nbm9sb2dpZXMgUm9vdCBDQTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAM1WEv7grG1o\r\njsio0Icxj8CdccJI//yddiNkXlUyiDFpvSdybYZeRfRP59xZFDKoHM4qx969JRTKtUQWEGbyKmQg\r\nnhwt5bgvcRKTvKIFtq/85CMdFZaq3D3hC0J23Hn/oEvenhAlU1FqCIN4w3BnB4tJdt0sH8H3PvUy\r\nTNnou3zksHtVp8ckPpwsxflfgGnL+oFO73GbR75U4oWFeJpqAQOyxY6nSRwRUJVl38nVCSY+stWN\r\nLBaDSNyAkS3ET/DaCVs5Achdn/2SqUMRivvoFfw+X94qkEF1nO6VJk3G1iEW6V3miVb1u55NPgym\r\nH8VeMtl3VDyT+7Ag5UUljezvJjMCAwEAAaN2MHQwCwYDVR0PBAQDAgGGMA8GA1UdEwEB/wQFMAMB\r\nAf8wHQYDVR0OBBYEFHFcjBLouqY0D123BXyDH0x0pNI0MBAGCSsGAQQBgjcVAQQDAgEBMCMGCSsG\r\nAQQBgjcVAgQWBBT506SXvi+Xim99ueBu28+KJuDdVzANBgkqhkiG9w0BAQUFAAOCAQEACtM5tpG4\r\nL4U2CfH5oEEpKDXo8gZGNwt98SRWzBYaq+SgMihlA21x5Kj8giSiYrBNY5P37cdH1nhizx6lZdNo\r\n43LG3mAPMGz0PNpGmJ7vuCioQqaWwbvb8R/o8BPDSxgWDNpiA2bwDL+z1J3/TbKmA090jqVnaXBH\r\nzRa08OxJ0J40FMHfl2Tos5kCDT7e0XzTf/mkkN6+7cjKQcwe2yO/+AKGcRleBGE/8kPp0NS0XxHJ\r\nGByi9CiZZqJf2oQrDR/cRHD/0xnhP+g7OCV5XZnGwnhTOlDOIpJdySZwN5RtBYH/Bb0hw6Mfev8J\r\nQp0VszwpugD4yJ4+qGQD4nhw8q731g==\r\n-----END CERTIFICATE-----", true, "USAT Testing")
            };

            servCredBoxes.Add(cmboFinancial);
            cmboFinancial.ItemsSource = fin;
            // Credential lists are matched on their stored endpoint rather than a model, so the
            // first entry is used when no endpoint is stored.
            cmboFinancial.SelectedValuePath = "Endpoint";
            cmboFinancial.SelectedValue = Access.GetServiceEndpoint(type);
            if (cmboFinancial.SelectedValue == null)
            {
                cmboFinancial.SelectedIndex = 0;
            }


            type = "Loyalty_Login";
            KioskCredential[] loy = new KioskCredential[] 
            {
                new KioskCredential(String.Empty, String.Empty, type, 1, "https://getmore.usatech.com/soap/ps", String.Empty, false, "USAT Production"),
                new KioskCredential(String.Empty, String.Empty, type, 1, "https://getmore-ecc.usatech.com/soap/ps", String.Empty, true, "USAT Testing")
            };

            servCredBoxes.Add(cmboLoyalty);
            cmboLoyalty.ItemsSource = loy;
            cmboLoyalty.SelectedValuePath = "Endpoint";
            cmboLoyalty.SelectedValue = Access.GetServiceEndpoint(type);
        
            if (cmboLoyalty.SelectedValue == null)
            {
                cmboLoyalty.SelectedIndex = 0;
            }

            var kid = Access.GetKioskID();
            // A stored ID means the ID was overridden, so the override box starts checked.
            // Otherwise the box shows the MAC address from getMac.
            if (kid != String.Empty)
            {
                txtKioskID.Text = kid;
                chkOverrideID.IsChecked = true;
            }
            else
            {
                txtKioskID.Text = getMac();
            }


            var fins = Access.getFinancialService();
            // Preserving the password is offered only when a financial service with a non-empty
            // endpoint is already stored.
            if (fins != null && fins.Endpoint != String.Empty)
            {
                oldFinancialPassword = fins.Password;
                chkPreserveFinPass.IsEnabled = true;
                chkPreserveFinPass.IsChecked = true;
            }
            else
            {
                chkPreserveFinPass.IsChecked = false;
                chkPreserveFinPass.IsEnabled = false;
            }

            // Options 106 and 107 hold the SendDEXData and SendSalesData values that
            // SaveAllChanges writes, where index 0 stands for TRUE. Any value other than exactly
            // "TRUE" selects index 1.
            if (Access.getDBOption(106) == "TRUE")
            {
                cmboRemoteDEX.SelectedIndex = 0;
            }
            else
            {
                cmboRemoteDEX.SelectedIndex = 1;
            }

            if (Access.getDBOption(107) == "TRUE")
            {
                cmboRemoteAcc.SelectedIndex = 0;
            }
            else
            {
                cmboRemoteAcc.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Trace after a click: TimerTime is 0 on the next tick, so that tick only increments it to
        /// 1, and the tick after runs SaveAllChanges. After the final save resets TimerTime to 0,
        /// the following tick shows the confirmation, and the third tick after the save shuts the
        /// application down.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (SaveChanges && TimerTime >= 1)
            {
                SaveAllChanges();
                // Cleared here as well, so each click produces exactly one SaveAllChanges call on
                // whichever tab is active.
                SaveChanges = false;
            }

            if (ShowConfirmation)
            {
                if (TimerTime == 1)
                {
                    // Topmost is dropped here so the confirmation window can appear above this
                    // window.
                    Topmost = false;

                    ProcessCompleted pc = new ProcessCompleted();
                    pc.Show();
                    pc.Topmost = true;
                }
                else if (TimerTime >= 3)
                {
                    Application.Current.Shutdown();
                }
            }


            // Wrapping at 1000 keeps the counter bounded while the window stays open.
            if (TimerTime >= 1000)
            {
                TimerTime = 0;
            }
            else
            {
                TimerTime++;
            }
        }

        private string getMac()
        {
            // PhysicalAddress.ToString gives hex digits without separators. The result is null
            // when no interface is named "Ethernet".
            return NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.Name == "Ethernet").Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == tabCon)
            {
                if (tabCon.SelectedItem != tabSelections && tabCon.SelectedItem == tabInfo)
                {
                    if (!configured)
                    {
                        tabCon.SelectedItem = tabSelections;
                    }
                    else
                    {
                        // The panel is rebuilt on every entry, so each visit creates new device
                        // library instances and polls the devices again.
                        infoPanel.Children.Clear();
                        foreach (ComboBox cb in hwinfoBoxes)
                        {
                            KioskHardware kh = (cb.SelectedItem as KioskHardware);
                            if (kh != null)
                            {
                                if (kh.LibType != null)
                                {
                                    // The library must be configured and given Access before
                                    // HardwareInfoControl is built, because its constructor reads
                                    // DeviceSerial and polls the device, and its Save writes
                                    // through Access.
                                    kh.DeviceLibrary = (iVEHardwareComponent)Activator.CreateInstance(kh.LibType);
                                    kh.DeviceLibrary.ConfigureDevice(Access);
                                    kh.DeviceLibrary.Access = Access;
                                    HardwareInfoControl hwc = new HardwareInfoControl(kh);
                                    infoPanel.Children.Add(hwc);
                                }
                            }
                        }
                    }
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only marks the save as pending. Timer_Tick does the work on a later tick, after the
            // button's new label and disabled state have been shown.
            btnSave.Content = "Saving . . .";
            btnSave.IsEnabled = false;
            TimerTime = 0;
            SaveChanges = true;
        }

        /// <summary>
        /// Does its work according to the active tab and does nothing on any other tab.
        /// </summary>
        private void SaveAllChanges()
        {
            if (tabCon.SelectedItem == tabSelections)
            {
                configured = true;

                foreach (ComboBox cb in servCredBoxes)
                {
                    KioskCredential kc = (cb.SelectedItem as KioskCredential);
                    if (kc != null)
                    {
                        Access.InsertOrUpdateServiceCredential(kc.ServiceName, kc.Username, kc.Password, kc.Endpoint, kc.Certificate, kc.IsTest);
                    }
                }

                // Written after the loop, so the preserved password replaces the one from the
                // selected financial entry. The other fields are read back from the row just
                // stored.
                if (chkPreserveFinPass.IsChecked == true)
                {
                    var fin = Access.getFinancialService();
                    Access.InsertOrUpdateServiceCredential("Financial_Login", fin.Username, oldFinancialPassword, fin.Endpoint, fin.Certificate, fin.IsTest);
                }


                Access.InsertOrUpdateServiceCredential("Email_service", "kioskmail@mailer.example", "EMAIL_PASSWORD", "smtp.fusemail.net", String.Empty, false);

                // Each hardware row is saved with an empty serial. The serials are filled in later
                // from the info tab.
                foreach (ComboBox cb in hwinfoBoxes)
                {
                    KioskHardware kh = (cb.SelectedItem as KioskHardware);
                    Access.UpdateOrAddHardwareInfo(kh.Type, kh.Manufacturer, kh.ConnectionType, String.Empty, kh.Model, kh.DBSearchTerm, kh.SecondaryTerm, kh.DBExcludeTerm);
                }

                // The device ID option exists only while overridden. Removing it makes the next start
                // fall back to the MAC address.
                if (chkOverrideID.IsChecked == true)
                {
                    Access.AddOptionData(option: "DeviceID", value: txtKioskID.Text, optionID: (int)ESetupOptions.eDeviceID);
                }
                else
                {
                    Access.RemoveOption((int)ESetupOptions.eDeviceID);
                }

                Access.AddOptionData(option: "CloseOnHome", value: "False", optionID: 102);
                Access.AddOptionData(option: "TempSensorOffset1", value: "100", optionID: (int)ESetupOptions.eTempOffset);
                bool allowed;
                // RemoteDEXAllowed is TRUE when either sending option is on. For example, DEX off
                // (index 1) with sales on (index 0) still gives TRUE.
                if (cmboRemoteDEX.SelectedIndex == 0 || cmboRemoteAcc.SelectedIndex == 0)
                {
                    allowed = true;
                }
                else
                {
                    allowed = false;
                }
                Access.AddOptionData(option: "RemoteDEXAllowed", value: allowed ? "TRUE" : "FALSE", optionID: 104);
                Access.AddOptionData(option: "SendDEXData", value: cmboRemoteDEX.SelectedIndex == 0 ? "TRUE" : "FALSE", optionID: 106);
                Access.AddOptionData(option: "SendSalesData", value:  cmboRemoteAcc.SelectedIndex == 0 ? "TRUE" : "FALSE", optionID: 107);
                // Switched after saving: the Hardware Info tab configures the device libraries
                // from the hardware rows just saved.
                tabCon.SelectedItem = tabInfo;
                btnSave.Content = "Save and Exit";
                btnSave.IsEnabled = true;
            }
            else if (tabCon.SelectedItem == tabInfo)
            {
                // Only children whose exact type is HardwareInfoControl are saved; any other panel
                // content is skipped.
                foreach (Object o in infoPanel.Children)
                {
                    if (o.GetType() == typeof(HardwareInfoControl))
                    {
                        (o as HardwareInfoControl).Save();
                    }
                }
                SaveChanges = false;
                TimerTime = 0;
                // Together with TimerTime set to 0 above, this starts the confirmation and
                // shutdown countdown in Timer_Tick.
                ShowConfirmation = true;
            }
        }

        public void SetLogLevel(LoggingLevel changeLevel)
        {
        }

        /// <summary>
        /// Enables the ID box and selects its whole text, so typing replaces the current value.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            txtKioskID.IsEnabled = true;
            txtKioskID.Focus();
            txtKioskID.SelectionStart = 0;
            txtKioskID.SelectionLength = txtKioskID.Text.Length;
        }

        private void chkOverrideID_Unchecked(object sender, RoutedEventArgs e)
        {
            // This only restores the MAC address on screen; the stored override is removed at the
            // next save.
            txtKioskID.Text = getMac();
            txtKioskID.IsEnabled = false;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
