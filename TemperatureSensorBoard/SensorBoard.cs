/*
 * Polls a serial sensor board on a background thread and turns each reply into per-sensor
 * temperatures, a door state and events. The constructor stores the settings and starts the
 * thread. `worker` then loops: it sends a request, reads a 14-byte reply, and subtracts each
 * sensor's offset. It tracks how long each sensor has stayed over its warning and shutdown limits,
 * and raises warning, violation and door events on the polling thread. The `temperatures` array,
 * the violation flags and the settings array are shared between that thread and callers of
 * `Temperatures` and `ResetTemperatureSensor`.
 */
using System;
using System.IO.Ports;
using VEDataTypes;
using System.Threading;

namespace TemperatureSensorBoard
{
    public class SensorBoard
    {
        /// <summary>
        /// `Unknown` is held from construction until the first complete reply has been parsed.
        /// </summary>
        public enum DoorState
        {
            Opened,
            Closed,
            Unknown
        };

        private int[] tempOffset = new int[1];

        //Temperature Short Term Violation Variables
        DateTime[] warnViolationStart = new DateTime[TemperatureSettings.SensorCount];
        DateTime[] shutdownViolationStart = new DateTime[TemperatureSettings.SensorCount];
        bool[] warnViolation = new bool[TemperatureSettings.SensorCount];
        bool[] shutdownViolation = new bool[TemperatureSettings.SensorCount];
        private int DURATION = 60;
        //End Temperature Short Term Violation Variables

        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private int[] temperatures = new int[TemperatureSettings.SensorCount];

        public DoorState DoorStatus
        {
            get;
            set;
        }

        iDataLayerWrapper Access;
        /// <summary>
        /// Keeps the type from being built without a data layer and settings, both of which
        /// `worker` dereferences.
        /// </summary>
        private SensorBoard() { }

        public SensorBoard(iDataLayerWrapper access, TemperatureSettings[] settings)
        {
            this.Access = access;
            // Settings must be assigned before the thread starts, because `worker` indexes them on
            // the first complete reply.
            this.Settings = settings;
            DoorStatus = DoorState.Unknown;
            for (int i = 0; i < TemperatureSettings.SensorCount; i++)
                shutdownViolation[i]=warnViolation[i]= false;
            Thread thrd = new Thread(worker);
            // As a background thread, the endless polling loop does not keep the process alive on
            // shutdown.
            thrd.IsBackground = true;
            thrd.Start();
        }

        private void worker() {
            byte doorstatus = 0x00;
            string port = Access.getSensorBoardPort();
            for (int i = 0; i < TemperatureSettings.SensorCount; i++)
                temperatures[i] = TemperatureSettings.InvalidSensor;
            SerialPort com = null;
            try
            {
                com = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);
                com.Open();
            }
            catch (Exception ex)
            {
                // If the port cannot be opened, polling never starts, and `DoorStatus` stays
                // `Unknown`.
                Access.Log.Log(LoggingLevel.NORMAL, LoggingType.GENERAL, EventLevel.EXCEPTION, "Sensor board port failed", port, null, ex);
                return;
            }
            byte[] req = { (byte)'A' };
            byte[] reply = new byte[100];

