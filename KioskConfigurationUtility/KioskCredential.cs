/*
 * Plain data holders that fill the main window's selection lists. KioskCredential carries a
 * service login with its endpoint and optional certificate, and its ToString returns DisplayName.
 * KioskHardware describes one device model with its database search terms and a serial prefix and
 * suffix, and its ToString returns Name. It can also hold the type of a device library to
 * instantiate for that model.
 */
namespace KioskConfigurationUtility
{
    using System;

    class KioskCredential
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ServiceName { get; set; }
        public int ServiceType { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
        public bool IsTest { get; set; }
        public string Endpoint { get; set; }
        public string Certificate { get; set; }

        /// <summary>
        /// displayname defaults to "None", and that is the text the combo box then shows through
        /// ToString.
        /// </summary>
        public KioskCredential(string username, string password, string servicename, int servicetype, string endpoint, string cert, bool isTest, string displayname = "None")
        {
            Username = username;
            Password = password;
            ServiceName = servicename;
            ServiceType = servicetype;
            DisplayName = displayname;
            Endpoint = endpoint;
            Certificate = cert;
            IsTest = isTest;
        }
    }

  
    /// <summary>
    /// Type, Manufacturer, ConnectionType, Model and the three search terms are passed unchanged to
    /// UpdateOrAddHardwareInfo when the selections are saved.
    /// </summary>
    public class KioskHardware
    {
        public string Name { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Type { get; set; }
        public string ConnectionType { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string DBSearchTerm { get; set; }
        public string DBExcludeTerm { get; set; }
        public string SecondaryTerm { get; set; }

        /// <summary>
        /// Stays null until MainWindow creates an instance of LibType, which happens when the
        /// Hardware Info tab opens.
        /// </summary>
        public VEDataTypes.iVEHardwareComponent DeviceLibrary { get; set; }
        /// <summary>
        /// Null here makes MainWindow leave the device out of the Hardware Info tab.
        /// </summary>
        public Type LibType { get; set; }

        public KioskHardware(Type lib, string name, string type, string manufacturer, string conntype, string model, string searchterm = "", string secondary = "", string exclude = "", string prefix = "", string suffix = "")
        {
            Name = name;
            DBSearchTerm = searchterm;
            DBExcludeTerm = exclude;
            SecondaryTerm = secondary;
            Manufacturer = manufacturer;
            Type = type;
            ConnectionType = conntype;
            Model = model;
            Prefix = prefix;
            Suffix = suffix;
          

            // IsAssignableFrom returns false for a null argument. Entries built with a null lib
            // therefore also end with LibType null.
            if (typeof(VEDataTypes.iVEHardwareComponent).IsAssignableFrom(lib))
            {
                LibType = lib;
            }
            else
            {
                LibType = null; //  Just in case;
            }

        }

        public override string ToString()
        {
            return Name;
        }
    }
}
