using System;

namespace Talmemex.FinancialManagement
{
    /// <summary>
    /// Carries which kind of refill is ready, set once at construction and read-only afterwards.
    /// </summary>
    public class ReplenishReadyEventArgs
    {
        public ReplenishType Type { get; private set; }

        public ReplenishReadyEventArgs(ReplenishType type)
        {
            Type = type;
        }
    }
}
