/*
 * Carries a PaymentProcessingError to handlers of a payment error event. The error type can still
 * be changed after construction.
 */
using System;

namespace Talmemex.FinancialManagement
{
    public class PaymentProccessingErrorEventArgs : EventArgs
    {		
        public PaymentProcessingError ErrorType { 
			get; 
			set;
		}

		public PaymentProccessingErrorEventArgs(PaymentProcessingError error)
		{
			ErrorType = error;
		}
    }
}
