/*
 * Provides a Windows Forms window that sends a firmware, PLC, motor database, lookup table,
 * parameter list or POS I/O firmware file to a drive over a serial port through
 * CommunicationManager. Settings live twice: in string fields of the form and in
 * commManager.driveStatus, and the static CommunicationManager flags pick the download kind. On
 * Load the form subscribes to the manager's events and fills the port list. It then reads either
 * three or four command-line arguments, which switch on unattended mode, or the UpgradeTool.ini
 * file, which drives the radio buttons. Shown starts an unattended download. Every close writes
 * the settings back to the INI file and reports the result.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace DriveUpgradeTool
{
    public class frmTerminal : Form
    {
        /// <summary>
        /// Holds the four drive-type radio buttons; StartDownload disables the panel so the drive
        /// cannot change mid-download.
        /// </summary>
        private Panel Drive_Panel;
        private Label Drive_type;
        private Label Type_of_download;
        private RadioButton rbtnS300;
        private RadioButton rbtnSR400;
        private RadioButton rbtnS700;
        private RadioButton rbtnSR600;
        private Label Revision_text;
        private RadioButton rbtnFirmware;
        private ComboBox cboSerialPortNo;
        private RichTextBox txtData;
        private ProgressBar progressBar1;
        private Button btnFWDownload;
        private CheckBox boxDebug;
        private Panel Panel_DownloadType;
        private RadioButton rbtnLookup;
        private RadioButton rbtnPLC;
        private RadioButton rbtnMDB;
        private Button AbortButton;
        private RadioButton rbtnParameter;
        /// <summary>
        /// Helper object used for file reading and writing, dialogs and the post-download delay.
        /// </summary>
        private clsTools objtools;
        private String strOldLine;
        private String strOldLine1;
        private String strFileName;
        private String strInIFileName;
        /// <summary>
        /// Port name passed to Download and shown in the title; set from arguments, the INI file or
        /// the combo box.
        /// </summary>
        private String strRS232;
        /// <summary>
        /// Both baud strings go through Convert.ToInt32 in StartDownload, so a non-numeric INI
        /// value throws a FormatException there; each drive radio button sets a pair, for example
        /// S300 gives 38400 and 115200.
        /// </summary>
        private String strBaud1;
        private String strBaud2;
        private String strServoStar;
        /// <summary>
        /// Mixed-case download kind such as "Parameter" or "PosIoFirmware"; setDownloadType
        /// overwrites it with its upper-case form.
        /// </summary>
        private String strDownloadType;
        private String strFirmwarePath;
        private int indexOfPercent;
        public CommunicationManager commManager;
        public String[] argsI;
        /// <summary>
        /// Indexed by the number driveStatus uses for a drive: 1 S300, 2 S400, 3 S600, 4 S700,
        /// matching the values the radio handlers pass to setServoStar; slot 0 stays null.
        /// </summary>
        public RadioButton[] aServoStarSel;
        /// <summary>
        /// Slots 1 to 6 hold the function buttons and slots 0 and 7 to 9 stay null;
        /// frmTerminal_Load indexes it with driveStatus.getFunction().
        /// </summary>
        public RadioButton[] aFunctionSel;
        private Button showBatchInfo;
        private RadioButton rbtnPOS_IO_Firmware;
        private Label label1;
        /// <summary>
        /// True after three or four command-line arguments; Shown then starts the download at once
        /// and StartDownload closes the form when it ends.
        /// </summary>
        public bool bNoGUI;

        /// <summary>
        /// If any step throws, the partly built form is disposed and the exception is rethrown to
        /// the caller.
        /// </summary>
        public frmTerminal()
        //Initialisiert die Komponenten in der InitializeComponent Funkion
        {
            try
            {
                InitializeComponent();

                strOldLine = "";
                strOldLine1 = "";
                strFileName = "";
                strInIFileName = "UpgradeTool.ini";
                strRS232 = "COM1";
                strBaud1 = "38400";
                strBaud2 = "115200";
                strServoStar = "S300";
                strFirmwarePath = "";
                strDownloadType = "Firmware";
                commManager = new CommunicationManager();
                objtools = new clsTools();
                bNoGUI = false;
                indexOfPercent = 0;
                // Five slots so that drive numbers 1 to 4 can index the array directly.
                aServoStarSel = new RadioButton[5];
                aServoStarSel[1] = rbtnS300;
                aServoStarSel[2] = rbtnSR400;
                aServoStarSel[3] = rbtnSR600;
                aServoStarSel[4] = rbtnS700;
                aFunctionSel = new RadioButton[10];
                aFunctionSel[1] = rbtnFirmware;
                aFunctionSel[4] = rbtnLookup;
                aFunctionSel[2] = rbtnPLC;
                aFunctionSel[3] = rbtnMDB;
                aFunctionSel[5] = rbtnParameter;
                aFunctionSel[6] = rbtnPOS_IO_Firmware;
            }
            catch
            { this.Dispose(true); throw; }
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// releaseResources is called before base disposal, and the finally block makes sure
        /// base.Dispose(true) still runs if it throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Only appends, so the caller clears the box first when a fresh screen is wanted, as
        /// showBatchInfo_Click does; the program's own file name is put into the syntax and example
        /// lines.
        /// </summary>
        public void ShowHelpInfo()
        {
            FileInfo oFileInfo = new FileInfo(Application.ExecutablePath);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("This tool can used from the console to download different filetypes to your drive." + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("Syntax:" + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("   " + oFileInfo.Name + " [COMx] [Function] [Filename] [ServoStar = S300]" + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("Parameterdescription:" + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("   COMx:\tNumber of the COM-Port. Example: \"COM1\"" + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("   Function:");
            txtData.AppendText("\t\"Lookup\"\t\tDownload a Lookuptable file to the drive." + Environment.NewLine);
            txtData.AppendText("\t\t\"PLC\"\t\tDownload a PLC-Code file to the drive." + Environment.NewLine);
            txtData.AppendText("\t\t\"MDB\"\t\tDownload Motordatabase to the drive." + Environment.NewLine);
            txtData.AppendText("\t\t\"Firmware\"\tDownload Firmware to the drive." + Environment.NewLine);
            txtData.AppendText("\t\t\"Parameter\"\tDownload a Parameterlist to the drive." + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("   Filename:" + Environment.NewLine);
            txtData.AppendText("\t\tOnly the filename. (Then the file must be in the same path)." + Environment.NewLine);
            txtData.AppendText("\t\tFull path of the file." + Environment.NewLine);
            txtData.AppendText("   ServoStar:" + "\tOptional value. If not specified, is set to the default value \"S300\"." + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("Examples:" + Environment.NewLine);
            txtData.AppendText(Environment.NewLine);
            txtData.AppendText("   " + oFileInfo.Name + " COM1 Parameter 1" + Environment.NewLine);
            txtData.AppendText("   " + oFileInfo.Name + " COM12 Firmware D:\\Firmware\\S300\\3rel377" + Environment.NewLine);
            txtData.AppendText("   " + oFileInfo.Name + " COM6 Firmware 7rel.500 S700" + Environment.NewLine);
            txtData.BackColor = Color.Beige;
        }

        /// <summary>
        /// Handles DownloadFinished and is also called by btnExit_Click and on FormClosed.
        /// </summary>
        public void commManager_ChangeText()
        {
            /* If Download succsess */
            txtData.AppendText("Download procedure finished." + Environment.NewLine);
            // A getError() value above zero is reported in green as success; zero or a negative
            // value, such as the -1 set by StartDownload for a missing file, is reported in red as
            // failure.
            if (commManager.getError() > 0)
            {
                txtData.AppendText("Download succeeded." + Environment.NewLine);
                txtData.BackColor = Color.Green;
            }
            else
            {
                txtData.AppendText("!!! DOWNLOAD FAILED !!!" + Environment.NewLine);
                txtData.BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Handles DownloadShowInfo; the message is written through UpdatetxtData, so progress
        /// lines with "%" replace the previous last line.
        /// </summary>
        public void commManager_UpdatetxtData(String text)
        {

            UpdatetxtData(text);

            // Pumps pending window messages after each message so the form can repaint and handle
            // clicks such as Abort while a download is running.
            Application.DoEvents();

        }//Anzeige der einzelnen Download-Schritte im txtData Fenster

        /// <summary>
        /// argsI must be set before the form loads; the handlers are attached first so that any
        /// download started from Shown reports into this form.
        /// </summary>
        private void frmTerminal_Load(System.Object sender, System.EventArgs e)
        {
            int indexOfServoStar, indexOfDownloadType;
            FileInfo oFileInfo = null;

            commManager.DownloadFinished += new CommunicationManager.DownloadFinishedEventHandler(commManager_ChangeText);
            commManager.DownloadShowInfo += new CommunicationManager.DownloadShowInfoEventHandler(commManager_UpdatetxtData);
            commManager.IncrementProgressBar += new CommunicationManager.IncrementProgressBarEventHandler(commManager_IncrementProgressBar);
            commManager.ResetProgressBar += new CommunicationManager.ResetProgressBarEventHandler(commManager_ResetProgressBar);

            cboSerialPortNo.Items.Clear();
            cboSerialPortNo.Items.AddRange(SerialPort.GetPortNames());



            oFileInfo = new FileInfo(Application.ExecutablePath);

            // Check if there is some arguments, and then handle the arguments.
            if (argsI.GetLength(0) != 0)
            {
                // Any count other than three or four prints help for "help" or "?" and a syntax
                // message otherwise; bNoGUI stays false, so the window stays open.
                if (argsI.GetLength(0) != 3 && argsI.GetLength(0) != 4)
                {

                    if (String.Equals(argsI[0], "help") || String.Equals(argsI[0], "?"))
                    {
                        Text = oFileInfo.Name + " help";
                        ShowHelpInfo();
                    }
                    else
                    {
                        txtData.AppendText("Syntax Error: \"" + oFileInfo.Name + " [COMx] [Function] [Filename] [ServoStar = S300]\". " + Environment.NewLine + Environment.NewLine + "Use \"" + oFileInfo.Name + " help\" for more information." + Environment.NewLine);
                    }

                }
                else
                {
                    // With three arguments the drive is fixed to S300 (number 1), and the function
                    // name is read back from driveStatus rather than taken from the raw argument.
                    if (argsI.GetLength(0) == 3)
                    {
                        commManager.driveStatus.setCOMPort(argsI[0]);
                        strRS232 = argsI[0];
                        commManager.driveStatus.setFunction(argsI[1]);
                        strDownloadType = commManager.driveStatus.getFunctionAsString();
                        commManager.driveStatus.setFilePath(argsI[2]);
                        strFileName = argsI[2];
                        commManager.driveStatus.setServoStar(1);
                        strServoStar = "S300";
                        bNoGUI = true;
                    }
                    else
                    {
                        // With four arguments the raw function text is kept and the drive text
                        // goes only to driveStatus, so strServoStar keeps "S300" and the Parameter
                        // test below matches only the exact spelling "Parameter".
                        if (argsI.GetLength(0) == 4)
                        {
                            commManager.driveStatus.setCOMPort(argsI[0]);
                            strRS232 = argsI[0];
                            commManager.driveStatus.setFunction(argsI[1]);
                            strDownloadType = argsI[1];
                            commManager.driveStatus.setFilePath(argsI[2]);
                            strFileName = argsI[2];
                            commManager.driveStatus.setServoStar(argsI[3]);
                            bNoGUI = true;
                        }
                    }
                    // A parameter list may be given as a bare name. For example, "1" becomes "<exe
                    // directory>\1.par". A name with no dot gets ".par", and a name with neither a
                    // drive colon nor a root is taken from the program directory.
                    if (strDownloadType == "Parameter")
                    {
                        if (!strFileName.Contains("."))
                            strFileName = strFileName.Insert(strFileName.Length, ".par");
                        if (!strFileName.Contains(@":") && !Path.IsPathRooted(strFileName))
                            strFileName = strFileName.Insert(0, oFileInfo.DirectoryName + @"\");
                    }
                }
            }
            else
            {
                // No arguments starts interactive mode: the INI values are loaded first, and then
                // the matching radio buttons are clicked so their handlers set baud rates and
                // flags.
                Text = "Upgrade Tool V3.2.9";

                GetInIData(strInIFileName);
                commManager.driveStatus.setServoStar(strServoStar);
                indexOfServoStar = commManager.driveStatus.getServoStar();

                // Numbers outside 1 to 4 leave every drive button unchecked; an exception while
                // clicking falls back to checking S300.
                if (indexOfServoStar > 0 && indexOfServoStar < 5)
                {
                    try
                    {
                        aServoStarSel[indexOfServoStar].PerformClick();
                    }
                    catch (Exception)
                    {
                        aServoStarSel[1].Checked = true;
                    }

                }

                commManager.driveStatus.setFunction(strDownloadType);
                indexOfDownloadType = commManager.driveStatus.getFunction();
                // A null slot in aFunctionSel (0, 7, 8 or 9) makes PerformClick throw, and the
                // catch then checks the Firmware button instead.
                if (indexOfDownloadType > 0 && indexOfDownloadType < 10)
                {
                    try
                    {
                        aFunctionSel[indexOfDownloadType].PerformClick();
                    }
                    catch (Exception)
                    {
                        aFunctionSel[1].Checked = true;
                    }
                }

                commManager.driveStatus.setCOMPort(strRS232);


            // This check runs only in interactive mode; the stored name is placed in the combo
            // box's edit text when the system reports that port, and otherwise the user is warned.
            if (cboSerialPortNo.Items.Contains(strRS232))
            {
                cboSerialPortNo.SelectedText = strRS232;

            }
            else
            {
                MessageBox.Show("Last chosen COM-Port is not available! Please Check COM-Configuration!");
            }

            }

        }

        /// <summary>
        /// Runs the whole download on the calling thread: it clears the abort flag, checks the
        /// file, sets the type flags, locks the controls, calls Download and unlocks them
        /// afterwards.
        /// </summary>
        private void StartDownload()
        {
            CommunicationManager.m_b_abort = false;


            // Disable writing and wait for output
            txtData.ReadOnly = true;
            progressBar1.Value = 0;
            txtData.Clear();
            txtData.BackColor = Color.Gainsboro;

            // checkFile2Download may also turn a relative command-line name into a full path
            // before Download receives strFileName.
            if (checkFile2Download())
            {
                // Must run before Download because the static CommunicationManager flags it sets
                // decide which kind of file is sent.
                setDownloadType();
                this.Text = strRS232 + " " + strDownloadType + " Download";

                // A drive number of 0 in driveStatus falls back to the drive named in
                // strServoStar.
                if (commManager.driveStatus.getServoStar() == 0)
                    commManager.driveStatus.setServoStar(strServoStar);
                deactivateGUI4Download(true);

                commManager.Download(this.strRS232,
                                    Convert.ToInt32(strBaud1),
                                    Convert.ToInt32(strBaud2),
                                    this.strFileName);


                deactivateGUI4Download(false);

                progressBar1.Value = 100;
                // In unattended mode the form waits briefly and closes itself; FormClosed then
                // saves the INI file and prints the result.
                if (bNoGUI)
                {
                    objtools.delayt(1000);
                    Close();
                }

            }
            else
            {
                // The -1 makes the later result report from FormClosed show failure for a missing
                // file.
                commManager.setError(-1);
                txtData.Text = "Defined File " + strFileName + " not found!!! Aborting Download!!!";
                txtData.BackColor = Color.Red;
                progressBar1.Value = 100;
                if (bNoGUI)
                {
                    objtools.delayt(1000);
                    Close();
                }
            }
        }// Überprüft vor Start, ob Download file vorhanden ist

        /// <summary>
        /// Passing true locks every setting control and enables only Abort; passing false reverses
        /// all of them.
        /// </summary>
        private void deactivateGUI4Download(bool deactivate)
        {
            Drive_Panel.Enabled = !deactivate;
            Panel_DownloadType.Enabled = !deactivate;
            cboSerialPortNo.Enabled = !deactivate;
            btnFWDownload.Enabled = !deactivate;
            boxDebug.Enabled = !deactivate;
            showBatchInfo.Enabled = !deactivate;
            AbortButton.Enabled = deactivate;
        }

        /// <summary>
        /// Handles ResetProgressBar; with the designer's default range of 0 to 100 and a step of 1,
        /// each increment adds one percent.
        /// </summary>
        private void commManager_ResetProgressBar()
        {
            progressBar1.Value = 0;
            progressBar1.Step = 1;
            progressBar1.Text = progressBar1.Value + "% Completed";
            this.Invalidate();
        }

        /// <summary>
        /// Handles IncrementProgressBar; PerformStep stops at the bar's maximum, so extra
        /// increments past 100 leave it full.
        /// </summary>
        private void commManager_IncrementProgressBar()
        {
            progressBar1.PerformStep();
            progressBar1.Text = progressBar1.Value + "% Completed";
            this.Invalidate();
        }

        /// <summary>
        /// Pushes strServoStar into driveStatus and reports whether the current file exists.
        /// </summary>
        private bool setServoStar()
        {
            commManager.driveStatus.setServoStar(this.strServoStar);
            return checkFile2Download();
        }

        /// <summary>
        /// Reads "KEY = value" lines, ignoring case and spaces around the key; for example "BAUD1 =
        /// 9600" sets strBaud1 to "9600". Lines without "=", such as "[SerialPort]", are skipped.
        /// </summary>
        private void GetInIData(String strInIFileName)
        {
            String[] strSplitLine;
            int i;

            String[] delimiterChars = { Environment.NewLine };
            String[] lines = objtools.ReadTextFile(strInIFileName).Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
            strSplitLine = null;
            // A first line of exactly "NOFILE" means there is nothing to parse and all defaults
            // stay.
            if (lines[0] != "NOFILE")
                for (i = 0; i < lines.Length; ++i)
                {

                    if (lines[i].IndexOf("=", 0) + 1 != 0)
                    {
                        // Only the text between the first and second "=" is used as the value;
                        // anything after a second "=" is dropped.
                        strSplitLine = lines[i].Split('=');

                        if (strSplitLine[0].ToUpper().Trim() == "RS232")
                        {
                            strRS232 = strSplitLine[1].Trim();
                            commManager.driveStatus.setCOMPort(strSplitLine[1].Trim());
                        }
                        else
                            if (strSplitLine[0].ToUpper().Trim() == "BAUD1")
                                strBaud1 = strSplitLine[1].Trim();
                            else
                                if (strSplitLine[0].ToUpper().Trim() == "BAUD2")
                                    strBaud2 = strSplitLine[1].Trim();
                                else
                                    if (strSplitLine[0].ToUpper().Trim() == "SERVOSTAR")
                                    {
                                        strServoStar = strSplitLine[1].Trim();
                                        commManager.driveStatus.setServoStar(strSplitLine[1].Trim());
                                    }
                                    else
                                        if (strSplitLine[0].ToUpper().Trim() == "DOWNLOADTYPE")
                                        {
                                            strDownloadType = strSplitLine[1].Trim();
                                            commManager.driveStatus.setFunction(strSplitLine[1].Trim());
                                        }
                                        else
                                            if (strSplitLine[0].ToUpper().Trim() == "FIRMWAREPATH")
                                            {
                                                strFirmwarePath = strSplitLine[1].Trim();
                                                commManager.driveStatus.setFilePath(strSplitLine[1].Trim());
                                            }
                                            else
                                                if (strSplitLine[0].ToUpper().Trim() == "[ERRLIST]")
                                                    i = lines.Length;
                    }
                }
        }
        // Holt Infos aus uppgradetool.ini 
        private void WriteInIData(String strInIFileName)
        {
            // Builds the same key names GetInIData reads; the port comes from strRS232, while the
            // other values are read back from driveStatus.
            String line = null;

            line = "[SerialPort]" + Environment.NewLine;
            line += "RS232 = " + strRS232 + Environment.NewLine;
            line += "BAUD1 = " + commManager.driveStatus.getBaudRate4Download() + Environment.NewLine;
            line += "BAUD2 = " + commManager.driveStatus.getBaudRate4Communication() + Environment.NewLine;
            line += "ServoStar = " + commManager.driveStatus.getServoStarString() + Environment.NewLine;
            line += "DownloadType = " + commManager.driveStatus.getFunctionAsString() + Environment.NewLine;
            line += "FirmwarePath = " + commManager.driveStatus.getFilePath() + Environment.NewLine;

            objtools.WriteTextFile(strInIFileName, false, line, true);
        }
        //schiebt die Infos in UpgradeTool.ini

        private void UpdatetxtData(String strtext)
        {
            int lastRow, lastRowStart;
            if (strtext.IndexOf("%", 0) >= 0)
            {
                // Passing Int32.MaxValue asks for the line of a position past the end, which gives
                // the last line.
                lastRow = txtData.GetLineFromCharIndex(Int32.MaxValue);
                lastRowStart = txtData.GetFirstCharIndexFromLine(lastRow);
                txtData.Text = txtData.Text.Substring(0, lastRowStart);
            }
            txtData.AppendText(strtext);
        }

        /// <summary>
        /// Saves and reports, then closes; the close raises FormClosed, which saves and reports
        /// again.
        /// </summary>
        private void btnExit_Click(System.Object sender, System.EventArgs e)
        {
            WriteInIData(strInIFileName);
            commManager_ChangeText();
            this.Close();
        }

        /// <summary>
        /// An empty name from the file dialog counts as cancelled; otherwise the file's directory
        /// is remembered for the next dialog and in the INI file.
        /// </summary>
        private void btnFWDownload_Click(object sender, EventArgs e)
        {
            strFileName = objtools.FileOpenDialog(strFirmwarePath);
            if (strFileName != "")
            {
                strFirmwarePath = Path.GetDirectoryName(strFileName);

                if (objtools.DialogOKCancel("Please Check : " + Environment.NewLine +
                                        "24V-connection" + Environment.NewLine +
                                        strRS232 + "-connection" + Environment.NewLine +
                                        "'OK' starts Download" + Environment.NewLine +
                                        "'Cancel' aborts the download process") == "OK")
                {

                    // Runs here, before StartDownload, so that m_b_posio_firmware reflects the
                    // chosen type when the extra POS I/O confirmation is decided.
                    setDownloadType();
                    if (CommunicationManager.m_b_posio_firmware)
                    {
                        if (objtools.DialogOKCancel("To flash the POS IO Card, it is necessary to delete the PLC-Programs." + Environment.NewLine +
                                                 "After flashing you can download the PLC-Programm to the drive." + Environment.NewLine +
                                                 "'OK' starts Flashing the POS IO Card" + Environment.NewLine +
                                                 "'Cancel' aborts the process") == "OK")
                        {
                            StartDownload();
                        }
                    }
                    else
                    {
                        StartDownload();
                    }
                }
                else
                {
                    // When the first answer is not OK the same prompt is shown again; only a
                    // CANCEL answer to it shows the abort message, and an OK answer starts
                    // nothing.
                    if (objtools.DialogOKCancel("Please Check : " + Environment.NewLine +
                                            "24V-connection" + Environment.NewLine +
                                            strRS232 + "-connection" + Environment.NewLine +
                                            "'OK' starts Download" + Environment.NewLine +
                                            "'Cancel' aborts the download process") == "CANCEL")
                    {
                        MessageBox.Show("You aborted the download process!!!!");
                    }
                }
            }
            else
            {
                MessageBox.Show("You have to choose a filename before starting the download!!!!");
            }

        }

        /// <summary>
        /// CheckedChanged fires both for the button being checked and for the one being cleared,
        /// and the handler does not test Checked, so each selection change runs two of these drive
        /// handlers.
        /// </summary>
        private void rbtnSR600_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setServoStar(3);

            rbtnLookup.Enabled = true;
            rbtnMDB.Enabled = true;

            strServoStar = "S600";
            strBaud1 = "9600";
            strBaud2 = "38400"; // BAUD 38400 !!! MAX BaudRate for Sercos Drives !!!
        }

        /// <summary>
        /// Lookup and MDB are disabled for this drive; if either was selected the choice moves to
        /// Firmware, which runs the Firmware handler and resets the type flags.
        /// </summary>
        private void rbtnSR400_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setServoStar(2);

            rbtnLookup.Enabled = false;
            rbtnMDB.Enabled = false;
            if (rbtnLookup.Checked == true || rbtnMDB.Checked == true)
            {
                rbtnLookup.Checked = false;
                rbtnMDB.Checked = false;
                rbtnFirmware.Checked = true;
            }

            strServoStar = "S400";
            strBaud1 = "9600";
            strBaud2 = "38400";

        }

        /// <summary>
        /// Turns Lookup and MDB back on in case S400 had disabled them, and selects the faster pair
        /// of baud rates.
        /// </summary>
        private void rbtnS700_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setServoStar(4);

            rbtnLookup.Enabled = true;
            rbtnMDB.Enabled = true;

            strServoStar = "S700";
            strBaud1 = "38400";
            strBaud2 = "115200";
        }

        private void rbtnS300_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setServoStar(1);

            rbtnLookup.Enabled = true;
            rbtnMDB.Enabled = true;

            strServoStar = "S300";
            strBaud1 = "38400";
            strBaud2 = "115200";
        }

        /// <summary>
        /// driveStatus gets "LookUp" while strDownloadType gets "Lookup"; setDownloadType
        /// upper-cases it, so either spelling maps to LOOKUP.
        /// </summary>
        private void rbtnLookup_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setFunction("LookUp");
            strDownloadType = "Lookup";

            CommunicationManager.m_b_lookup = true;
            CommunicationManager.m_b_mdb = false;
            CommunicationManager.m_b_firmware = false;
            CommunicationManager.m_b_macro = false;
            CommunicationManager.m_b_parameter = false;
            CommunicationManager.m_b_posio_firmware = false;
        }

        /// <summary>
        /// A PLC program is sent with the macro flag set.
        /// </summary>
        private void rbtnPLC_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setFunction("PLC");
            strDownloadType = "PLC";

            CommunicationManager.m_b_lookup = false;
            CommunicationManager.m_b_mdb = false;
            CommunicationManager.m_b_firmware = false;
            CommunicationManager.m_b_macro = true;
            CommunicationManager.m_b_parameter = false;
            CommunicationManager.m_b_posio_firmware = false;
        }

        private void rbtnMDB_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setFunction("MDB");
            strDownloadType = "MDB";

            CommunicationManager.m_b_lookup = false;
            CommunicationManager.m_b_mdb = true;
            CommunicationManager.m_b_firmware = false;
            CommunicationManager.m_b_macro = false;
            CommunicationManager.m_b_parameter = false;
            CommunicationManager.m_b_posio_firmware = false;
        }

        private void rbtnFirmware_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setFunction("Firmware");
            strDownloadType = "Firmware";

            CommunicationManager.m_b_lookup = false;
            CommunicationManager.m_b_mdb = false;
            CommunicationManager.m_b_firmware = true;
            CommunicationManager.m_b_macro = false;
            CommunicationManager.m_b_parameter = false;
            CommunicationManager.m_b_posio_firmware = false;
        }

        private void rbtnParameter_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setFunction("Parameter");
            strDownloadType = "Parameter";

            CommunicationManager.m_b_lookup = false;
            CommunicationManager.m_b_mdb = false;
            CommunicationManager.m_b_firmware = false;
            CommunicationManager.m_b_macro = false;
            CommunicationManager.m_b_parameter = true;
            CommunicationManager.m_b_posio_firmware = false;
        }

        /// <summary>
        /// POS I/O firmware sets the macro flag as well as its own flag, and btnFWDownload_Click
        /// asks for an extra confirmation when that flag is set.
        /// </summary>
        private void rbtnPOS_IO_Firmware_CheckedChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setFunction("PosIoFirmware");
            strDownloadType = "PosIoFirmware";

            CommunicationManager.m_b_lookup = false;
            CommunicationManager.m_b_mdb = false;
            CommunicationManager.m_b_firmware = false;
            CommunicationManager.m_b_macro = true;
            CommunicationManager.m_b_parameter = false;
            CommunicationManager.m_b_posio_firmware = true;
        }

        /// <summary>
        /// Keeps driveStatus and strRS232 on the same port, since Download uses strRS232 while the
        /// INI file also stores it.
        /// </summary>
        private void cboSerialPortNo_SelectedIndexChanged(object sender, EventArgs e)
        {
            commManager.driveStatus.setCOMPort(cboSerialPortNo.SelectedItem.ToString());
            this.strRS232 = cboSerialPortNo.SelectedItem.ToString();
        }

        /// <summary>
        /// The static debug flag stays set for every later download until the box is cleared.
        /// </summary>
        private void boxDebug_CheckedChanged(object sender, EventArgs e)
        {
            if (boxDebug.Checked == true)
            {
                CommunicationManager.m_b_debug_file = true;
                MessageBox.Show("File >Debug.txt< will always be overwritten without any Prompt!");
            }
            else
            {
                CommunicationManager.m_b_debug_file = false;
            }
        }

        /// <summary>
        /// Only sets the static abort flag; StartDownload clears it again at the start of each run.
        /// </summary>
        private void AbortButton_Click(object sender, EventArgs e)
        {
            CommunicationManager.m_b_abort = true;
        }

        private void frmTerminal_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        /// <summary>
        /// Runs on every close, including help screens and unattended runs, so the INI file is
        /// rewritten from the current values each time.
        /// </summary>
        private void frmTerminal_FormClosed(object sender, FormClosedEventArgs e)
        {
            WriteInIData(strInIFileName);
            commManager_ChangeText();
        }

        /// <summary>
        /// Maps the type name, upper-cased in place, to exactly one set of static flags; for
        /// example "PosIoFirmware" becomes "POSIOFIRMWARE" and sets both macro and POS I/O. An
        /// unknown name clears every flag.
        /// </summary>
        private void setDownloadType()
        {

            strDownloadType = strDownloadType.ToUpper();

            if (strDownloadType == "LOOKUP")
            {
                CommunicationManager.m_b_lookup = true;
                CommunicationManager.m_b_mdb = false;
                CommunicationManager.m_b_firmware = false;
                CommunicationManager.m_b_macro = false;
                CommunicationManager.m_b_parameter = false;
                CommunicationManager.m_b_posio_firmware = false;
            }
            else if (strDownloadType == "PLC")
            {
                CommunicationManager.m_b_lookup = false;
                CommunicationManager.m_b_mdb = false;
                CommunicationManager.m_b_firmware = false;
                CommunicationManager.m_b_macro = true;
                CommunicationManager.m_b_parameter = false;
                CommunicationManager.m_b_posio_firmware = false;
            }
            else if (strDownloadType == "MDB")
            {
                CommunicationManager.m_b_lookup = false;
                CommunicationManager.m_b_mdb = true;
                CommunicationManager.m_b_firmware = false;
                CommunicationManager.m_b_macro = false;
                CommunicationManager.m_b_parameter = false;
                CommunicationManager.m_b_posio_firmware = false;
            }
            else if (strDownloadType == "FIRMWARE")
            {
                CommunicationManager.m_b_lookup = false;
                CommunicationManager.m_b_mdb = false;
                CommunicationManager.m_b_firmware = true;
                CommunicationManager.m_b_macro = false;
                CommunicationManager.m_b_parameter = false;
                CommunicationManager.m_b_posio_firmware = false;
            }
            else if (strDownloadType == "PARAMETER")
            {
                CommunicationManager.m_b_lookup = false;
                CommunicationManager.m_b_mdb = false;
                CommunicationManager.m_b_firmware = false;
                CommunicationManager.m_b_macro = false;
                CommunicationManager.m_b_parameter = true;
                CommunicationManager.m_b_posio_firmware = false;
            }
            else if (strDownloadType == "POSIOFIRMWARE")
            {
                CommunicationManager.m_b_lookup = false;
                CommunicationManager.m_b_mdb = false;
                CommunicationManager.m_b_firmware = false;
                CommunicationManager.m_b_macro = true;
                CommunicationManager.m_b_parameter = false;
                CommunicationManager.m_b_posio_firmware = true;
            }
            else
            {
                CommunicationManager.m_b_lookup = false;
                CommunicationManager.m_b_mdb = false;
                CommunicationManager.m_b_firmware = false;
                CommunicationManager.m_b_macro = false;
                CommunicationManager.m_b_parameter = false;
                CommunicationManager.m_b_posio_firmware = false;
            }
        }

        /// <summary>
        /// On the command-line path, a name with no drive colon at index 1 or later and no root is
        /// made relative to the current working directory. For example, "7rel.500" becomes
        /// "&lt;cwd&gt;\7rel.500". A path built by frmTerminal_Load for a parameter list already
        /// contains a colon or a root and is left as it is.
        /// </summary>
        private bool checkFile2Download()
        {
            String prePath = null;

            // Only unattended mode rewrites the name; a path chosen in the file dialog is checked
            // as it is.
            if (bNoGUI)
            {
                if (strFileName.IndexOf(":") < 1 && !Path.IsPathRooted(strFileName))
                {
                    prePath = System.Environment.CurrentDirectory;
                    prePath = prePath.Insert(prePath.Length, @"\");
                    strFileName = strFileName.Insert(0, prePath);
                }
            }

            // The name kept in strFileName, rewritten or not, is the one Download receives.
            return System.IO.File.Exists(strFileName);
        }

        /// <summary>
        /// Starting here rather than in Load means the window is already visible while an
        /// unattended download runs.
        /// </summary>
        private void frmTerminal_Shown(object sender, EventArgs e)
        {
            if (bNoGUI)
            {
                StartDownload();
            }
        }

        /// <summary>
        /// Builds the controls and wires their handlers; Abort starts disabled, and the progress
        /// bar keeps its default range of 0 to 100 with a step of 1.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTerminal));
            this.txtData = new System.Windows.Forms.RichTextBox();
            this.btnFWDownload = new System.Windows.Forms.Button();
            this.Drive_Panel = new System.Windows.Forms.Panel();
            this.rbtnS300 = new System.Windows.Forms.RadioButton();
            this.rbtnS700 = new System.Windows.Forms.RadioButton();
            this.rbtnSR400 = new System.Windows.Forms.RadioButton();
            this.rbtnSR600 = new System.Windows.Forms.RadioButton();
            this.boxDebug = new System.Windows.Forms.CheckBox();
            this.cboSerialPortNo = new System.Windows.Forms.ComboBox();
            this.AbortButton = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.Revision_text = new System.Windows.Forms.Label();
            this.Panel_DownloadType = new System.Windows.Forms.Panel();
            this.rbtnPOS_IO_Firmware = new System.Windows.Forms.RadioButton();
            this.rbtnParameter = new System.Windows.Forms.RadioButton();
            this.rbtnLookup = new System.Windows.Forms.RadioButton();
            this.rbtnPLC = new System.Windows.Forms.RadioButton();
            this.rbtnMDB = new System.Windows.Forms.RadioButton();
            this.rbtnFirmware = new System.Windows.Forms.RadioButton();
            this.Drive_type = new System.Windows.Forms.Label();
            this.Type_of_download = new System.Windows.Forms.Label();
            this.showBatchInfo = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.Drive_Panel.SuspendLayout();
            this.Panel_DownloadType.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtData
            // 
            this.txtData.BackColor = System.Drawing.SystemColors.Control;
            this.txtData.Location = new System.Drawing.Point(12, 111);
            this.txtData.Name = "txtData";
            this.txtData.ReadOnly = true;
            this.txtData.Size = new System.Drawing.Size(442, 377);
            this.txtData.TabIndex = 3;
            this.txtData.Text = "";
            // 
            // btnFWDownload
            // 
            this.btnFWDownload.Location = new System.Drawing.Point(290, 494);
            this.btnFWDownload.Name = "btnFWDownload";
            this.btnFWDownload.Size = new System.Drawing.Size(77, 47);
            this.btnFWDownload.TabIndex = 47;
            this.btnFWDownload.Text = "Browse + Download";
            this.btnFWDownload.UseVisualStyleBackColor = true;
            this.btnFWDownload.Click += new System.EventHandler(this.btnFWDownload_Click);
            // 
            // Drive_Panel
            // 
            this.Drive_Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Drive_Panel.Controls.Add(this.rbtnS300);
            this.Drive_Panel.Controls.Add(this.rbtnS700);
            this.Drive_Panel.Controls.Add(this.rbtnSR400);
            this.Drive_Panel.Controls.Add(this.rbtnSR600);
            this.Drive_Panel.Location = new System.Drawing.Point(12, 25);
            this.Drive_Panel.Name = "Drive_Panel";
            this.Drive_Panel.Size = new System.Drawing.Size(222, 50);
            this.Drive_Panel.TabIndex = 48;
            // 
            // rbtnS300
            // 
            this.rbtnS300.AutoSize = true;
            this.rbtnS300.Location = new System.Drawing.Point(3, 3);
            this.rbtnS300.Name = "rbtnS300";
            this.rbtnS300.Size = new System.Drawing.Size(78, 17);
            this.rbtnS300.TabIndex = 58;
            this.rbtnS300.TabStop = true;
            this.rbtnS300.Text = "S300 5 min";
            this.rbtnS300.UseVisualStyleBackColor = true;
            this.rbtnS300.CheckedChanged += new System.EventHandler(this.rbtnS300_CheckedChanged);
            // 
            // rbtnS700
            // 
            this.rbtnS700.AutoSize = true;
            this.rbtnS700.Location = new System.Drawing.Point(144, 26);
            this.rbtnS700.Name = "rbtnS700";
            this.rbtnS700.Size = new System.Drawing.Size(78, 17);
            this.rbtnS700.TabIndex = 50;
            this.rbtnS700.TabStop = true;
            this.rbtnS700.Text = "S700 6 min";
            this.rbtnS700.UseVisualStyleBackColor = true;
            this.rbtnS700.CheckedChanged += new System.EventHandler(this.rbtnS700_CheckedChanged);
            // 
            // rbtnSR400
            // 
            this.rbtnSR400.AutoSize = true;
            this.rbtnSR400.Location = new System.Drawing.Point(3, 26);
            this.rbtnSR400.Name = "rbtnSR400";
            this.rbtnSR400.Size = new System.Drawing.Size(142, 17);
            this.rbtnSR400.TabIndex = 49;
            this.rbtnSR400.TabStop = true;
            this.rbtnSR400.Text = "S400 10 min for 8 Nodes";
            this.rbtnSR400.UseVisualStyleBackColor = true;
            this.rbtnSR400.CheckedChanged += new System.EventHandler(this.rbtnSR400_CheckedChanged);
            // 
            // rbtnSR600
            // 
            this.rbtnSR600.AutoSize = true;
            this.rbtnSR600.Location = new System.Drawing.Point(144, 3);
            this.rbtnSR600.Name = "rbtnSR600";
            this.rbtnSR600.Size = new System.Drawing.Size(78, 17);
            this.rbtnSR600.TabIndex = 48;
            this.rbtnSR600.TabStop = true;
            this.rbtnSR600.Text = "S600 8 min";
            this.rbtnSR600.UseVisualStyleBackColor = true;
            this.rbtnSR600.CheckedChanged += new System.EventHandler(this.rbtnSR600_CheckedChanged);
            // 
            // boxDebug
            // 
            this.boxDebug.AutoSize = true;
            this.boxDebug.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.boxDebug.Location = new System.Drawing.Point(154, 524);
            this.boxDebug.Name = "boxDebug";
            this.boxDebug.Size = new System.Drawing.Size(111, 17);
            this.boxDebug.TabIndex = 53;
            this.boxDebug.Text = "Create Debug File";
            this.boxDebug.UseVisualStyleBackColor = true;
            this.boxDebug.CheckedChanged += new System.EventHandler(this.boxDebug_CheckedChanged);
            // 
            // cboSerialPortNo
            // 
            this.cboSerialPortNo.FormattingEnabled = true;
            this.cboSerialPortNo.Location = new System.Drawing.Point(75, 81);
            this.cboSerialPortNo.Name = "cboSerialPortNo";
            this.cboSerialPortNo.Size = new System.Drawing.Size(69, 21);
            this.cboSerialPortNo.Sorted = true;
            this.cboSerialPortNo.TabIndex = 52;
            this.cboSerialPortNo.SelectedIndexChanged += new System.EventHandler(this.cboSerialPortNo_SelectedIndexChanged);
            // 
            // AbortButton
            // 
            this.AbortButton.Enabled = false;
            this.AbortButton.Location = new System.Drawing.Point(378, 494);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(77, 47);
            this.AbortButton.TabIndex = 59;
            this.AbortButton.Text = "Abort Download";
            this.AbortButton.Click += new System.EventHandler(this.AbortButton_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.AccessibleName = "Prog_Bar";
            this.progressBar1.Location = new System.Drawing.Point(12, 494);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(253, 23);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 50;
            this.progressBar1.Text = "Demo";
            // 
            // Revision_text
            // 
            this.Revision_text.AutoSize = true;
            this.Revision_text.Location = new System.Drawing.Point(10, 528);
            this.Revision_text.Name = "Revision_text";
            this.Revision_text.Size = new System.Drawing.Size(38, 13);
            this.Revision_text.TabIndex = 51;
            this.Revision_text.Text = "V3.2.9";
            // 
            // Panel_DownloadType
            // 
            this.Panel_DownloadType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Panel_DownloadType.Controls.Add(this.rbtnPOS_IO_Firmware);
            this.Panel_DownloadType.Controls.Add(this.rbtnParameter);
            this.Panel_DownloadType.Controls.Add(this.rbtnLookup);
            this.Panel_DownloadType.Controls.Add(this.rbtnPLC);
            this.Panel_DownloadType.Controls.Add(this.rbtnMDB);
            this.Panel_DownloadType.Controls.Add(this.rbtnFirmware);
            this.Panel_DownloadType.Location = new System.Drawing.Point(241, 25);
            this.Panel_DownloadType.Name = "Panel_DownloadType";
            this.Panel_DownloadType.Size = new System.Drawing.Size(212, 77);
            this.Panel_DownloadType.TabIndex = 60;
            // 
            // rbtnPOS_IO_Firmware
            // 
            this.rbtnPOS_IO_Firmware.AutoSize = true;
            this.rbtnPOS_IO_Firmware.Location = new System.Drawing.Point(101, 49);
            this.rbtnPOS_IO_Firmware.Name = "rbtnPOS_IO_Firmware";
            this.rbtnPOS_IO_Firmware.Size = new System.Drawing.Size(111, 17);
            this.rbtnPOS_IO_Firmware.TabIndex = 63;
            this.rbtnPOS_IO_Firmware.TabStop = true;
            this.rbtnPOS_IO_Firmware.Text = "POS I/O Firmware";
            this.rbtnPOS_IO_Firmware.UseVisualStyleBackColor = true;
            this.rbtnPOS_IO_Firmware.CheckedChanged += new System.EventHandler(this.rbtnPOS_IO_Firmware_CheckedChanged);
            // 
            // rbtnParameter
            // 
            this.rbtnParameter.AutoSize = true;
            this.rbtnParameter.Location = new System.Drawing.Point(4, 49);
            this.rbtnParameter.Name = "rbtnParameter";
            this.rbtnParameter.Size = new System.Drawing.Size(73, 17);
            this.rbtnParameter.TabIndex = 62;
            this.rbtnParameter.TabStop = true;
            this.rbtnParameter.Text = "Parameter";
            this.rbtnParameter.UseVisualStyleBackColor = true;
            this.rbtnParameter.CheckedChanged += new System.EventHandler(this.rbtnParameter_CheckedChanged);
            // 
            // rbtnLookup
            // 
            this.rbtnLookup.AutoSize = true;
            this.rbtnLookup.Location = new System.Drawing.Point(101, 26);
            this.rbtnLookup.Name = "rbtnLookup";
            this.rbtnLookup.Size = new System.Drawing.Size(91, 17);
            this.rbtnLookup.TabIndex = 61;
            this.rbtnLookup.TabStop = true;
            this.rbtnLookup.Text = "Lookup-Table";
            this.rbtnLookup.UseVisualStyleBackColor = true;
            this.rbtnLookup.CheckedChanged += new System.EventHandler(this.rbtnLookup_CheckedChanged);
            // 
            // rbtnPLC
            // 
            this.rbtnPLC.AutoSize = true;
            this.rbtnPLC.Location = new System.Drawing.Point(101, 3);
            this.rbtnPLC.Name = "rbtnPLC";
            this.rbtnPLC.Size = new System.Drawing.Size(87, 17);
            this.rbtnPLC.TabIndex = 60;
            this.rbtnPLC.TabStop = true;
            this.rbtnPLC.Text = "PLC-Program";
            this.rbtnPLC.UseVisualStyleBackColor = true;
            this.rbtnPLC.CheckedChanged += new System.EventHandler(this.rbtnPLC_CheckedChanged);
            // 
            // rbtnMDB
            // 
            this.rbtnMDB.AutoSize = true;
            this.rbtnMDB.Location = new System.Drawing.Point(4, 26);
            this.rbtnMDB.Name = "rbtnMDB";
            this.rbtnMDB.Size = new System.Drawing.Size(99, 17);
            this.rbtnMDB.TabIndex = 59;
            this.rbtnMDB.TabStop = true;
            this.rbtnMDB.Text = "MotorDataBase";
            this.rbtnMDB.UseVisualStyleBackColor = true;
            this.rbtnMDB.CheckedChanged += new System.EventHandler(this.rbtnMDB_CheckedChanged);
            // 
            // rbtnFirmware
            // 
            this.rbtnFirmware.AutoSize = true;
            this.rbtnFirmware.Location = new System.Drawing.Point(4, 3);
            this.rbtnFirmware.Name = "rbtnFirmware";
            this.rbtnFirmware.Size = new System.Drawing.Size(67, 17);
            this.rbtnFirmware.TabIndex = 58;
            this.rbtnFirmware.TabStop = true;
            this.rbtnFirmware.Text = "Firmware";
            this.rbtnFirmware.UseVisualStyleBackColor = true;
            this.rbtnFirmware.CheckedChanged += new System.EventHandler(this.rbtnFirmware_CheckedChanged);
            // 
            // Drive_type
            // 
            this.Drive_type.AutoSize = true;
            this.Drive_type.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Drive_type.Location = new System.Drawing.Point(10, 7);
            this.Drive_type.Name = "Drive_type";
            this.Drive_type.Size = new System.Drawing.Size(99, 13);
            this.Drive_type.TabIndex = 61;
            this.Drive_type.Text = "ServoStar Type:";
            // 
            // Type_of_download
            // 
            this.Type_of_download.AutoSize = true;
            this.Type_of_download.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Type_of_download.Location = new System.Drawing.Point(238, 7);
            this.Type_of_download.Name = "Type_of_download";
            this.Type_of_download.Size = new System.Drawing.Size(128, 13);
            this.Type_of_download.TabIndex = 62;
            this.Type_of_download.Text = "Filetype to download:";
            // 
            // showBatchInfo
            // 
            this.showBatchInfo.Location = new System.Drawing.Point(404, 3);
            this.showBatchInfo.Name = "showBatchInfo";
            this.showBatchInfo.Size = new System.Drawing.Size(50, 19);
            this.showBatchInfo.TabIndex = 63;
            this.showBatchInfo.Text = "Batch?";
            this.showBatchInfo.UseVisualStyleBackColor = true;
            this.showBatchInfo.Click += new System.EventHandler(this.showBatchInfo_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 84);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 64;
            this.label1.Text = "COM Port:";
            // 
            // frmTerminal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(467, 550);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.showBatchInfo);
            this.Controls.Add(this.Type_of_download);
            this.Controls.Add(this.Drive_type);
            this.Controls.Add(this.Panel_DownloadType);
            this.Controls.Add(this.AbortButton);
            this.Controls.Add(this.Revision_text);
            this.Controls.Add(this.cboSerialPortNo);
            this.Controls.Add(this.boxDebug);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.Drive_Panel);
            this.Controls.Add(this.txtData);
            this.Controls.Add(this.btnFWDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTerminal";
            this.Text = "Upgrade-Tool";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.Load += new System.EventHandler(this.frmTerminal_Load);
            this.Shown += new System.EventHandler(this.frmTerminal_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmTerminal_FormClosed);
            this.Drive_Panel.ResumeLayout(false);
            this.Drive_Panel.PerformLayout();
            this.Panel_DownloadType.ResumeLayout(false);
            this.Panel_DownloadType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Clears the output first because ShowHelpInfo only appends.
        /// </summary>
        private void showBatchInfo_Click(object sender, EventArgs e)
        {
            txtData.Clear();
            txtData.BackColor = Color.Gainsboro;
            ShowHelpInfo();
        }


    }//public class frmTerminal :Form
}//namespace
