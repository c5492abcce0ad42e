using System;
using System.Text;
using System.Net.Sockets;

namespace CybeZo
{
	public class Command
	{
		TcpClient t;
		NetworkStream s;
		private bool ConnOpen;
		private FileSupport fileSupport;
        private ActionProgress prog;
        char[] sc = { ' ' };

		public Command(FileSupport pFs, ActionProgress pAp)
		{
			fileSupport = pFs;
            prog = pAp;
		}

		//Figure out which device (if any) is the calibrator.  Set it's output so it pumps air
		//through the console.
		public bool Control(bool bOnOff, DoDef doDef, TestDef testDef, Device[] dev, Unit unit, string sBaseDir)
		{
			bool bManCal = false;
			string sMsg = "";

			// Every switch is logged with its direction, so before and after calibration can be
			// told apart in the log.
			fileSupport.Log("DOD", "Setting control pressure " + bOnOff.ToString());
            prog.Title("Setting control pressure " + bOnOff.ToString());
			fileSupport.Log("DOD", "Do DEF  " + doDef.sCmdTarget);
			//Take care of it if command target is calibrator
			if(doDef.sCmdTarget == "Calibrator")
			{
				CalDef calDef = new CalDef();
				fileSupport.Log("DOD", "Cal Def  " + sBaseDir + "\\" + doDef.sCalDef);
				SetUpCal setUpCal = new SetUpCal();
				// If the cal file cannot be read, return before a Calibrator is created, so
				// nothing needs closing.
				if(!setUpCal.ReadFile(sBaseDir + "\\" + doDef.sCalDef, calDef, ref sMsg))
				{
					return false;
				}
				Calibrator calibrator = new Calibrator(fileSupport, prog, sBaseDir + "\\" + doDef.sCalDef, 
                    testDef, dev, unit, true);
				//check if cal file is manual cal
				if(!calibrator.IsMan())
				{
					fileSupport.Log("DOD", "Cal sComm  " + calDef.sComm);
					bManCal = false;
					if(calDef.sComm == "Serial")
					{
						// Twelve outputs are numbered 1 to 12 in the command. Entries other than
						// "0" or "1" leave that output unchanged.
						for(int i = 0; i < 12; i++)
						{
							if(bOnOff)
							{
								if(doDef.sCalModeDout[i] == "1")
								{
									string sOut = "EC " + (i + 1).ToString() + " Y";
									calibrator.Snd(sOut, 200, true);
									calibrator.Rcv();
								}
								else if(doDef.sCalModeDout[i] == "0")
								{
									string sOut = "EC " + (i + 1).ToString() + " N";
									calibrator.Snd(sOut, 200, true);
									calibrator.Rcv();
								}
							}
							else
							{
								if(doDef.sPuModeDout[i] == "0")
								{
									string sOut = "EC " + (i + 1).ToString() + " N";
									calibrator.Snd(sOut, 200, true);
									calibrator.Rcv();
								}
								if(doDef.sPuModeDout[i] == "1")
								{
									string sOut = "EC " + (i + 1).ToString() + " Y";
									calibrator.Snd(sOut, 200, true);
									calibrator.Rcv();
								}
							}
						}
					}
					else
					{
						fileSupport.ErrorLog("DOD", "Device interface not supported for control commands");
						// Close the calibrator before the early return, because the normal close
						// is bypassed.
						calibrator.Close();
						return false;
					}
				}
				else
				{
                    //manual cal, skip dwell
					fileSupport.Log("DOD", "Cal is manual");
					// Only a manual calibrator sets this, so the final settling dwell is skipped
					// for it alone.
					bManCal = true;
				}
				calibrator.Close();
			}

			//Take care of it if command target is rad/encl/dsm
			if(doDef.sCmdTarget == "RAD/Enclosure/DSM")
			{
				//loop thru all devices (required for clean maf testing)
				for(int i = 0; i < testDef.nNumDev; i++)
				{
					//do all 8
					//DOUT n 0|1
					for(int n = 0; n < 8; n++)
					{
						//set dout port on each device
						fileSupport.Log("DOD", "DC " + n.ToString() + " " + i.ToString());
						if(bOnOff)
						{
							if(doDef.sCalModeDout[n] == "1")
							{
								fileSupport.Log("DOD", "Turn on for cal mode");
								string sOut = "DOUT " + (n + 1).ToString() + " 1";
								dev[i].Snd(sOut, 200);
								dev[i].RcvToPrompt();
							}
							else if(doDef.sCalModeDout[n] == "0")
							{
								fileSupport.Log("DOD", "Turn off for cal mode");
								string sOut = "DOUT " + (n + 1).ToString() + " 0";
								dev[i].Snd(sOut, 200);
								dev[i].RcvToPrompt();
							}
						}
						else
						{
				        	if(doDef.sPuModeDout[n] == "0")
							{
								fileSupport.Log("DOD", "Turn off for powerup");
								string sOut = "DOUT " + (n + 1).ToString() + " 0";
								dev[i].Snd(sOut, 200);
								dev[i].RcvToPrompt();
							}
							if(doDef.sPuModeDout[n] == "1")
							{
								fileSupport.Log("DOD", "Turn on for powerup ");
								string sOut = "DOUT " + (n + 1).ToString() + " 1";
								dev[i].Snd(sOut, 200);
								dev[i].RcvToPrompt();
							}
						}
					}
				}
			}

			//Take care of it if command target is ethernet CPM
			if(doDef.sCmdTarget == "Ethernet CPM")
			{
				//Get a connection to the CPM
				fileSupport.Log("DOD", "Ethernet CPM ");
				try
				{
					t = new TcpClient();
					// Port 23 is the plain-text telnet port the CPM listens on.
					t.Connect(doDef.sDevIpAdd, 23);
					s = t.GetStream();
					// The flag lets the close step below run only for a connection that actually
					// opened.
					ConnOpen = true;
				}
				catch (Exception ex)    
				{
					fileSupport.ErrorLog("DOD", "Could not open connection to ethernet " +
						"CPM at address " + doDef.sDevIpAdd + " Ex " + ex.ToString());
					t.Close();
					ConnOpen = false;
					return false;
				}

					//check for either no data in out seq1 line, or blanks
					if(doDef.sCalSeq1 == "" || doDef.sCalSeq1[0] == ' ')
					{
						fileSupport.Log("DOD", "Cal sequence is empty ");
						//use out0-out7 to control baro in BOX digital outs
						//DOUT n 0|1
						for(int i = 0; i < 8; i++)
						{
							if(bOnOff)
							{
								if(doDef.sCalModeDout[i] == "1")
								{
									fileSupport.Log("DOD", "Turn on for cal mode");
									string sOut = "DOUT " + (i + 1).ToString() + " 1";
									Snd(sOut, 200);
								}
								else if(doDef.sCalModeDout[i] == "0")
								{
									fileSupport.Log("DOD", "Turn off for cal mode ");
									string sOut = "DOUT " + (i + 1).ToString() + " 0";
									Snd(sOut, 200);
								}
							}
							else
							{
								if(doDef.sPuModeDout[i] == "0")
								{
									fileSupport.Log("DOD", "Turn off for power up");
									string sOut = "DOUT " + (i + 1).ToString() + " 0";
									Snd(sOut, 200);
								}
								if(doDef.sPuModeDout[i] == "1")
								{
									fileSupport.Log("DOD", "Turn on for power up");
									string sOut = "DOUT " + (i + 1).ToString() + " 1";
									Snd(sOut, 200);
								}
							}
						}
					}
					else
					{
						//use start seqn to start pump in UGC
						fileSupport.Log("DOD", "Cal sequence 1 is " + doDef.sCalSeq1);
						//make dwells into ms where they are used, so a blank dwell of an unused
						//sequence is never read
						//start sequence
						if(bOnOff)
						{
							Snd("START " + doDef.sCalSeq1, 200);
							prog.Title("Waiting " + doDef.sCalDwell1 + 
								" sec for sequence " + doDef.sCalSeq1);
							prog.Delay(Convert.ToInt32(doDef.sCalDwell1) * 1000);
							// The second sequence is optional and follows the same
							// empty-or-leading-blank rule as the first.
							if(doDef.sCalSeq2 != "" && doDef.sCalSeq2[0] != ' ')
							{
								Snd("START " + doDef.sCalSeq2, 200);
								prog.Title("Waiting " + doDef.sCalDwell2 + 
									" sec for sequence " + doDef.sCalSeq2);
								prog.Delay(Convert.ToInt32(doDef.sCalDwell2) * 1000);
							}
						}
						else
						{
							Snd("START " + doDef.sPuSeq1, 200);
							prog.Title("Waiting " + doDef.sPuDwell1 + 
								" sec for sequence " + doDef.sPuSeq1);
							prog.Delay(Convert.ToInt32(doDef.sPuDwell1) * 1000);
							if(doDef.sPuSeq2 != "" && doDef.sPuSeq2[0] != ' ')
							{
								Snd("START " + doDef.sPuSeq2, 200);
								prog.Title("Waiting " + doDef.sPuDwell2 + 
									" sec for sequence " + doDef.sPuSeq2);
								prog.Delay(Convert.ToInt32(doDef.sPuDwell2) * 1000);
							}
						}
					}
					// Release the socket before the settling dwell, so it is not held during the
					// wait.
					if(ConnOpen)
					{
						fileSupport.Log("DOD", "Connection closed");
						s.Close();
						t.Close();
						ConnOpen = false;
					}
			}

			//Give it time to settle down
			if(!bManCal)
			{
				// sDwellTime is in seconds, e.g. "30" gives a 30000 ms wait.
				int nDwell = Convert.ToInt32(doDef.sDwellTime) * 1000;
				fileSupport.Log("DOD", "Waiting " + nDwell.ToString() + " ms");
				prog.Title("Waiting " + doDef.sDwellTime + " sec for control pressure");
				prog.Delay(nDwell);
			}
			else
			{
				//no dwell, manual cal
				fileSupport.Log("DOD", "No dwell, manual cal");
			}
			return true;
		}

