/*
 * Connects the SIMPL+ module to one Apple TV over TCP, turning inputs into protocol messages and
 * the device's messages into outputs. Initialise loads a config and sets up the licence once.
 * Connect then resolves the address, connects, runs a two-step proof exchange and a session start,
 * raising one output per step. A background reader thread parses each incoming frame and drives
 * the power, now-playing, text and app-list outputs. Input calls send from the caller's thread,
 * and only while a session is active and the licence valid. Set-up and teardown run under sync,
 * and frame writes run under sendLock.
 */
using Crestron.SimplSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using telbetia;

namespace Ultamation.SimplSharp.CompanionLink
{
    /// <summary>
    /// One Apple TV as the SIMPL+ module sees it: each input of the module is a call here, and each
    /// output is driven through one of the Update delegates.
    /// </summary>
    public class CLinkSPlus
    {
        public delegate void SPlusUshortDelegate(ushort value);
        public delegate void SPlusStringDelegate(SimplSharpString value);

        /// <summary>
        /// These are frame type bytes: 5 opens pair-verify, 6 carries its second step and 8 carries
        /// every message after it. ReadFrame only traces the type it receives and never checks it.
        /// </summary>
        private const byte VerifyStart = 5;
        private const byte VerifyNext = 6;
        private const byte Message = 8;

        /// <summary>
        /// Each output delegate stays null until the module assigns it. Raise skips a null one, so
        /// anything raised before the wiring is done drives nothing.
        /// </summary>
        public SPlusUshortDelegate UpdateConfigLoaded { get; set; }
        public SPlusUshortDelegate UpdateTrialModeActive { get; set; }
        public SPlusUshortDelegate UpdateLicenceKeyOk { get; set; }
        public SPlusUshortDelegate UpdateAppleTvFound { get; set; }
        public SPlusUshortDelegate UpdateAppleTvConnected { get; set; }
        public SPlusUshortDelegate UpdateAppleTvVerified { get; set; }
        public SPlusUshortDelegate UpdateAppleTvSessionActive { get; set; }
        public SPlusUshortDelegate UpdateAppList { get; set; }
        public SPlusStringDelegate UpdateCurrentText { get; set; }
        public SPlusUshortDelegate UpdateTextFocus { get; set; }
        public SPlusUshortDelegate UpdatePowerAwake { get; set; }
        public SPlusUshortDelegate UpdatePowerAsleep { get; set; }
        public SPlusUshortDelegate UpdatePowerScreensaver { get; set; }
        public SPlusUshortDelegate UpdateNowPlayingIsPlaying { get; set; }
        public SPlusUshortDelegate UpdateNowPlayingIsPaused { get; set; }
        public SPlusUshortDelegate UpdateNowPlayingNotPlaying { get; set; }
        public SPlusStringDelegate UpdateNowPlayingTitle { get; set; }
        public SPlusStringDelegate UpdateNowPlayingDuration { get; set; }
        public SPlusStringDelegate UpdateNowPlayingPosition { get; set; }
        /// <summary>
        /// 1 prints each frame sent and received.
        /// </summary>
        public ushort DebugIsOn { get; set; }

