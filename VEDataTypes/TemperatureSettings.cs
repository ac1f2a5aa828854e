namespace VEDataTypes
{
    public class TemperatureSettings
    {
        public const int SensorCount = 5;
        /// <summary>
        /// An invalid sensor reading is reported as 65535, the largest unsigned 16-bit value.
        /// </summary>
        public const int InvalidSensor = 65535;

        /// <summary>
        /// Amount of time (in minutes) the temperature can remain out of bounds
        /// before a warning message is displayed
        /// </summary>
        public int WarnDuration { get; set; }
        /// <summary>
        /// Amount of time (in minutes) the temperature can remain out of bounds
        /// before the machine is shut down (fridge/freezer unplugged)
        /// </summary>
        public int ShutdownDuration { get; set; }
        /// <summary>
        /// Maximum allowed temperature (Celsius) that triggers a warning message
        /// </summary>
        public int MaxTempWarn { get; set; }
        /// <summary>
        /// Maximum allowed temperature (Celsius) that triggers a machine shutdown
        /// </summary>
        public int MaxTempShutdown { get; set; }
        /// <summary>
        /// true if the machine has a remote GPIO shut-off
        /// </summary>
        public bool MachineShutdown { get; set; }
        /// <summary>
        /// true if any temperature monitoring is enabled at all
        /// </summary>
        public bool TemperatureControlEnabled { get; set; }
        /// <summary>
        /// Database ID of the temperature sensor to use
        /// </summary>
        public int ? TempSensorID { get; set; }
        /// <summary>
        /// Calibration offset (in degrees Celsius) of the temperature sensor
        /// </summary>
        public int TempOffset { get; set; }
        /// <summary>
        /// Database ID of the machine which uses this temperature sensor
        /// </summary>
        public int MachineID { get; set; }
        /// <summary>
        /// For debugging only
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// Every value starts at zero or false, so monitoring stays off until
        /// TemperatureControlEnabled is set.
        /// </summary>
        public TemperatureSettings()
        {
        }
    }
}
