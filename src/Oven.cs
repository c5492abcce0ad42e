/*
 * Drives a temperature chamber that is manual, reached over TCP, or reached over a serial port, as
 * the definition file read in the constructor decides. Construction loads that file into ovenDef
 * and opens the link. A network link then gets a start command, either a Modbus frame or a text
 * string, and if a calibration file is named a Calibrator may send the oven-on string; Close
 * undoes these steps with stop and off commands. GoToTemp sets and reads the temperature
 * repeatedly until its dwell count runs out or GoToTempStop clears the shared bKeepScanning flag.
 * Text commands go through Snd and Rcv, while the Modbus methods write 12-byte frames to the same
 * TCP stream.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Generic Ethernet and Serial oven control
/// </summary>

namespace CybeZo
{
	public class Oven
	{
		/// <summary>
		/// Serial link, used when sComm is anything but "Network"; bPortOpen records whether Open
		/// succeeded with it and gates Snd, Rcv and GoToTemp.
		/// </summary>
		private SerialPort sp;
		private string ComPort;
		private bool bPortOpen;


		/// <summary>
		/// Filled by LoadOvenDef; its string fields choose the mode, the link and the command
		/// strings for every other method.
		/// </summary>
		public OvenDef ovenDef;

		private FileSupport fileSupport;
		private ActionProgress prog;
		/// <summary>
		/// Shared with GoToTempStop, which clears it to end the GoToTemp loop.
		/// </summary>
		private bool bKeepScanning;
		private string sBaseDir;
		private Unit unit;

		private TestDef testDef;
		private Device[] dev;

		// For TCP
		private bool ConnOpen;  // == true, is open
		/// <summary>
		/// TCP client and its stream; text commands and Modbus frames both go through s, while
		/// ConnOpen gates only the text path.
		/// </summary>
		private TcpClient t;
		private NetworkStream s;

		/// <summary>
		/// The collaborators are stored before Open runs because Open passes them to any Calibrator
		/// it creates; Open's bool result is discarded, so a failure shows only in the error log
		/// and in both open flags staying false.
		/// </summary>
		public Oven( FileSupport pFs, ActionProgress pProg, string sOvenDefFileName, TestDef pTestDef, Device[] pDev, 
					Unit pUnit, string spBaseDir )
		{
			prog = pProg;
			fileSupport = pFs;
			sBaseDir = spBaseDir;
			unit = pUnit;
			dev = pDev;
			testDef = pTestDef;

			ovenDef = new OvenDef();

			Open( sOvenDefFileName );
		}

		/// <summary>
		/// Returns true for a manual oven without opening anything; returns false if the link fails
		/// to open, the calibration file cannot be read, or the calibrator's own interface is not
		/// serial.
		/// </summary>
		private Boolean Open( string sOvenDefFileName )
		{
			string sError = "";

			fileSupport.Log( "OVEN", "Opened " + sOvenDefFileName );

			LoadOvenDef( sOvenDefFileName );

			// Open interface
			if ( ovenDef.sType != "Manual" )
			{
				fileSupport.Log( "OVEN", "Comm is " + ovenDef.sComm );
				if ( ovenDef.sComm == "Network" )
				{
					fileSupport.Log( "OVEN", "Open network" + ovenDef.sNetPort );
					try
					{
						t = new TcpClient();
						// sNetPort is stored as text; Convert.ToInt32 throws on a non-numeric
						// value, and the catch turns that into a false return.
						t.Connect( ovenDef.sNetIp, Convert.ToInt32( ovenDef.sNetPort ) );
						s = t.GetStream();
						ConnOpen = true;
					}
					catch ( Exception e)
					{
						fileSupport.ErrorLog( "OVEN", "Open " + ovenDef.sNetIp + " Ex " + e.ToString() );
						ConnOpen = false;
						return false;
					}
					fileSupport.Log( "OVEN", "Opened network oven to " + ovenDef.sNetIp );
					// Only the exact string "True" selects Modbus here; an empty sOvenStart means
					// no start text is sent.
					if ( ovenDef.sModBus == "True" )
					{
						fileSupport.Log( "OVEN", "Modbus open oven" );
						StartStopOvenModBus( true );
					}
					else
					{
						if (ovenDef.sOvenStart != "")
							Snd( ovenDef.sOvenStart );
					}
				}
				else
				{
					// Serial
					ComPort = "COM" + ovenDef.sPort;
					try
					{
						// Fixed at 9600 baud, no parity, 8 data bits and one stop bit; sPort holds
						// only the number, so "3" opens COM3.
						sp = new SerialPort( ComPort, 9600, Parity.None, 8, StopBits.One );
						sp.Open();
						// Bytes left from before the open are dropped so the first Rcv reads only
						// a reply to a command.
						sp.DiscardInBuffer();
						sp.DiscardOutBuffer();
						sp.NewLine = ovenDef.sEol;
						bPortOpen = true;
						fileSupport.Log( "OVEN", "Serial Opening " + ComPort );
					}
					catch ( Exception e )
					{
						bPortOpen = false;
						fileSupport.ErrorLog( "OVEN", "Error opening serial port " + ComPort + " Ex " + e.ToString() );
						return false;
					}
				}
				// Runs for both link types once the link is open; the on command travels over the
				// calibrator's own connection, not over sp or s.
				if ( ovenDef.sCalFileName != "" )
				{
					CalDef calDef = new CalDef();
					fileSupport.Log( "OVEN", "Oven Def  " + ovenDef.sCalFileName );

					SetUpCal setupCal = new SetUpCal();
					if ( !setupCal.ReadFile( ovenDef.sCalFileName, calDef, ref sError ) )
					{
						return false;
					}
					Calibrator calibrator = new Calibrator( fileSupport, prog, ovenDef.sCalFileName, testDef, dev, unit, true );
					if ( !calibrator.IsMan() )
					{
						fileSupport.Log( "OVEN", "Cal sComm  " + calDef.sComm );
						if ( calDef.sComm == "Serial" )
						{
							// The reply to the on command is read and discarded.
							calibrator.Snd( ovenDef.sOvenOn, 200, true );
							calibrator.Rcv();
						}
						else
						{
							fileSupport.ErrorLog( "OVEN", "Device interface not supported for oven commands" );
							calibrator.Close();
							return false;
						}
					}
					else
					{
						fileSupport.Log( "OVEN", "Oven Cal is manual" );
					}
					// Reached on both the serial and the manual path, so the calibrator is closed
					// before every return from this block.
					calibrator.Close();
				}
			}
			return true;
		}
		private void LoadOvenDef( string sOvenDefFileName )
		{
			SetUpOven setupOven = new SetUpOven();
			setupOven.ReadFile( sOvenDefFileName, ovenDef );
		}

		/// <summary>
		/// Mirrors Open: stops the oven over the link, closes it, then sends the off command
		/// through a calibrator. A serial link gets no stop text before closing.
		/// </summary>
		public void Close()
		{
			string sError = "";
			fileSupport.Log( "OVEN", "Closed" );
			if ( ovenDef.sType != "Manual" )
			{
				// Open switched the oven on through the calibrator once either link was open, so
				// the calibrator "off" command below goes to a network or a serial oven alike.
				bool bWasOpen = ConnOpen || bPortOpen;
				if ( ovenDef.sComm == "Network" )
				{
					if ( ConnOpen )
					{
						if ( ovenDef.sModBus == "True" )
						{
							fileSupport.Log( "OVEN", "Modbus close oven" );
							StartStopOvenModBus( false );
						}
						else
						{
							// Must run before s and t are closed, because Snd writes nothing once
							// ConnOpen is false.
							if ( ovenDef.sOvenStop != "" )
								Snd( ovenDef.sOvenStop );
						}
						fileSupport.Log( "OVEN", "Closed" );
						s.Close();
						t.Close();
						ConnOpen = false;
					}
				}
				else
				{
					if ( bPortOpen )
					{
						fileSupport.Log( "OVEN", "Closing serial port" );
						sp.Close();
						bPortOpen = false;
					}
				}
				if ( bWasOpen && ovenDef.sCalFileName != "" )
				{
					CalDef calDef = new CalDef();
					fileSupport.Log( "OVEN", "Cal Def  " + ovenDef.sCalFileName );

					SetUpCal setupCal = new SetUpCal();
					if ( !setupCal.ReadFile( ovenDef.sCalFileName, calDef, ref sError ) )
					{
						// Errors here end Close silently, since it has no result.
						return;
					}
					Calibrator calibrator = new Calibrator( fileSupport, prog, ovenDef.sCalFileName, testDef, dev, unit, true );
					if ( !calibrator.IsMan() )
					{
						fileSupport.Log( "OVEN", "Cal sComm  " + calDef.sComm );
						if ( calDef.sComm == "Serial" )
						{
							calibrator.Snd( ovenDef.sOvenOff, 200, true );
							calibrator.Rcv();
						}
						else
						{
							fileSupport.ErrorLog( "OVEN", "Device interface not supported for oven commands" );
							calibrator.Close();
							return;
						}
					}
					else
					{
						fileSupport.Log( "OVEN", "Oven Cal is manual" );
					}
					calibrator.Close();
				}
			}
		}
		/// <summary>
		/// Blocks the calling thread: each pass sets the target, waits 30 s, reads back, then waits
		/// another 30 s, so one pass is about a minute and dwell counts minutes. The exit check
		/// follows the read, so dwell 2 runs passes at 2, 1 and 0 and stops on the fourth read at
		/// -1, about 3.5 minutes; dwell 0 takes about 1.5. Returns the last reading, or 0 when
		/// neither link is open.
		/// </summary>
		public float GoToTemp( float fpTemp, int dwell )
		{
			float fReadBackTemp = 0.0F;
			int iTimeLeft;

			// Setting this here overrides any stop requested before the call; GoToTempStop must
			// come from another thread while the loop runs.
			bKeepScanning = true;

			if ( !bPortOpen && !ConnOpen )
			{
				fileSupport.ErrorLog( "OVEN", "ERROR: Oven port not open" );
				return 0.0F ;
			}
			prog.Title( "Oven target temp is " + fpTemp.ToString() + " degrees" );

			iTimeLeft = dwell;
			prog.Position( 0, iTimeLeft );

			while ( bKeepScanning )
			{
				// The setpoint is resent on every pass, not just once.
				SetTemp( fpTemp );
				Thread.Sleep( 30000 );
				fReadBackTemp = GetTemp();
				if ( iTimeLeft < 0 )
				{
					break;
				}
				Thread.Sleep( 30000 );
				prog.IncPos( 1 );
				iTimeLeft--;
				// When a stop arrived during the sleeps the status update is skipped and the while
				// check then ends the loop.
				if ( bKeepScanning )
				{
					// Seconds always show 0 because iTimeLeft counts whole minutes.
					int iSec = 0;
					int iMin = iTimeLeft;
					prog.Status( "Temp " + fReadBackTemp.ToString() + " Time left " + iMin.ToString() + ":" + iSec.ToString() );
				}
			}
			return fReadBackTemp;
		}
		/// <summary>
		/// Only "False" selects the text command, while GetTemp and Open test for "True", so any
		/// other value takes the Modbus path here. The text form is sSetTemp, a space, then the
		/// value; float.ToString follows the current culture, so the decimal separator depends on
		/// machine settings.
		/// </summary>
		public void SetTemp( float fTemp )
		{
			if ( ovenDef.sModBus == "False" )
			{
				Snd( ovenDef.sSetTemp + " " + fTemp.ToString() );
				fileSupport.Log( "OVEN", "Set temp " + fTemp.ToString() );
			}
			else
			{
				SetTempModBus( fTemp );
			}
		}
		/// <summary>
		/// Sends the read command and parses the first reply entry; a missing reply or one that
		/// does not parse yields 0.0, and the failure is logged.
		/// </summary>
		private float GetTemp()
		{
			string[] sAr = new string[64];
			float fTemp;

			if ( ovenDef.sModBus == "True" )
			{
				return GetTempModBus( );
			}

			Snd( ovenDef.sReadTemp );
			sAr = Rcv( 1 );
			if ( sAr != null )
			{
				try
				{
					fTemp = Convert.ToSingle( sAr[0] );
					fileSupport.Log( "OVEN", "Get temp " + fTemp.ToString() );
				}
				catch ( Exception error )
				{
					fTemp = 0.0F;
					fileSupport.Log( "OVEN", "Error converting temperature, using default" + fTemp.ToString() + " Ex " + error.ToString());
				}
			}
			else
			{
				fTemp = 0.0F;
				fileSupport.Log( "OVEN", "Get temp using default" + fTemp.ToString() );
			}
			return fTemp;
		}
		/// <summary>
		/// Only clears the flag; GoToTemp notices it after its current sleeps, up to about a minute
		/// later.
		/// </summary>
		public void GoToTempStop()
		{
			bKeepScanning = false;
		}
		/// <summary>
		/// Returns false only when a write throws; if the link chosen by sComm is not open nothing
		/// is sent and true is still returned.
		/// </summary>
		public Boolean Snd(string SndStr)
		{
			int sndDelay = 500;
			if ( ovenDef.sComm == "Network" )
			{
				if ( ConnOpen )
				{
					// Clear out any data
					fileSupport.Log( "OVEN", "Clearing rcv data pre send " + SndStr );
					// Drains bytes left from earlier exchanges so the next Rcv sees only the reply
					// to this command.
					while ( s.DataAvailable )
					{
						int rc = s.ReadByte();
						fileSupport.Log( "OVEN", "Found char " + rc.ToString() );
					}
					fileSupport.Log( "OVEN", "Send " + SndStr );

					// Network commands always end in a carriage return, whatever sEol holds.
					Byte[] data = System.Text.Encoding.ASCII.GetBytes( SndStr + '\r' );

					try
					{
						// Send the message to the connected TcpServer. 
						if ( s != null )
						{
							s.Write( data, 0, data.Length );
							if ( sndDelay != 0 )
							{
								// The pause lets the reply arrive before Rcv does its single Read.
								Thread.Sleep( sndDelay );
							}
						}
					}
					catch ( Exception error )
					{
						Console.WriteLine( "OVEN ERROR sending " + SndStr + " Ex " + error.ToString() );
						fileSupport.Log( "OVEN", "ERROR sending " + SndStr + " Ex " + error.ToString() );
						return false;
					}
				}
			}
			else
			{
				if ( bPortOpen )
				{
					try
					{
						sp.DtrEnable = true;
						sp.RtsEnable = true;
						fileSupport.Log( "OVEN", "Sending to serial port " + SndStr );
						// WriteLine appends this ending to the command.
						sp.NewLine = ovenDef.sEol;
						sp.WriteLine( SndStr );
					}
					catch ( Exception error )
					{
						fileSupport.ErrorLog( "OVEN", "Error sending to serial port  Ex " + error.ToString() );
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Returns a 600-slot array with lines packed from index 0 and the rest null, or null on
		/// timeout, error or a closed link; requests above 100 lines are cut to 100. Over the
		/// network nNumLines is ignored: one Read of up to 4000 bytes is split on CR, LF, '&gt;'
		/// and ';' with empty pieces dropped, so "23.4\r\n&gt;" gives the single entry "23.4".
		/// </summary>
		private string[] Rcv( int nNumLines )
		{
			string[] sLines = new string[600];
			string[] sSplits = new string[600];
			int nLines;

			if ( nNumLines > 100 )
			{
				nNumLines = 100;
				fileSupport.ErrorLog( "OVEN", "ERROR requested lines greater than 100" );
			}
			if ( ovenDef.sComm == "Network" )
			{
				if ( ConnOpen )
				{
					Byte[] rByte = new Byte[ 4000 ];
					try
					{
						s.ReadTimeout = 4000;
						// On timeout Read throws, and the catch returns null.
						int i = s.Read( rByte, 0, 4000 );
						sSplits = System.Text.Encoding.ASCII.GetString( rByte, 0, i ).Split( "\r\n>;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
						nLines = 0;
						for ( int j = 0; j < sSplits.Length; j++ )
						{
							if ( sSplits[ j ].Length != 0 )
							{
								sLines[ nLines ] = sSplits[ j ];
								fileSupport.Log( "OVEN", "Rcv " + sLines[ nLines ] );
								nLines = nLines + 1;
							}
						}
						return sLines;
					}
					catch ( Exception error )
					{
						fileSupport.ErrorLog( "OVEN", "Rcv timeout  Ex " + error.ToString() );
						return null;
					}
				}
			}
			else
			{
				if ( bPortOpen )
				{
					try
					{
						// Replies are read up to "\r"; Snd sets the file's line ending back before
						// each write.
						sp.NewLine = "\r";

						sp.ReadTimeout = 2000;
						// Each line may take up to 2 s; all nNumLines lines must arrive, or the
						// whole call returns null.
						for ( int i = 0; i < nNumLines; i++ )
						{
							// Strips CR, LF, spaces and the two control characters listed from
							// both ends.
							sLines[ i ] = sp.ReadLine().Trim( new char[] { '\r', '\n', ' ', '\x13', '\x11' } );
							fileSupport.Log( "OVEN", "Received from serial port " + sLines[ i ] );
						}
						return sLines;
					}
					catch ( Exception error )
					{
						fileSupport.ErrorLog( "OVEN", "ERROR on receive  Ex " + error.ToString() );
						return null;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Writes the setpoint in tenths of a degree as a signed 16-bit value in bytes 10 and 11,
		/// high byte first, and sends bytes 0 to 11. The reply is read and logged but not
		/// interpreted.
		/// </summary>
		public void SetTempModBus( float fTemp )
		{
			byte[] bytes = new byte[ 20 ];
			int sndDelay = 500;

			Int16 iTemp;

			// The cast truncates, so 25.57 gives 255 just as 25.5 does; fTemp must stay between
			// -3276.8 and 3276.7 for the value to fit.
			iTemp = (Int16)( fTemp * 10.0F );

			fileSupport.Log( "OVEN", "Set temp via ModBus " + fTemp.ToString() + " " + iTemp.ToString( ) );

			bytes[ 0 ] = 0;
			bytes[ 1 ] = 1;
			bytes[ 2 ] = 0;
			bytes[ 3 ] = 0;
			bytes[ 4 ] = 0;
			bytes[ 5 ] = 0x06;
			bytes[ 6 ] = 0;
			bytes[ 7 ] = 0x06;
			bytes[ 8 ] = 0;
			bytes[ 9 ] = 0x02;
			// For 255 the high byte is 0x00 and the low byte 0xFF.
			bytes[ 10 ] = (Byte) ( ( iTemp >> 8 ) & 0xff );
			bytes[ 11 ] = (Byte) ( iTemp & 0xff );


			for ( int i = 0; i < 12; i++ )
			{
				fileSupport.Log( "OVEN", "Modbus SetTempModBus " + bytes[ i ] );
			}

			try
			{
				// Send the message to the connected TcpServer. 
				if ( s != null )
				{
					s.Write( bytes, 0, 12 );
					if ( sndDelay != 0 )
					{
						Thread.Sleep( sndDelay );
					}
				}
			}
			catch ( Exception error )
			{
				Console.WriteLine( "OVEN ERROR sending to ModBus Ex " + error.ToString() );
				fileSupport.Log( "OVEN", "ERROR sending to ModBus Ex " + error.ToString() );
				return;
			}

			Byte[] rByte = new Byte[ 100 ];
			try
			{
				s.ReadTimeout = 4000;
				int i = s.Read( rByte, 0, 12 );
				fileSupport.Log( "OVEN", "Response len " + i.ToString() );

				for ( int j = 0; j < 12; j++ )
				{
					fileSupport.Log( "OVEN", "Modbus SetTempModBus response " + rByte[ j ] );
				}
			}
			catch ( Exception error )
			{
				fileSupport.ErrorLog( "OVEN", "Rcv timeout for Modbus  Ex " + error.ToString() );
				return;
			}
			return;
		}

		/// <summary>
		/// Sends a 12-byte read frame and decodes reply bytes 11 and 12 as a signed big-endian
		/// value in tenths with a 100-degree offset. A failed write or read returns 0.
		/// </summary>
		private float GetTempModBus( )
		{
			byte[] bytes = new byte[20];
			int sndDelay = 500;
			Int16 iTemp;
			float fTemp;

			fileSupport.Log( "OVEN", "Get temp via ModBus " );

			bytes[ 0 ] = 0;
			bytes[ 1 ] = 1;
			bytes[ 2 ] = 0;
			bytes[ 3 ] = 0;
			bytes[ 4 ] = 0;
			bytes[ 5 ] = 0x06;
			bytes[ 6 ] = 0;
			bytes[ 7 ] = 0x04;
			bytes[ 8 ] = 0;
			bytes[ 9 ] = 0x00;
			bytes[ 10 ] = 0x00;
			bytes[ 11 ] = 0x04;


			for ( int i = 0; i < 12; i++ )
			{
				fileSupport.Log( "OVEN", "Modbus GetTempModBus " + bytes[ i ] );
			}

			try
			{
				// Send the message to the connected TcpServer. 
				if ( s != null )
				{
					s.Write( bytes, 0, 12 );
					if ( sndDelay != 0 )
					{
						Thread.Sleep( sndDelay );
					}
				}
			}
			catch ( Exception error )
			{
				Console.WriteLine( "OVEN ERROR sending to ModBus Ex " + error.ToString() );
				fileSupport.Log( "OVEN", "ERROR sending to ModBus Ex " + error.ToString() );
				return 0.0F;
			}

			Byte[] rByte = new Byte[100];
			try
			{
				s.ReadTimeout = 4000;
				// Read returns up to 17 bytes; the count is logged and bytes 11 and 12 are decoded
				// whatever it is.
				int i = s.Read( rByte, 0, 17 );
				fileSupport.Log( "OVEN", "Response len " + i.ToString() );

				for ( int j = 0; j < 17; j++ )
				{
					fileSupport.Log( "OVEN", "Modbus GetTempModBus response " + rByte[ j ] );
				}
				Int16 a, b;
				a = (Int16) (rByte[ 11 ] << 8);
				b = rByte[ 12 ];
				iTemp = (Int16) ( a | b);
				fTemp = iTemp;
				// Worked case: bytes 0x04 0xE7 give 1255, then 125.5 - 100 = 25.5.
				fTemp = fTemp / 10.0F - 100.0F;

				fileSupport.Log( "OVEN", "Response temp " + iTemp.ToString() + " "  + fTemp.ToString( ) );
			}
			catch ( Exception error )
			{
				fileSupport.ErrorLog( "OVEN", "Rcv timeout for Modbus  Ex " + error.ToString() );
				return 0.0F;
			}
			return fTemp;
		}
		/// <summary>
		/// Builds the same frame as SetTempModBus with 199 in byte 9 and a value of 1 to start or 0
		/// to stop, then reads and logs a 12-byte reply.
		/// </summary>
		private void StartStopOvenModBus( Boolean bStart )
		{
			byte[] bytes = new byte[20];
			int sndDelay = 500;

			fileSupport.Log( "OVEN", "Start-Stop oven via ModBus " );

			bytes[ 0 ] = 0;
			bytes[ 1 ] = 1;
			bytes[ 2 ] = 0;
			bytes[ 3 ] = 0;
			bytes[ 4 ] = 0;
			bytes[ 5 ] = 0x06;
			bytes[ 6 ] = 0;
			bytes[ 7 ] = 0x06;
			bytes[ 8 ] = 0;
			bytes[ 9 ] = 199;      // 0xc7  199
			if ( bStart )
			{
				bytes[ 10 ] = 0x00;
				bytes[ 11 ] = 0x01;
			}
			else
			{
				bytes[ 10 ] = 0x00;
				bytes[ 11 ] = 0x00;
			}


			for ( int i = 0; i < 12; i++ )
			{
				fileSupport.Log( "OVEN", "Modbus StopOvenModBus " + bytes[ i ] );
			}

			try
			{
				// Send the message to the connected TcpServer. 
				if ( s != null )
				{
					s.Write( bytes, 0, 12 );
					if ( sndDelay != 0 )
					{
						Thread.Sleep( sndDelay );
					}
				}
			}
			catch ( Exception error )
			{
				Console.WriteLine( "OVEN ERROR sending to ModBus Ex " + error.ToString() );
				fileSupport.Log( "OVEN", "ERROR sending to ModBus Ex " + error.ToString() );
				return;
			}

			Byte[] rByte = new Byte[ 100 ];
			try
			{
				s.ReadTimeout = 4000;
				int i = s.Read( rByte, 0, 12 );
				fileSupport.Log( "OVEN", "Response len " + i.ToString() );

				for ( int j = 0; j < 12; j++ )
				{
					fileSupport.Log( "OVEN", "Modbus StopOvenModBus response " + rByte[ j ] );
				}
			}
			catch ( Exception error )
			{
				fileSupport.ErrorLog( "OVEN", "Rcv timeout for Modbus  Ex " + error.ToString() );
				return;
			}
			return;
		}

	}
}
