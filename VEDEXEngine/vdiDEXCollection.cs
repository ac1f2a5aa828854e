using System.Collections.Generic;
using System.Linq;

namespace VEDEXEngine
{
    /// <summary>
    /// Collection aggregates DEX records for a particular VM
    /// A DEX collection will randomly contain any number of DEX records in sorted order with the most recent occurring last
    /// A DEX collection supports many different compression methods
    /// All DEX collections have a DexTransmission root-level tag with the following attributes:
    /// DeviceID - string : identifies the specific device
    /// TransmitTime - the time when this VDITransaction document is being transmitted
    /// GMTOffset - Time Zone offset of transmission. Example: -5 for US EST; +5:30 for India.
    /// 
    /// Specific Use Notes: Consider a VM at a location with no MDB or Internet access or other communications method.  
    /// The validation device will collect data from all machines by connecting and downloading their DEX files. 
    /// When it has reached connectivity, it can then use this tag format to send all of the data that it has collected.
    /// 
    /// For this use the DeviceID field would identify the individual VM, and a LocationID would identify the location it rests at when updating the DEX file.
    /// The backend would aggregate all of the DEX files and store them under the specific premise ID using the LocationID that was included with the DEX update.
    /// </summary>
    public class vdiDEXCollection
    {
        /// <summary>
        /// Device ID 
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// The DEX files composing the collection. May be null or empty.
        /// </summary>
        public List<string> DexFiles { get; set; }

        /// <summary>
        /// The list starts empty, so a new collection can be added to straight away and an unfilled
        /// one writes no DEX under ALL or FIRST.
        /// </summary>
        public vdiDEXCollection(string id)
        {
            this.DeviceID = id;
            this.DexFiles = new List<string>();
        }

        public vdiDEXCollection()
        {
            // An empty DeviceID is still written as a DeviceID attribute with no value, so an
            // unnamed device shows up with a blank ID.
            this.DeviceID = string.Empty;
            this.DexFiles = new List<string>();
        }
    }
}
