/*
 * Carries one scanner event's payload: the text, a private copy of the raw bytes, and a status or
 * error message. A null byte array becomes an empty one, so BarcodeData is never null.
 */
using System;
using System.Collections.Generic;

namespace Talmemex.Devices.Readers.BarcodeScanner
{
    public class BarcodeScannerEventArgs
    {
        public String BarcodeString { get; private set; }
        public byte[] BarcodeData { get; private set; }
        public String ErrorMessage { get; private set; }
        public BarcodeScannerEventArgs(String sbarcode, byte[] bbarcode, String error = "")
        {
            BarcodeString = sbarcode;
            if (bbarcode != null)
            {
                BarcodeData = new Byte[bbarcode.Length];
                bbarcode.CopyTo(BarcodeData, 0);
            }
            else BarcodeData = new byte[] { };
            ErrorMessage = error;
        }

    }
}
