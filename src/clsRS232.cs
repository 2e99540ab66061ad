/*
 * Wraps a SerialPort for talking to a device that has a line-based command console. OpenSerialPort
 * configures and opens the single port held in mSP. Every send and receive method first checks
 * that the port is open, so OpenSerialPort must succeed before the others do anything. Commands go
 * out through SendCommand and SendString, which write and then poll until the output buffer
 * drains; ReceiveCommand then polls ReceiveString until a console prompt arrives and strips the
 * echo and the prompt. The waiting loops sleep iDelayIdleTime ms and call Application.DoEvents, so
 * a WinForms UI keeps handling events while they wait.
 */
using System;
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.Windows.Forms;

namespace DriveUpgradeTool
{
    public class clsRS232
    {
        private SerialPort mSP;							// serial port object
        public string strPortName;						// comport
        public int iBaudrate;							// baudrate (default 9600)
        /// <summary>
        /// Poll interval for ReceiveCommand, SendString and SendStringDelayed; each pass of their
        /// wait loops sleeps this long, so a larger value lowers CPU use but adds up to this much
        /// delay.
        /// </summary>
        public int iDelayIdleTime;						// time to wait during loop in ms
        private bool bDataReceived;						// is data readable

        public clsRS232()
        {
            mSP = new SerialPort();						// create serial port object
            strPortName = "COM1";
            iBaudrate = 9600;
            iDelayIdleTime = 20;						// 20 ms
            bDataReceived = false;
        }