        /// <summary>
        /// Held by Initialise, ResetConnection and the reader thread's cleanup, so connection
        /// set-up and teardown never interleave. Input calls don't take it and read stream and
        /// sessionActive directly.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Serialises frame writes, so an input call and Connect sending at the same moment can't
        /// interleave the bytes of two frames on the stream.
        /// </summary>
        private readonly object sendLock = new object();
        /// <summary>
        /// Created by the first Initialise whose config loads and kept afterwards, so a LicenceKey
        /// changed in the file later is not applied again.
        /// </summary>
        private LicenceManager licence;
        private string address;
        private int port;
        private Guid deviceId;
        private byte[] identity;
        private string licenceKey;
        private TcpClient client;
        private NetworkStream stream;
        /// <summary>
        /// Written under sync but read without it by SendMessage on the caller's thread, which is
        /// why it is volatile.
        /// </summary>
        private volatile bool sessionActive;
        /// <summary>
        /// The reader thread replaces this list whole and never changes it in place. A reader that
        /// takes the reference once therefore sees one consistent list.
        /// </summary>
        private List<KeyValuePair<string, string>> apps = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Reads CompanionLink/name.cfg, checks the licence, then connects, verifies and starts a
        /// session, driving one output for each step. A repeat call closes and starts again.
        /// </summary>
        public void Initialise(SimplSharpString name)
        {
            lock (sync)
            {
                // Closing first means a repeat call drops the old connection and lowers its
                // outputs before the new config is read.
                Close();
                bool loaded = LoadConfig(name.ToString());
                Raise(UpdateConfigLoaded, loaded);
                if (!loaded)
                {
                    return;
                }
                if (licence == null)
                {
                    LicenceConfig licenceConfig = new LicenceConfig();
                    licenceConfig.SetProductName("CompanionLink");
                    licenceConfig.SetVersion("4.03");
                    licenceConfig.SetTrialAllowed(true);
                    licence = new LicenceManager(licenceConfig);
                    licence.SetStatusHandler(OnLicenceStatus);
                    // licenceKey is null when the file has no LicenceKey line. RaiseStatusChanged
                    // then reports through OnLicenceStatus, driving the trial and key outputs.
                    licence.ApplyOfflineKey(licenceKey);
                    licence.RaiseStatusChanged();
                }
                // Without a valid licence no connection is tried, so the found, connected,
                // verified and session outputs are not driven. Connect runs under sync, so a
                // second Initialise or ResetConnection waits until this attempt finishes or fails.
                if (licence.IsValid())
                {
                    Connect();
                }
            }
        }
        public void ResetConnection()
        {
            lock (sync)
            {
                // Does nothing before a licence exists or while it is invalid. Otherwise it
                // reconnects with the address, port and identity of the last loaded config,
                // without rereading the file.
                if (licence != null && licence.IsValid())
                {
                    Close();
                    Connect();
                }
            }
        }
        public void Up(ushort state)
        {
            // Each button input forwards its code and level. The inputs use codes 1 to 9 and 11 to
            // 14; no input sends 10.
            SendButton(1, state);
        }
        public void Down(ushort state)
        {
            SendButton(2, state);
        }
        public void Left(ushort state)
        {
            SendButton(3, state);
        }
        public void Right(ushort state)
        {
            SendButton(4, state);
        }
        public void Menu(ushort state)
        {
            SendButton(5, state);
        }
        public void Select(ushort state)
        {
            SendButton(6, state);
        }
        public void Tv(ushort state)
        {
            SendButton(7, state);
        }
        public void VolumeUp(ushort state)
        {
            SendButton(8, state);
        }
        public void VolumeDown(ushort state)
        {
            SendButton(9, state);
        }
        public void Screensaver(ushort state)
        {
            SendButton(11, state);
        }
        public void Sleep(ushort state)
        {
            SendButton(12, state);
        }
        public void Wake(ushort state)
        {
            SendButton(13, state);
        }
        public void PlayPause(ushort state)
        {
            SendButton(14, state);
        }
        public void GetInputText()
        {
            // The device's answer arrives on the reader thread and sets the focus and text outputs
            // in HandleMessage.
            SendMessage("_tiStart", new PlistDictionary());
        }
        public void TextEntry(SimplSharpString text)
        {
            PlistDictionary content = new PlistDictionary();
            content["_tiText"] = new PlistValue<string>(text.ToString());
            SendMessage("_tiC", content);
        }
        public void RefreshAppList()
        {
            SendMessage("FetchLaunchableApplicationsEvent", new PlistDictionary());
        }
        /// <summary>
        /// Looks the name up in the last list received, and the first app with that name wins. An
        /// unknown name, or one asked for before any list has arrived, sends nothing.
        /// </summary>
        public void LaunchAppByName(SimplSharpString name)
        {
            foreach (KeyValuePair<string, string> app in apps)
            {
                if (app.Value == name.ToString())
                {
                    PlistDictionary content = new PlistDictionary();
                    content["_bundleID"] = new PlistValue<string>(app.Key);
                    SendMessage("_launchApp", content);
                    return;
                }
            }
        }
        /// <summary>
        /// The name of app index (0-based) in the last list the Apple TV sent, or empty.
        /// </summary>
        public SimplSharpString GetAppName(ushort index)
        {
            List<KeyValuePair<string, string>> list = apps;
            // With three apps, indexes 0 to 2 give names and 3 or more give an empty string.
            return index < list.Count ? list[index].Value : string.Empty;
        }

