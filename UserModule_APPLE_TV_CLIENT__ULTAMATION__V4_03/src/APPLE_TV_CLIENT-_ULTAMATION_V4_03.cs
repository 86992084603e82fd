/*
 * Connects a SIMPL+ program's signals to a Companion Link client object held in G_ATV, in both
 * directions. LogosSimplSharpInitialize creates that client. LogosSplusInitialize builds every
 * input, output and parameter and attaches the push, release and change handlers. FunctionMain
 * then gives the client one callback per status it reports and may start it. Button and text
 * inputs forward commands to the client, the client calls the ONUPDATE methods back, and those
 * copy each reported value onto its matching output, so no feedback output is ever set by an input
 * handler.
 */
using System;
using System.Linq;
using Crestron.SimplSharp;                          				// For Basic SIMPL# Classes
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Ultamation.SimplSharp.CompanionLink;						// For Ultamation Companion Link

namespace UserModule_APPLE_TV_CLIENT__ULTAMATION__V4_03
{
	/// <summary>
	/// Holds the module's signal objects and the one client instance. Every input handler and every
	/// callback goes through G_ATV, so that field must exist before any of them runs.
	/// </summary>
	public class UserModuleClass_APPLE_TV_CLIENT__ULTAMATION__V4_03 : SplusObject
    {
		/// <summary>
		/// Digital input join indices, zero-based and consecutive from 0 to 18. Each constant is
		/// the key under which LogosSplusInitialize registers the matching input, so editing a
		/// value moves that signal to another position on the module.
		/// </summary>
		const uint MANUALINITIALISE__DigitalInput__ = 0;
		const uint RESETCONNECTION__DigitalInput__ = 1;
		const uint ENABLEDEBUG__DigitalInput__ = 2;
		const uint NAVUP__DigitalInput__ = 3;
		const uint NAVDOWN__DigitalInput__ = 4;
		const uint NAVLEFT__DigitalInput__ = 5;
		const uint NAVRIGHT__DigitalInput__ = 6;
		const uint NAVSELECT__DigitalInput__ = 7;
		const uint NAVMENU__DigitalInput__ = 8;
		const uint NAVTV__DigitalInput__ = 9;
		const uint VOLUMEUP__DigitalInput__ = 10;
		const uint VOLUMEDOWN__DigitalInput__ = 11;
		const uint SCREENSAVER__DigitalInput__ = 12;
		const uint SLEEP__DigitalInput__ = 13;
		const uint WAKE__DigitalInput__ = 14;
		const uint PLAYPAUSE__DigitalInput__ = 15;
		const uint GETINPUTTEXT__DigitalInput__ = 16;
		const uint CLEARINPUTTEXT__DigitalInput__ = 17;
		const uint REFRESHAPPLIST__DigitalInput__ = 18;
		/// <summary>
		/// Serial inputs have their own index space, so TEXTENTRY$ and LAUNCHAPPBYNAME$ start again
		/// at 0 and 1 even though digital inputs already use those numbers.
		/// </summary>
		const uint TEXTENTRY__DOLLAR____AnalogSerialInput__ = 0;
		const uint LAUNCHAPPBYNAME__DOLLAR____AnalogSerialInput__ = 1;
		/// <summary>
		/// Digital outputs are numbered apart from the inputs, again starting at 0 and running to
		/// 13 without gaps.
		/// </summary>
		const uint CONFIGLOADED__DigitalOutput__ = 0;
		const uint TRIALMODEACTIVE__DigitalOutput__ = 1;
		const uint LICENCEKEYOK__DigitalOutput__ = 2;
		const uint APPLETVFOUND__DigitalOutput__ = 3;
		const uint APPLETVCONNECTED__DigitalOutput__ = 4;
		const uint APPLETVVERIFIED__DigitalOutput__ = 5;
		const uint APPLETVSESSIONACTIVE__DigitalOutput__ = 6;
		const uint SCREENSAVERFB__DigitalOutput__ = 7;
		const uint ASLEEPFB__DigitalOutput__ = 8;
		const uint AWAKEFB__DigitalOutput__ = 9;
		const uint MEDIAPLAYINGFB__DigitalOutput__ = 10;
		const uint MEDIAPAUSEDFB__DigitalOutput__ = 11;
		const uint MEDIANOTPLAYINGFB__DigitalOutput__ = 12;
		const uint INPUTTEXTFOCUS__DigitalOutput__ = 13;
		/// <summary>
		/// Serial outputs 0 to 3 carry the text feedback: current input text and the three
		/// now-playing strings.
		/// </summary>
		const uint CURRENTTEXT__DOLLAR____AnalogSerialOutput__ = 0;
		const uint NOWPLAYINGTITLE__DOLLAR____AnalogSerialOutput__ = 1;
		const uint NOWPLAYINGDURATION__DOLLAR____AnalogSerialOutput__ = 2;
		const uint NOWPLAYINGPOSITION__DOLLAR____AnalogSerialOutput__ = 3;
		/// <summary>
		/// Base of a block rather than a single output: LogosSplusInitialize adds the loop counter
		/// to it, so the 100 app-name outputs take serial output indices 4 through 103 and nothing
		/// else may use that range.
		/// </summary>
		const uint APPNAME__AnalogSerialOutput__ = 4;
		/// <summary>
		/// Parameters use yet another index space starting at 10; APPLETVNAME is a string parameter
		/// and AUTOINIT a number parameter.
		/// </summary>
		const uint APPLETVNAME__Parameter__ = 10;
		const uint AUTOINIT__Parameter__ = 11;
		
