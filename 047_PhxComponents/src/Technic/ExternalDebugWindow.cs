using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Collections;
using System.Windows;



namespace Phx.Components.Technic
{
    /// <summary>
	/// This class holds function to help debug WinForm applications running in certain environments.
	/// </summary>
	/// <remarks>
	///	Change History
	///		19/03/2010 - Created
	/// </remarks>
	public class ExternalDebugWindow
	{
		// Constants
		private const int WM_COMMAND	= 0x0111;
		private IntPtr clearDebugWindow = new IntPtr( 100 );
		private IntPtr showDebugString	= new IntPtr( 101 );

		// Pinvoke
		[DllImport("user32.dll", EntryPoint="SendMessage")]
		private static extern int SendMessage(IntPtr hWnd
											  , int wMsg
											  , IntPtr wParam
											  , IntPtr lParam );

		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		private static extern IntPtr FindWindow(string sClassName
											, string sAppName);


		[ DllImport( "kernel32.dll", SetLastError = true
						   , CharSet = CharSet.Auto
						   ) ]
		private static extern short GlobalAddAtom( string atomName );


		[ DllImport( "kernel32.dll" , ExactSpelling = true
							  , CharSet = CharSet.Auto
							  )]
		private static		extern short GlobalDeleteAtom( short atom );


		private IntPtr	hwnd;
		private bool	isEnableOutput = true;
		private	string  outFilePath;
		private	bool	fileMode;
			

		/// <summary>
		/// Object Constructor
		/// </summary>
		/// <remarks>
		///	Change History
		///		19/03/2010 - Created
		/// </remarks>
		public ExternalDebugWindow()
		{
			int		count		= 0;
			fileMode = false;

			// The viewer is started from the working directory. A viewer already running under the
			// same title may be found first.
			Process.Start( "DebugWindow.exe" );

			hwnd = FindWindow( null, "DebugWindow" );

			// Keep retrying the find until the debug window has a chance to start up
			do
			{
				hwnd	= FindWindow( null, "DebugWindow" );
				count++;
				// The loop polls up to 10 times, sleeping 200 ms after each try, so it gives up
				// after about 2 seconds.
				Thread.Sleep( 200 );
			}
			while ( ( hwnd == IntPtr.Zero ) && ( count < 10 ) );

			// Found the window?
			if ( hwnd == IntPtr.Zero )
			{
				throw new Exception( "DebugWindow not found!" );
			}

		}
		/// <summary>
		/// Object Constructor
		/// </summary>
		/// <remarks>
		///	Instead of starting a DebugWindow, it writes the output to the specified file
		/// </remarks>
		public ExternalDebugWindow(string outFilePath)
		{
			this.outFilePath = outFilePath;
			// Each instance starts with an empty file. File.Delete does nothing when the file is
			// absent.
			File.Delete(this.outFilePath);
			fileMode = true;
		}
		/// <summary>
		/// Enables the outputing of the messages
		/// </summary>
		/// <param name="enable">TRUE to enable, FALSE to disable</param>
		/// <remarks>
		///	Change History
		///		19/03/2010 - Created
		/// </remarks>
		public void EnableOutput(bool enable)
		{
			isEnableOutput = enable;
		}


		/// <summary>
		/// Outputs the given debug message
		/// </summary>
		/// <param name="message">Message to output</param>
		/// <remarks>
		///	Change History
		///		19/03/2010 - Created
		/// </remarks>
		public void OutputDebugString(string message)
		{
			if (isEnableOutput)
			{
				if (fileMode)
				{
					using StreamWriter sw = File.AppendText(outFilePath);
					sw.Write(message);
				}
				else
				{
					StringBuilder	sb	= new StringBuilder( 255 );

					//-------------------------------------------------------
					// Also convert \n chars to \r\n which is expected by the EditBox
					for ( int i = 0; i < message.Length; i++ )
					{
						// Stop when the max atom string length (255) is hit
						if ( sb.Length + ( message[i] == '\n' ? 2 : 1 ) > 255 )
						{
							break;
						}

						// Check for spurious \n, replace with \r\n
						if ( message[i] == '\n' )
						{
							sb			= sb.Append("\r\n");
						}
						else
						{
							sb			= sb.Append(message[i]);
						}
						
					}

					// The text travels as a global atom, because WM_COMMAND carries only two
					// integer-sized values. The atom is deleted once SendMessage returns, since
					// SendMessage blocks until the viewer has handled it.
					short			atom	= GlobalAddAtom( sb.ToString() );

					SendMessage(hwnd
								, WM_COMMAND
								, showDebugString
								, new IntPtr( (int) atom ) );

					GlobalDeleteAtom( atom );
                }
			}
		}


		/// <summary>
		/// Clears the debug window
		/// </summary>
		/// <remarks>
		///	Change History
		///		19/03/2010 - Created
		/// </remarks>
		public void Clear()
		{
			if (fileMode)
				return;
			SendMessage(hwnd
								, WM_COMMAND
								, clearDebugWindow
								, new IntPtr( 0 ) );
		}


		//---------------------------------------------------------------------	
		// Dump the given object to the debug window
		//---------------------------------------------------------------------
		public void Dump( Object obj
						, int spaces			= 0
						, bool enumerating      = false )
		{
			string prefix = new string( ' ', spaces );

			// Does this object internally contain other objects?
			if ( !( obj is string ) && obj is IEnumerable )
			{
				int c = 0;
				foreach ( Object child in ( IEnumerable ) obj )
				{
					string header = prefix + String.Format( "Item {0} ", c++ );

					OutputDebugString( header );

					if ( child == null )
					{
						OutputDebugString( "null\n" );
						continue;
					}

					// Each level of nesting adds two spaces. Collections of collections recurse
					// without a depth limit.
					Dump( child
						,spaces + 2
						, true );
				}

				return;
			}
            
			// Use the short type name, without the leading namespace qualifiers
			Type         typeInfo   = obj.GetType();
			// Fields print as "  name = value" beneath this header. The type name is followed by a
			// newline so the header sits on its own line.
			string       typeName   = typeInfo.Name + ":\n";

			// Just dump the recursed class info?
			if ( enumerating )
			{
				OutputDebugString( typeName );
			}
			else
			{
				OutputDebugString( prefix + typeName );
				prefix                    = new string( ' ', spaces + 2 );
			}

			// Walk each public & non-public field in the instance
			foreach ( FieldInfo field in typeInfo.GetFields(
			                                                   BindingFlags.Instance | BindingFlags.Static |
			                                                   BindingFlags.Public   | BindingFlags.NonPublic ) )
			{
				// Ignore the ranging data, we dont want to show this
				if ( field.Name == "MaxValue" || field.Name == "MinValue" )
					continue;

				// Static fields are included by the binding flags; GetValue ignores obj for those.
				// A null field value concatenates as an empty string, so it prints as "name = ".
				string       fieldText  = prefix + field.Name + " = " + field.GetValue( obj ) + "\n";

				OutputDebugString( fieldText );
			}
		}

	}
}