		//See if user wants to set the calz state of devices
		public void SetDoutCalZ(DoDef doDef, TestDef testDef, Device[] dev)
		{
			//Nothing fancy here, just send the command out
			if(doDef.sUseDoutCalz == "True")
			{
				for(int i = 0; i < testDef.nNumDev; i++)
				{
					fileSupport.Log("DOD", "Setting calz dout for device " + i.ToString());
					string sOut = "SET DOUTCALZ " + doDef.sDoutCalz;
					dev[i].Snd(sOut, 200);
					dev[i].Rcv();
				}
			}
		}


		//find index of device given an ip address
		int FindDevNdx(TestDef testDef, string sIpAdd)
		{
			// Only the first eight addresses are checked. -1 means no match.
			for(int i = 0; i < 8; i++)
			{
				if(testDef.sIpAdd[i] == sIpAdd)
					return(i);
			}
			return(-1);
		}

		//Send to ethernet device
		public void Snd(string SndStr, int delay)
		{
			fileSupport.Log("DEV", "Send " + SndStr);
			// Every command is ASCII and ends with a carriage return.
			Byte[] encoded = System.Text.Encoding.ASCII.GetBytes( SndStr + "\r" );
			s.Write(encoded, 0, encoded.Length);
			//The CPM goes busy after it send for "some" time, wait the given delay for it to get done
			if(delay != 0)
				System.Threading.Thread.Sleep(delay);
		}

