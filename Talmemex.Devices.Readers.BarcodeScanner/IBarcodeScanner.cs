/*
 * A scanner that runs on its own after Start, reports through four events and stops on Stop.
 * ComPortScanner implements it over a serial port.
 */
using System;

namespace Talmemex.Devices.Readers.BarcodeScanner
{
    public interface iBarcodeScanner
    {
        event EventHandler<BarcodeScannerEventArgs> BarcodeScanned;
        event EventHandler<BarcodeScannerEventArgs> BarcodeConnectionFailed;
        event EventHandler<BarcodeScannerEventArgs> BarcodeDisconnected;
        event EventHandler<BarcodeScannerEventArgs> BarcodeConnected;
        void Start();
        void Stop();
    }
}
