using System;
using System.Linq;
using System.Text;

using System.Xml;
using System.IO;

namespace VEDEXEngine
{
    /// <summary>
    /// Engine to wrap Dex messages in a VDI XML transaction document
    /// </summary>
    public class VDIEngine
    {
        #region Constants / Enumerations

        /// <summary>
        /// VDI format version standard string
        /// Must be "1"
        /// </summary>
        private static string APPVERSION = "1";

        /// <summary>
        /// VDI format version standard string
        /// Version 1.0 is used with other 1.0 DEX formats
        /// </summary>
        private static string VDIXMLVersion = "1.0";

        /// <summary>
        /// Enum for available the available compression methods
        /// XML will be case sensitive to TitleStyle
        /// </summary>
        private enum enumDEXCOMPRESSION
        {
            /// <summary>
            /// No compress
            /// </summary>
            None,

            /// <summary>
            /// RAR.
            /// </summary>
            RAR,

            /// <summary>
            /// ZIP
            /// </summary>
            ZIP,

            /// <summary>
            /// 7Zip
            /// </summary>
            ZIP7,

            /// <summary>
            /// Other: Requires a CompressionParam with a URI pointing to and explicitly referencing the Class and Version of the compression algorithm.
            /// </summary>
            Other
        }

        /// <summary>
        /// Enum for the available DEX Encoding options
        /// Defines the character set encoding for the DEX files compressed in the VDITransaction container
        /// XML will be case sensitive to TitleStyle
        /// </summary>
        private enum enumDEXENCODING
        {
            /// <summary>
            /// None
            /// </summary>
            None,

            /// <summary>
            /// Latin 1
            /// </summary>
            ISO88591,

            /// <summary>
            /// UTF 8
            /// </summary>
            UTF8
        }

        /// <summary>
        /// Enum for the available set limits to return
        /// XML will be case sensitive to TitleStyle
        /// </summary>
        private enum enumReturnSet
        {
            /// <summary>
            /// From the Collections of DEXs Returns only the earliest DEX in each collection
            /// </summary>
            FIRST = 0,

            /// <summary>
            /// From the Collections of DEXs Returns only the most recent DEX in each collection
            /// </summary>
            LAST = 1,

            /// <summary>
            /// Returns all DEXs in each collection
            /// </summary>
            ALL = 2
        }

        /// <summary>
        /// Enum for the available reasons the DEX was taken
        /// XML will be case sensitive to TitleStyle
        /// </summary>
        private enum enumDEXREASON
        {
            /// <summary>
            /// Scheduled: Daily, weekly, monthly, or other date driven analysis
            /// </summary>
            Scheduled_DEX_Read = 0,

            /// <summary>
            /// Service Button Pressed: Physical button on the exterior of the machine capable 
            /// of generating a DEX for information requests by service technicians
            /// </summary>
            Service_Button_Pressed = 1,

            /// <summary>
            /// Door Open: Retrieval of DEX due to a recent door opening event.
            /// </summary>
            Door_Open = 2,

            /// <summary>
            /// Door Closed: Retrieval of DEX due to a recent door closing event.
            /// </summary>
            Door_Closed = 3,

            /// <summary>
            /// Fulfills Specific Request: Resulting from receiving a specific request for the DEX file
            /// </summary>
            Fulfills_Specific_Request = 4,

            /// <summary>
            /// Alert VMC initiated: DEX file retrieval resulting from a service alert message issued to VM under certain conditions
            /// </summary>
            Alert_VMC_initiated = 5,

            /// <summary>
            /// Dex from external device: Need for DEX Retrieval relayed from a remote control center (e.g., cell phone) to the DEX Retrieval module
            /// </summary>
            Dex_from_external_Device = 6,

            /// <summary>
            /// Other: A flag for a retrieval by any other trigger
            /// </summary>
            Other = 99
        }

        /// <summary>
        /// Enum for the types of DEX 
        /// Currently, the only operative code is a full report.
        /// New codes are read-incremental or delta report
        /// These codes shall be indicated by the Integer 1, and may extend to multiple options
        /// XMLwill be case sensitive to TitleStyle
        /// </summary>
        private enum enumDEXTYPE
        {
            /// <summary>
            /// Full : Full DEX download (Only valid option for current and historical versions)
            /// </summary>
            Full = 0,

