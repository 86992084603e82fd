using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using AppleTvStandIn;
using Crestron.Logos.SplusObjects;
using UserModule_APPLE_TV_CLIENT__ULTAMATION__V4_03;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The module joined as the SIMPL program joins it, against a stand-in Apple TV on a free port
/// with a config file of the test's own name. The constants are the module's signal indices.
/// </summary>
sealed class ModuleRig : IDisposable
{
	/// <summary>
	/// Digital input indices; values with no name here are left out.
	/// </summary>
	public const uint MANUALINITIALISE = 0, RESETCONNECTION = 1, ENABLEDEBUG = 2, NAVUP = 3, SLEEP = 13, WAKE = 14, PLAYPAUSE = 15, GETINPUTTEXT = 16, CLEARINPUTTEXT = 17, REFRESHAPPLIST = 18;
	public const uint TEXTENTRY = 0, LAUNCHAPPBYNAME = 1;
	public const uint CONFIGLOADED = 0, TRIALMODEACTIVE = 1, LICENCEKEYOK = 2, APPLETVFOUND = 3, APPLETVCONNECTED = 4, APPLETVVERIFIED = 5, APPLETVSESSIONACTIVE = 6, ASLEEPFB = 8, AWAKEFB = 9, MEDIAPLAYINGFB = 10, MEDIAPAUSEDFB = 11, MEDIANOTPLAYINGFB = 12, INPUTTEXTFOCUS = 13;
	public const uint CURRENTTEXT = 0, NOWPLAYINGTITLE = 1, NOWPLAYINGDURATION = 2, APPNAME = 4;

	public readonly List<KeyValuePair<string, string>> Apps;
	public readonly AppleTv Device;
	public readonly UserModuleClass_APPLE_TV_CLIENT__ULTAMATION__V4_03 Module;

	public ModuleRig(ushort autoInit = 1, int appCount = 3, string address = "localhost", string licenceKey = "", bool wrongIdentity = false, bool wrongDeviceId = false, bool listening = true, bool config = true, [CallerMemberName] string name = "")
	{
		Guid deviceId = Guid.NewGuid();
		byte[] identity = RandomNumberGenerator.GetBytes(32);
		// With appCount 3 this holds app0 to app2, the same list the device is given.
		Apps = Enumerable.Range(0, appCount).Select(App).ToList();
		Device = new AppleTv(0, deviceId, identity, Apps);
		Device.Start();
		// The port is read before any Stop, so with listening false the config names a port
		// nothing answers on.
		int port = Device.Port;
		if (!listening)
		{
			Device.Stop();
		}
		Directory.CreateDirectory("CompanionLink");
		string path = Path.Combine("CompanionLink", name + ".cfg");
		// Removed first so that, with config false, no file from an earlier run of the same test
		// is found.
		File.Delete(path);
		if (config)
		{
			// With wrongIdentity, a random 32 bytes that the device does not share is written.
			byte[] shared = wrongIdentity ? RandomNumberGenerator.GetBytes(32) : identity;
			File.WriteAllLines(path, new[] { "Address=" + address, "Port=" + port, "DeviceId=" + (wrongDeviceId ? Guid.NewGuid() : deviceId), "Identity=" + Convert.ToBase64String(shared), "LicenceKey=" + licenceKey });
		}
		Module = new UserModuleClass_APPLE_TV_CLIENT__ULTAMATION__V4_03("ATV", "1", CrestronStringEncoding.eEncodingASCII);
		Module.LogosSplusInitialize();
		((StringParameter)Module.m_ParameterList[10]).Value = name;
		((UShortParameter)Module.m_ParameterList[11]).Value = autoInit;
		// Runs after parameter 10 is set to the config file's name and parameter 11 to autoInit.
		Module.LogosSimplSharpInitialize();
		Module.FunctionMain(null);
	}

	public static KeyValuePair<string, string> App(int i)
	{
		// App(1) gives ("com.example.app1", "App 1").
		return new KeyValuePair<string, string>("com.example.app" + i, "App " + i);
	}

	public ushort Digital(uint output)
	{
		return Module.m_DigitalOutputList[output].Value;
	}

	public string Serial(uint output)
	{
		return Module.m_StringOutputList[output].Value;
	}

	public void Set(uint input, ushort level)
	{
		Module.m_DigitalInputList[input].Value = level;
	}

	public void Press(uint input)
	{
		// A rising then a falling edge, leaving the input low.
		Set(input, 1);
		Set(input, 0);
	}

	public void Type(uint input, string text)
	{
		Module.m_StringInputList[input].Value = text;
	}

	public static void WaitFor(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// Polls every 20 ms for up to 5 seconds; the final assert checks once more, so a timeout
		// fails the test.
		while (!condition() && clock.ElapsedMilliseconds < 5000)
		{
			Thread.Sleep(20);
		}
		Assert.True(condition());
	}

	public void Dispose()
	{
		Device.Stop();
	}
}
