namespace VEDataTypes
{
    /// <summary>
    /// Hardware identified by its serial number, then configured from database data.
    /// </summary>
    public interface iVEHardwareComponent
    {
        /// <summary>
        /// Gets the serial number of the component
        /// </summary>
        string DeviceSerial { get; }

        /// <summary>
        /// Sends a string to the device to get the items cleaned serial number
        /// </summary>
        string PollDeviceForID();

        /// <summary>
        /// After the serial and model have been determined,
        /// the component needs to identify some supplemental
        /// configuration details. This is that function
        /// </summary>
        /// <param name="access">
        /// Database Access - the component should decide
        /// what type of information to request.
        /// </param>
        void ConfigureDevice(iDataLayerWrapper access);

        /// <summary>
        /// Data access that the component uses for later lookups.
        /// </summary>
        iDataLayerWrapper Access { set; get; }
    }
}
