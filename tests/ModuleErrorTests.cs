/*
 * Builds a ModuleRig with one fault per test, then checks that the start-up outputs after the
 * failing step stay at 0 and that the device received no commands. WaitFor wraps checks on outputs
 * that settle after the triggering call. Plain asserts read outputs that are already set once the
 * rig is built.
 */
using System.Linq;
using Xunit;
using static ModuleRig;

/// <summary>
/// What goes wrong: each start step that fails stops the ones after it, and a
/// command the Apple TV can't take changes nothing.
/// </summary>
public class ModuleErrorTests
{
	[Fact]
	public void WithNoConfigFileNothingElseHappens()
	{
		using (ModuleRig rig = new ModuleRig(config: false))
		{
			Assert.All(Enumerable.Range(0, 14), i => Assert.Equal(0, rig.Digital((uint)i)));
			Assert.Equal(0, rig.Device.Connections);
		}
	}

	[Fact]
	public void AnAddressThatDoesNotResolveIsNotFound()
	{
		// The .invalid top-level name is reserved so that it never resolves, so the lookup fails
		// every time.
		using (ModuleRig rig = new ModuleRig(address: "no-such-apple-tv.invalid"))
		{
			Assert.Equal(1, rig.Digital(CONFIGLOADED));
			Assert.Equal(0, rig.Digital(APPLETVFOUND));
			Assert.Equal(0, rig.Digital(APPLETVCONNECTED));
		}
	}

	[Fact]
	public void WithNothingListeningItIsFoundButNotConnected()
	{
		using (ModuleRig rig = new ModuleRig(listening: false))
		{
			Assert.Equal(1, rig.Digital(APPLETVFOUND));
			Assert.Equal(0, rig.Digital(APPLETVCONNECTED));
		}
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void AnAppleTvWhoseProofIsWrongIsNotVerified(bool wrongIdentity, bool wrongDeviceId)
	{
		using (ModuleRig rig = new ModuleRig(wrongIdentity: wrongIdentity, wrongDeviceId: wrongDeviceId))
		{
			Assert.Equal(1, rig.Digital(APPLETVCONNECTED));
			Assert.Equal(0, rig.Digital(APPLETVVERIFIED));
			Assert.Equal(0, rig.Digital(APPLETVSESSIONACTIVE));
			rig.Press(SLEEP);
			Assert.Empty(rig.Device.Received);
		}
	}

	[Fact]
	public void AnUnknownAppNameSendsNothing()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			WaitFor(() => rig.Serial(APPNAME + 2) == "App 2");
			rig.Type(LAUNCHAPPBYNAME, "No Such App");
			// The valid launch follows the unknown name. Once anything arrives, the list must hold
			// only the App 2 launch, which shows the unknown name sent nothing before it.
			rig.Type(LAUNCHAPPBYNAME, "App 2");
			WaitFor(() => rig.Device.Received.Any());
			Assert.Equal(new[] { "launch com.example.app2" }, rig.Device.Received);
		}
	}

	[Fact]
	public void TextEntryWithNoFocusedFieldDropsTheFocus()
	{
		using (ModuleRig rig = new ModuleRig())
		{
			rig.Device.Keyboard("Star");
			rig.Press(GETINPUTTEXT);
			WaitFor(() => rig.Digital(INPUTTEXTFOCUS) == 1);
			// The keyboard goes away after focus was reported. The text entry then finds no
			// focused field, and the module sets both the focus output and the current text back
			// to empty.
			rig.Device.NoKeyboard();
			rig.Type(TEXTENTRY, "Star Wars");
			WaitFor(() => rig.Digital(INPUTTEXTFOCUS) == 0 && rig.Serial(CURRENTTEXT) == "");
		}
	}
}
