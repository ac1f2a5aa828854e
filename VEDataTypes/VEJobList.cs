/*
 * Runs queued iDelayedExecution jobs on a single below-normal-priority background thread that the
 * constructor starts. addJob can be called from any thread because the queue is a
 * BlockingCollection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace VEDataTypes
{
    public class VEJobList
    {
        private BlockingCollection<iDelayedExecution> queue = new BlockingCollection<iDelayedExecution>();
        private iDelayedExecution curTask;
        private Thread runTrd;
        public VEJobList()
        {
            runTrd = new Thread(run);
            runTrd.Priority = ThreadPriority.BelowNormal;
            runTrd.IsBackground = true;
            runTrd.Start();
        }
        public void addJob(iDelayedExecution item)
        {
            queue.Add(item);
        }
        private int PollPeriod { get; set; }
        private void run()
        {
            PollPeriod = 5000;
            while (true)
            {
                var delayedItems = new List<iDelayedExecution>();
                // This loop waits while the queue is empty. Each job it takes is either run or put
                // back at the end, so a job that is not yet due or not finished keeps cycling
                // until JobFinished is true.
                foreach (var item in queue.GetConsumingEnumerable())
                {
                    if (item.AllowNextTry <= DateTime.Now)
                    {
                        // A job that throws is retried in its turn like an unfinished one.
                        try { item.DoTask(); }
                        catch (Exception) { }
                        if (!item.JobFinished)
                            queue.Add(item);
                    }
                    else
                        queue.Add(item);

                    // This pause keeps the loop from spinning when every queued job is still
                    // waiting for its AllowNextTry time.
                    Thread.Sleep(10);
                }
                Thread.Sleep(this.PollPeriod);
            }
        }

    }
}