		/// <summary>
		/// Button inputs. Each gets a handler in LogosSplusInitialize, and the hold-style handlers
		/// also read the input's live Value to notice when the button is let go.
		/// </summary>
		Crestron.Logos.SplusObjects.DigitalInput MANUALINITIALISE;
		Crestron.Logos.SplusObjects.DigitalInput RESETCONNECTION;
		Crestron.Logos.SplusObjects.DigitalInput ENABLEDEBUG;
		Crestron.Logos.SplusObjects.DigitalInput NAVUP;
		Crestron.Logos.SplusObjects.DigitalInput NAVDOWN;
		Crestron.Logos.SplusObjects.DigitalInput NAVLEFT;
		Crestron.Logos.SplusObjects.DigitalInput NAVRIGHT;
		Crestron.Logos.SplusObjects.DigitalInput NAVSELECT;
		Crestron.Logos.SplusObjects.DigitalInput NAVMENU;
		Crestron.Logos.SplusObjects.DigitalInput NAVTV;
		Crestron.Logos.SplusObjects.DigitalInput VOLUMEUP;
		Crestron.Logos.SplusObjects.DigitalInput VOLUMEDOWN;
		Crestron.Logos.SplusObjects.DigitalInput SCREENSAVER;
		Crestron.Logos.SplusObjects.DigitalInput SLEEP;
		Crestron.Logos.SplusObjects.DigitalInput WAKE;
		Crestron.Logos.SplusObjects.DigitalInput PLAYPAUSE;
		Crestron.Logos.SplusObjects.DigitalInput GETINPUTTEXT;
		Crestron.Logos.SplusObjects.DigitalInput CLEARINPUTTEXT;
		Crestron.Logos.SplusObjects.DigitalInput REFRESHAPPLIST;
		/// <summary>
		/// Text inputs; every change to either one is forwarded in full to the client.
		/// </summary>
		Crestron.Logos.SplusObjects.StringInput TEXTENTRY__DOLLAR__;
		Crestron.Logos.SplusObjects.StringInput LAUNCHAPPBYNAME__DOLLAR__;
		/// <summary>
		/// Status outputs written only by the ONUPDATE callbacks, so their state reflects what the
		/// client last reported.
		/// </summary>
		Crestron.Logos.SplusObjects.DigitalOutput CONFIGLOADED;
		Crestron.Logos.SplusObjects.DigitalOutput TRIALMODEACTIVE;
		Crestron.Logos.SplusObjects.DigitalOutput LICENCEKEYOK;
		Crestron.Logos.SplusObjects.DigitalOutput APPLETVFOUND;
		Crestron.Logos.SplusObjects.DigitalOutput APPLETVCONNECTED;
		Crestron.Logos.SplusObjects.DigitalOutput APPLETVVERIFIED;
		Crestron.Logos.SplusObjects.DigitalOutput APPLETVSESSIONACTIVE;
		Crestron.Logos.SplusObjects.DigitalOutput SCREENSAVERFB;
		Crestron.Logos.SplusObjects.DigitalOutput ASLEEPFB;
		Crestron.Logos.SplusObjects.DigitalOutput AWAKEFB;
		Crestron.Logos.SplusObjects.DigitalOutput MEDIAPLAYINGFB;
		Crestron.Logos.SplusObjects.DigitalOutput MEDIAPAUSEDFB;
		Crestron.Logos.SplusObjects.DigitalOutput MEDIANOTPLAYINGFB;
		Crestron.Logos.SplusObjects.DigitalOutput INPUTTEXTFOCUS;
		Crestron.Logos.SplusObjects.StringOutput CURRENTTEXT__DOLLAR__;
		Crestron.Logos.SplusObjects.StringOutput NOWPLAYINGTITLE__DOLLAR__;
		Crestron.Logos.SplusObjects.StringOutput NOWPLAYINGDURATION__DOLLAR__;
		Crestron.Logos.SplusObjects.StringOutput NOWPLAYINGPOSITION__DOLLAR__;
		/// <summary>
		/// One-based array of 100 serial outputs filled by ONUPDATEAPPLIST; slots 1 to 100 are
		/// assigned and index 0 is never set.
		/// </summary>
		InOutArray<Crestron.Logos.SplusObjects.StringOutput> APPNAME;
		/// <summary>
		/// Passed to Initialise both at startup (when AUTOINIT is 1) and on every MANUALINITIALISE
		/// push.
		/// </summary>
		Crestron.Logos.SplusObjects.StringParameter APPLETVNAME;
		/// <summary>
		/// Compared with exactly 1 in FunctionMain to decide whether the client starts without a
		/// manual push.
		/// </summary>
		Crestron.Logos.SplusObjects.UShortParameter AUTOINIT;
		
		/// <summary>
		/// The client every command goes to and every status comes from. It is created in
		/// LogosSimplSharpInitialize and receives its callbacks in FunctionMain.
		/// </summary>
		CLinkSPlus G_ATV;
		
		/// <summary>
		/// Storage structure with no fields, built in LogosSplusInitialize and published through
		/// NVRAM.
		/// </summary>
		SplusNVRAM _SplusNVRAM;
		
		static CCriticalSection g_criticalSection = new CCriticalSection();
		
