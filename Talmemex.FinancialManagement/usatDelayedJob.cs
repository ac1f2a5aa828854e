/*
 * Wraps one remote call as a retryable deferred job. The constructor stores the request, the call
 * and a result handler, and schedules the first try. DoTask runs the call and lets the handler
 * judge the response. On failure it reschedules the job or gives it up.
 */
using System;
using System.Media;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using Talmemex.FinancialManagement;
using VEDataTypes;
namespace Talmemex.FinancialManagement
{
    class usatDelayedJob<Req, Res> : iDelayedExecution
    {
        private Req Request;
        public Res Response { get; private set; }
        public int Interval { get; set; }

        private Func<Req, Res> remoteMethod;
        private Func<Res, bool> resultHandler;

        public usatDelayedJob()
        {
        }
        // properties
        private bool Persist { get; set; }  // retry once a day instead of every Interval seconds
        private int MaxRetry { get; set; }  // 0 retries until the handler reports success
        private int Retries { get; set; }
        public usatDelayedJob(Req req, Res res,
                Func<Req, Res> func,
                Func<Res, bool> handler,
                int interval, bool persist, int maxRetry = 0)
        {
            Request = req;
            Response = res;
            remoteMethod = func;
            resultHandler = handler;
            Interval = interval;
            Persist = persist;
            MaxRetry = maxRetry;

            // A persist job waits until midnight starting the next day, not Interval seconds. For
            // example, created at 14:30 with Interval 60, a non-persist job may retry at 14:31 and
            // a persist job at 00:00 tomorrow.
            AllowNextTry = persist ? DateTime.Now.Date.AddDays(1) : DateTime.Now.AddSeconds(Interval);
        }

        #region iDelayedExecution Members

        public DateTime AllowNextTry { get; private set; }

        public bool JobFinished { get; protected set; }


        public void DoTask()
        {
            try
            {
                Response = remoteMethod(Request);
                JobFinished = resultHandler(Response);
                if (JobFinished)
                    return;
            }
            catch (Exception )
            {
            }

            // A job with a retry limit is given up, as finished, once it has failed that often.
            JobFinished = MaxRetry > 0 && ++Retries >= MaxRetry;
            // Reached when the handler returns false or the call throws. With MaxRetry 3, the
            // third failure brings Retries to 3 and ends the job. With MaxRetry 0 the check
            // short-circuits, so tries continue.
            AllowNextTry = Persist ? DateTime.Now.Date.AddDays(1) : DateTime.Now.AddSeconds(Interval);
        }
        #endregion
    }
}
