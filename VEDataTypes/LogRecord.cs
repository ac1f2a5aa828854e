using System;
using System.Linq;

namespace VEDataTypes
{
    /// <summary>
    /// Immutable once built: every property has a private setter and is set only in the
    /// constructor.
    /// </summary>
    public class LogRecord
    {
        private LoggingLevel _logLevel;
        public LoggingLevel LogLevel { get { return _logLevel; } private set { _logLevel = value; } }
        private LoggingType _logType;
        public LoggingType LogType { get { return _logType; } private set { _logType = value; } }
        private EventLevel _eventLevel;
        public EventLevel OperationEventLevel { get { return _eventLevel; } private set { _eventLevel = value; } }
        private string _message;
        public string Message { get { return _message; } private set { _message = value; } }
        private string _note;
        public string Note { get { return _note; } private set { _note = value; } }
        public iLogger LogObject { get; private set; }
        public Exception ExceptionObject { get; private set; }

        /// <summary>
        /// logObj and exObj default to null, so callers may omit metadata and exception data.
        /// </summary>
        public LogRecord(LoggingLevel logLevel, LoggingType logType, EventLevel eventLevel, string message, 
            string note, iLogger logObj=null, Exception exObj=null )
        {
            LogLevel = logLevel;
            LogType = logType;
            OperationEventLevel = eventLevel;
            Message = message;
            Note = note;
            LogObject = logObj;
            ExceptionObject = exObj;
        }
    }

    /// <summary>
    /// Class representation of enumerable LogLevel from constructor
    /// </summary>
    public class LoggingLevel
    {
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private int levelValue;
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private string levelKeyword;
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private string description;

        /// <summary>
        /// Constructor for LoggingLevel enumerable. Creation
        /// </summary>
        /// <param name="key">Numeric Value</param>
        /// <param name="keyword">Keyword value (UPPERCASE ONLY)</param>
        /// <param name="description">Long value description</param>
        private LoggingLevel(int key, string keyword, string description)
        {
            LogLevelValue = key;
            LogLevelKeyword = keyword;
            LogLevelDescription = description;
        }

        /// <summary>
        /// Numeric value for Level.
        /// </summary>
        public int LogLevelValue
        {
            get { return levelValue; }
            private set { levelValue = value;}
        }

        /// <summary>
        /// Short textual description of level.
        /// </summary>
        public string LogLevelKeyword
        {
            get { return levelKeyword; }
            private set { levelKeyword = value; }
        }

        /// <summary>
        /// Long textual description of level
        /// </summary>
        public string LogLevelDescription
        {
            get { return description; }
            private set { description = value; }
        }

        /// <summary>
        /// Standard number of log records
        /// </summary>
        public static readonly LoggingLevel NORMAL = new LoggingLevel(0, "NORMAL", "Normal Transaction");

        /// <summary>
        /// Informative log records
        /// </summary>
        public static readonly LoggingLevel INFORMATION = new LoggingLevel(1, "INFORMATION", "Additional Information");

        /// <summary>
        /// Odd results from a transaction
        /// </summary>
        public static readonly LoggingLevel UNEXPECTED = new LoggingLevel(2, "UNEXPECTED", "Unexpected Result");

        /// <summary>
        /// Overly detailed log with all information
        /// </summary>
        public static readonly LoggingLevel VERBOSE = new LoggingLevel(3, "VERBOSE", "Verbose");
    }

    /// <summary>
    /// Type-safe enumeration of event severity; the private constructor limits it to the four
    /// static instances below.
    /// </summary>
    public class EventLevel
    {
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private int levelValue;
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private string levelKeyword;
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private string description;

        /// <summary>
        /// Constructor for EventLevel enumerable. Creation
        /// </summary>
        /// <param name="key">Numeric Value</param>
        /// <param name="keyword">Keyword value (UPPERCASE ONLY)</param>
        /// <param name="description">Long value description</param>
        private EventLevel(int key, string keyword, string description)
        {
            EventLevelValue = key;
            EventLevelKeyword = keyword;
            EventLevelDescription = description;
        }

        /// <summary>
        /// Numeric value for Level.
        /// </summary>
        public int EventLevelValue
        {
            get { return levelValue; }
            private set { levelValue = value; }
        }

        /// <summary>
        /// Short textual description of event level.
        /// </summary>
        public string EventLevelKeyword
        {
            get { return levelKeyword; }
            private set { levelKeyword = value; }
        }

        /// <summary>
        /// Long textual description of event level
        /// </summary>
        public string EventLevelDescription
        {
            get { return description; }
            private set { description = value; }
        }

        /// <summary>
        /// General Message
        /// </summary>
        public static readonly EventLevel MESSAGE = new EventLevel(0, "MESSAGE", "General Message");

        /// <summary>
        /// Warning Message
        /// </summary>
        public static readonly EventLevel WARNING = new EventLevel(1, "WARNING", "Warning Message");

        /// <summary>
        /// Exception Message
        /// </summary>
        public static readonly EventLevel EXCEPTION = new EventLevel(2, "EXCEPTION", "Exception Message");

        /// <summary>
        /// Critical Error Message
        /// </summary>
        public static readonly EventLevel CRITICAL = new EventLevel(3, "CRITICAL", "Critical Error Message");
    }

    /// <summary>
    /// Log type specific to type of log record
    /// </summary>
    public class LoggingType
    {
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private int typeValue;
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private string typeKeyword;
        /// <summary>
        /// Created from the constructor
        /// </summary>
        private string typeDescription;

        /// <summary>
        /// Constructor for enum creation
        /// </summary>
        /// <param name="key">Numeric Value</param>
        /// <param name="keyword">Keyword for enumeration (UPPER CASE)</param>
        /// <param name="description">Long description of keyword.</param>
        private LoggingType(int key, string keyword, string description)
        {
            LogTypeValue = key;
            LogTypeKeyword = keyword;
            LogTypeDescription = description;
        }

        /// <summary>
        /// Numeric value
        /// </summary>
        public int LogTypeValue
        {
            get { return typeValue; }
            private set { typeValue = value; }
        }

        /// <summary>
        /// Keyword for value (UPPER CASE ONLY)
        /// </summary>
        public string LogTypeKeyword
        {
            get { return typeKeyword; }
            private set { typeKeyword = value; }
        }

        /// <summary>
        /// Long Description
        /// </summary>
        public string LogTypeDescription
        {
            get { return typeDescription; }
            private set { typeDescription = value; }
        }

        /// <summary>
        /// General purpose LOG type 
        /// </summary>
        public static readonly LoggingType GENERAL = new LoggingType(0, "GENERAL", "Catch All");

        /// <summary>
        /// Log for purpuse as user interface messages
        /// </summary>
        public static readonly LoggingType USERINTERFACE = new LoggingType(1, "USERINTERFACE", "UI Messages");

        /// <summary>
        /// Log type specific to Credit card messages
        /// </summary>
        public static readonly LoggingType CREDITCARD = new LoggingType(2, "CREDITCARD", "Credit Card Messages");

        /// <summary>
        /// Log type specific to SQL Transactional messages
        /// </summary>
        public static readonly LoggingType SQLTRANSACTION = new LoggingType(3, "SQLTRANSACTION", "SQL Transaction Messages");
    }
}