            com.ReadTimeout = 1000;
            while (true)
            {
                try
                {
                    com.Write(req, 0, req.Length);
                }
                catch (Exception ex)
                {
                    // The board is gone (e.g. unplugged): the port is released and polling ends.
                    com.Close();
                    Access.Log.Log(LoggingLevel.NORMAL, LoggingType.GENERAL, EventLevel.EXCEPTION, "Sensor board port failed", port, null, ex);
                    return;
                }

                DateTime startread = DateTime.Now;
                com.ReadTimeout = 1000;
                int r = 0;
                // Keeps reading until 14 bytes have arrived or two seconds pass. Timeouts are
                // swallowed, so a silent board yields a short reply, which is skipped. The next
                // request is then sent without the one-second pause.
                while (r < 14 && (DateTime.Now-startread).TotalSeconds < 2) 
                {
                    try
                    {
                        r += com.Read(reply, r, 14);
                    }
                    catch 
                    {
                    }
                }

                //read response, get temperatures
                int j;
                if (r >= 14)
                {
                    // The reply is read as five big-endian pairs starting at byte 1. For example,
                    // bytes 1 and 2 of 0x01 and 0x2C give 300 for sensor slot 0, minus that
                    // sensor's offset.
                    for (j = 0; j < 10; j += 2)//two bytes for each sensor
                    {
                        ushort t = (ushort)((reply[j + 1] << 8) | reply[j + 2]);
                        if (t == TemperatureSettings.InvalidSensor)
                        {
                            temperatures[j / 2] = t; //problem with reading this sensor
                        }
                        else
                            temperatures[j / 2] = t - Settings[j / 2].TempOffset;

                        // A sensor already shut down, or without temperature control, skips both
                        // checks and keeps its flags as they were.
                        if (Settings[j / 2].MachineShutdown || !Settings[j / 2].TemperatureControlEnabled) continue;

                        if (temperatures[j / 2] > Settings[j / 2].MaxTempShutdown)
                        {
                            //Shut down only when the violation lasts longer than the configured duration
                            if (shutdownViolation[j / 2])
                            {
                                // The first reading over the limit only starts the clock. With a
                                // `ShutdownDuration` of 5, a first excess at 10:00:00 shuts the
                                // machine down on the first reading after 10:05:00. The event
                                // fires once, because later passes hit the `continue` above.
                                if (shutdownViolationStart[j / 2].AddMinutes(Settings[j / 2].ShutdownDuration) < DateTime.Now)
                                {
                                    Settings[j / 2].MachineShutdown = true;
                                    OnTemperatureViolation(new TemperatureEventArgs(Settings[j / 2].MachineID, Settings[j / 2].MachineName));
                                }
                            }
                            else
                            {
                                shutdownViolation[j / 2] = true;
                                shutdownViolationStart[j / 2] = DateTime.Now;
                            }
                            //End of Temperature Short Term Violation
                        }
                        else //Clears short duration shutdown violation when non-violation occurs 
                        {
                            shutdownViolation[j / 2] = false;
                        }
                        //Warn only when the violation lasts longer than the configured duration
                        if (temperatures[j / 2] > Settings[j / 2].MaxTempWarn)
                        {
                            if (warnViolation[j / 2])
                            {
                                if (warnViolationStart[j / 2].AddMinutes(Settings[j / 2].WarnDuration) < DateTime.Now)
                                {
                                    // Restarting the clock makes the warning repeat every
                                    // `WarnDuration` minutes for as long as the temperature stays
                                    // over the limit.
                                    warnViolationStart[j / 2] = DateTime.Now;
                                    OnTemperatureWarning(new TemperatureEventArgs(Settings[j / 2].MachineID, Settings[j / 2].MachineName));
                                }
                            }
                            else if(!warnViolation[j / 2])
                            {
                                warnViolation[j / 2] = true;
                                warnViolationStart[j / 2] = DateTime.Now;
                            }
                        }
                        else //Clears short duration violation when non-violation occurs 
                        {
                            // Any reading at or below the limit discards the elapsed time, so the
                            // full duration must pass again before a warning.
                            warnViolation[j / 2] = false;
                        }
                    }
                    //end reading temperatures

                    //set door status
                    byte d = reply[j + 1];
                    // Byte 11 follows the five sensor pairs. Bit 0 clear means open, and set means
                    // closed.
                    if ((d & 0x1) == 0)
                    {
                        DoorStatus = DoorState.Opened;
                    }
                    else
                    {
                        DoorStatus = DoorState.Closed;
                    }

                    // `doorstatus` starts at 0 (open), so a door that is closed on the first reply
                    // raises a close event, and one that is open raises nothing.
                    if (doorstatus != (d & 0x1))
                    {
                        // A change away from a previous value of 1 is a closed-to-open transition.
                        // Otherwise it is open-to-closed.
                        if (doorstatus != 0)
                        {
                            Access.AddDEXEvent(DEXEventTypes.DEX_DOOR_OPEN, string.Empty, System.DateTime.Now, 0);
                            onDoorOpen();
                        }
                        else
                        {
                            Access.AddDEXEvent(DEXEventTypes.DEX_DOOR_CLOSE, string.Empty, System.DateTime.Now, 0);
                            onDoorClose();
                        }
                    }
                    doorstatus = (byte)(d & 0x1);
                    //finished with door status

                    System.Threading.Thread.Sleep(1000);
                }

            }
        }


        /// <summary>
        /// The getter is private, but the array can be replaced at any time. The polling loop reads
        /// the property on every pass, so a new array takes effect on the next reply.
        /// </summary>
        public TemperatureSettings[] Settings
        {
            private get;
            set;
        }

        /// <summary>
        /// `sensorid` is 1-based, matching `TempReading.ID`, so 0 throws. Clearing the shutdown
        /// flag resumes checks on the next reply. Because the violation clock also restarts, a
        /// still-hot sensor needs another full duration before it shuts down again.
        /// </summary>
        public void ResetTemperatureSensor(int sensorid)
        {
            Settings[sensorid - 1].MachineShutdown = false;
            warnViolation[sensorid - 1] = false;
            shutdownViolation[sensorid - 1] = false;
        }

        /// <summary>
        /// Builds a fresh snapshot on each call, pairing each slot with the machine in the matching
        /// settings entry. This requires at least as many settings as sensor slots.
        /// </summary>
        public TempReading[] Temperatures
        {
            get
            {
                TempReading[] ret = new TempReading[temperatures.Length];
                int id = 0;
                foreach (int t in temperatures)
                {
                    TempReading temp = new TempReading();
                    temp.Temperature=t;
                    temp.MachineID=Settings[id].MachineID;
                    temp.ID=id+1;

                    ret[id++] = temp;
                }

                return ret;
            }
        }


        public event EventHandler<TemperatureEventArgs> TemperatureWarning;
        public event EventHandler<TemperatureEventArgs> TemperatureViolation;
        public event EventHandler<EventArgs> DoorOpen;
        public event EventHandler<EventArgs> DoorClose;

        void onDoorClose()
        {
            var handler = DoorClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        void onDoorOpen()
        {
            var handler = DoorOpen;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copying the delegate to a local first means an unsubscribe between the null check and
        /// the call cannot cause a null dereference. Handlers run on the polling thread.
        /// </summary>
        private void OnTemperatureWarning(TemperatureEventArgs e)
        {
            var handler = TemperatureWarning;
            if (handler != null)
                handler(this, e);
        }
        private void OnTemperatureViolation(TemperatureEventArgs e)
        {
            var handler = TemperatureViolation;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// Identifies the machine whose sensor crossed a warning or shutdown limit.
    /// </summary>
    public class TemperatureEventArgs : EventArgs
    {
        public int MachineID { get; private set; }
        public string MachineName { get; private set; }
        public TemperatureEventArgs(int id, string name)
        {
            MachineID = id;
            MachineName = name;
        }
    }

    /// <summary>
    /// `ID` is the 1-based sensor number that `ResetTemperatureSensor` expects. `Temperature` is
    /// either offset-corrected or the invalid-sensor marker.
    /// </summary>
    public class TempReading
    {
        public int MachineID { get; set; }
        public int ID { get; set; }
        public int Temperature { get; set; }
    }
}
