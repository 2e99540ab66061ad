/*
 * Carries out one download to the drive over the serial link. Download resets the shared state,
 * learns through isDriveOnline from the prompt whether the firmware, the monitor or nothing
 * answers, and picks a branch by the type flags. The transfer branches call transferFile, which
 * sends the file line by line and takes one handshake character per step from sendAndWait.
 * Failures set m_b_failed, which becomes error -1 before the debug text is written and
 * DownloadFinished is raised.
 */
using System;


namespace DriveUpgradeTool
{
    public partial class CommunicationManager
    {
        /// <summary>
        /// Runs one download of the type chosen by the static flags, from the first contact with
        /// the drive to the DownloadFinished event. getError() tells the result afterwards.
        /// </summary>
        public void Download(String strRS232, int baud1, int baud2, String strFileName)
        {
            raise_ResetProgressBar();
            // Shared state for the whole run: m_b_failed gathers failure from any step, and the
            // error starts at 1 so that only a failure makes it -1.
            m_b_failed = false;
            iDownloadState = 0;
            debug_string = "";
            setError(1);
            driveStatus.setCOMPort(strRS232);
            driveStatus.setFilePath(strFileName);
            ShowInfo("Downloading " + driveStatus.getFileName() + " to the " + driveStatus.getServoStarString() + " on " + strRS232 + "." + System.Environment.NewLine);

            // Mode 0 is the communication rate; the call records in driveStatus which prompt
            // answered, and the branches below read that.
            if (!isDriveOnline(0))
            {
                ShowInfo("No drive answers on " + strRS232 + "." + System.Environment.NewLine);
                m_b_failed = true;
            }
            // POS I/O firmware also sets m_b_macro, so it is asked first.
            else if (m_b_posio_firmware)
            {
                // Fills bFirmwareSupportsPosioFlash; its return value is not used, so that flag
                // alone decides.
                driveStatus.detDriveValues();
                if (!driveStatus.bFirmwareSupportsPosioFlash)
                {
                    ShowInfo("The drive has no POS I/O card." + System.Environment.NewLine);
                    m_b_failed = true;
                }
                else if (!driveStatus.readPosIoSrecFile())
                {
                    ShowInfo(driveStatus.getFileName() + " is no valid POS I/O firmware file." + System.Environment.NewLine);
                    m_b_failed = true;
                }
                else
                {
                    ShowInfo("Deleting the POS I/O firmware." + System.Environment.NewLine);
                    driveStatus.deletePosIoFirmware();
                    ShowInfo("Flashing the POS I/O firmware." + System.Environment.NewLine);
                    driveStatus.flashPosIoFirmware();
                    ShowInfo("Verifying the POS I/O firmware." + System.Environment.NewLine);
                    // Only the verification sets the result; the delete and flash results are not
                    // used.
                    m_b_failed = !driveStatus.verifyFlashedPosIoFirmware();
                }
            }
            else if (m_b_parameter || m_b_macro)
            {
                // Uses the prompt from the first isDriveOnline call, so a drive answering from its
                // monitor fails here with nothing sent.
                if (!driveStatus.isFirmWareActive())
                {
                    ShowInfo("The firmware of the drive must be running for this download." + System.Environment.NewLine);
                    m_b_failed = true;
                }
                else
                {
                    deactivateDriveChecksumVerification();
                    if (transferFile())
                    {
                        resetDrive();
                    }
                }
            }
            else if (m_b_firmware || m_b_mdb || m_b_lookup)
            {
                // A drive in its firmware is moved out of it; one already in its monitor skips
                // this.
                if (driveStatus.isFirmWareActive())
                {
                    deactivateFirmWareProgramm();
                }
                if (iDownloadState == 3)
                {
                    // An S600 motor database is taken by the firmware at the communication rate.
                    deactivateDriveChecksumVerification();
                    // transferFile sets m_b_failed itself, so its result is not needed; no reset
                    // follows, so the drive stays in its firmware.
                    transferFile();
                }
                else if (!driveStatus.isMonitorActive() || !isDriveOnline(1))
                {
                    ShowInfo("The monitor of the drive does not answer." + System.Environment.NewLine);
                    m_b_failed = true;
                }
                else if (transferFile())
                {
                    resetDrive();
                    // Back at the communication rate the prompt is read again; a monitor prompt
                    // here means the new firmware is not running yet.
                    isDriveOnline(0);
                    if (driveStatus.isMonitorActive())
                    {
                        ShowInfo("Switch the 24V supply of the drive off and on to start the new firmware." + System.Environment.NewLine);
                    }
                }
            }
            else
            {
                ShowInfo("No download type is chosen." + System.Environment.NewLine);
                m_b_failed = true;
            }

            if (m_b_failed)
            {
                setError(-1);
            }
            if (m_b_debug_file)
            {
                WriteDebugData(debug_string);
            }
            // Raised on every path and after setError, so a handler calling getError sees the
            // final result.
            raise_DownloadFinished();
        }