        private bool LoadConfig(string name)
        {
            // The path is relative to the process's working directory: name "Lounge" gives
            // CompanionLink/Lounge.cfg.
            string path = Path.Combine("CompanionLink", name + ".cfg");
            if (!File.Exists(path))
            {
                return false;
            }
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                // split > 0 skips lines with no '=' and lines with an empty key, and a later line
                // with the same key wins. The value keeps any further '=', so "Identity=abc="
                // gives Identity the value "abc=".
                if (split > 0)
                {
                    settings[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            // The fields are assigned one at a time, so a failure partway keeps the earlier fields
            // from this file and the later ones from the previous load. Returning false stops
            // Initialise before any of them is used.
            try
            {
                address = settings["Address"];
                port = int.Parse(settings["Port"]);
                deviceId = Guid.Parse(settings["DeviceId"]);
                identity = Convert.FromBase64String(settings["Identity"]);
            }
            catch (Exception e) when (e is KeyNotFoundException || e is FormatException || e is OverflowException)
            {
                return false;
            }
            settings.TryGetValue("LicenceKey", out licenceKey);
            return true;
        }
        private void OnLicenceStatus(object sender, LicenceEventArgs e)
        {
            // A trial licence gives trial 1 and key-ok 0; only a valid non-trial licence gives
            // key-ok 1.
            Raise(UpdateTrialModeActive, e.IsTrial());
            Raise(UpdateLicenceKeyOk, e.IsValid() && !e.IsTrial());
        }
        /// <summary>
        /// The start after the config and the licence: resolve, connect, pair-verify, start the session.
        /// </summary>
        private void Connect()
        {
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(address);
            }
            catch (SocketException)
            {
                addresses = new IPAddress[0];
            }
            Raise(UpdateAppleTvFound, addresses.Length > 0);
            if (addresses.Length == 0)
            {
                return;
            }
            TcpClient tcp = new TcpClient();
            try
            {
                // This overload tries each resolved address in turn until one accepts.
                tcp.Connect(addresses, port);
            }
            catch (SocketException)
            {
                tcp.Dispose();
                Raise(UpdateAppleTvConnected, false);
                return;
            }
            // From here on client holds the connection even if verification or the session start
            // fails. The next Close disposes it and lowers the connected output.
            client = tcp;
            stream = tcp.GetStream();
            Raise(UpdateAppleTvConnected, true);
            bool verified;
            try
            {
                verified = Verify(stream);
            }
            catch (Exception)
            {
                verified = false;
            }
            Raise(UpdateAppleTvVerified, verified);
            if (!verified)
            {
                return;
            }
            try
            {
                // The reply to the session start is read here, before the reader thread exists, so
                // it never reaches HandleMessage and its content is not checked.
                SendFrame(stream, Message, NewMessage("_sessionStart", new PlistDictionary()));
                ReadFrame(stream);
            }
            catch (Exception)
            {
                return;
            }
            // Must be set before the queries below, because SendMessage drops every message while
            // it is false.
            sessionActive = true;
            Raise(UpdateAppleTvSessionActive, true);
            // The thread gets this TcpClient so that, when it ends, it can tell whether its
            // connection is still the current one.
            new Thread(ReadMessages) { IsBackground = true }.Start(tcp);
            // These ask for power, now playing and the app list. The answers come back through the
            // reader thread and set the matching outputs.
            SendMessage("SystemStatus", new PlistDictionary());
            SendMessage("NowPlaying", new PlistDictionary());
            RefreshAppList();
        }
        private bool Verify(NetworkStream link)
        {
            // The session's steps run in this order: initialise, load ephemeral keys, send the key
            // and session id, then set the peer key and check its proof. After that it derives the
            // session key, computes and sends its own proof, and finally needs "ok" to be true.
            PairingSession session = new PairingSession();
            session.Initialize(Guid.NewGuid(), identity, deviceId);
            session.LoadEphemeralKeys();
            PlistDictionary start = new PlistDictionary();
            start["pk"] = NewData(session.GetEphemeralPublicKey());
            start["sid"] = new PlistValue<string>(session.GetSessionId().ToString());
            SendFrame(link, VerifyStart, start);
            PlistDictionary reply = ReadFrame(link);
            session.SetPeerPublicKey(((PlistData)reply["pk"]).GetBytes());
            if (!session.VerifyProof(((PlistData)reply["proof"]).GetBytes()))
            {
                return false;
            }
            session.DeriveSessionKey();
            session.ComputeProof();
            PlistDictionary next = new PlistDictionary();
            next["proof"] = NewData(session.GetProof());
            SendFrame(link, VerifyNext, next);
            // A missing "ok", or one that is not a bool, counts as a refusal.
            PlistValue<bool> ok = ReadFrame(link)["ok"] as PlistValue<bool>;
            return ok != null && ok.GetValue();
        }
        /// <summary>
        /// Closes the connection, if any, and drops connected, verified and session to 0.
        /// </summary>
        private void Close()
        {
            // With no connection it raises nothing, so a first Initialise leaves the connected,
            // verified and session outputs untouched.
            if (client == null)
            {
                return;
            }
            // Cleared before the dispose so SendMessage stops before the stream goes away.
            sessionActive = false;
            // Disposing makes the reader thread's blocked read throw, ending its loop. By the time
            // it takes sync, client is no longer its own, so it does not close again.
            client.Dispose();
            client = null;
            stream = null;
            Raise(UpdateAppleTvConnected, false);
            Raise(UpdateAppleTvVerified, false);
            Raise(UpdateAppleTvSessionActive, false);
        }
        private void ReadMessages(object state)
        {
            TcpClient own = (TcpClient)state;
            try
            {
                NetworkStream from = own.GetStream();
                while (true)
                {
                    HandleMessage(ReadFrame(from));
                }
            }
            catch (Exception)
            {
                // The connection has dropped, or was closed here.
            }
            lock (sync)
            {
                // A reader whose connection has already been replaced by Initialise or
                // ResetConnection just exits, leaving the new connection alone.
                if (client == own)
                {
                    Close();
                }
            }
        }
        private void HandleMessage(PlistDictionary message)
        {
            // A "_c" that is not a dictionary is treated as empty, so the getters below return 0
            // or an empty string.
            PlistDictionary content = message["_c"] as PlistDictionary ?? new PlistDictionary();
            // Message names not listed here are ignored.
            switch (GetString(message, "_i"))
            {
                case "SystemStatus":
                    // 1 is asleep, 2 screensaver and 3 awake. Any other value, including the 0
                    // given for a missing or non-integer state, lowers all three.
                    int power = GetInt(content, "state");
                    Raise(UpdatePowerAsleep, power == 1);
                    Raise(UpdatePowerScreensaver, power == 2);
                    Raise(UpdatePowerAwake, power == 3);
                    break;
                case "NowPlaying":
                    // 0 is not playing, 1 playing and 2 paused. A value outside these lowers all
                    // three.
                    int playback = GetInt(content, "state");
                    Raise(UpdateNowPlayingIsPlaying, playback == 1);
                    Raise(UpdateNowPlayingIsPaused, playback == 2);
                    Raise(UpdateNowPlayingNotPlaying, playback == 0);
                    Raise(UpdateNowPlayingTitle, GetString(content, "title"));
                    // Seconds become TimeSpan's default text: 125 gives "00:02:05" and 90000 gives
                    // "1.01:00:00".
                    Raise(UpdateNowPlayingDuration, TimeSpan.FromSeconds(GetInt(content, "duration")).ToString());
                    Raise(UpdateNowPlayingPosition, TimeSpan.FromSeconds(GetInt(content, "position")).ToString());
                    break;
                case "FetchLaunchableApplicationsEvent":
                    // Bundle ids come from the keys and names from their values, in the order
                    // GetKeys gives. A name that is not a string becomes empty.
                    apps = content.GetKeys().Select(id => new KeyValuePair<string, string>(id, GetString(content, id))).ToList();
                    if (UpdateAppList != null)
                    {
                        // The output carries the count itself, for example 12, rather than a 0 or
                        // 1 level.
                        UpdateAppList((ushort)apps.Count);
                    }
                    break;
                case "_tiStart":
                case "_tiC":
                    // A missing or non-bool focus reads as 0.
                    PlistValue<bool> focus = content["_tiFocus"] as PlistValue<bool>;
                    Raise(UpdateTextFocus, focus != null && focus.GetValue());
                    Raise(UpdateCurrentText, GetString(content, "_tiText"));
                    break;
            }
        }
        private void SendButton(int code, ushort state)
        {
            PlistDictionary content = new PlistDictionary();
            // Any nonzero level sends 1 (press) and 0 sends 2 (release), so Up(1) sends _hBtS 1
            // with _hidC 1, and Up(0) sends _hBtS 2.
            content["_hBtS"] = new PlistValue<int>(state != 0 ? 1 : 2);
            content["_hidC"] = new PlistValue<int>(code);
            SendMessage("_hidC", content);
        }
        /// <summary>
        /// Sends one message while a session is active and the licence valid; otherwise does nothing.
        /// </summary>
        private void SendMessage(string name, PlistDictionary content)
        {
            // The stream is read once, so a Close on another thread can't null it between the
            // check and the write.
            NetworkStream target = stream;
            // The checks run left to right, so licence is only consulted once a session exists,
            // and a session exists only after a licence was created.
            if (!sessionActive || target == null || !licence.IsValid())
            {
                return;
            }
            try
            {
                SendFrame(target, Message, NewMessage(name, content));
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The reader thread notices the drop.
            }
        }
        private static PlistDictionary NewMessage(string name, PlistDictionary content)
        {
            PlistDictionary message = new PlistDictionary();
            message["_i"] = new PlistValue<string>(name);
            message["_c"] = content;
            return message;
        }
        private static PlistData NewData(byte[] bytes)
        {
            return new PlistData(bytes, 0L, bytes.Length);
        }
        private void SendFrame(NetworkStream target, byte type, PlistDictionary payload)
        {
            byte[] body = BinaryPlist.Serialize(new PlistDocument(payload));
            byte[] frame = new byte[4 + body.Length];
            frame[0] = type;
            // The length takes three big-endian bytes, so a body must stay under 16,777,216 bytes.
            // A 300-byte body gives the header bytes 0x00 0x01 0x2C.
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Array.Copy(body, 0, frame, 4, body.Length);
            // The trace comes before the write, so a frame whose write fails is still printed as
            // sent.
            Trace("sent", type, payload);
            lock (sendLock)
            {
                // The whole frame goes out in one Write under the lock, so header and body can't
                // be split by another sender.
                target.Write(frame, 0, frame.Length);
            }
        }
        private PlistDictionary ReadFrame(NetworkStream from)
        {
            byte[] header = new byte[4];
            // ReadExactly blocks until all the bytes arrive, and throws if the stream ends first.
            // That ends the reader thread's loop.
            from.ReadExactly(header, 0, 4);
            byte[] body = new byte[header[1] << 16 | header[2] << 8 | header[3]];
            from.ReadExactly(body, 0, body.Length);
            PlistDictionary payload = BinaryPlist.Parse(body).GetRoot();
            Trace("received", header[0], payload);
            return payload;
        }
        private void Trace(string direction, byte type, PlistDictionary payload)
        {
            // Only exactly 1 turns tracing on.
            if (DebugIsOn == 1)
            {
                Console.WriteLine("CLinkSPlus {0} {1} {2}", direction, type, Describe(payload));
            }
        }
        /// <summary>
        /// Dictionaries print recursively as {key: value, ...}. Data prints as its length only, for
        /// example "32 bytes", so key and proof bytes, which are sent as data, are not printed.
        /// </summary>
        private static string Describe(PlistObject value)
        {
            PlistDictionary dictionary = value as PlistDictionary;
            if (dictionary != null)
            {
                return "{" + string.Join(", ", dictionary.GetKeys().Select(key => key + ": " + Describe(dictionary[key]))) + "}";
            }
            PlistData data = value as PlistData;
            return data != null ? data.GetBytes().Length + " bytes" : value.ToString();
        }
        private static string GetString(PlistDictionary content, string key)
        {
            // A value of any other type gives an empty string rather than an exception.
            PlistValue<string> value = content[key] as PlistValue<string>;
            return value == null ? string.Empty : value.GetValue();
        }
        private static int GetInt(PlistDictionary content, string key)
        {
            PlistValue<int> value = content[key] as PlistValue<int>;
            return value == null ? 0 : value.GetValue();
        }
        private static void Raise(SPlusUshortDelegate handler, bool value)
        {
            if (handler != null)
            {
                // true drives 1 and false drives 0.
                handler((ushort)(value ? 1 : 0));
            }
        }
        private static void Raise(SPlusStringDelegate handler, string text)
        {
            if (handler != null)
            {
                handler(text);
            }
        }
    }
}
