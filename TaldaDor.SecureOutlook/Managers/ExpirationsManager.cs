/*
 * Polls a list of ExpirationChecker objects, one per registered message, from a
 * System.Threading.Timer. Each tick asks every checker not yet expired to CheckExpiration against
 * the current UTC time, then terminates and removes those that already report IsExpired. A checker
 * that becomes expired during one tick is therefore removed on the next tick, up to 15 minutes
 * later. _objLock guards the list because timer callbacks run on thread-pool threads at the same
 * time as add and remove calls.
 */
using System;
using System.Collections.Generic;
using TaldaDor.SecureOutlook.Managers;

namespace TaldaDor.SecureOutlook.Managers
{
    public class ExpirationsManager
    {

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private List<ExpirationChecker> _checkers;
        private object _objLock = new object();
        private DateTime _lastCheck;
        private System.Threading.Timer _timer;

        public ExpirationsManager()
        {
            this._lastCheck = DateTime.UtcNow;
            this._checkers = new List<ExpirationChecker>();
            // A due time of 0 runs the first check at once, and the 900000 ms period gives one
            // check every 15 minutes.
            this._timer = new System.Threading.Timer(checkIntervalCallback, null, 0, 900000);
            
        }
        
        /// <summary>
        /// Registering the same message id twice adds two checkers; RemExpirarionChecker removes
        /// only the first.
        /// </summary>
        public void AddExpirationChecker(long messageId, DateTime expirationDate, ExpirationCallback callback, bool countSeconds = false)
        {
            this.log.Debug("Aggiunta controllo di scadenza per messageId:{0} con data finale: {1}", messageId,expirationDate);
            lock (this._objLock)
            {
              
            ExpirationChecker checker = new ExpirationChecker(messageId, expirationDate, callback,countSeconds);
            this._checkers.Add(checker);
            }

            
        }

        public void RemExpirarionChecker(long messageId)
        {
            this.log.Debug("Rimozione controllo di scadenza per messageId:{0}", messageId);
            lock (this._objLock)
            {

                ExpirationChecker checkerToRemove = null;
                foreach (ExpirationChecker checker in this._checkers)
                {
                    if (checker.MessageId == messageId)
                    {
                        checkerToRemove = checker;
                        break;
                    }

                }

                // An unknown message id changes nothing; a checker that is found is terminated
                // before it leaves the list.
                if (checkerToRemove != null)
                {
                    checkerToRemove.Terminate();
                    this._checkers.Remove(checkerToRemove);
                }
            }
        }

        private void checkIntervalCallback( Object state)
        {
            List<ExpirationChecker> expiredCheckers = new List<ExpirationChecker>();

            DateTime data = DateTime.UtcNow;
            this._lastCheck = data;
            lock (this._objLock)
            {
                if (this._checkers != null)
                {
                    // Expired checkers are collected and removed after this loop, because removing
                    // from a List while a foreach walks it throws InvalidOperationException.
                    foreach (ExpirationChecker checker in this._checkers)
                    {
                        if (checker.IsExpired)
                        {
                            expiredCheckers.Add(checker);
                            continue;
                        }
                        
                        checker.CheckExpiration(data);

                    }

                    foreach (ExpirationChecker checker in expiredCheckers)
                    {
                        this.log.Debug("Rilevata scadenza tempo per messageId: {0}", checker.MessageId);

                        checker.Terminate();
                        this._checkers.Remove(checker);

                    }
                }
            }
        }
    }
}
