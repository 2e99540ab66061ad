using System;


namespace DriveUpgradeTool
{
    public partial class CommunicationManager
    {
        /// <summary>
        /// Static flags shared by every instance; deactivateFirmWareProgramm reads m_b_mdb and
        /// m_b_firmware to choose its path, so they must be set before that call.
        /// </summary>
        public static Boolean m_b_firmware = false;
        public static Boolean m_b_debug_file = false;
        public static Boolean m_b_mdb = false;
        public static Boolean m_b_lookup = false;
        public static Boolean m_b_macro = false;
        public static Boolean m_b_parameter = false;

        public static Boolean m_b_abort = false;
        public static Boolean m_b_failed = false;
        public static Boolean m_b_posio_firmware = false;

        /// <summary>
        /// Holds the port settings, drive type, monitor state and error code; the constructor gives
        /// it the same tool and serial objects this class uses, so both work through one port.
        /// </summary>
        public Drive driveStatus;
        private clsRS232 objRS232;
        private clsTools objTools;
        
        /// <summary>
        /// Deadline for timed waits: getfilename sets it to now plus ReceiveDelay, and
        /// deactivateFirmWareProgramm sets it to now plus five seconds.
        /// </summary>
        private DateTime dtStopTimeWhile;
        private String debug_string = "";

        private int iDownloadState;
        /// <summary>
        /// Milliseconds getfilename waits for a full name; with 5000, the line feed must arrive
        /// within five seconds.
        /// </summary>
        private int ReceiveDelay = 5000;
        /// <summary>
        /// Read in order by GetCharFromBuffer; it starts as null and its Length is read there, so
        /// it must be assigned before the first call.
        /// </summary>
        private Char[] arrBufferOfCharOfFile = null;
        /// <summary>
        /// Filled by GetLinesFromFile with upper-cased, non-empty lines.
        /// </summary>
        private String[] arrLinesBuffer = null;
        /// <summary>
        /// Index of the next character GetCharFromBuffer returns; it only grows in the code here.
        /// </summary>
        private int iBufferCounter = 0;
        public static int char_counter = 0;
        private Char LastCharFromBuffer;

        /// <summary>
        /// ASCII control codes for the handshake: ENQ is 5, ACK 6, EOT 4 and NAK 21.
        /// </summary>
        const int ENQ = 0x05;
        const int ACK = 0x06;
        const int EOT = 0x04;
        const int NAK = 0x15;

        public CommunicationManager()
        {
            iDownloadState = 0;
            objTools = new clsTools();
            objRS232 = new clsRS232();
            driveStatus = new Drive();
            // The Drive object's queries then go through the same serial object this class sends
            // on.
            driveStatus.setCommObjects(objTools, objRS232);
        }

        /// <summary>
        /// Reopens the port at the download baud rate and sends a line break so running programs
        /// stop. If the monitor is active, it restarts the drive, waits ten seconds, reopens the
        /// port at the communication baud rate and restarts the monitor; otherwise it sends
        /// COLDSTART.
        /// </summary>
        public void resetDrive()
        {
            // Closing first lets the port reopen at the download baud rate even when it is already
            // open.
            objRS232.CloseSerialPort();
            objTools.delayt(100);

            objRS232.OpenSerialPort(driveStatus.getCOMPort(), driveStatus.getBaudRate4Download());
            objTools.delayt(100);
            flushAllBuffers();

            //By sending a CR, all FW-programs are terminated and all backends should be on the command line
            objRS232.SendString(System.Environment.NewLine);
            objTools.delayt(100);
            flushAllBuffers();
            ShowInfo(System.Environment.NewLine + "Resetting Drive now." + System.Environment.NewLine);
            if (driveStatus.isMonitorActive())
            {
                // Type 1 gets RES followed by the monitor start command, and type 4 gets only RES.
                // Any other type gets no restart command, only the line break below.
                if (driveStatus.getServoStar() == 1)
                {
                    objRS232.SendString("RES");
                    objRS232.SendString(System.Environment.NewLine);
                    objRS232.SendString(System.Environment.NewLine);
                    flushAllBuffers();
                    objRS232.SendString("FW 3000000 1 8000");//Activates FW-Monitor
                }
                else if(driveStatus.getServoStar() == 4)
                {
                    objRS232.SendString("RES");
                }
                objRS232.SendString(System.Environment.NewLine);
                // The ten-second pause gives the drive time to restart; anything it sends
                // meanwhile is then discarded.
                objTools.delayt(10000);
                flushAllBuffers();

                // The port is reopened without being closed first. The outcome is only reported
                // through ShowInfo, and the monitor start command is sent only when the reopen
                // succeeds.
                if (objRS232.OpenSerialPort(driveStatus.getCOMPort(), driveStatus.getBaudRate4Communication()))
                {
                    ShowInfo("Reconnected to drive." + System.Environment.NewLine);
                    objRS232.SendString(System.Environment.NewLine);
                    objRS232.SendString("FW 3000000 1 8000 ");//Activates FW-Monitor
                    objRS232.SendString(System.Environment.NewLine);
                }
                else
                {
                    ShowInfo("Reconnect failed." + System.Environment.NewLine);
                }

                // These two line breaks, 500 ms apart, are sent whether or not the reconnect
                // worked.
                objRS232.SendString(System.Environment.NewLine);
                objTools.delayt(500);
                objRS232.SendString(System.Environment.NewLine);

            }
            else //COLDSTART
            {
                // On this path the port stays at the download baud rate, and the message asks the
                // user to reset the drive with 24V.
                objRS232.SendString("COLDSTART\n");
                ShowInfo("Reset drive with 24V" + System.Environment.NewLine);
            }
           
        }

