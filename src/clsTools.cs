/*
 * Collects WinForms helpers: two waiting routines, a file-open dialog, text-file writing and
 * reading in the system default encoding, and an OK/Cancel prompt. None of the methods keep state,
 * so they can be called in any order. File errors are rethrown as a plain Exception whose message
 * carries the original message and stack trace, while a missing file or a cancelled dialog is
 * signalled by a special return value.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace DriveUpgradeTool
{
    public class clsTools
    {
        public clsTools()
        {
        }

        // delaying with Idle times
        public void delay()
        {
            delay(100);
        }
        /// <summary>
        /// Counts from 0 to iTime in an empty loop; the pause depends on CPU speed and has no fixed
        /// length, unlike delayt.
        /// </summary>
        public void delay(int iTime)
        {
            int i_ = 0;
            int j_ = 0;

            for (i_ = 0; i_ <= iTime; i_++)
            {
                j_ = i_;
            }
        }
        // delaying with times
        public void delayt()
        {
            delayt(1000);
        }
        /// <summary>
        /// Spins until iTime_msec ms have passed, calling Application.DoEvents on every pass so the
        /// UI keeps handling events, and keeps the CPU busy throughout. Zero or a negative value
        /// returns at once.
        /// </summary>
        public void delayt(int iTime_msec)
        {
            DateTime dtTimePredefine_ = DateTime.Now.AddMilliseconds(iTime_msec);
            DateTime dtLoopTime_;

            while (true)
            {
                dtLoopTime_ = System.DateTime.Now;
                if (dtTimePredefine_ <= dtLoopTime_)
                {
                    break;
                }
                Application.DoEvents();
            }
        }

        public String FileOpenDialog()
        {
            return FileOpenDialog("", "All files (*.*)|*.*");
        }
        public String FileOpenDialog(String strdirectory)
        {
            return FileOpenDialog(strdirectory, "All files (*.*)|*.*");
        }
        /// <summary>
        /// Returns the chosen path, or an empty string when the user does not confirm with OK. An
        /// empty strdirectory leaves InitialDirectory at the dialog default, and RestoreDirectory
        /// puts the process working directory back afterwards.
        /// </summary>
        public String FileOpenDialog(String strdirectory, String strfilter)
        {
            OpenFileDialog ofdOpenFileDialog = null;
            ofdOpenFileDialog = new OpenFileDialog();
            if (strdirectory != "")
            {
                ofdOpenFileDialog.InitialDirectory = strdirectory;
            }
            ofdOpenFileDialog.Filter = strfilter;
            ofdOpenFileDialog.FilterIndex = 1;
            ofdOpenFileDialog.RestoreDirectory = true;

            if (ofdOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                return ofdOpenFileDialog.FileName;
            }
            else
            {
                return "";
            }
        }

        public void WriteTextFile()
        {
            WriteTextFile("test.txt", false, "", true);
        }
        public void WriteTextFile(String FileName)
        {
            WriteTextFile(FileName, false, "", true);
        }
        public void WriteTextFile(String FileName, bool AddLines)
        {
            WriteTextFile(FileName, AddLines, "", true);
        }
        public void WriteTextFile(String FileName, bool AddLines, String StringForFile)
        {
            WriteTextFile(FileName, AddLines, StringForFile, true);
        }
        /// <summary>
        /// The overloads default to test.txt, overwriting, an empty string and a line break, so
        /// WriteTextFile() creates or truncates test.txt to hold just a newline. The exception
        /// thrown on failure replaces the original, which is not kept as InnerException.
        /// </summary>
        public void WriteTextFile(String FileName, bool AddLines, String StringForFile, bool CrLf)
        {
            StreamWriter sw_ = null;							// opens or creates a new file

            try
            {
                sw_ = null;
                // AddLines true appends, false overwrites; the writer is also closed when a write
                // throws.
                sw_ = new StreamWriter(FileName, AddLines, Encoding.Default);
                if (CrLf)
                {
                    sw_.WriteLine(StringForFile);				// write string to file and add CrLf (Default)
                }
                else
                {
                    sw_.Write(StringForFile);					// write string to file without Crlf
                }
                sw_.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("TextFileWrite([Pls check the start-directory]): EXCEPTION: " + ex.Message + "| " +
                      Environment.NewLine +
                      "STACK-TRACE: " + ex.StackTrace);
            }
            finally
            {
                if (sw_ != null)
                {
                    sw_.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the whole content, or the string NOFILE when the path does not exist; a read
        /// error is rethrown with the original message and stack trace.
        /// </summary>
        public String ReadTextFile(String FileName)
        {
            StreamReader sr_ = null;

            String strRet_ = null;
            sr_ = null;
            try
            {
                if (File.Exists(FileName))							// take file only if it exists
                {
                    strRet_ = null;
                    sr_ = new StreamReader(FileName, Encoding.Default);
                    strRet_ = sr_.ReadToEnd();
                    sr_.Close();
                    return strRet_;
                }
                else
                {
                    return "NOFILE";
                }
            }
            catch (Exception ex)
            {
                throw new Exception("clsTools(): EXCEPTION: " + ex.Message + "| " +
                      Environment.NewLine +
                      "STACK-TRACE: " + ex.StackTrace);
            }
            finally
            {
                if (sr_ != null)
                {
                    sr_.Dispose();
                }
            }
        }

        public String DialogOKCancel()
        {
            return DialogOKCancel("User can do something!", "User must give any input!!!");
        }
        public String DialogOKCancel(string strMessage)
        {
            return DialogOKCancel(strMessage, "User must give any input!!!");
        }
        public String DialogOKCancel(string strMessage, string strName)
        {
            string strRet_ = "";
            DialogResult eReturn_ = DialogResult.None;

            // MessageBox.Show blocks until the box is closed, so the result is already fixed
            // before the loop starts; OK gives "OK" and Cancel gives "CANCEL" on the first pass.
            eReturn_ = MessageBox.Show(strMessage, strName, MessageBoxButtons.OKCancel);

            bool bFinished_ = false;

            // ask user until dialog is closed by OK or cancel (unlikely)
            DateTime dtTimePredefine_ = DateTime.Now.AddSeconds(5);
            while (bFinished_ == false)
            {
                Application.DoEvents();
                if (eReturn_ == DialogResult.OK)
                {
                    strRet_ = "OK";
                    break;
                }
                else if (eReturn_ == DialogResult.Cancel)
                {
                    strRet_ = "CANCEL";
                    break;
                }
            }
            return strRet_;
        }
    }
}
