namespace VEDataTypes
{
    /// <summary>
    /// All custom logging mechanisms should implement this interface
    /// </summary>
    public interface iLogger
    {
        /// <summary>
        /// Supplies extra metadata text to go with a log record.
        /// </summary>
        string GetMetaData(iLoggerObject record);
    }
}
