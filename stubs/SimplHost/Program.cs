// Stand-in for the SIMPL program on the control processor: it loads the module, sets its two
// parameters (APPLETVNAME, AUTOINIT), runs the three start calls, then raises inputs from typed
// lines: "d <index> <0|1>" sets a digital input, "s <index> <text>" a string input. The indices are
// the module's own constants; the stand-in runtime prints every output change.
using System;
using Crestron.Logos.SplusObjects;
using UserModule_APPLE_TV_CLIENT__ULTAMATION__V4_03;

class Program
{
	const uint APPLETVNAME = 10;
	const uint AUTOINIT = 11;

	static int Main( string[] args )
	{
		if ( args.Length != 2 )
		{
			Console.Error.WriteLine( "usage: SimplHost <APPLETVNAME> <AUTOINIT>" );
			return 2;
		}
		var module = new UserModuleClass_APPLE_TV_CLIENT__ULTAMATION__V4_03( "ATV", "1", CrestronStringEncoding.eEncodingASCII );
		module.LogosSplusInitialize();
		( (StringParameter)module.m_ParameterList[APPLETVNAME] ).Value = args[0];
		( (UShortParameter)module.m_ParameterList[AUTOINIT] ).Value = ushort.Parse( args[1] );
		module.LogosSimplSharpInitialize();
		module.FunctionMain( null );

		string line;
		while ( ( line = Console.ReadLine() ) != null )
		{
			string[] parts = line.Trim().Split( ' ', 3 );
			uint index;
			if ( parts.Length < 2 || !uint.TryParse( parts[1], out index ) )
				continue;
			if ( parts[0] == "d" && module.m_DigitalInputList.ContainsKey( index ) )
				module.m_DigitalInputList[index].Value = (ushort)( parts.Length > 2 && parts[2] == "1" ? 1 : 0 );
			else if ( parts[0] == "s" && module.m_StringInputList.ContainsKey( index ) )
				module.m_StringInputList[index].Value = parts.Length > 2 ? parts[2] : string.Empty;
			else
				Console.WriteLine( "unknown input: " + line );
		}
		return 0;
	}
}