        public void deactivateDriveChecksumVerification()
        {
            driveStatus.deactivateChecksumVerification();
        }

        /// <summary>
        /// Takes one of two paths. Type 3 with m_b_mdb only sends DIS, waits 300 ms and sets
        /// iDownloadState to 3. Every other case sends DIS, a CR, _exit and a CR, with extra waits
        /// only for type 2, then checks whether the drive answers.
        /// </summary>
        public void deactivateFirmWareProgramm()
        {
                if (driveStatus.getServoStar() == 3 && m_b_mdb == true)
                {
                    objRS232.SendString("DIS" + "\r");
                    objTools.delayt(300);
                    // iDownloadState is set only on this path; Download clears it to 0 before
                    // each run.
                    iDownloadState = 3;// Interpeter-turn off
                }
                else
                {
                    // turning off the firmware
                    if (driveStatus.getServoStar() == 4 && m_b_firmware == true)
                    {
                        // initial value of the timer
                        dtStopTimeWhile = DateTime.Now.AddSeconds(5);

                        checkFirmwareCompatibility();
                    }
                    ShowInfo("Trying to disable the engine if it is still active." + System.Environment.NewLine);
                    objRS232.SendString("DIS" + "\r");
                    if (driveStatus.getServoStar() == 2)
                    {
                        objTools.delayt(300);
                    }
                    objRS232.SendString("\r");
                    if (driveStatus.getServoStar() == 2)
                    {
                        objTools.delayt();
                    }
                    ShowInfo("Shutting down the FW-Program." + System.Environment.NewLine);
                    objRS232.SendString("_exit" + "\r");
                    if (driveStatus.getServoStar() == 2)
                    {
                        objTools.delayt(1000);
                    }
                    objRS232.SendString("\r");
                    objTools.delayt(500);
                    //This flushes the buffers after sending some carriage returns to the drive
                    isDriveOnline(0);
                    // The success message appears only if the monitor reports active after
                    // isDriveOnline; otherwise nothing is reported.
                    if (driveStatus.isMonitorActive())
                    {
                        ShowInfo("Successfully shutted down the FW-Program." + System.Environment.NewLine);
                    }
                   
                }
        }

        public Boolean checkFirmwareCompatibility()
        {
            return true;
        }

        /// <summary>
        /// Discards the port buffers three times with 100 ms gaps, so bytes still arriving during
        /// the first 200 ms are dropped as well.
        /// </summary>
        public void flushAllBuffers()
        {
            objRS232.DiscardBuffers();
            objTools.delayt(100);
            objRS232.DiscardBuffers();
            objTools.delayt(100);
            objRS232.DiscardBuffers();
        }

        public void setError(int err)
        {
            // The error code is stored on the Drive object, so setError and getError share it with
            // any code holding driveStatus.
            driveStatus.nErr = err;
        }

        public int getError()
        {
            return driveStatus.nErr;
        }

        public string ReadTextFile(string FileName)
        {
            return objTools.ReadTextFile(FileName);
        }