            /// <summary>
            /// Other: A flag for other triggers
            /// </summary>
            Other = 99
        }

        #endregion

        #region Element Builders

        /// <summary>
        /// Builds the RawDex XMLElement from the existing XmlDocument
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <param name="dexText">The unaltered ICC dex text</param>
        /// <returns>The built RawDEX XmlElement</returns>
        private XmlElement mkRawDexTag(XmlDocument doc, string dexText)
        {
            XmlElement tag = doc.CreateElement("RawDEX");
            
            // InnerText escapes markup characters, so the raw DEX text is stored as text content
            // and comes back unchanged when the element is read.
            tag.InnerText = dexText;

            return tag;
        }

        /// <summary>
        /// Creates the DEX element from the existing XmlDocument
        /// </summary>
        /// <param name="doc">Theh existing XmlDocument</param>
        /// <param name="dexText">The unaltered RAW Dex file as text</param>
        /// <returns>The built <DexCollection> <DEX>...</DEX> </DexCollection> element</returns>
        private XmlElement mkDexTag(XmlDocument doc, string dexText)
        {
            XmlElement tag = doc.CreateElement("DEX");

            XmlAttribute attr = doc.CreateAttribute("ReadDateTime");
            // The read time is the moment this element is built, not when the machine was read.
            // Every DEX in one call gets a near-identical stamp, in local time without an offset.
            attr.Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("GMTOffSet");
            // TotalHours is a double, so half-hour zones come out as decimals, for example 5.5 for
            // +5:30 and -5 for US EST. ToString uses the current culture, so the decimal separator
            // may be a comma.
            attr.Value = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours.ToString();
            tag.Attributes.Append(attr);

            // fileSizeAttr keeps a handle on this attribute so its value can be filled in after
            // the RawDEX child exists. It stays in this position among the attributes even though
            // it is set later.
            XmlAttribute fileSizeAttr = attr = doc.CreateAttribute("FileSize");
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("DexReason");
            // DexReason and DexType are always written as their integer codes, here 0 and 0, never
            // as enum names.
            attr.Value = Convert.ToString((int)enumDEXREASON.Scheduled_DEX_Read);
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("DexType");
            attr.Value = Convert.ToString((int)enumDEXTYPE.Full);
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("ResponseCode");
            attr.Value = "ok";
            tag.Attributes.Append(attr);

            XmlElement rawTag = mkRawDexTag(doc, dexText);
            tag.AppendChild(rawTag);

            // FileSize counts UTF-16 characters of the text, not encoded bytes. Example: a
            // 1,200-character DEX file gives "1200" whatever encoding is used on the wire.
            fileSizeAttr.Value = Convert.ToString(rawTag.InnerText.Length);

            XmlElement userDataTag = doc.CreateElement("UserData");
            tag.AppendChild(userDataTag);

            return tag;
        }
        
        /// <summary>
        /// Creates the DexCollection element from the existing XmlDocument
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <param name="data">The vdiDEXCollection containing the dex records for the device</param>
        /// <param name="CustomerID">The customerId which instructs the backend how to route the DEX</param>
        /// <param name="set">The chosen range of DEX records</param>
        /// <returns>The built XmlElement</returns>
        private XmlElement mkDexCollectionTag(XmlDocument doc, vdiDEXCollection data, string CustomerID, enumReturnSet set)
        {
            XmlElement tag = doc.CreateElement("DexCollection");
            XmlAttribute attr;

            int recordCount = 0;
            XmlElement userDataTag;

            try
            {
                string dex = "";
                foreach (string rec in data.DexFiles)
                {
                    dex = rec;
                    // recordCount doubles as the "first already taken" flag for FIRST, so FIRST
                    // writes at most one DEX element and leaves the count at 1, or at 0 for an
                    // empty list.
                    if (set == enumReturnSet.ALL || (set == enumReturnSet.FIRST && recordCount == 0))
                    {
                        recordCount++;
                        tag.AppendChild(mkDexTag(doc, dex));
                    }                    
                }

                if (set == enumReturnSet.LAST && data.DexFiles.Count > 0)
                {
                    recordCount = 1;
                    // With LAST only one DEX element is written, holding the last string seen in
                    // the loop, so the most recent record given the list's oldest-first order. An
                    // empty DexFiles writes no DEX element and RecordsCount 0.
                    tag.AppendChild(mkDexTag(doc, dex));
                }
                
                userDataTag = doc.CreateElement("UserData");
                tag.AppendChild(userDataTag);

                attr = doc.CreateAttribute("RecordsCount");                
                attr.Value = Convert.ToString(recordCount);
                tag.Attributes.Append(attr);
            }
            catch (Exception)
            {
                // This value is never written anywhere. The exception goes on to the caller, so
                // no document is made from a collection that could not be built.
                recordCount = 66;
                throw;
            }
            

            return tag;
        }

