/*
 * A job that VEJobList runs after AllowNextTry until JobFinished becomes true.
 */
using System;

namespace VEDataTypes
{
    public interface iDelayedExecution
    {
        void DoTask();
        bool JobFinished { get; }
        System.DateTime AllowNextTry { get; }
    }
}
