/*
 * Tracks when a message expires and reports the remaining seconds to a callback. The constructor
 * checks once against the current UTC time. While more than 15 minutes remain, nothing else
 * happens unless CheckExpiration is called again. Once 15 minutes or fewer remain, a timer ticks
 * every minute, then every second in the last minute, until expiry or Terminate. Shared flags are
 * read and written under objLock, while callbacks are raised outside it.
 */
using System;

namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// This class never passes a negative remainingSeconds; past-due values are reported as 0.
    /// </summary>
    public delegate void ExpirationCallback(long messageId, long remainingSeconds);
    
    public class ExpirationChecker
    {
        public long MessageId { get; private set; }
        public bool IsExpired
        {
            get { return isExpired(); }
        }
        
        private object objLock = new object();
        private bool raiseSecondsEvent;
        private bool expired;
        private bool terminating;
        private System.Threading.Timer localTimer;
        private ExpirationCallback externalCallback;
        private bool internalHandling;
        /// <summary>
        /// Compared against DateTime.UtcNow, so it is expected to hold a UTC time.
        /// </summary>
        private DateTime finalDate;

        public ExpirationChecker(long messageId, DateTime date, ExpirationCallback callback, bool countSeconds)
        {
            this.finalDate = date;
            this.MessageId = messageId;
            this.externalCallback = callback;
            this.terminating = false;
            this.raiseSecondsEvent = countSeconds;

            CheckExpiration(DateTime.UtcNow);
        }

        public void CheckExpiration(DateTime checkDate)
        {
            long remainingSeconds = 0; ;
            lock (objLock)
            {
                // Once the timer has taken over, external checks no longer recompute the state.
                if (!terminating && !internalHandling)
                {
                    // Truncates toward zero, so 90.7 seconds left becomes 90. That is below the
                    // 900-second (15-minute) threshold, so the timer starts.
                    remainingSeconds = (long)finalDate.Subtract(checkDate).TotalSeconds;
                    if (remainingSeconds <= 0)
                    {
                        expired = true;
                    }
                    else if (remainingSeconds <= hoursMinutesToSeconds(0, 15))
                    {
                        startInternalTimeHandling();
                    }
                }
            }

            // Raised after the lock is released, so the callback does not run while other threads
            // wait on objLock.
            raiseCallback(remainingSeconds);
        }

        /// <summary>
        /// Once set, timer ticks skip all work and CheckExpiration stops recomputing.
        /// </summary>
        public void Terminate()
        {
            lock (objLock)
            {
                this.terminating = true;
            }
        }

        private void setExpired(bool expired)
        {
            lock (objLock)
            {
                expired = true;
            }
        }
        private bool isExpired()
        {
            bool currentValue = false;
            lock (objLock)
            {
                currentValue = this.expired;
            }

            return currentValue;
        }

        private long hoursMinutesToSeconds(int hours, int minutes)
        {
            return hours * 60 * 60 + minutes * 60;
        }
        private void startInternalTimeHandling()
        {
            if (!terminating)
            {
                this.internalHandling = true;
                long secondsToExpire = (long)finalDate.Subtract(DateTime.UtcNow).TotalSeconds;
                // With 600 seconds left, the timer ticks every 60000 ms; with 45 seconds left, it
                // ticks every 1000 ms.
                long interval = secondsToExpire <= hoursMinutesToSeconds(0, 1) ? 1000 : 1000 * 60;
                setupInternalTimer(interval);
            }
        }
        private void setupInternalTimer(long timerInterval)
        {
            releaseInternalTimer();
            // Due time and period are equal, so the first tick arrives one interval after setup.
            localTimer = new System.Threading.Timer(internalTimerHandler, null, timerInterval, timerInterval);
        }
        private void releaseInternalTimer()
        {
            if (localTimer != null)
            {
                localTimer.Dispose();
                localTimer = null;
            }
        }
        private void internalTimerHandler(object state)
        {
            bool raiseCallback = false;
            long remainingSeconds = (long)finalDate.Subtract(DateTime.UtcNow).TotalSeconds;
            lock (objLock)
            {
                if (!terminating)
                {
                    if (remainingSeconds <= 0)
                    {
                        this.expired = true;
                        // Stops ticking after the expiry tick; the callback still fires once more,
                        // with 0.
                        releaseInternalTimer();
                    }
                    else if (remainingSeconds <= hoursMinutesToSeconds(0, 1))
                    {
                        // Recreates the timer with one-second ticks on each tick in the last
                        // minute. While more than a minute remains, the existing minute timer
                        // keeps running.
                        setupInternalTimer(1000);
                    }

                    raiseCallback = true;
                }
            }

            if (raiseCallback)
            {
                this.raiseCallback(remainingSeconds);
            }
        }
        private void raiseCallback(long remainingSeconds)
        {
            if (this.externalCallback != null)
            {
                if (remainingSeconds < 0)
                {
                    this.externalCallback(MessageId, 0);
                }
                else
                {
                    this.externalCallback(MessageId, remainingSeconds);
                }
            }
        }
    }
}