        /// <summary>
        /// Creates the DexTransmission element from the existing XmlDocument
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <param name="data">The vdiDEXCollection containing the dex records for the device</param>
        /// <param name="CustomerID">The customerId which instructs the backend how to route the DEX</param>
        /// <param name="set">The chosen range of DEX records</param>
        /// <returns>The built XmlElement</returns>
        private XmlElement mkDexTransmissionTag(XmlDocument doc, vdiDEXCollection data, string CustomerID, enumReturnSet set)
        {
            XmlElement tag = doc.CreateElement("DexTransmission");
            XmlAttribute attr;

            attr = doc.CreateAttribute("DeviceID");
            // A null DeviceID is written as an empty attribute value rather than leaving the
            // attribute out.
            attr.Value = data.DeviceID;
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("TransmitTime");
            attr.Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("GMTOffSet");
            attr.Value = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours.ToString();
            tag.Attributes.Append(attr);

            // The collection is built after the transmission's own attributes, so the DEX read
            // times are never earlier than TransmitTime.
            tag.AppendChild(mkDexCollectionTag(doc, data, CustomerID, set));

            XmlElement userDataTag = doc.CreateElement("UserData");
            tag.AppendChild(userDataTag);

            return tag;
        }

        /// <summary>
        /// Creates the DexList element from the existing XmlDocument
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <param name="data">The vdiDEXCollection containing the dex records for the device</param>
        /// <param name="CustomerID">The customerId which instructs the backend how to route the DEX</param>
        /// <param name="set">The chosen range of DEX records</param>
        /// <returns>The built XmlElement</returns>
        private XmlElement mkDexListTag(XmlDocument doc, string CustomerID, enumReturnSet set, vdiDEXCollection[] data)
        {
            XmlElement tag = doc.CreateElement("DEXList");

            XmlAttribute attr = doc.CreateAttribute("RecordsCount");
            // This RecordsCount counts devices, meaning one DexTransmission per collection, not
            // DEX records. A null array throws here.
            attr.Value = Convert.ToString(data.Length);
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("DEXEncoding");
            // DEXEncoding is fixed at UTF8, written as its numeric position, "2".
            attr.Value = Convert.ToString((int)enumDEXENCODING.UTF8);
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("DEXCompressionType");
            // An empty compression type and parameter mark the DEX text as stored uncompressed.
            attr.Value = "";
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("DEXCompressionParam");
            attr.Value = "";
            tag.Attributes.Append(attr);

            foreach(vdiDEXCollection col in data)
            {
                tag.AppendChild(mkDexTransmissionTag(doc, col, CustomerID, set));
            }

            XmlElement element = doc.CreateElement("UserData");
            tag.AppendChild(element);

            return tag;
        }

        /// <summary>
        /// Creates the VDIReturn element from the existing XmlDocument
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <returns>An XmlElement tag</returns>
        private XmlElement mkVdiReturnTag(XmlDocument doc)
        {
            XmlElement tag = doc.CreateElement("VDIReturn");            

            tag.AppendChild(mkCodeTag(doc));
            tag.AppendChild(mkMessageTag(doc));
            

            return tag;
        }

