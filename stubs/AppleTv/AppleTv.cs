// Stand-in for an Apple TV on the network. It listens on the configured port, checks each
// controller's pair-verify proof against the pairing identity it shares with it (a wrong one is
// refused), prints every command it receives and answers or pushes the protocol's messages from
// its own state: power, now playing, one text field and the installed apps. It uses plist-cil for
// its messages and BouncyCastle for its key, and shares no code with the library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Claunia.PropertyList;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace AppleTvStandIn
{
	public class AppleTv
	{
		static readonly string[] Buttons = { "", "Up", "Down", "Left", "Right", "Menu", "Select", "Tv", "VolumeUp", "VolumeDown", "", "Screensaver", "Sleep", "Wake", "PlayPause" };

		readonly TcpListener listener;
		readonly Guid deviceId;
		readonly byte[] identity;
		readonly List<KeyValuePair<string, string>> apps;
		readonly List<Stream> sessions = new List<Stream>();
		readonly List<string> received = new List<string>();
		readonly object gate = new object();
		int power = 3;
		int playback;
		string title = string.Empty;
		int duration;
		double playedBefore;
		DateTime playingSince;
		bool focus;
		string text = string.Empty;

		/// <summary>
		/// apps is the live list of installed apps, bundle id to name: the list sent is the one it holds then.
		/// </summary>
		public AppleTv( int port, Guid deviceId, byte[] identity, List<KeyValuePair<string, string>> apps )
		{
			// Binds to the loopback address only, so unlike an Apple TV on the network it accepts
			// controllers from the same machine alone.
			listener = new TcpListener( IPAddress.Loopback, port );
			this.deviceId = deviceId;
			this.identity = identity;
			this.apps = apps;
		}

		public int Port { get { return ( (IPEndPoint)listener.LocalEndpoint ).Port; } }

		/// <summary>How many controllers have connected so far.</summary>
		public int Connections { get; private set; }

		/// <summary>Every command printed so far, in order.</summary>
		public string[] Received { get { lock ( gate ) return received.ToArray(); } }

		public void Start()
		{
			listener.Start();
			new Thread( Accept ) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock ( gate )
				sessions.ForEach( s => s.Dispose() );
		}

		public void Play( int seconds, string name )
		{
			lock ( gate )
			{
				playback = 1;
				title = name;
				duration = seconds;
				playedBefore = 0;
				playingSince = DateTime.UtcNow;
			}
			Push( "NowPlaying", NowPlaying() );
		}

		public void StopPlaying()
		{
			lock ( gate )
			{
				playback = 0;
				title = string.Empty;
				duration = 0;
			}
			Push( "NowPlaying", NowPlaying() );
		}

		public void Keyboard( string value )
		{
			lock ( gate )
			{
				focus = true;
				text = value;
			}
		}

		public void NoKeyboard()
		{
			lock ( gate )
			{
				focus = false;
				text = string.Empty;
			}
		}

		void Accept()
		{
			try
			{
				while ( true )
				{
					TcpClient tcp = listener.AcceptTcpClient();
					lock ( gate )
						Connections++;
					Console.WriteLine( "controller connected" );
					new Thread( () => Serve( tcp ) ) { IsBackground = true }.Start();
				}
			}
			catch ( Exception e ) when ( e is SocketException || e is ObjectDisposedException || e is InvalidOperationException )
			{
				// Stopped.
			}
		}

		void Serve( TcpClient tcp )
		{
			Stream link = tcp.GetStream();
			try
			{
				NSDictionary hello = Read( link );
				byte[] clientKey = ( (NSData)hello["pk"] ).Bytes;
				string sid = hello["sid"].ToString();
				byte[] ownKey = new X25519PrivateKeyParameters( new SecureRandom() ).GeneratePublicKey().GetEncoded();
				byte[] proofKey = identity.Concat( SHA512.HashData( identity ) ).ToArray();
				string id = deviceId.ToString();
				NSDictionary challenge = new NSDictionary();
				challenge.Add( "pk", new NSData( ownKey ) );
				challenge.Add( "id", new NSString( id ) );
				challenge.Add( "proof", new NSData( HMACSHA512.HashData( proofKey, ownKey.Concat( Encoding.UTF8.GetBytes( id ) ).Concat( clientKey ).ToArray() ) ) );
				Write( link, 6, challenge );
				byte[] expected = HMACSHA512.HashData( proofKey, clientKey.Concat( Encoding.UTF8.GetBytes( sid ) ).Concat( ownKey ).ToArray() );
				NSData proof = Read( link )["proof"] as NSData;
				bool ok = proof != null && proof.Bytes.SequenceEqual( expected );
				if ( !ok )
					Log( "refused a controller with a wrong proof" );
				NSDictionary verdict = new NSDictionary();
				verdict.Add( "ok", new NSNumber( ok ) );
				Write( link, 6, verdict );
				if ( !ok )
					return;
				lock ( gate )
					sessions.Add( link );
				while ( true )
					Handle( link, Read( link ) );
			}
			catch ( Exception e ) when ( e is IOException || e is ObjectDisposedException || e is InvalidCastException || e is NullReferenceException )
			{
				// The controller has gone, or sent what this device doesn't understand.
			}
			finally
			{
				lock ( gate )
					sessions.Remove( link );
				tcp.Dispose();
			}
		}

		void Handle( Stream link, NSDictionary message )
		{
			string name = message["_i"].ToString();
			NSDictionary content = message["_c"] as NSDictionary ?? new NSDictionary();
			switch ( name )
			{
				case "_sessionStart":
					Reply( link, name, new NSDictionary() );
					break;
				case "_hidC":
					int code = ( (NSNumber)content["_hidC"] ).ToInt();
					bool press = ( (NSNumber)content["_hBtS"] ).ToInt() == 1;
					// Only the power codes 11 to 13 and play/pause 14 change state here. Every
					// other button is logged and otherwise ignored, where a real Apple TV would
					// act on it, for example by moving focus or changing volume.
					Log( "button " + ( code < Buttons.Length ? Buttons[code] : code.ToString() ) + ( press ? " press" : " release" ) );
					if ( press )
						Press( code );
					break;
				// The launch is only logged: no app starts and nothing is pushed back, unlike a
				// real Apple TV, which opens the app.
				case "_launchApp":
					Log( "launch " + content["_bundleID"] );
					break;
				case "_tiC":
					string entered = content["_tiText"].ToString();
					Log( "text " + entered );
					lock ( gate )
						if ( focus )
							text = entered;
					Reply( link, name, TextState() );
					break;
				case "_tiStart":
					Reply( link, name, TextState() );
					break;
				case "SystemStatus":
					Reply( link, name, PowerState() );
					break;
				case "NowPlaying":
					Reply( link, name, NowPlaying() );
					break;
				case "FetchLaunchableApplicationsEvent":
					NSDictionary list = new NSDictionary();
					apps.ForEach( app => list.Add( app.Key, new NSString( app.Value ) ) );
					Reply( link, name, list );
					break;
			}
		}

		void Press( int code )
		{
			if ( code == 11 || code == 12 || code == 13 )
			{
				lock ( gate )
					power = code == 11 ? 2 : code == 12 ? 1 : 3;
				Push( "SystemStatus", PowerState() );
			}
			else if ( code == 14 )
			{
				lock ( gate )
				{
					if ( playback == 1 )
					{
						playedBefore += ( DateTime.UtcNow - playingSince ).TotalSeconds;
						playback = 2;
					}
					else if ( playback == 2 )
					{
						playingSince = DateTime.UtcNow;
						playback = 1;
					}
				}
				Push( "NowPlaying", NowPlaying() );
			}
		}

		NSDictionary PowerState()
		{
			NSDictionary state = new NSDictionary();
			lock ( gate )
				state.Add( "state", new NSNumber( power ) );
			return state;
		}

		NSDictionary NowPlaying()
		{
			NSDictionary state = new NSDictionary();
			lock ( gate )
			{
				double played = playedBefore + ( playback == 1 ? ( DateTime.UtcNow - playingSince ).TotalSeconds : 0 );
				state.Add( "state", new NSNumber( playback ) );
				state.Add( "title", new NSString( title ) );
				state.Add( "duration", new NSNumber( duration ) );
				state.Add( "position", new NSNumber( playback == 0 ? 0 : (int)Math.Min( duration, played ) ) );
			}
			return state;
		}

		NSDictionary TextState()
		{
			NSDictionary state = new NSDictionary();
			lock ( gate )
			{
				state.Add( "_tiFocus", new NSNumber( focus ) );
				state.Add( "_tiText", new NSString( text ) );
			}
			return state;
		}

		void Push( string name, NSDictionary content )
		{
			Stream[] targets;
			lock ( gate )
				targets = sessions.ToArray();
			foreach ( Stream link in targets )
			{
				try
				{
					Reply( link, name, content );
				}
				catch ( Exception e ) when ( e is IOException || e is ObjectDisposedException )
				{
					// That controller has gone.
				}
			}
		}

		void Reply( Stream link, string name, NSDictionary content )
		{
			NSDictionary message = new NSDictionary();
			message.Add( "_i", new NSString( name ) );
			message.Add( "_c", content );
			Write( link, 8, message );
		}

		void Log( string line )
		{
			Console.WriteLine( line );
			lock ( gate )
				received.Add( line );
		}

		static NSDictionary Read( Stream link )
		{
			byte[] header = new byte[4];
			link.ReadExactly( header, 0, 4 );
			byte[] body = new byte[header[1] << 16 | header[2] << 8 | header[3]];
			link.ReadExactly( body, 0, body.Length );
			return (NSDictionary)PropertyListParser.Parse( body );
		}

		static void Write( Stream link, byte type, NSDictionary payload )
		{
			byte[] body = BinaryPropertyListWriter.WriteToArray( payload );
			byte[] frame = new byte[] { type, (byte)( body.Length >> 16 ), (byte)( body.Length >> 8 ), (byte)body.Length }.Concat( body ).ToArray();
			lock ( link )
				link.Write( frame, 0, frame.Length );
		}

		/// <summary>
		/// AppleTv CONFIG [bundle.id=Name ...]: takes Port, DeviceId and Identity from the config
		/// file, then reads "play SECONDS TITLE", "stop", "keyboard TEXT" and "nokeyboard" lines.
		/// </summary>
		public static int Main( string[] args )
		{
			if ( args.Length < 1 )
			{
				Console.Error.WriteLine( "usage: AppleTv CONFIG [bundle.id=Name ...]" );
				return 2;
			}
			Dictionary<string, string> config = File.ReadAllLines( args[0] ).Where( l => l.Contains( '=' ) )
				.ToDictionary( l => l.Substring( 0, l.IndexOf( '=' ) ).Trim(), l => l.Substring( l.IndexOf( '=' ) + 1 ).Trim() );
			var installed = args.Skip( 1 ).Where( a => a.Contains( '=' ) )
				.Select( a => new KeyValuePair<string, string>( a.Substring( 0, a.IndexOf( '=' ) ), a.Substring( a.IndexOf( '=' ) + 1 ) ) ).ToList();
			AppleTv device = new AppleTv( int.Parse( config["Port"] ), Guid.Parse( config["DeviceId"] ), Convert.FromBase64String( config["Identity"] ), installed );
			device.Start();
			Console.WriteLine( "Apple TV stand-in listening on port {0}", device.Port );
			string line;
			while ( ( line = Console.ReadLine() ) != null )
			{
				string[] parts = line.Trim().Split( ' ', 3 );
				int seconds;
				if ( parts[0] == "play" && parts.Length == 3 && int.TryParse( parts[1], out seconds ) )
					device.Play( seconds, parts[2] );
				else if ( parts[0] == "stop" )
					device.StopPlaying();
				else if ( parts[0] == "keyboard" )
					device.Keyboard( line.Trim().Length > 9 ? line.Trim().Substring( 9 ) : string.Empty );
				else if ( parts[0] == "nokeyboard" )
					device.NoKeyboard();
				else
					Console.WriteLine( "commands: play SECONDS TITLE | stop | keyboard TEXT | nokeyboard" );
			}
			device.Stop();
			return 0;
		}
	}
}
