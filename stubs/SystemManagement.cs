// Stand-in for WMI (System.Management), which does not work under Mono. A searcher lists the
// machine's Plug-and-Play devices from the file that the appSettings key "PnPDeviceList" names:
// one device a line, its Caption and DeviceID separated by a tab, for example
// "USB Serial Port (COM3)<TAB>FTDIBUS\VID_0403+PID_6001+VESB1A\0000". With no list configured, or
// no such file, no device is found.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string scope, string query)
        {
        }

        public ManagementObject[] Get()
        {
            string list = ConfigurationManager.AppSettings["PnPDeviceList"];
            if (string.IsNullOrEmpty(list) || !File.Exists(list))
                return new ManagementObject[0];
            return File.ReadAllLines(list).Where(line => line.Contains("\t"))
                .Select(line => line.Split('\t'))
                .Select(device => new ManagementObject(new PropertyData("Caption", device[0]), new PropertyData("DeviceID", device[1])))
                .ToArray();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        public ManagementObject(params PropertyData[] properties)
        {
            Properties = properties;
        }

        public PropertyData[] Properties { get; private set; }

        public object this[string name]
        {
            get { return Properties.FirstOrDefault(p => p.Name == name)?.Value; }
        }
    }

    public class PropertyData
    {
        public PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }
}
