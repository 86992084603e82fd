// Stand-in for the processor's SIMPL+ object runtime: the signals, parameters and start-up calls
// that a compiled SIMPL+ module uses. A host (the SIMPL program's stand-in, or a test) sets the
// parameters, raises the inputs and reads the outputs; every output change is printed.
using System;
using System.Collections.Generic;
using System.Threading;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
	public enum CrestronStringEncoding
	{
		eEncodingASCII,
		eEncodingUTF16
	}

	public class SplusExecutionContext
	{
		public int SourceCodeLine;
	}

	public class SignalEventArgs : EventArgs
	{
	}

	/// <summary>
	/// One handler of an input; with ownThread set it runs on a thread of its own, else in line.
	/// </summary>
	public class InputChangeHandlerWrapper
	{
		private readonly Func<object, object> handler;
		private readonly bool ownThread;

		public InputChangeHandlerWrapper( Func<object, object> handler, bool ownThread )
		{
			this.handler = handler;
			this.ownThread = ownThread;
		}

		internal void Run()
		{
			if ( ownThread )
				new Thread( () => handler( new SignalEventArgs() ) ) { IsBackground = true }.Start();
			else
				handler( new SignalEventArgs() );
		}

		internal static void RunAll( List<InputChangeHandlerWrapper> handlers )
		{
			foreach ( InputChangeHandlerWrapper wrapper in handlers.ToArray() )
				wrapper.Run();
		}
	}

	public abstract class SplusObject
	{
		public readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
		public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
		public readonly Dictionary<uint, StringInput> m_StringInputList = new Dictionary<uint, StringInput>();
		public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
		public readonly Dictionary<uint, object> m_ParameterList = new Dictionary<uint, object>();
		protected SplusStructureBase NVRAM;

		protected SplusObject( string InstanceName, string ReferenceID, CrestronStringEncoding nEncodingType )
		{
		}

		public abstract void LogosSplusInitialize();
		public abstract void LogosSimplSharpInitialize();
		public abstract object FunctionMain( object __obj__ );

		protected SplusExecutionContext SplusThreadStartCode( SignalEventArgs args ) { return new SplusExecutionContext(); }
		protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode() { return new SplusExecutionContext(); }
		protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }

		protected void ObjectCatchHandler( Exception e ) { Console.WriteLine( "module error: " + e ); }
		protected void ObjectFinallyHandler( SignalEventArgs args ) { }
		protected void ObjectFinallyHandler() { }
	}

	public class DigitalInput
	{
		public readonly List<InputChangeHandlerWrapper> OnDigitalPush = new List<InputChangeHandlerWrapper>();
		public readonly List<InputChangeHandlerWrapper> OnDigitalRelease = new List<InputChangeHandlerWrapper>();
		private ushort value;

		public DigitalInput( uint index, SplusObject owner ) { }

		/// <summary>
		/// Setting it high runs the push handlers, setting it low the release handlers.
		/// </summary>
		public ushort Value
		{
			get { return value; }
			set
			{
				ushort level = (ushort)( value != 0 ? 1 : 0 );
				if ( level == this.value )
					return;
				this.value = level;
				InputChangeHandlerWrapper.RunAll( level == 1 ? OnDigitalPush : OnDigitalRelease );
			}
		}
	}

	public class StringInput
	{
		public readonly List<InputChangeHandlerWrapper> OnSerialChange = new List<InputChangeHandlerWrapper>();
		private readonly int maxLength;
		private string value = string.Empty;

		public StringInput( uint index, int maxLength, SplusObject owner ) { this.maxLength = maxLength; }

		/// <summary>
		/// Setting it keeps at most the declared length and runs the change handlers.
		/// </summary>
		public string Value
		{
			get { return value; }
			set
			{
				this.value = value.Length > maxLength ? value.Substring( 0, maxLength ) : value;
				InputChangeHandlerWrapper.RunAll( OnSerialChange );
			}
		}

		public SimplSharpString ToSimplSharpString() { return value; }
	}

	/// <summary>
	/// Unlike the processor's runtime, which hands a new level on to the SIMPL program's signal,
	/// this stub only keeps the level and prints the change to the console.
	/// </summary>
	public class DigitalOutput
	{
		private readonly uint index;
		private ushort value;

		public DigitalOutput( uint index, SplusObject owner ) { this.index = index; }

		public ushort Value
		{
			get { return value; }
			set
			{
				ushort level = (ushort)( value != 0 ? 1 : 0 );
				if ( level == this.value )
					return;
				this.value = level;
				Console.WriteLine( "digital out {0} = {1}", index, level );
			}
		}
	}

	/// <summary>
	/// As with DigitalOutput, the text is only kept and printed here, not passed on to a SIMPL
	/// signal as on the processor.
	/// </summary>
	public class StringOutput
	{
		private readonly uint index;
		private string value = string.Empty;

		public StringOutput( uint index, SplusObject owner ) { this.index = index; }

		public string Value { get { return value; } }

		public void UpdateValue( string text )
		{
			if ( text == value )
				return;
			value = text;
			Console.WriteLine( "serial out {0} = {1}", index, text );
		}

		public void UpdateValue( CrestronString text ) { UpdateValue( text.ToString() ); }
	}

	public class StringParameter
	{
		public string Value = string.Empty;

		public StringParameter( uint index, SplusObject owner ) { }

		public SimplSharpString ToSimplSharpString() { return Value; }
	}

	public class UShortParameter
	{
		public ushort Value;

		public UShortParameter( uint index, SplusObject owner ) { }
	}

	/// <summary>
	/// An array of signals counted from 1.
	/// </summary>
	public class InOutArray<T>
	{
		private readonly T[] items;

		public InOutArray( int size, SplusObject owner ) { items = new T[size]; }

		public T this[uint index]
		{
			get { return items[index - 1]; }
			set { items[index - 1] = value; }
		}
	}

	public class CrestronString
	{
		private readonly int maxLength;
		private string value = string.Empty;

		public CrestronString( int maxLength, SplusObject owner ) { this.maxLength = maxLength; }

		public void UpdateValue( string text ) { value = text.Length > maxLength ? text.Substring( 0, maxLength ) : text; }

		public override string ToString() { return value; }
	}

	public class SocketInfo
	{
		public bool ResolveHostName = true;

		public SocketInfo( int count, SplusObject owner ) { }
	}

	[AttributeUsage( AttributeTargets.Class )]
	public class SplusStructAttribute : Attribute
	{
		public SplusStructAttribute( int size, bool isNvram, bool isGlobal ) { }
	}

	public class SplusStructureBase
	{
		public SplusStructureBase( SplusObject owner ) { }

		public void PopulateCustomAttributeList( bool isNvram ) { }
	}
}
