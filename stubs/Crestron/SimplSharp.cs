// Stand-in for the processor's Crestron.SimplSharp runtime: only the members that the module and
// its library call, each handed on to .NET.
using System;
using System.Threading;

namespace Crestron.SimplSharp
{
	/// <summary>
	/// The string type that crosses between SIMPL+ and SIMPL#.
	/// </summary>
	public class SimplSharpString
	{
		private readonly string text;

		public SimplSharpString( string text ) { this.text = text ?? string.Empty; }

		public static implicit operator SimplSharpString( string text ) { return new SimplSharpString( text ); }

		public override string ToString() { return text; }
	}

	public class CCriticalSection
	{
	}

	public class CEvent
	{
		private readonly EventWaitHandle handle = new EventWaitHandle( false, EventResetMode.AutoReset );

		public void Close() { handle.Close(); }
		public bool Reset() { return handle.Reset(); }
		public bool Set() { return handle.Set(); }
		public bool Wait( int timeOutInMs ) { return handle.WaitOne( timeOutInMs ); }
	}

	public class CMutex
	{
		private readonly Mutex mutex = new Mutex();

		public void Close() { mutex.Close(); }
		public void ReleaseMutex() { mutex.ReleaseMutex(); }
		public bool WaitForMutex() { return mutex.WaitOne(); }
	}

	public static class InitialParametersClass
	{
		/// <summary>
		/// Whether the program's sockets may resolve host names; the module copies it from its SocketInfo.
		/// </summary>
		public static bool ResolveHostName;
	}
}

namespace Crestron.SimplSharp.CrestronIO
{
	public class MemoryStream : System.IO.MemoryStream
	{
	}
}

namespace Crestron.SimplSharp.Cryptography
{
	public static class MD5
	{
		public static System.Security.Cryptography.MD5 Create() { return System.Security.Cryptography.MD5.Create(); }
	}
}
