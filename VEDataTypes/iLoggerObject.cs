using System;

namespace VEDataTypes
{
    /// <summary>
    /// Central logging sink; records are classified by level, type and event severity.
    /// </summary>
    public interface iLoggerObject
    {
        /// <summary>
        /// Setting the logging debug level
        /// </summary>
        /// <param name="changeLevel">
        /// One of the LoggingLevel static readonly objects. 
        ///ie: LoggingLevel.NORMAL
        /// </param>
        void SetLogLevel(LoggingLevel changeLevel);

        /// <summary>
        /// Primary Logging class.
        /// </summary>
        /// <param name="logLevel">Individual class to build log matrix see: LoggingLevel</param>
        /// <param name="logType">Individual class to build log matrix see: LoggingType</param>
        /// <param name="eventLevel">Individual class to build log matrix see: EventLevel</param>
        /// <param name="message">Event Message Text</param>
        /// <param name="note">General note about event</param>
        /// <param name="logObj">Log Data Meta, defined in the CustomLogFormatter</param>
        /// <param name="exObj">Any exception data that needs to be sent</param>
        void Log(LoggingLevel logLevel, LoggingType logType, EventLevel eventLevel, string message,
                string note, iLogger logObj = null, Exception exObj = null);
    }
}