        /// <summary>
        /// Creates the Code tag for the VDIReturn element
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <returns>An XmlElement tag</returns>
        private XmlElement mkCodeTag(XmlDocument doc)
        {
            XmlElement tag = doc.CreateElement("Code");
            tag.InnerText = "0";

            return tag;
        }

        /// <summary>
        /// Creates the Message tag for the VDIReturn element
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <returns>An XmlElement tag</returns>
        private XmlElement mkMessageTag(XmlDocument doc)
        {
            XmlElement tag = doc.CreateElement("Message");
            tag.InnerText = "Success";

            return tag;
        }

        /// <summary>
        /// Creates VDITransaction element from the existing XmlDocument
        /// </summary>
        /// <param name="doc">The existing XmlDocument</param>
        /// <param name="transID">Unique transaction id</param>
        /// <param name="CustomerID">The customerId which instructs the backend how to route the DEX</param>
        /// <param name="set">The chosen range of DEX records</param>
        /// <param name="data">The vdiDEXCollection containing the dex records for the device(s)</param>
        /// <returns>The built XmlElement</returns>
        private XmlElement mkVdiTransactionTag(XmlDocument doc, string transID, string ProviderID, string CustomerID, enumReturnSet set, vdiDEXCollection[] data)
        {
            XmlElement tag = doc.CreateElement("VDITransaction");

            XmlAttribute attr = doc.CreateAttribute("VDIXMLVersion");
            attr.Value = VDIXMLVersion;
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("TransactionReason");
            attr.Value = "UploadDEX";
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("TransactionID");
            attr.Value = transID;
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("TransactionTime");
            attr.Value = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("ProviderID");
            attr.Value = ProviderID;
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("CustomerID");
            attr.Value = CustomerID;
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("ApplicationID");
            attr.Value = "Any";
            tag.Attributes.Append(attr);

            attr = doc.CreateAttribute("ApplicationVersion");
            // ApplicationVersion is always "0", and ApplicationID is always "Any", whatever the
            // caller supplies.
            attr.Value = "0";
            tag.Attributes.Append(attr);

            tag.AppendChild(mkDexListTag(doc, CustomerID, set, data));            

            XmlElement element = doc.CreateElement("OtherCollectionsOrLists");
            tag.AppendChild(element);

            element = doc.CreateElement("UserData");
            tag.AppendChild(element);

            return tag;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Creates the Dex Wrapper from input values
        /// </summary>
        /// <param name="TransactionID">Current Transaction ID. </param>
        /// <param name="ProviderID">Current Provider ID</param>
        /// <param name="CustomerID">Current Customer ID</param>
        /// <param name="ApplicationID">Application identifier</param>
        /// <param name="ApplicationVersion">Initial version is 0</param>
        /// <param name="ReturnSet">The set of dex records to use</param>
        /// <param name="UserData">For extensibility</param>
        /// <param name="data">An array containing the dex records for the device(s)</param>
        /// <returns>An XML string of the wrapped dex records</returns>
        public string getDex_message(string TransactionID, string ProviderID, string CustomerID
            , string ApplicationID, string ApplicationVersion, string ReturnSet
            , string UserData, string VDIXMLVersion, vdiDEXCollection[] data)
        
        {
            enumReturnSet set;
            if (ReturnSet == "ALL")
            {
                set = enumReturnSet.ALL;
            }
            else if (ReturnSet == "FIRST")
            {
                set = enumReturnSet.FIRST;
            }
            else if (ReturnSet == "LAST")
            {
                set = enumReturnSet.LAST;
            }
            else
            {
                // Any unrecognised or null ReturnSet falls back to ALL. The match is
                // case-sensitive, so "last" also gives ALL.
                set = enumReturnSet.ALL;
            }
            
            XmlDocument doc = new XmlDocument();
            // The ApplicationID, ApplicationVersion, UserData and VDIXMLVersion parameters are not
            // passed on; the document always uses the fixed values and the class-level version.
            doc.AppendChild(mkVdiTransactionTag(doc, TransactionID, ProviderID, CustomerID, set, data));

            StringWriter sw =  new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(sw);
            doc.WriteTo(xw);
            // The StringWriter is UTF-16, and since no declaration is added the string has no XML
            // header.
            return sw.ToString();
        }
        #endregion
    }
}
