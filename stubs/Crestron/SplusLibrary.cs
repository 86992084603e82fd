// Stand-in for the processor's SIMPL+ function library: only the functions that the module calls.
using System;
using System.Threading;

namespace Crestron.Logos.SplusLibrary
{
	public static class Functions
	{
		public static bool TestForTrue( int value ) { return value != 0; }

		/// <summary>
		/// Waits the given number of hundredths of a second.
		/// </summary>
		public static void Delay( int hundredths ) { Thread.Sleep( hundredths * 10 ); }

		public static int BoolToInt( bool value ) { return value ? 1 : 0; }

		public static int Min( int first, int second ) { return Math.Min( first, second ); }
	}
}