        /// <summary>
        /// Both shorter overloads open at 38400 baud, not the 9600 held in iBaudrate after
        /// construction.
        /// </summary>
        public bool OpenSerialPort()
        {
            return OpenSerialPort("COM1", 38400);
        }
        public bool OpenSerialPort(string strComPort_)
        {
            return OpenSerialPort(strComPort_, 38400);
        }
        public bool OpenSerialPort(string strComPort_, int ibaudrate_)
        {
            bool bRet_ = false;

            try
            {
                // Closes any port opened earlier so its settings can be changed; CloseSerialPort
                // returns true only when it actually closed one, and only then does the
                // Module1.Sleep(100) call run.
                if (CloseSerialPort() == true)
                {
                    Module1.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                // COM port may not existing or not valid
            }

            Application.DoEvents();
            mSP.PortName = strComPort_;
            mSP.BaudRate = ibaudrate_;
            mSP.Parity = System.IO.Ports.Parity.None;
            mSP.DataBits = 8;
            mSP.StopBits = System.IO.Ports.StopBits.One;
            mSP.Encoding = System.Text.Encoding.Default;
            mSP.NewLine = Environment.NewLine;
            // ReadTimeout governs the blocking reads: ReadLine in ReceiveLine and ReadChar in
            // SendStringSync throw TimeoutException after 3000 ms without data.
            mSP.ReadTimeout = 3000;							// set some timeout values
            mSP.WriteTimeout = 3000;
            mSP.DtrEnable = true;							// switch this on (normally off), otherwise DRIVE8 test will not work
            // A failure to open is swallowed here, and the IsOpen check below turns it into a
            // false return value.
            try
            {
                mSP.Open();									// open serial port
            }
            catch (Exception ex)
            {
                // Maybe COM port already in use
            }

            try
            {
                // strPortName and iBaudrate are refreshed only on success, so after a failed open
                // they keep their previous values.
                if (mSP.IsOpen == true)						// if serial port is in use, then use this port only
                {
                    bRet_ = mSP.IsOpen;
                    strPortName = mSP.PortName;
                    iBaudrate = mSP.BaudRate;
                }
            }
            catch (Exception ex)
            {
                // Not expected
            }

            return bRet_;
        }
        public bool CloseSerialPort()
        {
            bool bRet_ = false;

            if (mSP.IsOpen == true)						// if serial port is open then close it
            {
                try
                {
                    mSP.Close();							// close serial port
                    bRet_ = true;
                }
                catch (Exception ex)
                {
                    bRet_ = false;
                }
            }
            return bRet_;
        }
        public void SendCommand(string strcommand)
        {
            SendString(strcommand + "\r");
        }
        public String ReceiveCommand(string strCommand)
        {
            return ReceiveCommand(strCommand, 10);
        }
        /// <summary>
        /// Collects output until it ends with one of the prompts "CMON&gt; ", "SRMON&gt; " or
        /// "--&gt;", or until dblWaitTimeInSEC passes. On a timeout, whatever has arrived is still
        /// cleaned and returned, and an empty string means nothing came.
        /// </summary>
        public String ReceiveCommand(string strCommand, double dblWaitTimeInSEC)
        {
            String strRet_ = null;
            String strWhatComes = null;
            strRet_ = "";
            strWhatComes = "-->";
            DateTime dtTimePredefine_;
            DateTime dtLoopTime_;
            dtTimePredefine_ = DateTime.Now.AddSeconds(dblWaitTimeInSEC);
            while (!strRet_.EndsWith("CMON> ") && !strRet_.EndsWith("SRMON> ") && !strRet_.EndsWith("-->"))
            {
                dtLoopTime_ = System.DateTime.Now;
                if (dtTimePredefine_ <= dtLoopTime_)
                {
                    break;
                }
                Thread.Sleep(iDelayIdleTime);
                Application.DoEvents();
                strRet_ += ReceiveString();
            }

            if (strRet_ != "")
            {
                // IndexOf returns -1 when the text is absent, so adding 1 gives 0 only when the
                // echoed command is missing. Example with command "ver": the text "ver" + NewLine
                // + "1.2" + NewLine + "CMON> " loses the echo here and the prompt below, which
                // leaves "1.2".
                if (strRet_.IndexOf(strCommand, 0) + 1 != 0)		// if send command is in returned string
                {
                    strRet_ = strRet_.Replace(strCommand + Environment.NewLine, "");		// then remove it
                }
                if (strRet_.EndsWith("SRMON> "))
                {
                    strWhatComes = "SRMON> ";
                }
                else if (strRet_.EndsWith("CMON> "))
                {
                    strWhatComes = "CMON> ";
                }

                // strWhatComes stays "-->" when the text ends with that prompt or with no prompt
                // at all. Replace removes every occurrence, not only the trailing one, and a
                // prompt with no NewLine before it, such as a reply of just "CMON> ", is left in
                // place.
                strRet_ = strRet_.Replace(Environment.NewLine + strWhatComes, "");
            }
            return strRet_;
        }

        public void SendString(string data)
        {
            SendString(data, 10);
        }
        /// <summary>
        /// Reports no failures: a write exception is swallowed, and on a closed port nothing is
        /// sent. The drain deadline is measured from after the write, not from the call.
        /// </summary>
        public void SendString(string data, double dblWaitTimeInSEC)
        {
            DateTime dtTimePredefine_;
            DateTime dtLoopTime_;

            if (mSP.IsOpen)					                        // open = ok, close = failed
            {
                try
                {
                    mSP.Write(data);
                }
                catch (Exception)
                {

                }

                dtTimePredefine_ = DateTime.Now.AddSeconds(dblWaitTimeInSEC);
                // The loop leaves once the output buffer is empty, or at the deadline
                // (dblWaitTimeInSEC, 10 s by default) when it does not drain.
                while (true)								                // wait until sender is empty
                {
                    dtLoopTime_ = System.DateTime.Now;
                    if (mSP.BytesToWrite == 0 || dtTimePredefine_ <= dtLoopTime_)				          // wait until all data is sent
                    {
                        break;
                    }
                    Thread.Sleep(iDelayIdleTime);
                    Application.DoEvents();
                }
            }
        }

        // synchronized sending
        public void SendStringSync(string data)
        {
            SendStringSync(data, 100);
        }
        /// <summary>
        /// Sends one character at a time and waits for the device to echo each one before sending
        /// the next, so the device must echo its input. Received characters that differ from the
        /// sent one are read and dropped, and the deadline covers the whole string, not each
        /// character.
        /// </summary>
        public void SendStringSync(string data, double dblWaitTimeInSEC)
        {
            int i_;
            char[] acSend_ = null;
            DateTime dtTimePredefine_;
            DateTime dtLoopTime_;
            if (mSP.IsOpen)					// open = ok, close = failed
            {
                acSend_ = data.ToCharArray();
                dtTimePredefine_ = DateTime.Now.AddSeconds(dblWaitTimeInSEC);

                for (i_ = 0; i_ < data.Length; i_++)
                {
                    char byChar = acSend_[i_];
                    mSP.Write(byChar.ToString());
                    while (true)					// wait until echo char is readed
                    {
                        // Leaves when the echoed char matches, or at the deadline (100 s by
                        // default); ReadChar throws TimeoutException after 3000 ms with no echo,
                        // and nothing here catches it.
                        dtLoopTime_ = System.DateTime.Now;
                        if (mSP.ReadChar() == acSend_[i_] || dtTimePredefine_ <= dtLoopTime_)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                        Application.DoEvents();
                    }
                }
            }
        }

        // delayed sending
        public void SendStringDelayed(string data)
        {
            SendStringDelayed(data, 10, 100);
        }
        public void SendStringDelayed(string data, int iDelayTime)
        {
            SendStringDelayed(data, iDelayTime, 100);
        }
        /// <summary>
        /// Writes one character at a time, with a counting loop of iDelayTime+1 empty passes
        /// between characters; that pause depends on CPU speed and has no fixed length. Afterwards
        /// it waits, like SendString, until the output buffer drains or dblWaitTimeInSEC passes.
        /// </summary>
        public void SendStringDelayed(string data, int iDelayTime, double dblWaitTimeInSEC)
        {
            int i_, j_;
            char[] acSend_ = null;
            DateTime dtTimePredefine_;
            DateTime dtLoopTime_;
            int iDelayer_ = 0;

            if (mSP.IsOpen)					// open = ok, close = failed
            {
                acSend_ = data.ToCharArray();

                for (i_ = 0; i_ < data.Length; i_++)
                {
                    char byChar = acSend_[i_];
                    mSP.Write(byChar.ToString());

                    for (j_ = 0; j_ <= iDelayTime; j_++)		// wait
                    {
                        iDelayer_ = j_;
                    }
                }

                dtTimePredefine_ = DateTime.Now.AddSeconds(dblWaitTimeInSEC);
                while (true)					// wait until sender is empty
                {
                    dtLoopTime_ = System.DateTime.Now;
                    if (mSP.BytesToWrite == 0 || dtTimePredefine_ <= dtLoopTime_)				// wait until all data is sent
                    {
                        break;
                    }
                    Thread.Sleep(iDelayIdleTime);
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Returns the next character's code, -1 when the port is closed or nothing is buffered,
        /// and -2 when the read throws. It does not wait, because it reads only when BytesToRead is
        /// positive.
        /// </summary>
        public int ReceiveCharAsInteger()
        {
            int iRet_ = 0;
            try
            {
                if ((mSP.IsOpen) && (mSP.BytesToRead > 0))
                {
                    iRet_ = mSP.ReadChar();
                }
                else
                {
                    iRet_ = -1;
                }
            }
            catch (Exception)
            {
                iRet_ = -2;
            }

            return iRet_;
        }

        /// <summary>
        /// Returns everything currently buffered, or an empty string when the port is closed,
        /// nothing is waiting or the read throws; callers such as ReceiveCommand cannot tell these
        /// cases apart.
        /// </summary>
        public string ReceiveString()
        {
            String strRet_ = null;

            strRet_ = "";
            try
            {
                if ((mSP.IsOpen) && (mSP.BytesToRead > 0))
                {
                    strRet_ = mSP.ReadExisting();
                }
            }
            catch (Exception)
            {
            }
            return strRet_;
        }

        /// <summary>
        /// Blocks until a NewLine-terminated line arrives, and the terminator is not included in
        /// the result. Errors come back as the strings ERR_PORTCLOSED, ERR_TIMEOUT (after the 3000
        /// ms ReadTimeout) or ERR_UNKOWN, so callers must compare the result against them.
        /// </summary>
        public String ReceiveLine()
        {
            String strAll = null;

            strAll = "";
            try
            {
                if (mSP.IsOpen)
                {
                    strAll = mSP.ReadLine();
                }
                else
                {
                    return "ERR_PORTCLOSED";
                }
            }
            catch (TimeoutException)
            {
                return "ERR_TIMEOUT";
            }
            catch (Exception)
            {
                return "ERR_UNKOWN";
            }

            return strAll;
        }

        public bool DataInReceiveBuffer()
        {
            bool rReturnWert;

            if ((mSP.IsOpen) && (mSP.BytesToRead > 0))
            {
                rReturnWert = true;
            }
            else
            {
                rReturnWert = false;
            }
            return rReturnWert;								// return code to calling function: true if data received, else false
        }
        /// <summary>
        /// Lets no exception out; if discarding the receive buffer fails, for example on a closed
        /// port, the send buffer is not cleared either.
        /// </summary>
        public void DiscardBuffers()
        {
            try
            {
                mSP.DiscardInBuffer();							// clear recieve buffer
                mSP.DiscardOutBuffer();							// clear send buffer
            }
            catch (Exception)
            {

            }
        }
    }
}
