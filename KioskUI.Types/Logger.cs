using System;
using DBDataLayerV2;
using VEDataTypes;

namespace KioskUI.Types
{
    /// <summary>
    /// Writes each record whose level is within the set level to tblLogs, with the level, type and
    /// event keywords, the logging object's metadata and the exception text.
    /// </summary>
    public class Logger : iLoggerObject
    {
        private LoggingLevel level;
        private DatabaseDataAccessV2 db = new DatabaseDataAccessV2();

        public Logger(LoggingLevel logLevel)
        {
            SetLogLevel(logLevel);
        }

        public void SetLogLevel(LoggingLevel changeLevel)
        {
            level = changeLevel;
        }

        public void Log(LoggingLevel logLevel, LoggingType logType, EventLevel eventLevel, string message,
                string note, iLogger logObj = null, Exception exObj = null)
        {
            if (logLevel.LogLevelValue > level.LogLevelValue)
                return;

            db.AddLog(logLevel.LogLevelKeyword, logType.LogTypeKeyword, eventLevel.EventLevelKeyword, DateTime.Now, message, note,
                logObj == null ? null : logObj.GetMetaData(this), exObj == null ? null : exObj.ToString());
        }
    }
}