		//Rcv from ethernet cpm
		public string[] Rcv()
		{
			string[] rData = new string[10000];
			string[] sLines = new string[10000];

			//get some data

			Byte[] data = new Byte[40000];
			try
			{
				s.ReadTimeout = 2000;   //ms
				// This does one read of up to 40000 bytes. Later replies are not collected, and
				// unused entries in the returned array stay null.
				int nNumBytes = s.Read(data, 0, 40000);
				//Translate it into an array of strings
				rData = System.Text.Encoding.ASCII.GetString(data, 0, nNumBytes).Split ( new Char[] {'\r', '\n', '>', ';'}, 
                    System.StringSplitOptions.RemoveEmptyEntries);
                //remove empty lines (from leading \r\n)
				int n = 0;
				for (int i = 0; i < rData.Length; i ++)
				{
					if (rData[i].Length != 0)
					{
						sLines[n] = rData[i];
						fileSupport.Log("DEV", "Rcv " + sLines[n]);
						n++;
					}
				}
			}
			catch (Exception e)
			{
				// On a timeout the array is still returned, holding whatever lines were stored
				// before the exception.
				fileSupport.ErrorLog("DEV", "Rcv timeout  Ex " + e.ToString());
			}
			return(sLines);
		}

		//Rcv from ethernet cpm with specefied number of lines, must not exceed 600 lines
		public string[] Rcv(int nLines)
		{
			string[] rData = new string[600];
			string[] sLines = new string[600];
			int nRetNdx = 0;

			// Past 600 the caller gets null rather than a partial array.
			if(nLines > 600)
			{
				fileSupport.ErrorLog("DEV", "Number of lines excedded 600");
				return(null);
			}

			Byte[] data = new Byte[4096];
            string tData;
			try
			{
				// A single read can return several lines, so the count can pass nLines within one
				// pass. The loop ends on reaching nLines, when a read times out and throws, or when
				// the connection is closed.
				while(nRetNdx < nLines)
				{
					s.ReadTimeout = 2000;   //ms
					int nNumBytes = s.Read(data, 0, 4096);
					if(nNumBytes == 0) break;
                    tData = System.Text.Encoding.ASCII.GetString(data, 0, nNumBytes);
                    rData = tData.Split(new Char[] { '\r', '\n', '>', ';' });

					for(int i = 0; i < rData.Length; i ++)
					{
						if (rData[i].Length != 0)
						{
							sLines[nRetNdx] = rData[i];
							fileSupport.Log("DEV", "Rcv " + rData[i]);
							nRetNdx++;
						}
					}
				}
			}
			catch (Exception e)
			{
				fileSupport.ErrorLog("DEV", "Rcv timeout  Ex " + e.ToString());
			}
			return(sLines);
		}
	}
}
