/*
 * Declares the card types and the reader contract: a swipe event, a serial and a reader type, on
 * top of the shared logger and hardware-component interfaces.
 */
using System;

namespace Talmemex.Devices.Readers.MagStripeReader
{
    public enum CardType
    {
        CREDIT_DEBIT,
        MORE,
        UNKNOWN,
        INVALID,
        ERROR,
        NA
    }

    public interface iMagstripeReader : VEDataTypes.iLogger, VEDataTypes.iVEHardwareComponent
    {
        event EventHandler<MagStripeReaderEventArgs> MagstripeScanned;

        string DeviceSerial { get; }
        int ReaderType { get; set; }
    }
}