		/// <summary>
		/// Starts the client against the configured name on demand, the same call FunctionMain
		/// makes when AUTOINIT is 1. Each push calls Initialise again with whatever APPLETVNAME
		/// holds; the outputs change only when the client reports back.
		/// </summary>
		object MANUALINITIALISE_OnPush_0(Object __EventInfo__)
		{
		    // Every input handler follows one shape: SplusThreadStartCode opens the handler, any
		    // exception from the body is passed to ObjectCatchHandler instead of escaping, and
		    // ObjectFinallyHandler runs on both the normal and the failing path.
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 115;
		        G_ATV.Initialise( APPLETVNAME.ToSimplSharpString() ); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Asks the client to reset its connection. Nothing here touches outputs; any change in the
		/// found, connected, verified or session flags arrives afterwards through their ONUPDATE
		/// callbacks.
		/// </summary>
		object RESETCONNECTION_OnPush_1(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 120;
		        G_ATV.ResetConnection(); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Debug follows the input level: a push sets DebugIsOn to 1 and ENABLEDEBUG_OnRelease_3
		/// sets it back to 0, so debug stays on exactly as long as the input is held high.
		/// </summary>
		object ENABLEDEBUG_OnPush_2(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 125;
		        G_ATV.DebugIsOn = 1; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Release half of the ENABLEDEBUG pair; without it DebugIsOn would remain 1 after the
		/// input drops.
		/// </summary>
		object ENABLEDEBUG_OnRelease_3(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 130;
		        G_ATV.DebugIsOn = 0; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Press-and-hold pattern used by every navigation, volume, power and play button: send 1
		/// on push, poll the input while it stays high, then send 0. The client thus sees one press
		/// and one release spanning the whole hold, whether it is a tap or a long press.
		/// </summary>
		object NAVUP_OnPush_4(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 135;
		        G_ATV.Up( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 136;
		        // Reads the live input value on each pass, with a short Delay between checks so
		        // the loop yields instead of spinning. If the input is already low at the first
		        // check the loop is skipped and the release follows the press immediately.
		        while ( Functions.TestForTrue  ( ( NAVUP  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 138;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 136;
		            } 
		        
		        __context__.SourceCodeLine = 140;
		        // Sent after the loop in every case, including a very short tap, so each press
		        // sent to the client is followed by a matching release.
		        G_ATV.Up( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern as NAVUP_OnPush_4, applied to Down and polling NAVDOWN.
		/// </summary>
		object NAVDOWN_OnPush_5(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 145;
		        G_ATV.Down( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 146;
		        // The condition reads NAVDOWN itself; copying this handler for a new button means
		        // changing both the client call and the polled input, or the release would track
		        // the wrong signal.
		        while ( Functions.TestForTrue  ( ( NAVDOWN  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 148;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 146;
		            } 
		        
		        __context__.SourceCodeLine = 150;
		        G_ATV.Down( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Left and polling NAVLEFT.
		/// </summary>
		object NAVLEFT_OnPush_6(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 155;
		        G_ATV.Left( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 156;
		        while ( Functions.TestForTrue  ( ( NAVLEFT  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 158;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 156;
		            } 
		        
		        __context__.SourceCodeLine = 160;
		        G_ATV.Left( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Right and polling NAVRIGHT.
		/// </summary>
		object NAVRIGHT_OnPush_7(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 165;
		        G_ATV.Right( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 166;
		        while ( Functions.TestForTrue  ( ( NAVRIGHT  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 168;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 166;
		            } 
		        
		        __context__.SourceCodeLine = 170;
		        G_ATV.Right( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Select and polling NAVSELECT; a long hold reaches the
		/// client as one press held for the whole time, not as repeated presses.
		/// </summary>
		object NAVSELECT_OnPush_8(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 175;
		        G_ATV.Select( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 176;
		        while ( Functions.TestForTrue  ( ( NAVSELECT  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 178;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 176;
		            } 
		        
		        __context__.SourceCodeLine = 180;
		        G_ATV.Select( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Menu and polling NAVMENU.
		/// </summary>
		object NAVMENU_OnPush_9(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 185;
		        G_ATV.Menu( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 186;
		        while ( Functions.TestForTrue  ( ( NAVMENU  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 188;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 186;
		            } 
		        
		        __context__.SourceCodeLine = 190;
		        G_ATV.Menu( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Tv and polling NAVTV.
		/// </summary>
		object NAVTV_OnPush_10(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 195;
		        G_ATV.Tv( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 196;
		        while ( Functions.TestForTrue  ( ( NAVTV  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 198;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 196;
		            } 
		        
		        __context__.SourceCodeLine = 200;
		        G_ATV.Tv( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to VolumeUp and polling VOLUMEUP; no repeat is generated
		/// here, so any stepping during a hold is up to the client.
		/// </summary>
		object VOLUMEUP_OnPush_11(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 205;
		        G_ATV.VolumeUp( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 206;
		        while ( Functions.TestForTrue  ( ( VOLUMEUP  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 208;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 206;
		            } 
		        
		        __context__.SourceCodeLine = 210;
		        G_ATV.VolumeUp( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to VolumeDown and polling VOLUMEDOWN.
		/// </summary>
		object VOLUMEDOWN_OnPush_12(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 215;
		        G_ATV.VolumeDown( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 216;
		        while ( Functions.TestForTrue  ( ( VOLUMEDOWN  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 218;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 216;
		            } 
		        
		        __context__.SourceCodeLine = 220;
		        G_ATV.VolumeDown( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Screensaver. SCREENSAVERFB is not set here; it moves only
		/// when the client calls ONUPDATEPOWERSCREENSAVER.
		/// </summary>
		object SCREENSAVER_OnPush_13(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 226;
		        G_ATV.Screensaver( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 227;
		        while ( Functions.TestForTrue  ( ( SCREENSAVER  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 229;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 227;
		            } 
		        
		        __context__.SourceCodeLine = 231;
		        G_ATV.Screensaver( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Sleep; ASLEEPFB follows only from the client's report.
		/// </summary>
		object SLEEP_OnPush_14(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 236;
		        G_ATV.Sleep( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 237;
		        while ( Functions.TestForTrue  ( ( SLEEP  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 239;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 237;
		            } 
		        
		        __context__.SourceCodeLine = 241;
		        G_ATV.Sleep( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to Wake; AWAKEFB follows only from the client's report.
		/// </summary>
		object WAKE_OnPush_15(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 246;
		        G_ATV.Wake( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 247;
		        while ( Functions.TestForTrue  ( ( WAKE  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 249;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 247;
		            } 
		        
		        __context__.SourceCodeLine = 251;
		        G_ATV.Wake( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Same hold pattern, applied to PlayPause. The three media feedback outputs change only
		/// through the ONUPDATENOWPLAYING callbacks, not from this push.
		/// </summary>
		object PLAYPAUSE_OnPush_16(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        
		        __context__.SourceCodeLine = 256;
		        G_ATV.PlayPause( (ushort) ( 1 ) ) ; 
		        __context__.SourceCodeLine = 257;
		        while ( Functions.TestForTrue  ( ( PLAYPAUSE  .Value )  ) ) 
		            { 
		            __context__.SourceCodeLine = 259;
		            Functions.Delay (  (int) ( 1 ) ) ; 
		            __context__.SourceCodeLine = 257;
		            } 
		        
		        __context__.SourceCodeLine = 261;
		        G_ATV.PlayPause( (ushort) ( 0 ) ) ; 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Requests the current input text. No value comes back from this call; the answer lands on
		/// CURRENTTEXT$ through ONUPDATECURRENTTEXT.
		/// </summary>
		object GETINPUTTEXT_OnPush_17(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 272;
		        G_ATV.GetInputText(); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Clears by sending an empty string through the same TextEntry call the text input uses,
		/// rather than through a separate client method.
		/// </summary>
		object CLEARINPUTTEXT_OnPush_18(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 277;
		        G_ATV.TextEntry( ""); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Asks the client for its app list again. The names reach APPNAME only when the client
		/// later calls ONUPDATEAPPLIST with the new count.
		/// </summary>
		object REFRESHAPPLIST_OnPush_19(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 282;
		        G_ATV.RefreshAppList(); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Each change of TEXTENTRY$ sends the input's whole current string, up to the 128
		/// characters set in LogosSplusInitialize, to TextEntry, so the client receives the full
		/// text every time.
		/// </summary>
		object TEXTENTRY__DOLLAR___OnChange_20(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 287;
		        G_ATV.TextEntry( TEXTENTRY__DOLLAR__.ToSimplSharpString() ); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Sends the input's current text, up to the 100 characters set in LogosSplusInitialize, to
		/// LaunchAppByName; this module does not check the name against the APPNAME list.
		/// </summary>
		object LAUNCHAPPBYNAME__DOLLAR___OnChange_21(Object __EventInfo__)
		{
		    SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
		    try
		    {
		        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
		        __context__.SourceCodeLine = 292;
		        G_ATV.LaunchAppByName( LAUNCHAPPBYNAME__DOLLAR__.ToSimplSharpString() ); 
		        
		    }
		    catch (Exception __splus_exception__)
		    {
		        ObjectCatchHandler(__splus_exception__);
		    }
		    finally
		    {
		        ObjectFinallyHandler( __SignalEventArg__ );

		    }
		    
		    return this;
		}
		
		/// <summary>
		/// Client callbacks share one shape: SplusSimplSharpDelegateThreadStartCode opens them and
		/// ObjectFinallyHandler closes them, with no catch, so an exception here passes back to the
		/// client that made the call. This one copies the config-loaded flag to CONFIGLOADED.
		/// </summary>
		public void ONUPDATECONFIGLOADED ( ushort ISCONFIGLOADED  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 297;
		        CONFIGLOADED  .Value = (ushort) ( ISCONFIGLOADED ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the client's trial-mode flag to TRIALMODEACTIVE unchanged.
		/// </summary>
		public void ONUPDATETRIALMODEACTIVE ( ushort ISTRIALMODEACTIVE  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 302;
		        TRIALMODEACTIVE  .Value = (ushort) ( ISTRIALMODEACTIVE ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the client's licence-key result to LICENCEKEYOK unchanged.
		/// </summary>
		public void ONUPDATELICENCEKEYOK ( ushort ISLICENCEKEYOK  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 307;
		        LICENCEKEYOK  .Value = (ushort) ( ISLICENCEKEYOK ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// First of four connection-stage flags. Found, connected, verified and session-active are
		/// separate outputs, each set only by its own callback; this module never derives one from
		/// another.
		/// </summary>
		public void ONUPDATEAPPLETVFOUND ( ushort ISAPPLETVFOUND  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 312;
		        APPLETVFOUND  .Value = (ushort) ( ISAPPLETVFOUND ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the connected flag to APPLETVCONNECTED.
		/// </summary>
		public void ONUPDATEAPPLETVCONNECTED ( ushort ISAPPLETVCONNECTED  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 317;
		        APPLETVCONNECTED  .Value = (ushort) ( ISAPPLETVCONNECTED ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the verified flag to APPLETVVERIFIED.
		/// </summary>
		public void ONUPDATEAPPLETVVERIFIED ( ushort ISAPPLETVVERIFIED  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 322;
		        APPLETVVERIFIED  .Value = (ushort) ( ISAPPLETVVERIFIED ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the session-active flag to APPLETVSESSIONACTIVE.
		/// </summary>
		public void ONUPDATEAPPLETVSESSIONACTIVE ( ushort ISAPPLETVSESSIONACTIVE  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 327;
		        APPLETVSESSIONACTIVE  .Value = (ushort) ( ISAPPLETVSESSIONACTIVE ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Publishes the client's app names onto APPNAME. The client passes only a count; each name
		/// is then fetched with GetAppName, which takes zero-based indexes, while APPNAME is
		/// one-based, hence counter - 1.
		/// </summary>
		public void ONUPDATEAPPLIST ( ushort APPLISTSIZE  ) 
		    { 
		    CrestronString IAPPNAME;
		    // Scratch buffer of 100 characters that every name passes through before it is written
		    // to its output.
		    IAPPNAME  = new CrestronString( 100, this );
		    
		    ushort MAXAPPLIST = 0;
		    
		    ushort IAPPNAMECOUNTER = 0;
		    
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        
		        __context__.SourceCodeLine = 334;
		        // Clamps the count to the 100 outputs that exist. With APPLISTSIZE 150, MAXAPPLIST
		        // is 100, GetAppName(0..99) fills APPNAME[1..100] and the remaining names are not
		        // shown. With APPLISTSIZE 3, only APPNAME[1..3] change and APPNAME[4] onward keep
		        // their earlier text.
		        MAXAPPLIST = (ushort) ( Functions.Min( 100, APPLISTSIZE ) ) ; 
		        __context__.SourceCodeLine = 335;
		        ushort __FN_FORSTART_VAL__1 = (ushort) ( 1 ) ;
		        ushort __FN_FOREND_VAL__1 = (ushort)MAXAPPLIST; 
		        int __FN_FORSTEP_VAL__1 = (int)1; 
		        // The step is fixed at 1, so only the first half of the condition applies: the
		        // loop runs while the counter is between 1 and MAXAPPLIST. With APPLISTSIZE 0 the
		        // end is 0, the test 1 <= 0 fails at once, and no output is touched.
		        for ( IAPPNAMECOUNTER  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (IAPPNAMECOUNTER  >= __FN_FORSTART_VAL__1) && (IAPPNAMECOUNTER  <= __FN_FOREND_VAL__1) ) : ( (IAPPNAMECOUNTER  <= __FN_FORSTART_VAL__1) && (IAPPNAMECOUNTER  >= __FN_FOREND_VAL__1) ) ; IAPPNAMECOUNTER  += (ushort)__FN_FORSTEP_VAL__1) 
		            { 
		            __context__.SourceCodeLine = 337;
		            // Index 1 on the output side maps to index 0 on the client side; removing the
		            // - 1 would skip the first app and request one past the end.
		            IAPPNAME  .UpdateValue ( G_ATV.GetAppName( (ushort)( (ushort)( IAPPNAMECOUNTER )  - 1 ) ).ToString()  ) ; 
		            __context__.SourceCodeLine = 338;
		            (APPNAME[ IAPPNAMECOUNTER ]  ).UpdateValue ( IAPPNAME  ) ; 
		            __context__.SourceCodeLine = 335;
		            } 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Shows the text the client reports for the current input field on CURRENTTEXT$; this is
		/// where the answer to GETINPUTTEXT arrives.
		/// </summary>
		public void ONUPDATECURRENTTEXT ( SimplSharpString CURRENTTEXT  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 344;
		        CURRENTTEXT__DOLLAR__  .UpdateValue ( CURRENTTEXT.ToString()  ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the client's text-focus flag to INPUTTEXTFOCUS.
		/// </summary>
		public void ONUPDATETEXTFOCUS ( ushort TEXTFOCUS  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 349;
		        INPUTTEXTFOCUS  .Value = (ushort) ( TEXTFOCUS ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Power state arrives as three separate flags (awake, asleep, screensaver), each with its
		/// own callback and output, so all three show exactly what the client sends.
		/// </summary>
		public void ONUPDATEPOWERAWAKE ( ushort POWERAWAKE  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 354;
		        AWAKEFB  .Value = (ushort) ( POWERAWAKE ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the asleep flag to ASLEEPFB.
		/// </summary>
		public void ONUPDATEPOWERASLEEP ( ushort POWERASLEEP  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 359;
		        ASLEEPFB  .Value = (ushort) ( POWERASLEEP ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the screensaver flag to SCREENSAVERFB.
		/// </summary>
		public void ONUPDATEPOWERSCREENSAVER ( ushort POWERSCREENSAVER  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 364;
		        SCREENSAVERFB  .Value = (ushort) ( POWERSCREENSAVER ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Playback state also arrives as three separate flags (playing, paused, not playing), each
		/// copied to its own output without being combined here.
		/// </summary>
		public void ONUPDATENOWPLAYINGISPLAYING ( ushort NOWPLAYINGISPLAYING  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 369;
		        MEDIAPLAYINGFB  .Value = (ushort) ( NOWPLAYINGISPLAYING ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the paused flag to MEDIAPAUSEDFB.
		/// </summary>
		public void ONUPDATENOWPLAYINGISPAUSED ( ushort NOWPLAYINGISPAUSED  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 374;
		        MEDIAPAUSEDFB  .Value = (ushort) ( NOWPLAYINGISPAUSED ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Copies the not-playing flag to MEDIANOTPLAYINGFB.
		/// </summary>
		public void ONUPDATENOWPLAYINGNOTPLAYING ( ushort NOWPLAYINGNOTPLAYING  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 379;
		        MEDIANOTPLAYINGFB  .Value = (ushort) ( NOWPLAYINGNOTPLAYING ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Shows the now-playing title as the client sends it.
		/// </summary>
		public void ONUPDATENOWPLAYINGTITLE ( SimplSharpString NOWPLAYINGTITLE  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 384;
		        NOWPLAYINGTITLE__DOLLAR__  .UpdateValue ( NOWPLAYINGTITLE.ToString()  ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// The duration arrives as text and is shown unchanged; no parsing or formatting happens
		/// here.
		/// </summary>
		public void ONUPDATENOWPLAYINGDURATION ( SimplSharpString NOWPLAYINGDURATION  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 389;
		        NOWPLAYINGDURATION__DOLLAR__  .UpdateValue ( NOWPLAYINGDURATION.ToString()  ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// The position also arrives as text and is shown unchanged, so its format is whatever the
		/// client produces.
		/// </summary>
		public void ONUPDATENOWPLAYINGPOSITION ( SimplSharpString NOWPLAYINGPOSITION  ) 
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
		        __context__.SourceCodeLine = 394;
		        NOWPLAYINGPOSITION__DOLLAR__  .UpdateValue ( NOWPLAYINGPOSITION.ToString()  ) ; 
		    }
		    finally
		    {
		        ObjectFinallyHandler();
		    }
		    
		    }
		    
		/// <summary>
		/// Startup: hands the client one callback per status it reports, then starts it only when
		/// AUTOINIT is exactly 1. The callbacks are assigned before Initialise, so updates raised
		/// during or after startup find a handler. With AUTOINIT 0 or 2 the client stays idle until
		/// MANUALINITIALISE is pushed.
		/// </summary>
		public override object FunctionMain ( object __obj__ )
		    { 
		    try
		    {
		        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
		        
		        __context__.SourceCodeLine = 403;
		        // Flags and the app count use the ushort delegate type; current text, title,
		        // duration and position use the string delegate type. Each delegate must match the
		        // parameter type of the method it wraps.
		        G_ATV.UpdateConfigLoaded = new CLinkSPlus.SPlusUshortDelegate(ONUPDATECONFIGLOADED) ; 
		        __context__.SourceCodeLine = 404;
		        G_ATV.UpdateTrialModeActive = new CLinkSPlus.SPlusUshortDelegate(ONUPDATETRIALMODEACTIVE) ; 
		        __context__.SourceCodeLine = 405;
		        G_ATV.UpdateLicenceKeyOk = new CLinkSPlus.SPlusUshortDelegate(ONUPDATELICENCEKEYOK) ; 
		        __context__.SourceCodeLine = 406;
		        G_ATV.UpdateAppleTvFound = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEAPPLETVFOUND) ; 
		        __context__.SourceCodeLine = 407;
		        G_ATV.UpdateAppleTvConnected = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEAPPLETVCONNECTED) ; 
		        __context__.SourceCodeLine = 408;
		        G_ATV.UpdateAppleTvVerified = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEAPPLETVVERIFIED) ; 
		        __context__.SourceCodeLine = 409;
		        G_ATV.UpdateAppleTvSessionActive = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEAPPLETVSESSIONACTIVE) ; 
		        __context__.SourceCodeLine = 410;
		        G_ATV.UpdateAppList = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEAPPLIST) ; 
		        __context__.SourceCodeLine = 411;
		        G_ATV.UpdateCurrentText = new CLinkSPlus.SPlusStringDelegate(ONUPDATECURRENTTEXT) ; 
		        __context__.SourceCodeLine = 412;
		        G_ATV.UpdateTextFocus = new CLinkSPlus.SPlusUshortDelegate(ONUPDATETEXTFOCUS) ; 
		        __context__.SourceCodeLine = 413;
		        G_ATV.UpdatePowerAwake = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEPOWERAWAKE) ; 
		        __context__.SourceCodeLine = 414;
		        G_ATV.UpdatePowerAsleep = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEPOWERASLEEP) ; 
		        __context__.SourceCodeLine = 415;
		        G_ATV.UpdatePowerScreensaver = new CLinkSPlus.SPlusUshortDelegate(ONUPDATEPOWERSCREENSAVER) ; 
		        __context__.SourceCodeLine = 416;
		        G_ATV.UpdateNowPlayingIsPlaying = new CLinkSPlus.SPlusUshortDelegate(ONUPDATENOWPLAYINGISPLAYING) ; 
		        __context__.SourceCodeLine = 417;
		        G_ATV.UpdateNowPlayingIsPaused = new CLinkSPlus.SPlusUshortDelegate(ONUPDATENOWPLAYINGISPAUSED) ; 
		        __context__.SourceCodeLine = 418;
		        G_ATV.UpdateNowPlayingNotPlaying = new CLinkSPlus.SPlusUshortDelegate(ONUPDATENOWPLAYINGNOTPLAYING) ; 
		        __context__.SourceCodeLine = 419;
		        G_ATV.UpdateNowPlayingTitle = new CLinkSPlus.SPlusStringDelegate(ONUPDATENOWPLAYINGTITLE) ; 
		        __context__.SourceCodeLine = 420;
		        G_ATV.UpdateNowPlayingDuration = new CLinkSPlus.SPlusStringDelegate(ONUPDATENOWPLAYINGDURATION) ; 
		        __context__.SourceCodeLine = 421;
		        G_ATV.UpdateNowPlayingPosition = new CLinkSPlus.SPlusStringDelegate(ONUPDATENOWPLAYINGPOSITION) ; 
		        __context__.SourceCodeLine = 422;
		        // BoolToInt and TestForTrue turn the equality into a SIMPL+ truth value; only the
		        // value 1 passes, so any other nonzero setting does not start the client.
		        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( AUTOINIT  .Value == 1 ) )  ) ) 
		            { 
		            __context__.SourceCodeLine = 424;
		            G_ATV.Initialise( APPLETVNAME.ToSimplSharpString() ) ; 
		            } 
		        
		        
		    }
		    catch(Exception e) { ObjectCatchHandler(e); }
		    finally { ObjectFinallyHandler(); }
		    // Returns the object it was given, on both the normal and the exception path.
		    return __obj__; 
		    }
		    
		/// <summary>
		/// Builds every signal object and registers it under its index constant, adds both
		/// parameters, and attaches handlers. The inputs are created before any handler is added,
		/// because each handler is attached to the object's own push, release or change list.
		/// </summary>
		public override void LogosSplusInitialize()
		{
		    // Hands the host-name resolver of a SocketInfo created for this module to
		    // InitialParametersClass.
		    SocketInfo __socketinfo__ = new SocketInfo( 1, this );
		    InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
		    _SplusNVRAM = new SplusNVRAM( this );
		    
		    MANUALINITIALISE = new Crestron.Logos.SplusObjects.DigitalInput( MANUALINITIALISE__DigitalInput__, this );
		    m_DigitalInputList.Add( MANUALINITIALISE__DigitalInput__, MANUALINITIALISE );
		    
		    RESETCONNECTION = new Crestron.Logos.SplusObjects.DigitalInput( RESETCONNECTION__DigitalInput__, this );
		    m_DigitalInputList.Add( RESETCONNECTION__DigitalInput__, RESETCONNECTION );
		    
		    ENABLEDEBUG = new Crestron.Logos.SplusObjects.DigitalInput( ENABLEDEBUG__DigitalInput__, this );
		    m_DigitalInputList.Add( ENABLEDEBUG__DigitalInput__, ENABLEDEBUG );
		    
		    NAVUP = new Crestron.Logos.SplusObjects.DigitalInput( NAVUP__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVUP__DigitalInput__, NAVUP );
		    
		    NAVDOWN = new Crestron.Logos.SplusObjects.DigitalInput( NAVDOWN__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVDOWN__DigitalInput__, NAVDOWN );
		    
		    NAVLEFT = new Crestron.Logos.SplusObjects.DigitalInput( NAVLEFT__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVLEFT__DigitalInput__, NAVLEFT );
		    
		    NAVRIGHT = new Crestron.Logos.SplusObjects.DigitalInput( NAVRIGHT__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVRIGHT__DigitalInput__, NAVRIGHT );
		    
		    NAVSELECT = new Crestron.Logos.SplusObjects.DigitalInput( NAVSELECT__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVSELECT__DigitalInput__, NAVSELECT );
		    
		    NAVMENU = new Crestron.Logos.SplusObjects.DigitalInput( NAVMENU__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVMENU__DigitalInput__, NAVMENU );
		    
		    NAVTV = new Crestron.Logos.SplusObjects.DigitalInput( NAVTV__DigitalInput__, this );
		    m_DigitalInputList.Add( NAVTV__DigitalInput__, NAVTV );
		    
		    VOLUMEUP = new Crestron.Logos.SplusObjects.DigitalInput( VOLUMEUP__DigitalInput__, this );
		    m_DigitalInputList.Add( VOLUMEUP__DigitalInput__, VOLUMEUP );
		    
		    VOLUMEDOWN = new Crestron.Logos.SplusObjects.DigitalInput( VOLUMEDOWN__DigitalInput__, this );
		    m_DigitalInputList.Add( VOLUMEDOWN__DigitalInput__, VOLUMEDOWN );
		    
		    SCREENSAVER = new Crestron.Logos.SplusObjects.DigitalInput( SCREENSAVER__DigitalInput__, this );
		    m_DigitalInputList.Add( SCREENSAVER__DigitalInput__, SCREENSAVER );
		    
		    SLEEP = new Crestron.Logos.SplusObjects.DigitalInput( SLEEP__DigitalInput__, this );
		    m_DigitalInputList.Add( SLEEP__DigitalInput__, SLEEP );
		    
		    WAKE = new Crestron.Logos.SplusObjects.DigitalInput( WAKE__DigitalInput__, this );
		    m_DigitalInputList.Add( WAKE__DigitalInput__, WAKE );
		    
		    PLAYPAUSE = new Crestron.Logos.SplusObjects.DigitalInput( PLAYPAUSE__DigitalInput__, this );
		    m_DigitalInputList.Add( PLAYPAUSE__DigitalInput__, PLAYPAUSE );
		    
		    GETINPUTTEXT = new Crestron.Logos.SplusObjects.DigitalInput( GETINPUTTEXT__DigitalInput__, this );
		    m_DigitalInputList.Add( GETINPUTTEXT__DigitalInput__, GETINPUTTEXT );
		    
		    CLEARINPUTTEXT = new Crestron.Logos.SplusObjects.DigitalInput( CLEARINPUTTEXT__DigitalInput__, this );
		    m_DigitalInputList.Add( CLEARINPUTTEXT__DigitalInput__, CLEARINPUTTEXT );
		    
		    REFRESHAPPLIST = new Crestron.Logos.SplusObjects.DigitalInput( REFRESHAPPLIST__DigitalInput__, this );
		    m_DigitalInputList.Add( REFRESHAPPLIST__DigitalInput__, REFRESHAPPLIST );
		    
		    CONFIGLOADED = new Crestron.Logos.SplusObjects.DigitalOutput( CONFIGLOADED__DigitalOutput__, this );
		    m_DigitalOutputList.Add( CONFIGLOADED__DigitalOutput__, CONFIGLOADED );
		    
		    TRIALMODEACTIVE = new Crestron.Logos.SplusObjects.DigitalOutput( TRIALMODEACTIVE__DigitalOutput__, this );
		    m_DigitalOutputList.Add( TRIALMODEACTIVE__DigitalOutput__, TRIALMODEACTIVE );
		    
		    LICENCEKEYOK = new Crestron.Logos.SplusObjects.DigitalOutput( LICENCEKEYOK__DigitalOutput__, this );
		    m_DigitalOutputList.Add( LICENCEKEYOK__DigitalOutput__, LICENCEKEYOK );
		    
		    APPLETVFOUND = new Crestron.Logos.SplusObjects.DigitalOutput( APPLETVFOUND__DigitalOutput__, this );
		    m_DigitalOutputList.Add( APPLETVFOUND__DigitalOutput__, APPLETVFOUND );
		    
		    APPLETVCONNECTED = new Crestron.Logos.SplusObjects.DigitalOutput( APPLETVCONNECTED__DigitalOutput__, this );
		    m_DigitalOutputList.Add( APPLETVCONNECTED__DigitalOutput__, APPLETVCONNECTED );
		    
		    APPLETVVERIFIED = new Crestron.Logos.SplusObjects.DigitalOutput( APPLETVVERIFIED__DigitalOutput__, this );
		    m_DigitalOutputList.Add( APPLETVVERIFIED__DigitalOutput__, APPLETVVERIFIED );
		    
		    APPLETVSESSIONACTIVE = new Crestron.Logos.SplusObjects.DigitalOutput( APPLETVSESSIONACTIVE__DigitalOutput__, this );
		    m_DigitalOutputList.Add( APPLETVSESSIONACTIVE__DigitalOutput__, APPLETVSESSIONACTIVE );
		    
		    SCREENSAVERFB = new Crestron.Logos.SplusObjects.DigitalOutput( SCREENSAVERFB__DigitalOutput__, this );
		    m_DigitalOutputList.Add( SCREENSAVERFB__DigitalOutput__, SCREENSAVERFB );
		    
		    ASLEEPFB = new Crestron.Logos.SplusObjects.DigitalOutput( ASLEEPFB__DigitalOutput__, this );
		    m_DigitalOutputList.Add( ASLEEPFB__DigitalOutput__, ASLEEPFB );
		    
		    AWAKEFB = new Crestron.Logos.SplusObjects.DigitalOutput( AWAKEFB__DigitalOutput__, this );
		    m_DigitalOutputList.Add( AWAKEFB__DigitalOutput__, AWAKEFB );
		    
		    MEDIAPLAYINGFB = new Crestron.Logos.SplusObjects.DigitalOutput( MEDIAPLAYINGFB__DigitalOutput__, this );
		    m_DigitalOutputList.Add( MEDIAPLAYINGFB__DigitalOutput__, MEDIAPLAYINGFB );
		    
		    MEDIAPAUSEDFB = new Crestron.Logos.SplusObjects.DigitalOutput( MEDIAPAUSEDFB__DigitalOutput__, this );
		    m_DigitalOutputList.Add( MEDIAPAUSEDFB__DigitalOutput__, MEDIAPAUSEDFB );
		    
		    MEDIANOTPLAYINGFB = new Crestron.Logos.SplusObjects.DigitalOutput( MEDIANOTPLAYINGFB__DigitalOutput__, this );
		    m_DigitalOutputList.Add( MEDIANOTPLAYINGFB__DigitalOutput__, MEDIANOTPLAYINGFB );
		    
		    INPUTTEXTFOCUS = new Crestron.Logos.SplusObjects.DigitalOutput( INPUTTEXTFOCUS__DigitalOutput__, this );
		    m_DigitalOutputList.Add( INPUTTEXTFOCUS__DigitalOutput__, INPUTTEXTFOCUS );
		    
		    // Maximum lengths: 128 characters for typed text and 100 for an app name to launch.
		    TEXTENTRY__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( TEXTENTRY__DOLLAR____AnalogSerialInput__, 128, this );
		    m_StringInputList.Add( TEXTENTRY__DOLLAR____AnalogSerialInput__, TEXTENTRY__DOLLAR__ );
		    
		    LAUNCHAPPBYNAME__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( LAUNCHAPPBYNAME__DOLLAR____AnalogSerialInput__, 100, this );
		    m_StringInputList.Add( LAUNCHAPPBYNAME__DOLLAR____AnalogSerialInput__, LAUNCHAPPBYNAME__DOLLAR__ );
		    
		    CURRENTTEXT__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( CURRENTTEXT__DOLLAR____AnalogSerialOutput__, this );
		    m_StringOutputList.Add( CURRENTTEXT__DOLLAR____AnalogSerialOutput__, CURRENTTEXT__DOLLAR__ );
		    
		    NOWPLAYINGTITLE__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( NOWPLAYINGTITLE__DOLLAR____AnalogSerialOutput__, this );
		    m_StringOutputList.Add( NOWPLAYINGTITLE__DOLLAR____AnalogSerialOutput__, NOWPLAYINGTITLE__DOLLAR__ );
		    
		    NOWPLAYINGDURATION__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( NOWPLAYINGDURATION__DOLLAR____AnalogSerialOutput__, this );
		    m_StringOutputList.Add( NOWPLAYINGDURATION__DOLLAR____AnalogSerialOutput__, NOWPLAYINGDURATION__DOLLAR__ );
		    
		    NOWPLAYINGPOSITION__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( NOWPLAYINGPOSITION__DOLLAR____AnalogSerialOutput__, this );
		    m_StringOutputList.Add( NOWPLAYINGPOSITION__DOLLAR____AnalogSerialOutput__, NOWPLAYINGPOSITION__DOLLAR__ );
		    
		    // Sized for 100 entries and filled from index 1. For i = 0, APPNAME[1] sits at serial
		    // output 4; for i = 99, APPNAME[100] sits at serial output 103.
		    APPNAME = new InOutArray<StringOutput>( 100, this );
		    for( uint i = 0; i < 100; i++ )
		    {
		        APPNAME[i+1] = new Crestron.Logos.SplusObjects.StringOutput( APPNAME__AnalogSerialOutput__ + i, this );
		        m_StringOutputList.Add( APPNAME__AnalogSerialOutput__ + i, APPNAME[i+1] );
		    }
		    
		    AUTOINIT = new Crestron.Logos.SplusObjects.UShortParameter( AUTOINIT__Parameter__, this );
		    m_ParameterList.Add( AUTOINIT__Parameter__, AUTOINIT );
		    
		    APPLETVNAME = new Crestron.Logos.SplusObjects.StringParameter( APPLETVNAME__Parameter__, this );
		    m_ParameterList.Add( APPLETVNAME__Parameter__, APPLETVNAME );
		    
		    // One-shot commands are registered with false and the hold-style buttons with true.
		    // ENABLEDEBUG is the only input with a release handler; the hold handlers detect
		    // release by polling instead.
		    MANUALINITIALISE.OnDigitalPush.Add( new InputChangeHandlerWrapper( MANUALINITIALISE_OnPush_0, false ) );
		    RESETCONNECTION.OnDigitalPush.Add( new InputChangeHandlerWrapper( RESETCONNECTION_OnPush_1, false ) );
		    ENABLEDEBUG.OnDigitalPush.Add( new InputChangeHandlerWrapper( ENABLEDEBUG_OnPush_2, false ) );
		    ENABLEDEBUG.OnDigitalRelease.Add( new InputChangeHandlerWrapper( ENABLEDEBUG_OnRelease_3, false ) );
		    NAVUP.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVUP_OnPush_4, true ) );
		    NAVDOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVDOWN_OnPush_5, true ) );
		    NAVLEFT.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVLEFT_OnPush_6, true ) );
		    NAVRIGHT.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVRIGHT_OnPush_7, true ) );
		    NAVSELECT.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVSELECT_OnPush_8, true ) );
		    NAVMENU.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVMENU_OnPush_9, true ) );
		    NAVTV.OnDigitalPush.Add( new InputChangeHandlerWrapper( NAVTV_OnPush_10, true ) );
		    VOLUMEUP.OnDigitalPush.Add( new InputChangeHandlerWrapper( VOLUMEUP_OnPush_11, true ) );
		    VOLUMEDOWN.OnDigitalPush.Add( new InputChangeHandlerWrapper( VOLUMEDOWN_OnPush_12, true ) );
		    SCREENSAVER.OnDigitalPush.Add( new InputChangeHandlerWrapper( SCREENSAVER_OnPush_13, true ) );
		    SLEEP.OnDigitalPush.Add( new InputChangeHandlerWrapper( SLEEP_OnPush_14, true ) );
		    WAKE.OnDigitalPush.Add( new InputChangeHandlerWrapper( WAKE_OnPush_15, true ) );
		    PLAYPAUSE.OnDigitalPush.Add( new InputChangeHandlerWrapper( PLAYPAUSE_OnPush_16, true ) );
		    GETINPUTTEXT.OnDigitalPush.Add( new InputChangeHandlerWrapper( GETINPUTTEXT_OnPush_17, false ) );
		    CLEARINPUTTEXT.OnDigitalPush.Add( new InputChangeHandlerWrapper( CLEARINPUTTEXT_OnPush_18, false ) );
		    REFRESHAPPLIST.OnDigitalPush.Add( new InputChangeHandlerWrapper( REFRESHAPPLIST_OnPush_19, false ) );
		    TEXTENTRY__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( TEXTENTRY__DOLLAR___OnChange_20, false ) );
		    LAUNCHAPPBYNAME__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( LAUNCHAPPBYNAME__DOLLAR___OnChange_21, false ) );
		    
		    // Builds the storage attribute list and then exposes the empty structure through the
		    // inherited NVRAM member.
		    _SplusNVRAM.PopulateCustomAttributeList( true );
		    
		    NVRAM = _SplusNVRAM;
		    
		}
		
		/// <summary>
		/// Creates the single client. FunctionMain and every handler dereference G_ATV, so it has
		/// to exist before any of them runs.
		/// </summary>
		public override void LogosSimplSharpInitialize()
		{
		    G_ATV = new CLinkSPlus();
		    
		}
		
		/// <summary>
		/// Passes the instance name, reference ID and string encoding straight to SplusObject; all
		/// setup happens in the initialize methods and FunctionMain.
		/// </summary>
		public UserModuleClass_APPLE_TV_CLIENT__ULTAMATION__V4_03 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base ( InstanceName, ReferenceID, nEncodingType ) {}
		
		
		
		/// <summary>
		/// Storage structure with no members, so nothing is held in it.
		/// </summary>
		[SplusStructAttribute(-1, true, false)]
		public class SplusNVRAM : SplusStructureBase
		{
		
		    public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
		    
		    
		}
		
		/// <summary>
		/// Null test in integer form: 1 when obj is null, 0 otherwise.
		/// </summary>
		public int IsNull( object obj )
		{
			return (obj == null) ? 1 : 0;
		}


/// <summary>
/// Wraps CEvent so Reset, Set and Wait return 1 when the base call returns true and 0 when it
/// returns false; Wait passes its timeout through unchanged.
/// </summary>
public class __CEvent__ : CEvent
{
	public __CEvent__() { }
	public void Close() { base.Close(); }
	public int Reset() { return base.Reset() ? 1 : 0; }
	public int Set() { return base.Set() ? 1 : 0; }
	public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
}
/// <summary>
/// Wraps CMutex the same way: WaitForMutex returns 1 when the base call returns true and 0
/// otherwise, while ReleaseMutex and Close pass through.
/// </summary>
public class __CMutex__ : CMutex
{
	public __CMutex__() { }
	public void Close() { base.Close(); }
	public void ReleaseMutex() { base.ReleaseMutex(); }
	public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
}
}
}