        /// <summary>
        /// The text is upper-cased, then split on LF only, so a CR before each LF stays at the end
        /// of its line; RemoveEmptyEntries drops blank lines. For example, "a\r\n\nb" gives "A\r"
        /// and "B".
        /// </summary>
        public void GetLinesFromFile(string filename)
        {
            string[] Separator = null;

            Separator = new string[1];
            Separator[0] = "\n";
            arrLinesBuffer = ReadTextFile(filename).ToUpper().Split(Separator, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Returns the next character as its integer code and advances the counter. At the end it
        /// returns -1, and every later call also returns -1 because nothing here resets the
        /// counter.
        /// </summary>
        public int GetCharFromBuffer()
        {
            int iReturnValue;

            if (iBufferCounter < arrBufferOfCharOfFile.Length)
            {
                // LastCharFromBuffer keeps the last character returned and stays unchanged when -1
                // is returned.
                LastCharFromBuffer = arrBufferOfCharOfFile[iBufferCounter];
                iBufferCounter++;
                iReturnValue = LastCharFromBuffer;
            }
            else
            {
                iReturnValue = -1;
            }

            return iReturnValue;
        }

        /*Just a generic function that reads the file name up to the first
         * line feed and trims the surrounding white spaces*/
        public string getfilename()
        {
            int char_code;
            string filename;

            char_code = 0;
            // The deadline is set once per call, so ReceiveDelay limits the whole name, not the
            // gap between characters.
            dtStopTimeWhile = System.DateTime.Now.AddMilliseconds(ReceiveDelay);

            filename = "";
            do
            {
                char_code = objRS232.ReceiveCharAsInteger();
                // Line feed (10) ends the name and is never appended, so a CR sent before it stays
                // in the string until Trim removes it. For example, "ABC.TXT\r\n" returns
                // "ABC.TXT". A negative value (nothing has come yet) is not appended either.
                if (char_code != 10 && char_code >= 0)
                {
                    filename = filename + Convert.ToChar(char_code);  //converts the integer representation of chararcter to char
                }
                // The check follows the append, so once the deadline has passed, the partial name
                // is discarded and "NoFileName" is returned, even if a character was just
                // received.
                if (System.DateTime.Now >= dtStopTimeWhile)
                {
                    return "NoFileName";
                }
            } while (char_code != 10);

            return filename.Trim();
        }

        #region events

        public delegate void DownloadShowInfoEventHandler(String text);
        public delegate void DownloadFinishedEventHandler();
        public delegate void IncrementProgressBarEventHandler();
        public delegate void ResetProgressBarEventHandler();

        // this allows users to handle the events and tell the Communication what info has to be 
        // output in the gui
        public event DownloadShowInfoEventHandler DownloadShowInfo;
        /// <summary>
        /// Copying the event to a local before the null check keeps the call from hitting null if
        /// the last handler is removed between the check and the call.
        /// </summary>
        protected void raise_DownloadShowInfo(String value0)
        {
            DownloadShowInfoEventHandler handle_download_info = null;

            handle_download_info = DownloadShowInfo;
            if (handle_download_info != null) handle_download_info(value0);
        }

        // the following event is raised to inform the gui that the download is finished
        public event DownloadFinishedEventHandler DownloadFinished;
        protected void raise_DownloadFinished()
        {
            DownloadFinishedEventHandler handle_download_finished = null;

            handle_download_finished = DownloadFinished;
            if (handle_download_finished != null) handle_download_finished();
        }

        /// <summary>
        /// Status text goes only to DownloadShowInfo subscribers; with none attached, it is
        /// dropped.
        /// </summary>
        public void ShowInfo(String text)
        {
            raise_DownloadShowInfo(text);
        }

        // the following event is raised to advance the progress bar in the gui
        public event IncrementProgressBarEventHandler IncrementProgressBar;
        protected void raise_IncrementProgressBar()
        {
            IncrementProgressBarEventHandler handle_increment_progress = null;

            handle_increment_progress = IncrementProgressBar;
            if (handle_increment_progress != null) handle_increment_progress();
        }

        // the following event is raised to reset the progress bar in the gui
        public event ResetProgressBarEventHandler ResetProgressBar;
        protected void raise_ResetProgressBar()
        {
            ResetProgressBarEventHandler handle_reset_progress = null;

            handle_reset_progress = ResetProgressBar;
            if (handle_reset_progress != null) handle_reset_progress();
        }
        #endregion

        #region Debug Functions

        /// <summary>
        /// Puts a "[Debug-Text]" header line before the given text and passes it to
        /// clsTools.WriteTextFile for "Debug.txt".
        /// </summary>
        public void WriteDebugData(String DebugString)
        {
            String DebugData;
            DebugData = null;
            DebugData = "[Debug-Text]" + System.Environment.NewLine;

            DebugData = DebugData + DebugString;
            
            objTools.WriteTextFile("Debug.txt", false, DebugData, true);
        }
        #endregion
    }
}
