/*
 * Each test gets a fresh ModuleRig and its stub device, drives input signals by name, and reads
 * digital and serial outputs. Outputs set during start-up are asserted as soon as the rig exists.
 * Outputs that follow later device messages are checked through WaitFor. The default rig starts by
 * itself in trial mode and lists apps named App 0, App 1 and so on.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static ModuleRig;

/// <summary>
/// What each of the module's signals does, through the module as the SIMPL program joins it.
/// </summary>
public class ModuleJobTests
{
	[Fact]
	public void AutoInitStartsTheSessionAndFillsTheOutputs()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			Assert.Equal(1, rig.Digital(CONFIGLOADED));
			Assert.Equal(1, rig.Digital(TRIALMODEACTIVE));
			Assert.Equal(0, rig.Digital(LICENCEKEYOK));
			Assert.Equal(1, rig.Digital(APPLETVFOUND));
			Assert.Equal(1, rig.Digital(APPLETVCONNECTED));
			Assert.Equal(1, rig.Digital(APPLETVVERIFIED));
			Assert.Equal(1, rig.Digital(APPLETVSESSIONACTIVE));
			WaitFor(() => rig.Digital(AWAKEFB) == 1 && rig.Digital(MEDIANOTPLAYINGFB) == 1 && rig.Serial(APPNAME + 2) == "App 2");
			// APPNAME + n addresses the output holding the n-th app name.
			Assert.Equal(new[] { "App 0", "App 1" }, new[] { rig.Serial(APPNAME), rig.Serial(APPNAME + 1) });
			Assert.Equal(0, rig.Digital(ASLEEPFB));
		}
	}

	[Fact]
	public void ManualInitialiseStartsTheSession()
	{
		// autoInit: 0 holds start-up back until MANUALINITIALISE is pressed, so even the config
		// output stays low until then.
		using (ModuleRig rig = new ModuleRig(autoInit: 0))
		{
			Assert.Equal(0, rig.Digital(CONFIGLOADED));
			rig.Press(MANUALINITIALISE);
			Assert.Equal(1, rig.Digital(CONFIGLOADED));
			Assert.Equal(1, rig.Digital(APPLETVSESSIONACTIVE));
		}
	}

	[Fact]
	public void AWrongLicenceKeyIsRefusedAndTheTrialGoesOn()
	{
		using (ModuleRig rig = new ModuleRig(licenceKey: "ACEG-JLNP-RTVX-BDFH-ACEG-JLNP-RTVX-BDFH"))
		{
			Assert.Equal(0, rig.Digital(LICENCEKEYOK));
			Assert.Equal(1, rig.Digital(TRIALMODEACTIVE));
			Assert.Equal(1, rig.Digital(APPLETVSESSIONACTIVE));
		}
	}

	[Fact]
	public void ResetConnectionConnectsAgain()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			rig.Press(RESETCONNECTION);
			// Two connections: one from start-up and one from the reset. The SLEEP afterwards
			// shows that the new session carries commands.
			Assert.Equal(2, rig.Device.Connections);
			Assert.Equal(1, rig.Digital(APPLETVCONNECTED));
			Assert.Equal(1, rig.Digital(APPLETVVERIFIED));
			Assert.Equal(1, rig.Digital(APPLETVSESSIONACTIVE));
			rig.Press(SLEEP);
			WaitFor(() => rig.Digital(ASLEEPFB) == 1);
		}
	}

	[Fact]
	public void AHeldKeyIsPressedThenReleased()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			// The signal is a level, not a pulse. Setting it to 1 sends only the press, and 0
			// sends the release, so exactly two commands arrive.
			rig.Set(NAVUP, 1);
			WaitFor(() => rig.Device.Received.Contains("button Up press"));
			Assert.DoesNotContain("button Up release", rig.Device.Received);
			rig.Set(NAVUP, 0);
			WaitFor(() => rig.Device.Received.SequenceEqual(new[] { "button Up press", "button Up release" }));
		}
	}

	[Fact]
	public void SleepAndWakeMoveThePowerOutputs()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			WaitFor(() => rig.Digital(AWAKEFB) == 1);
			rig.Press(SLEEP);
			WaitFor(() => rig.Digital(ASLEEPFB) == 1 && rig.Digital(AWAKEFB) == 0);
			rig.Press(WAKE);
			WaitFor(() => rig.Digital(AWAKEFB) == 1 && rig.Digital(ASLEEPFB) == 0);
		}
	}

	[Fact]
	public void NowPlayingFollowsTheDeviceAndPlayPause()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			WaitFor(() => rig.Digital(MEDIANOTPLAYINGFB) == 1);
			rig.Device.Play(5400, "Big Buck Bunny");
			// A duration of 5400 seconds is shown as 01:30:00, with hours, minutes and seconds in
			// two digits each.
			WaitFor(() => rig.Digital(MEDIAPLAYINGFB) == 1 && rig.Digital(MEDIANOTPLAYINGFB) == 0 && rig.Serial(NOWPLAYINGDURATION) == "01:30:00");
			Assert.Equal("Big Buck Bunny", rig.Serial(NOWPLAYINGTITLE));
			rig.Press(PLAYPAUSE);
			WaitFor(() => rig.Digital(MEDIAPAUSEDFB) == 1 && rig.Digital(MEDIAPLAYINGFB) == 0);
		}
	}

	[Fact]
	public void TextIsReadEnteredAndCleared()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			rig.Device.Keyboard("Star");
			rig.Press(GETINPUTTEXT);
			WaitFor(() => rig.Digital(INPUTTEXTFOCUS) == 1 && rig.Serial(CURRENTTEXT) == "Star");
			rig.Type(TEXTENTRY, "Star Wars");
			WaitFor(() => rig.Serial(CURRENTTEXT) == "Star Wars");
			rig.Press(CLEARINPUTTEXT);
			WaitFor(() => rig.Serial(CURRENTTEXT) == "");
			// Clearing sends an empty text command, which is why the second entry is "text " with
			// a trailing space.
			Assert.Equal(new[] { "text Star Wars", "text " }, rig.Device.Received);
		}
	}

	[Fact]
	public void RefreshAppListFillsTheFirstHundredNames()
	{
		using (ModuleRig rig = new ModuleRig(appCount: 1))
		{
			WaitFor(() => rig.Serial(APPNAME) == "App 0");
			// One app at start plus 100 more makes 101. The refresh must fill outputs APPNAME
			// through APPNAME + 99 with App 0 to App 99.
			rig.Apps.AddRange(Enumerable.Range(1, 100).Select(App));
			rig.Press(REFRESHAPPLIST);
			WaitFor(() => rig.Serial(APPNAME + 99) == "App 99");
			Assert.Equal("App 0", rig.Serial(APPNAME));
			Assert.Equal("App 50", rig.Serial(APPNAME + 50));
			Assert.Equal(1, rig.Digital(APPLETVSESSIONACTIVE));
		}
	}

	[Fact]
	public void LaunchAppByNameSendsItsBundleId()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			WaitFor(() => rig.Serial(APPNAME + 2) == "App 2");
			rig.Type(LAUNCHAPPBYNAME, "App 1");
			WaitFor(() => rig.Device.Received.Contains("launch com.example.app1"));
		}
	}

	[Fact]
	public void DebugTracesOnlyWhileHigh()
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// Synchronized serialises writes from any thread into the StringWriter. The finally block
		// restores the original console writer so later tests write to it again.
		Console.SetOut(TextWriter.Synchronized(output));
		try
		{
			using (ModuleRig rig = new ModuleRig())
			{
				rig.Device.Keyboard("first");
				rig.Set(ENABLEDEBUG, 1);
				rig.Press(GETINPUTTEXT);
				WaitFor(() => rig.Serial(CURRENTTEXT) == "first");
				Assert.Contains("CLinkSPlus sent 8 {_i: _tiStart, _c: {}}", output.ToString());
				Assert.Contains("CLinkSPlus received 8 {_i: _tiStart, _c: {_tiFocus: True, _tiText: first}}", output.ToString());
				rig.Set(ENABLEDEBUG, 0);
				// Emptying the buffer after debug goes low means the check that follows sees only
				// output from the second request.
				output.GetStringBuilder().Clear();
				rig.Device.Keyboard("second");
				rig.Press(GETINPUTTEXT);
				WaitFor(() => rig.Serial(CURRENTTEXT) == "second");
				Assert.DoesNotContain("CLinkSPlus", output.ToString());
			}
		}
		finally
		{
			Console.SetOut(console);
		}
	}
}
