/*
 * Keeps one licence state per process. Static setters record product details, GetInstance builds a
 * single LicenceService whose starting status depends on trialAllowed, and trial days are counted
 * from StartUp. Storing an offline key sets status to Licensed and ending the trial sets it to
 * Unlicensed, and each change calls its handler slot if one is set. LicenceConfig and
 * LicenceEventArgs only hold values, and DiagnosticLog writes formatted lines to the console.
 * SetTrialAllowed has to run before the first GetInstance, because the constructor reads it only
 * once.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace telbetia
{
    enum LicenceStatus
    {
        Unlicensed,
        Trial,
        Licensed,
        LicenceExpired,
        LicenceRevoked
    }
    sealed class LicenceConfig
    {
        private string productName;
        private string productId;
        private string version;
        private bool trialAllowed;
        private bool debugMode;

        public string GetProductName()
        {
            return productName;
        }
        public void SetProductName(string value)
        {
            productName = value;
        }
        public string GetProductId()
        {
            return productId;
        }
        public void SetProductId(string value)
        {
            productId = value;
        }
        public string GetVersion()
        {
            return version;
        }
        public void SetVersion(string value)
        {
            version = value;
        }
        public bool GetTrialAllowed()
        {
            return trialAllowed;
        }
        public void SetTrialAllowed(bool value)
        {
            trialAllowed = value;
        }
        public bool GetDebugMode()
        {
            return debugMode;
        }
        public void SetDebugMode(bool value)
        {
            debugMode = value;
        }
    }
    sealed class LicenceEventArgs : EventArgs
    {
        private bool valid;
        private bool trial;
        private int daysLeft;
        private LicenceStatus status;

        public bool IsValid()
        {
            return valid;
        }
        public void SetIsValid(bool value)
        {
            valid = value;
        }
        public bool IsTrial()
        {
            return trial;
        }
        public void SetIsTrial(bool value)
        {
            trial = value;
        }
        public void SetDaysLeft(int value)
        {
            daysLeft = value;
        }
        public void SetStatus(LicenceStatus value)
        {
            status = value;
        }
    }
    /// <summary>
    /// Both methods pass args straight to string.Format. A placeholder index past args.Length
    /// throws FormatException, and a null args array throws ArgumentNullException. Error lines
    /// differ from Info lines only by the word "error" after the source.
    /// </summary>
    static class DiagnosticLog
    {
        public static void Error(string source, string method, string format, object[] args)
        {
            Console.WriteLine("{0} error in {1}: {2}", source, method, string.Format(format, args));
        }
        public static void Info(string source, string method, string format, object[] args)
        {
            Console.WriteLine("{0} {1}: {2}", source, method, string.Format(format, args));
        }
    }
    /// <summary>
    /// Holds the licence state of this program. There is no licence server: the trial runs for
    /// TrialDays from start-up, and an offline key is only stored once LicenceManager has checked it.
    /// </summary>
    sealed class LicenceService
    {
        private const int TrialDays = 30;
        /// <summary>
        /// Trial clock origin, taken once when the static fields initialise. Because it is UTC,
        /// time-zone and daylight-saving changes don't shift the count.
        /// </summary>
        private static readonly DateTime StartUp = DateTime.UtcNow;
        /// <summary>
        /// GetInstance hands out this one object. After Release clears it, the next GetInstance
        /// builds a new one that reads trialAllowed again.
        /// </summary>
        private static LicenceService instance;
        private static string productName;
        private static string productId;
        private static string version;
        private static bool trialAllowed;
        public static bool DebugMode;

        private LicenceStatus status;
        private string offlineKey;
        private string lastResult;
        private EventHandler<LicenceEventArgs> licenceChangedHandler;
        private EventHandler offlineKeyChangedHandler;

        private LicenceService()
        {
            status = trialAllowed ? LicenceStatus.Trial : LicenceStatus.Unlicensed;
        }
        public static LicenceService GetInstance()
        {
            if (instance == null)
            {
                instance = new LicenceService();
            }
            return instance;
        }
        /// <summary>
        /// Clears the static reference even though it is an instance method. Later GetInstance
        /// calls get a new object with its status reset and with no handlers or stored key.
        /// </summary>
        public void Release()
        {
            instance = null;
        }
        public static string GetProductName()
        {
            return productName;
        }
        public static void SetProductName(string value)
        {
            productName = value;
        }
        public static void SetProductId(string value)
        {
            productId = value;
        }
        public static string GetVersion()
        {
            return version;
        }
        public static void SetVersion(string value)
        {
            version = value;
        }
        public static void SetTrialAllowed(bool value)
        {
            trialAllowed = value;
        }
        public static string GetLogSource()
        {
            return "LicenceService";
        }
        public static bool IsTimeLimited()
        {
            return GetInstance().IsTrial();
        }
        /// <summary>
        /// Drops every character that is not a letter or digit, including Unicode letters such as
        /// é, then upper-cases with the invariant culture. For example, "abcd-12 ef" becomes
        /// "ABCD12EF". A null key throws ArgumentNullException from Where.
        /// </summary>
        public static string NormaliseKey(string key)
        {
            return new string(key.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }
        public LicenceStatus GetStatus()
        {
            return status;
        }
        public bool IsTrial()
        {
            // Needs both conditions, so a trial whose days have run out still reports status Trial
            // while IsTrial returns false.
            return status == LicenceStatus.Trial && GetDaysLeft() > 0;
        }
        public int GetDaysLeft()
        {
            if (status != LicenceStatus.Trial)
            {
                return 0;
            }
            // Casting TotalDays to int truncates the elapsed days. At 12.7 days this gives 30 - 12
            // = 18. From day 30 on the difference is zero or negative, and Math.Max keeps the
            // result at 0.
            return Math.Max(0, TrialDays - (int)(DateTime.UtcNow - StartUp).TotalDays);
        }
        public void EndTrial()
        {
            // The status changes before the handler runs, so GetStatus inside the handler already
            // returns Unlicensed. The args passed carry default values.
            status = LicenceStatus.Unlicensed;
            if (licenceChangedHandler != null)
            {
                licenceChangedHandler(this, new LicenceEventArgs());
            }
        }
        public void SetLastResult(string value)
        {
            lastResult = value;
        }
        public string GetMacAddress()
        {
            // Takes the first non-loopback interface in the order the OS lists them, without
            // checking whether it is up. ToString gives hex digits with no separators. With no
            // such interface the method returns an empty string.
            NetworkInterface network = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return network == null ? string.Empty : network.GetPhysicalAddress().ToString();
        }
        public bool HasValidOfflineKey()
        {
            return offlineKey != null;
        }
        public void StoreOfflineKey(string key)
        {
            offlineKey = key;
            status = LicenceStatus.Licensed;
            OnOfflineKeyChanged();
        }
        public void InvalidateOfflineKey()
        {
            offlineKey = null;
            OnOfflineKeyChanged();
        }
        /// <summary>
        /// Runs after both StoreOfflineKey and InvalidateOfflineKey. Invalidation clears only the
        /// key and leaves the status unchanged. The handler receives EventArgs.Empty, so it has to
        /// query the instance to learn the new state.
        /// </summary>
        private void OnOfflineKeyChanged()
        {
            if (offlineKeyChangedHandler != null)
            {
                offlineKeyChangedHandler(this, EventArgs.Empty);
            }
        }
        public EventHandler<LicenceEventArgs> GetLicenceChangedHandler()
        {
            return licenceChangedHandler;
        }
        public void SetLicenceChangedHandler(EventHandler<LicenceEventArgs> handler)
        {
            licenceChangedHandler = handler;
        }
        public EventHandler GetOfflineKeyChangedHandler()
        {
            return offlineKeyChangedHandler;
        }
        public void SetOfflineKeyChangedHandler(EventHandler handler)
        {
            offlineKeyChangedHandler = handler;
        }
    }
}
