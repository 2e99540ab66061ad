/*
 * Talks to a drive over a serial line through a text command protocol and keeps the connection
 * settings: COM port, drive type, baud rates for each mode, the chosen function and the file path.
 * readVarFromDrive is the single send-and-wait-for-prompt helper that every query and most
 * register writes go through. The POSIO work (erase, flash, verify) reads an upper-cased S-record
 * file into arrLinesBuffer. It then drives flash registers at offsets from sPosIoBaseAddress, byte
 * by byte, polling a busy register in stillBusy. Calls must come in order: setCommObjects before
 * any I/O, since objRS232 starts null. setMonitorActive or setFirmwareActive picks the MW/ML or
 * MEMW/MEML commands. detDriveValues fills the base address, setFilePath comes before reading the
 * file, and readPosIoSrecFile or deletePosIoFirmware fills the line buffer that flash and verify
 * need.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace DriveUpgradeTool
{
    public class Drive
    {
        private clsTools objTools = new clsTools();
        /// <summary>
        /// Stays null until setCommObjects supplies the port, so any drive command before that call
        /// fails.
        /// </summary>
        private clsRS232 objRS232 = null ;
        private DateTime startTime ;
        /// <summary>
        /// Upper-cased, non-empty lines of the S-record file. Index 0 is skipped by flash and
        /// verify. Filled only by readPosIoSrecFile.
        /// </summary>
        private string[] arrLinesBuffer ;
        /// <summary>
        /// Start addresses of four flash sectors, 0x8000 (32768) bytes apart; deletePosIoFirmware
        /// picks sectors by comparing maxAddrInSRecord with these boundaries.
        /// </summary>
        private string sPosIoSector1 = "0X000000" ;
        private string sPosIoSector2 = "0X008000" ;
        private string sPosIoSector3 = "0X010000" ;
        private string sPosIoSector4 = "0X018000" ;
        
        /// <summary>
        /// Address field of the last S2 record, set by validatePosIoSRecFile and used by
        /// deletePosIoFirmware to decide how many sectors to erase.
        /// </summary>
        private uint maxAddrInSRecord;
        /// <summary>
        /// Reused by detDriveValues: first holds the parsed firmware version, then the parsed drive
        /// type.
        /// </summary>
        private uint hDetServoStar;
        private uint option;
        private uint option2;
        /// <summary>
        /// Prefix glued directly in front of register offsets, e.g. "40000" + "40E" gives
        /// "4000040E". It stays empty unless detDriveValues finds an OPTION or OPTION2 match.
        /// </summary>
        private string sPosIoBaseAddress  = "";
        public bool bFirmwareSupportsPosioFlash = false;
        public bool bS300NewHW = false;
        private bool bNoGUI = false;
        private bool bDriveOnline = false;
        private bool bFirmwareActive = false;
        private bool bMonitorActive = false;
        private string sComPort = "";
        private string sServoStar = "";
        /// <summary>
        /// 0 selects nCommBaudRate, 1 selects nDownloadBaudRate (see detCommBaudRate); other values
        /// fall back to the communication rate.
        /// </summary>
        private int nCommMode = 0;
        /// <summary>
        /// Rate that connect opens the port with; recomputed by detCommBaudRate whenever mode or
        /// drive type changes.
        /// </summary>
        private int nActBaudRate = 0;
        private int nServoStar = 0;
        private int nCommBaudRate = 0;
        private int nDownloadBaudRate = 0;
        private int nFunction = 1;
        private string sFunction = "";
        /// <summary>
        /// Function codes returned by getFunctionFromString and stored in nFunction; 0 stands for
        /// an unrecognised name.
        /// </summary>
        private const int FD_firmware  = 1;
        private const int FD_mdb       = 3;
        private const int FD_lookup    = 4;
        private const int FD_parameter = 5;
        private const int FD_plcdown   = 2;
        private const int FD_plcup     = 7;
        private const int FD_posio     = 6;
        /// <summary>
        /// Set to 1 when setFunction receives code 0.
        /// </summary>
        private int nErrNr = 0;
        private string sFullFilePath = "";
        /// <summary>
        /// 25 entries, indexed by the number on the left of each "n=text" line in the ini file's
        /// [ERRLIST] section.
        /// </summary>
        private string[] sErrorStringTable;
        public int nErr = 1;

        /// <summary>
        /// Polls the busy word at offset 40E until the reply contains "0x0000" or the wait runs
        /// out. It returns true when the drive is still busy, i.e. the deadline passed without an
        /// idle reply. The wait is clamped to 100..10000 ms, so stillBusy(50) still polls for 100
        /// ms and stillBusy(20000) for 10 s.
        /// </summary>
        private bool stillBusy(int maxWaitTime)
        {
            bool bIdle;
            string sCommand = null;
            string sRetString = null;

            bIdle = false;
            if (maxWaitTime <= 100)
            {
                maxWaitTime = 100;
            }
            else if (maxWaitTime > 10000)
            {
                maxWaitTime = 10000;
            }

            if (bFirmwareActive)
            {
                sCommand = "MEMW " + sPosIoBaseAddress + "40E";
            }
            else if (bMonitorActive)
            {
                sCommand = "MW " + sPosIoBaseAddress + "40E";
            }
            // Drops stale input so the first poll's echo is matched against this command only.
            objRS232.DiscardBuffers();
            DateTime stopTime = System.DateTime.Now.AddMilliseconds(maxWaitTime);
            // At least one poll is made even when the deadline is already near, because the test
            // is at the loop's end.
            do
            {
                sRetString = readVarFromDrive(sCommand);
                if (sRetString.IndexOf("0x0000") >= 0)
                {
                    bIdle = true;
                }
                if (bIdle)
                    break ;
            }
            while (stopTime >= System.DateTime.Now);
            return (bIdle == false ? true : false);
        }

        /// <summary>
        /// Walks back from the last line to the last line holding an S2 record and parses its
        /// six-character address field into maxAddrInSRecord. The file is valid only if that
        /// address is below 98304 (0x18000, the start of the fourth sector). An address of 0x9000
        /// passes, and 0x18000 fails. If the parse fails, or the buffer has one line or none, the
        /// result is false.
        /// </summary>
        private bool validatePosIoSRecFile()
        {
            int x;
            string sLastLine = null;
            
            bool fileIsValid = false; 
            x = arrLinesBuffer.Length - 1;
            if (x > 0)
            {
                sLastLine = arrLinesBuffer[x];
                while ((!sLastLine.Contains("s2")) && (!sLastLine.Contains("S2")))
                {
                    x = x - 1;
                    sLastLine = arrLinesBuffer[x];
                }
                if (Module1.str2hex(sLastLine.Substring(4, 6), ref maxAddrInSRecord))
                {
                    if (maxAddrInSRecord >= 98304L) //this is the max. size for PosIO
                    {
                        fileIsValid = false;
                    }
                    else
                    {
                        fileIsValid = true;
                    }
                }
            }
            return fileIsValid;
        }

        /// <summary>
        /// Erases as many 32 KB sectors as the file needs. For each sector it writes the sector
        /// address to register 400 and 0x100 to register 40A. Before the second and third sectors
        /// it waits up to 10 s for the busy word; if the drive stays busy, that sector is skipped.
        /// Example: maxAddrInSRecord 36864 (0x9000) erases sectors 1 and 2, while 70000 also erases
        /// sector 3.
        /// </summary>
        public void deletePosIoFirmware()
        {
            string sFlash;
            string sMemory = null;
            sFlash = null;

            // Loads and validates the file here so maxAddrInSRecord reflects the current file; the
            // validation result itself is not checked.
            readPosIoSrecFile();

            if (bFirmwareActive)
            {
                sMemory = "MEML " + sPosIoBaseAddress + "400";
                sFlash = "MEMW " + sPosIoBaseAddress + "40A 0X100";
            }
            else if (bMonitorActive)
            {
                sMemory = "ML " + sPosIoBaseAddress + "400";
                sFlash = "MW " + sPosIoBaseAddress + "40A 0X100";
            }
            if (maxAddrInSRecord > 0L)
            {
                readVarFromDrive(sMemory + " " + sPosIoSector1);
                objRS232.SendString(sFlash + Environment.NewLine);
            }
            if (((maxAddrInSRecord > 32768L) && !stillBusy(10000)))
            {
                readVarFromDrive(sMemory + " " + sPosIoSector2);
                objRS232.SendString(sFlash + Environment.NewLine);
            }
            if (((maxAddrInSRecord > 65536L) && !stillBusy(10000)))
            {
                readVarFromDrive(sMemory + " " + sPosIoSector3);
                objRS232.SendString(sFlash + Environment.NewLine);
            }
        }

        /// <summary>
        /// Programs every data byte of arrLinesBuffer into the POSIO flash, one byte per three
        /// register writes. It relies on readPosIoSrecFile having been called and on one of the
        /// active flags being set. Example: a record with count 0x14 (20) gives k = 40, so j runs
        /// 10, 12, ..., 40. That is 16 data bytes, i.e. 20 minus 3 address bytes and 1 checksum
        /// byte.
        /// </summary>
        public bool flashPosIoFirmware()
        {
            uint uiByteCount = 0;
            uint uiAddress = 0;
            int i;
            int j;
            int k;
            string sFlash ;
            string sWord2Write;            
            string sMemory = null;
            string sMemory2 = null;
            sMemory2 = null;
            sWord2Write = null;
            sFlash = null;
            bool bRetCode = false;             

            if (bFirmwareActive)
            {
                sMemory = "MEML " + sPosIoBaseAddress + "400 ";
                sMemory2 = "MEML " + sPosIoBaseAddress + "404 ";
                sFlash = "MEML " + sPosIoBaseAddress + "408 0X100";
                sWord2Write = "MEMW " + sPosIoBaseAddress + "40E";
            }
            else if (bMonitorActive)
            {
                sMemory = "ML " + sPosIoBaseAddress + "400 ";
                sMemory2 = "ML " + sPosIoBaseAddress + "404 ";
                sFlash = "ML " + sPosIoBaseAddress + "408 0X100";
                sWord2Write = "MW " + sPosIoBaseAddress + "40E";
            }

            // Skips the first line (S0 header). A trailing record (S5, S8) holds no data: its count
            // covers only its address and checksum, so the loop below writes nothing for it.
            for (i = 1; i < arrLinesBuffer.Length; i++)
            {
                // Characters 2..3 are the record byte count: 3 address bytes, the data and 1
                // checksum byte, so data is read from position 10 up to twice the count.
                Module1.str2hex(arrLinesBuffer[i].Substring(2, 2), ref uiByteCount);

                Module1.str2hex(arrLinesBuffer[i].Substring(4, 6), ref uiAddress);
                
                k = (int)uiByteCount;
                k = k * 2;
                // Each pass writes one byte: address register, data register, then trigger, with
                // uiAddress incremented per byte so consecutive bytes go to consecutive
                // addresses.
                for (j = 10; j <= k; j += 2) // skip firse 5 chars of the line and then use only the data with 2 chars
                {                        
                    // The address is written in decimal, so 0x000100 is sent as "256"; verify
                    // sends it the same way.
                    sWord2Write = string.Format("{0:G}", (int)uiAddress);
                    readVarFromDrive(sMemory + sWord2Write);
                    objTools.delayt(10);
                    readVarFromDrive(sMemory2 + "0X" + arrLinesBuffer[i].Substring(j, 2)); 
                    objTools.delayt(10);
                    readVarFromDrive(sFlash);
                    // Gives the byte up to 100 ms to finish; the busy result is not used, so
                    // writing continues either way.
                    stillBusy(100);
                    
                    uiAddress++;
                }
            }

            // Every data byte has been written; verifyFlashedPosIoFirmware checks them.
            bRetCode = true;
            return bRetCode ;
        }

        /// <summary>
        /// Reads each byte back and compares it with the file. For each byte it writes the address
        /// to register 400 and 0x1 to register 408, waits up to 100 ms for the busy word, then
        /// reads register 405. It returns false if any compared byte differs. Every byte is
        /// checked, rather than stopping at the first mismatch.
        /// </summary>
        public bool verifyFlashedPosIoFirmware()
        {
            uint uiAddress = 0;
            uint uiByteCount = 0;
            int i;
            int j;
            int k;
            string sWord2Read2 ;
            bool bRetCode;
            string sMemory = null;
            string sMemory2 = null;
            string sWord2Write = null;
            string sWord2Write2 = null;
            sWord2Read2 = null;

            if (bFirmwareActive)
            {
                sMemory = "MEML " + sPosIoBaseAddress + "400 ";
                sMemory2 = "MEML " + sPosIoBaseAddress + "408 0X1";
                sWord2Write = "MEMW " + sPosIoBaseAddress + "40E";
                sWord2Write2 = "MEMW " + sPosIoBaseAddress + "405";
            }
            else if (bMonitorActive)
            {
                sMemory = "ML " + sPosIoBaseAddress + "400 ";
                sMemory2 = "ML " + sPosIoBaseAddress + "408 0X1";
                sWord2Write = "MW " + sPosIoBaseAddress + "40E";
                sWord2Write2 = "MW " + sPosIoBaseAddress + "405";
            }

            // Starts true so that a file with no data records verifies as matching.
            bRetCode = true ;

            for (i = 1; i < arrLinesBuffer.Length; i++)
            {
                // The address is sent as flash sends it: in decimal, counted up for each byte.
                Module1.str2hex(arrLinesBuffer[i].Substring(2, 2), ref uiByteCount);
                Module1.str2hex(arrLinesBuffer[i].Substring(4, 6), ref uiAddress);

                k = (int)uiByteCount;
                k = k * 2;
                for (j = 10; j <= k; j += 2) // skip firse 5 chars of the line and then use only the data with 2 chars
                {
                    // write ROM address
                    objRS232.SendString(sMemory + string.Format("{0:G}", (int)uiAddress) + Environment.NewLine); // combine both together
                    objTools.delayt(10);
                    // set write flag
                    objRS232.SendString(sMemory2 + Environment.NewLine);
                    objTools.delayt(10);
                    if (!stillBusy(100))
                    {
                        // check data
                        sWord2Read2 = readVarFromDrive(sWord2Write2);
                        // The drive answers the byte as "0x00XX", so the two hex characters from
                        // the upper-cased file are compared in that form.
                        if (sWord2Read2 != "0x00" + arrLinesBuffer[i].Substring(j, 2))// chek data
                        {
                            bRetCode = false;
                        }
                    }
                    uiAddress++;
                }
            }

            return bRetCode; // return true or false
        }

        /// <summary>
        /// Upper-casing makes the "S2" search and the "0x00XX" comparison in verify independent of
        /// the file's letter case. Splitting on CRLF with empty entries removed means blank lines
        /// never reach the index-based loops. sFullFilePath must already be set by setFilePath.
        /// </summary>
        public bool readPosIoSrecFile()
        {
            string[] sep = new string[1];
            sep[0] = "\r\n";
            arrLinesBuffer = objTools.ReadTextFile(sFullFilePath).ToUpper().Split(sep,StringSplitOptions.RemoveEmptyEntries);            
            return validatePosIoSRecFile();
        }

        /// <summary>
        /// Fills sErrorStringTable from the [ERRLIST] section of errFile. Lines before that header
        /// are skipped, and from it on each line with "=" stores the trimmed right side at the
        /// integer index on the left. For example, "3 = Timeout" sets entry 3 to "Timeout". Returns
        /// false when the tool reports "NOFILE" as the first line, leaving the table for the caller
        /// to fill.
        /// </summary>
        private bool readErrorListFromFile(string errFile)
        {
            int i;
            string[] Buffer, a;
            string[] sep = null;
            Buffer = null;
            a = null;
            sep = new string[1];
            sep[0] = Environment.NewLine;
            Buffer = objTools.ReadTextFile(errFile).Split(sep, StringSplitOptions.RemoveEmptyEntries);
            i = 0;

            if (Buffer[0] != "NOFILE")
            {
                if (sErrorStringTable == null)
                {
                    // Allocated only once, so a second load overwrites entries but keeps those not
                    // mentioned.
                    sErrorStringTable = new string[25];
                }
                while((i < Buffer.GetLength(0)) && (Buffer[i].IndexOf("[ERRLIST]", 0) + 1 == 0))
                {
                    i++;
                }
                // The [ERRLIST] line itself has no "=" and is passed over here; later sections are
                // read too, since scanning does not stop at the next header.
                for( ; i < Buffer.Length ; i++)
                {
                    if (Buffer[i].IndexOf("=", 0) + 1 != 0)
                    {
                        a = Buffer[i].Split('=');
                        // The index must be an integer from 0 to 24.
                        sErrorStringTable[Convert.ToInt32(a[0].ToUpper().Trim())] = a[1].Trim();
                    }                    
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        

        /// <summary>
        /// Case-insensitive match of a function name to its code. On a match it also sets
        /// sFunction, the display name getFunctionAsString returns, and "PLC" is accepted as a
        /// synonym for PLCDOWNLOAD. An unknown name returns 0 and leaves sFunction as it was.
        /// </summary>
        private int getFunctionFromString(string function)
        {
          
            if (function.ToUpper() == "FIRMWARE")
            {
                sFunction = "Firmware";
                return FD_firmware;
            }
            else if (function.ToUpper() == "MDB")
            {
                sFunction = "MDB";
                return FD_mdb;
            }
            else if (function.ToUpper() == "LOOKUP")
            {
                sFunction = "Lookup";
                return FD_lookup;
            }
            else if (function.ToUpper() == "PARAMETER")
            {
                sFunction = "Parameter";
                return FD_parameter;
            }
            else if (function.ToUpper() == "PLCDOWNLOAD" || function.ToUpper() == "PLC")
            {
                sFunction = "PLC";
                return FD_plcdown;
            }
            else if (function.ToUpper() == "PLCUPLOAD")
            {
                sFunction = "PLCUpload";
                return FD_plcup;
            }
            else if (function.ToUpper() == "POSIOFIRMWARE")
            {
                sFunction = "PosIoFirmware";
                return FD_posio;
            }
            return 0;
        }

        /// <summary>
        /// Called after any change to nCommMode or the drive's rates so that the next connect opens
        /// the port at the matching speed.
        /// </summary>
        private void detCommBaudRate()
        {
            switch (nCommMode)
            {
                case 0: // normal mode
                    nActBaudRate = nCommBaudRate;
                    break;
                case 1: // download mode
                    nActBaudRate = nDownloadBaudRate;
                    break;
                default: // normal
                    nActBaudRate = nCommBaudRate;
                    break;
            }
        }

        /// <summary>
        /// Uses the field's own clsTools to read UpgradeTool.ini before setCommObjects can replace
        /// it. If the file is missing, a fallback table is set up. nActBaudRate starts at 0 because
        /// no drive type is set yet.
        /// </summary>
        public Drive()
        {
            if (!readErrorListFromFile("UpgradeTool.ini"))
            {
                sErrorStringTable = new string[25];
                sErrorStringTable[0] = "Fehler 1";
                sErrorStringTable[1] = "Fehler 2";
                sErrorStringTable[2] = "usw.";
                sErrorStringTable[3] = "";
                sErrorStringTable[4] = "";
                sErrorStringTable[5] = "";
                sErrorStringTable[6] = "";
                sErrorStringTable[7] = "";
                sErrorStringTable[8] = "";
                sErrorStringTable[9] = "";
            }
            detCommBaudRate();
        }

        /// <summary>
        /// Replaces both helpers; every drive command depends on objRS232, so this must precede any
        /// I/O. Returns whether both are non-null.
        /// </summary>
        public bool setCommObjects(clsTools tools, clsRS232 rs232)
        {
            objTools = tools ;
            objRS232 = rs232 ;
            if (objTools != null && objRS232 != null)
            {
                return true;
            }
            return false;
        }
         

        /// <summary>
        /// When the mode changes, the rate is recomputed. If the drive monitor is active and
        /// download mode is entered, the drive is first told the new rate with SB, so both ends
        /// switch speed. Example: an S300 (type 1) entering mode 1 is sent "SB 115200", an S400
        /// (type 2) "SB 1 38400". The port is then reopened at nActBaudRate; an unchanged mode just
        /// reconnects.
        /// </summary>
        public bool setCommunicationMode(int mode)
        {
            if (nCommMode != mode)
            {
                nCommMode = mode;
                detCommBaudRate();
                if ((bMonitorActive) && (nCommMode == 1)) // Drive Monitor and download mode
                {
                    switch (nServoStar)
                    {
                        case 1: // S300
                        case 4:
                            objTools.delayt(500);
                            objRS232.SendString("\r");
                            objTools.delayt(500);
                            objRS232.SendString("SB " + nActBaudRate.ToString() + "\r");
                            objTools.delayt(1000);
                            break;
                        case 2: // S400
                        case 3:
                            objTools.delayt(500);
                            objRS232.SendString("\r");
                            objTools.delayt(500);
                            objRS232.SendString("SB 1 " + nActBaudRate.ToString() + "\r");
                            objTools.delayt(2000);
                            break;
                        default:
                            break;
                    }
                }
                return connect();
            }
            return connect();
        }

        /// <summary>
        /// Opens sComPort as stored, not the "COM1" default getCOMPort reports, at nActBaudRate,
        /// and records the outcome in bDriveOnline.
        /// </summary>
        public bool connect()
        {
            if (objRS232.OpenSerialPort(sComPort, nActBaudRate))
            {
                bDriveOnline = true;
                return true;
            }
            else
            {
                bDriveOnline = false;
                return false;
            }
        }

        /// <summary>
        /// Sends a bare CR, then "prompt 133", then more CRs with 500 ms pauses. It does nothing
        /// until both helpers are set.
        /// </summary>
        public void deactivateChecksumVerification()
        {
            if ((objRS232 != null) && (objTools != null) )
            {
                objRS232.SendString("\r");
                objRS232.SendString("prompt 133" + "\r");
                objTools.delayt(500);
                objRS232.SendString("\r");
                objRS232.SendString("\r");
                objTools.delayt(500);
                objRS232.SendString("\r");                
            }
        }

        public void shutdownFirmwareProgram()
        {
           
        }

        /// <summary>
        /// Returns true when bNoGUI is false.
        /// </summary>
        public bool noGUI()
        {
            return (!bNoGUI ? true : false);
        }

        public bool isDriveOnline()
        {
            return bDriveOnline;
        }

        public bool isMonitorActive()
        {
            return bMonitorActive;
        }

        public bool isFirmWareActive()
        {
            return bFirmwareActive ;
        }

        /// <summary>
        /// Monitor and firmware flags are kept mutually exclusive. Which one is set picks the MW/ML
        /// or MEMW/MEML command forms in every register method.
        /// </summary>
        public void setMonitorActive()
        {
            bDriveOnline = true;
            bFirmwareActive = false;
            bMonitorActive = true;
        }

        public void setFirmwareActive()
        {
            bDriveOnline = true;
            bMonitorActive = false;
            bFirmwareActive = true;
        }

        public void setDriveOffline()
        {
            bDriveOnline = false;
        }

        public void setCOMPort(string port)
        {
            sComPort = port;
        }

        /// <summary>
        /// Code 0 is rejected with nErrNr = 1, but it is still stored in nFunction before the
        /// check.
        /// </summary>
        public bool setFunction(int function)
        {
            nFunction = function;
            if (nFunction != 0)
            {
                return true;
            }
            else
            
            {
                nErrNr = 1;
                return false;
            }
        }

        public bool setFunction(string function)
        {
            return setFunction(getFunctionFromString(function));

        }

        public string getFunctionAsString()
        {
            return sFunction;
        }

        /// <summary>
        /// Example: with the parameter function, "drive1" becomes the executable's folder +
        /// "\drive1.par". "C:\x\fw.s2" is kept as given.
        /// </summary>
        public void setFilePath(string path)
        {
            FileInfo filInfo = null;
            filInfo = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
            // A parameter list whose name has no dot gets ".par" appended.
            if ((nFunction == FD_parameter))
            {
                if (!path.Contains("."))
                {
                    path = path.Insert(path.Length, ".par");
                    sFullFilePath = path;
                }
            }
            // A path with neither a drive colon nor a root is made relative to the executable's
            // folder.
            if (!path.Contains(":") && !Path.IsPathRooted(path))
            {
                sFullFilePath = path.Insert(0, filInfo.DirectoryName + "\\");
            }
            else
            {
                sFullFilePath = path;
            }       
        }

        /// <summary>
        /// Maps types 1..4 to their communication and download rates (38400/115200 for 1 and 4,
        /// 9600/38400 for 2 and 3). Any other value zeroes both rates, sets nServoStar to 0 and
        /// returns false. detCommBaudRate then updates nActBaudRate for the current mode.
        /// </summary>
        public bool setServoStar(int servoStar)
        {            
            bool servoStarOk = false ;

            if (servoStar == 1)
            {
                servoStarOk = true;
                nCommBaudRate = 38400;
                nDownloadBaudRate = 115200;
                sServoStar = "S300";
            }
            else if (servoStar == 2)
            {
                servoStarOk = true;
                nCommBaudRate = 9600;
                nDownloadBaudRate = 38400;
                sServoStar = "S400";
            }
            else if (servoStar == 3)
            {
                servoStarOk = true;
                nCommBaudRate = 9600;
                nDownloadBaudRate = 38400;
                sServoStar = "S600";
            }
            else if (servoStar == 4)
            {
                servoStarOk = true;
                nCommBaudRate = 38400;
                nDownloadBaudRate = 115200;
                sServoStar = "S700";
            }
            else if (servoStar == 0)
            {
                nCommBaudRate = 0;
                nDownloadBaudRate = 0;
                sServoStar = "UNKNOWN";
            }
            else
            {
                nCommBaudRate = 0;
                nDownloadBaudRate = 0;
                sServoStar = "UNKNOWN";
            }
           
            if (servoStarOk)
            {
                nServoStar = servoStar;
            }
            else
            {
                nServoStar = 0;
            }
            detCommBaudRate();

            return servoStarOk;
        }

        /// <summary>
        /// Picks the type by the first of "300", "400", "600", "700" found anywhere in the text,
        /// checked in that order; "S400" gives 2, and text with none gives type 0 and false.
        /// </summary>
        public bool setServoStar(string servoStar)
        {
            if (servoStar.IndexOf("300") + 1 != 0)
            {
                return setServoStar(1);
            }
            else if (servoStar.IndexOf("400") + 1 != 0)
            {
                return setServoStar(2);
            }
            else if (servoStar.IndexOf("600") + 1 != 0)
            {
                return setServoStar(3);
            }
            else if (servoStar.IndexOf("700") + 1 != 0)
            {
                return setServoStar(4);
            }
            else
            {
                return setServoStar(0);
            }
        }

        public string getCOMPort()
        {
            if (sComPort.Length != 0)
            {
                return sComPort;
            }
            else
            {
                return "COM1";
            }
        }

        public int getFunction()
        {
            return nFunction ;
        }

        public string getServoStarString()
        {
            return sServoStar;
        }

        public int getServoStar()
        {
            return nServoStar ;
        }

        public int getBaudRate4Download()
        {
            return nDownloadBaudRate ;
        }

        public int getBaudRate4Communication()
        {
            return nCommBaudRate ;
        }

        /// <summary>
        /// Returns the part after the last backslash, or the whole path if it has none.
        /// </summary>
        public string getFileName()
        {
            return sFullFilePath.Substring(sFullFilePath.LastIndexOf("\\") + 1);
        }

        public string getFilePath()
        {
            if (sFullFilePath.Length != 0)
            {
                return sFullFilePath ;
            }
            else
            {
                return "";
            }
        }

      
        /// <summary>
        /// Asks the drive for DRIVE. Characters 1..4 of the reply are parsed as hex for the type
        /// and 5..8 for the firmware version, so the reply must be at least nine characters long.
        /// Each text is copied to unmanaged ANSI memory for str2hex and freed right after. A
        /// version of 1024 (0x400) or more sets bS300NewHW. Only types 0x700..0x7FF go on to read
        /// UPDATE, OPTION and OPTION2. The result is the last parse's success.
        /// </summary>
        public unsafe bool detDriveValues()
        {
            string Buffer ;
            bool bRetCode ;
            sbyte* unmanagedPointer;
            String sServoStar;
            String sFwVersion ;
            bRetCode = false;
            hDetServoStar = 0;
            Buffer = readVarFromDrive("DRIVE");
            if (!string.IsNullOrEmpty(Buffer))
            {
                sServoStar = Buffer.Substring(1, 4);
                sFwVersion = Buffer.Substring(5, 4);
                unmanagedPointer = (sbyte*)Marshal.StringToHGlobalAnsi(sFwVersion).ToPointer();
                bRetCode = Module1.str2hex(unmanagedPointer, ref hDetServoStar);
                Marshal.FreeHGlobal(new IntPtr(unmanagedPointer));
                if (hDetServoStar >= 1024)
                {
                    bS300NewHW = true ;
                }
                else
                {
                    bS300NewHW = false ;
                }
                unmanagedPointer = (sbyte*)Marshal.StringToHGlobalAnsi(sServoStar).ToPointer();
                bRetCode = Module1.str2hex(unmanagedPointer, ref hDetServoStar);
                Marshal.FreeHGlobal(new IntPtr(unmanagedPointer));
            }
            // The hex-parsed type must fall in 0x700..0x7FF (type text "07xx") for the POSIO base
            // address to be detected; otherwise sPosIoBaseAddress stays empty.
            if ((bRetCode) && ((hDetServoStar >= 0x700) &&  (hDetServoStar < 0x800)))
            {
                Buffer = readVarFromDrive("UPDATE");
                // This flag is only ever set to true here, so it keeps a true value from an
                // earlier drive.
                if (Buffer.IndexOf("POSIO") >= 0)
                {
                    bFirmwareSupportsPosioFlash = true ;
                }
                option = 0;
                Buffer = readVarFromDrive("OPTION");
                unmanagedPointer = (sbyte*)Marshal.StringToHGlobalAnsi(Buffer).ToPointer();
                bRetCode = Module1.str2hex(unmanagedPointer, ref option);
                Marshal.FreeHGlobal(new IntPtr(unmanagedPointer));
                // Example: OPTION 0x2010 masked with 0xFF00 gives 0x2000, selecting base "40000".
                if ((option & 0xFF00) == 0x2000)
                {
                    sPosIoBaseAddress = "40000";
                } 
                option2 = 0;
                Buffer = readVarFromDrive("OPTION2");
                unmanagedPointer = (sbyte*)Marshal.StringToHGlobalAnsi(Buffer).ToPointer();
                bRetCode = Module1.str2hex(unmanagedPointer, ref option2);
                Marshal.FreeHGlobal(new IntPtr(unmanagedPointer));
                // Checked after OPTION, so when both match, "30000" wins.
                if ((option2 & 0xFF00) == 0x2000)
                {
                    sPosIoBaseAddress = "30000";
                } 
            }
            return bRetCode ;
        }

        /// <summary>
        /// Sends a command and returns the value line of its answer, or "" after about 10 s without
        /// a complete answer. A blank line is sent and the input discarded first, so the reply
        /// buffer starts with this command's echo, which the Buffer[0] == var test requires. If
        /// something has arrived but no complete answer after 500 ms, the command is sent once
        /// more.
        /// </summary>
        public string readVarFromDrive(string var)
        {
            string sRetVal  = null ;
            int i;
            string[] Buffer ;
            bool bSendCommandOnce ;
            Buffer = null;
            bSendCommandOnce = true;
            sRetVal = "";
            int maxloop = 10;
            i = 0;
            DateTime tTimeout500;
            DateTime tTimeout2;
            // The leading newline and 25 ms pause come before DiscardBuffers so whatever the drive
            // answers to it is thrown away.
            objRS232.SendString(Environment.NewLine);
            objTools.delayt(25);

            objRS232.DiscardBuffers();

            objRS232.SendString(var + Environment.NewLine);
            tTimeout500 = System.DateTime.Now.AddMilliseconds(500);
            // Overall limit is 10 s; at most 10 reads of 100 ms are spent waiting for the echo and
            // the prompt that ends the answer, after which the outer loop spins until the limit.
            tTimeout2 = System.DateTime.Now.AddMilliseconds(10000);
            while (tTimeout2 >= System.DateTime.Now)
            {
                // The echo is matched without the last two characters of the command, so var must
                // be at least two characters long. Pieces that come apart are added up.
                while ((!(sRetVal.Contains(var.Substring(0, var.Length - 2)) && (sRetVal.EndsWith("-->") || sRetVal.EndsWith("MON> ")))) && (i < maxloop))
                {
                    objTools.delayt(100);
                    sRetVal += objRS232.ReceiveString();
                    i++;
                }
                if (!string.IsNullOrEmpty(sRetVal))
                {
                    if (sRetVal.Contains(var.Substring(0, var.Length - 2)))
                    {
                        Buffer = sRetVal.Split("\r\n".ToCharArray());
                        // The reply is split on both CR and LF, giving an empty element between
                        // them, so the value is the third element after the echoed command; it is
                        // taken only once the prompt has ended the answer.
                        if ((Buffer[0] == var) && (sRetVal.EndsWith("-->") || sRetVal.EndsWith("MON> ")))
                        {
                            return Buffer[2];
                        }
                    }
                    // The resend happens only once and only when some text has arrived; with no
                    // reply at all the loop just waits out the 10 s.
                    if ( ( System.DateTime.Now > tTimeout500) && (bSendCommandOnce) )
                    {
                        objRS232.SendString(var + Environment.NewLine);
                        objTools.delayt(50);
                        bSendCommandOnce = false;
                    }
                }
            }
            return "";
        }
    }
}