        /// <summary>
        /// Moves the link to the rate of the mode (0 communication, 1 download), sends carriage
        /// returns and tells from the prompt whether the firmware, the monitor or nobody answers.
        /// </summary>
        public bool isDriveOnline(int mode)
        {
            String answer = "";

            driveStatus.setCommunicationMode(mode);
            objRS232.SendString("\r", 0.1);
            objRS232.SendString("\r", 0.1);
            // The first two carriage returns may leave echoes or prompts behind; flushing before
            // the third leaves only the answer to that one for the loop.
            flushAllBuffers();
            objRS232.SendString("\r", 0.1);
            dtStopTimeWhile = DateTime.Now.AddMilliseconds(ReceiveDelay);
            // Text is appended, so a prompt split over several reads is still found; the loop ends
            // at a prompt or after ReceiveDelay ms, reading every 20 ms.
            while (!answer.EndsWith("-->") && !answer.EndsWith("MON> ") && DateTime.Now < dtStopTimeWhile)
            {
                objTools.delayt(20);
                answer += objRS232.ReceiveString();
            }
            debug_string += "CR: " + answer + System.Environment.NewLine;

            // Either prompt ending decides firmware or monitor; any other text, nothing at all
            // included, marks the drive offline.
            if (answer.EndsWith("-->"))
            {
                driveStatus.setFirmwareActive();
            }
            else if (answer.EndsWith("MON> "))
            {
                driveStatus.setMonitorActive();
            }
            else
            {
                driveStatus.setDriveOffline();
            }
            return driveStatus.isDriveOnline();
        }

        /// <summary>
        /// Sends the file: ENQ, its name, each line (a line answered NAK once more), EOT. Sets
        /// m_b_failed and returns false when the drive refuses, stays silent or the user aborts.
        /// </summary>
        private bool transferFile()
        {
            int i;
            int answer;
            int shown = 0;

            GetLinesFromFile(driveStatus.getFilePath());
            // sendAndWait takes the first character received, so a byte left from earlier traffic
            // would be taken as the answer to ENQ.
            flushAllBuffers();
            answer = sendAndWait(((char)ENQ).ToString());
            if (answer == ACK)
            {
                objRS232.SendString(driveStatus.getFileName() + "\r\n", 0.5);
                // The name returned by getfilename must match the file name; otherwise answer
                // becomes -1 and the refusal below handles it.
                if (getfilename() != driveStatus.getFileName())
                {
                    answer = -1;
                }
            }
            if (answer != ACK)
            {
                ShowInfo("The drive does not take the file." + System.Environment.NewLine);
                m_b_failed = true;
                return false;
            }
            ShowInfo("Sending " + driveStatus.getFileName() + "." + System.Environment.NewLine);

            for (i = 0; i < arrLinesBuffer.Length; i++)
            {
                // Checked before each line, so an abort set from a progress handler stops between
                // lines and EOT is never sent.
                if (m_b_abort)
                {
                    ShowInfo(System.Environment.NewLine + "Download aborted." + System.Environment.NewLine);
                    m_b_failed = true;
                    return false;
                }
                // With carriage returns removed, each line ends with just the one added when
                // sending; a line left empty is skipped, though i still counts it.
                arrLinesBuffer[i] = arrLinesBuffer[i].Replace("\r", "");
                if (arrLinesBuffer[i].Length == 0)
                {
                    continue;
                }
                answer = sendAndWait(arrLinesBuffer[i] + "\r");
                // A NAK gets exactly one resend; a second NAK, a timeout or any other answer ends
                // the transfer.
                if (answer == NAK)
                {
                    answer = sendAndWait(arrLinesBuffer[i] + "\r");
                }
                if (answer != ACK)
                {
                    ShowInfo(System.Environment.NewLine + "The drive did not take line " + (i + 1) + "." + System.Environment.NewLine);
                    m_b_failed = true;
                    return false;
                }
                // Progress is the integer percent of lines done: with 4 lines the first gives 25,
                // so "25 %" is shown once and the bar gets 25 steps.
                if (shown < (i + 1) * 100 / arrLinesBuffer.Length)
                {
                    ShowInfo(((i + 1) * 100 / arrLinesBuffer.Length) + " %");
                }
                while (shown < (i + 1) * 100 / arrLinesBuffer.Length)
                {
                    shown++;
                    raise_IncrementProgressBar();
                }
            }

            if (sendAndWait(((char)EOT).ToString()) != ACK)
            {
                ShowInfo(System.Environment.NewLine + "The drive did not close the file." + System.Environment.NewLine);
                m_b_failed = true;
                return false;
            }
            ShowInfo(System.Environment.NewLine + "File sent." + System.Environment.NewLine);
            return true;
        }

        /// <summary>
        /// Sends data and returns the first character the drive answers within ReceiveDelay, or -1.
        /// </summary>
        private int sendAndWait(String data)
        {
            int answer;

            objRS232.SendString(data, 0);
            dtStopTimeWhile = DateTime.Now.AddMilliseconds(ReceiveDelay);
            // One read comes before the loop; it then polls every 1 ms, treating any negative
            // value as nothing received, until ReceiveDelay ms pass.
            answer = objRS232.ReceiveCharAsInteger();
            while (answer < 0 && DateTime.Now < dtStopTimeWhile)
            {
                objTools.delayt(1);
                answer = objRS232.ReceiveCharAsInteger();
            }
            debug_string += data.Replace("\r", "") + ": " + (answer == ACK ? "ACK" : answer == NAK ? "NAK" : answer.ToString()) + System.Environment.NewLine;
            return answer;
        }
    }
}
