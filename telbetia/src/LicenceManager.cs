/*
 * Wraps the shared LicenceService singleton for one product. It tracks a local licensed flag that
 * follows the offline key state and reports changes through an optional status handler. The
 * constructor pushes the product settings into LicenceService and subscribes to its licence and
 * offline-key events. ApplyOfflineKey checks an entered key against one derived from the product
 * name, MAC address and version. Dispose unsubscribes and releases the service.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace telbetia
{
    sealed class LicenceManager : IDisposable
    {
        private bool licensed;
        private EventHandler<LicenceEventArgs> statusHandler;
        private int cachedDays;

        public LicenceManager(LicenceConfig cfgObj) : this(cfgObj.GetProductName(), cfgObj.GetProductId(), cfgObj.GetVersion(), cfgObj.GetTrialAllowed(), cfgObj.GetDebugMode())
        {

        }
        public LicenceManager(string name, string ident, string version, bool trial, bool isDebug)
        {
            // The static product settings are applied before the first GetInstance call in this
            // constructor.
            LicenceService.SetProductName(name);
            LicenceService.SetProductId(ident);
            LicenceService.SetVersion(version);
            LicenceService.SetTrialAllowed(trial);
            LicenceService.DebugMode = isDebug;
            LicenceService service = LicenceService.GetInstance();
            // The handler is chained onto any existing one rather than replacing it. Dispose
            // removes it again, which works because delegates to the same instance method compare
            // equal.
            service.SetLicenceChangedHandler((EventHandler<LicenceEventArgs>)(Delegate.Combine(service.GetLicenceChangedHandler(), new EventHandler<LicenceEventArgs>(OnLicenceChanged))));
            LicenceService service2 = LicenceService.GetInstance();
            service2.SetOfflineKeyChangedHandler((EventHandler)(Delegate.Combine(service2.GetOfflineKeyChangedHandler(), new EventHandler(OnOfflineKeyChanged))));
            // statusHandler is still null here, so any change made by this call raises no event.
            SetLicensed(LicenceService.GetInstance().HasValidOfflineKey());
        }
        public EventHandler<LicenceEventArgs> GetStatusHandler()
        {
            return statusHandler;
        }
        public void SetStatusHandler(EventHandler<LicenceEventArgs> handler)
        {
            statusHandler = handler;
        }
        public bool IsLicensed()
        {
            return licensed;
        }
        /// <summary>
        /// Raises the status event only when the flag actually changes.
        /// </summary>
        private void SetLicensed(bool value)
        {
            if (licensed != value)
            {
                licensed = value;
                RaiseStatusChanged();
            }
        }
        /// <summary>
        /// Valid when the service reports Licensed, when in trial, or when the local flag is set
        /// and the status is neither revoked nor expired. For time-limited products, cachedDays
        /// must also not exceed the days left. For example, the default of 0 passes whenever the
        /// days left are 0 or more.
        /// </summary>
        public bool IsValid()
        {
            bool activeLicence = IsLicensed() && LicenceService.GetInstance().GetStatus() != LicenceStatus.LicenceRevoked && LicenceService.GetInstance().GetStatus() != LicenceStatus.LicenceExpired;
            bool valid = LicenceService.GetInstance().GetStatus() == LicenceStatus.Licensed || IsTrial() || activeLicence;
            if (LicenceService.IsTimeLimited())
            {
                return valid && GetCachedDays() <= LicenceService.GetInstance().GetDaysLeft();
            }
            return valid;
        }
        /// <summary>
        /// Builds the event arguments from live service state each time the event is raised.
        /// </summary>
        public void RaiseStatusChanged()
        {
            if (GetStatusHandler() != null)
            {
                EventHandler<LicenceEventArgs> handler = GetStatusHandler();
                LicenceEventArgs args = new LicenceEventArgs();
                args.SetIsValid(IsValid());
                args.SetIsTrial(LicenceService.GetInstance().IsTrial());
                args.SetDaysLeft(GetDaysLeft());
                args.SetStatus(GetLicenceStatus());
                handler(this, args);
            }
        }

        private void OnLicenceChanged(object sender, LicenceEventArgs e)
        {
            RaiseStatusChanged();
        }
        
        public bool IsTrial()
        {
            return LicenceService.GetInstance().IsTrial();
        }

        public LicenceStatus GetLicenceStatus()
        {
            return LicenceService.GetInstance().GetStatus();
        }

        public int GetDaysLeft()
        {
            return LicenceService.GetInstance().GetDaysLeft();
        }

        /// <summary>
        /// Null or empty keys, an already Licensed status, and a revoked status all return early,
        /// with the last result already cleared.
        /// </summary>
        public void ApplyOfflineKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            LicenceService.GetInstance().SetLastResult(null);
            if (LicenceService.GetInstance().GetStatus() == LicenceStatus.Licensed)
            {
                return;
            }
            if (LicenceService.GetInstance().GetStatus() == LicenceStatus.LicenceRevoked)
            {
                DiagnosticLog.Error(LicenceService.GetLogSource(), "ApplyOfflineKey", "Offline key verification failed - Licence is revoked", new object[0]);
                return;
            }
            key = LicenceService.NormaliseKey(key);
            // The seed is the trimmed lower-case product name, the lower-case MAC address and the
            // trimmed lower-case version, joined with no separators.
            string seed = string.Format("{0}{1}{2}", LicenceService.GetProductName().ToLower().Trim(), LicenceService.GetInstance().GetMacAddress().ToLower(), 
                LicenceService.GetVersion().ToLower().Trim());
            byte [] seedBytes = Encoding.ASCII.GetBytes(seed);
            byte [] hash = Crestron.SimplSharp.Cryptography.MD5.Create().ComputeHash(seedBytes);
            char [] alphabet = new char[]
			{
				'A',
				'C',
				'E',
				'G',
				'J',
				'L',
				'N',
				'P',
				'R',
				'T',
				'V',
				'X',
				'B',
			    'D',
				'F',
				'H'
			};
            string expectedKey = string.Empty;
            // Each of the 16 hash bytes gives two characters, high nibble first. For example, byte
            // 0x3A maps to alphabet[3] then alphabet[10], which is "GV", for 32 characters in all.
            for (int i = 0; i < 32; i++)
            {
                expectedKey += alphabet[((i % 2 != 0) ? (hash[i / 2] & 15) : (hash[i / 2] >> 4))];
            }
            if (expectedKey == key)
            {
                DiagnosticLog.Info(LicenceService.GetLogSource(), "ApplyOfflineKey", "Offline key applied successfully!", new object[0]);
                // A matching key ends any trial before the licence flag is set and the key is
                // stored.
                if (LicenceService.GetInstance().IsTrial())
                {
                    DiagnosticLog.Info(LicenceService.GetLogSource(), "TrialState", "Elevating from trial state to valid offline key.", new object[0]);
                    LicenceService.GetInstance().EndTrial();
                }
                SetLicensed(true);
                LicenceService.GetInstance().StoreOfflineKey(key);
            }
            else
            {
                DiagnosticLog.Info(LicenceService.GetLogSource(), "ApplyOfflineKey", "Invalid offline key entered [{0}] for MAC Address : {1}", new object[]
				{
				 key, LicenceService.GetInstance().GetMacAddress()
				});
                // On a mismatch the stored offline key is invalidated, and the flag is cleared,
                // which raises a change only if it was set.
                LicenceService.GetInstance().InvalidateOfflineKey();
                SetLicensed(false);
            }
        }

        public int GetCachedDays()
        {
            return cachedDays;
        }

        private void SetCachedDays(int days)
        {
            cachedDays = days;
        }

        private void OnOfflineKeyChanged(object sender, EventArgs e)
        {
            SetLicensed(LicenceService.GetInstance().HasValidOfflineKey());
        }

        public void Dispose()
        {
            LicenceService service = LicenceService.GetInstance();
            service.SetLicenceChangedHandler((EventHandler<LicenceEventArgs>)(Delegate.Remove(service.GetLicenceChangedHandler(), new EventHandler<LicenceEventArgs>(OnLicenceChanged))));
            LicenceService service2 = LicenceService.GetInstance();
            service2.SetOfflineKeyChangedHandler((EventHandler)(Delegate.Remove(service2.GetOfflineKeyChangedHandler(), new EventHandler(OnOfflineKeyChanged))));
            LicenceService.GetInstance().Release();
        }
    }
}
