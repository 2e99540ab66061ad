using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DriveUpgradeTool;
using Xunit;

// The CommunicationManager flags are static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriveUpgradeTool.Tests
{
    /// <summary>
    /// Starts the stand-in drive (stubs/DriveStandIn) in a new folder: Port is its link, Folder
    /// takes the files a test writes, and Stored reads what the drive stored.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        public readonly string Port;
        private readonly Process process;

        public StandIn(string type)
        {
            Directory.CreateDirectory(Folder);
            Port = Path.Combine(Folder, "COM1");
            process = Process.Start(new ProcessStartInfo("mono", "DriveStandIn.exe " + Port + " " + type + " " + Path.Combine(Folder, "drive"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            process.OutputDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(100);
        }

        public string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Folder, name), text);
            return Path.Combine(Folder, name);
        }

        public string Stored(string name)
        {
            string path = Path.Combine(Folder, "drive", name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public byte[] PosIoCard()
        {
            return File.ReadAllBytes(Path.Combine(Folder, "drive", "posio.bin"));
        }

        /// <summary>Ends the drive's firmware, as a drive left in its monitor.</summary>
        public void EnterMonitor()
        {
            clsRS232 link = new clsRS232();
            link.OpenSerialPort(Port, 38400);
            link.SendString("_exit\r", 0.2);
            link.CloseSerialPort();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>
        /// A CommunicationManager set up as frmTerminal sets it for a download type (the names
        /// setDownloadType knows) and a drive model.
        /// </summary>
        public static CommunicationManager Manager(string type, string servoStar)
        {
            CommunicationManager.m_b_firmware = type == "FIRMWARE";
            CommunicationManager.m_b_mdb = type == "MDB";
            CommunicationManager.m_b_lookup = type == "LOOKUP";
            CommunicationManager.m_b_parameter = type == "PARAMETER";
            CommunicationManager.m_b_macro = type == "PLC" || type == "POSIOFIRMWARE";
            CommunicationManager.m_b_posio_firmware = type == "POSIOFIRMWARE";
            CommunicationManager.m_b_abort = false;
            CommunicationManager.m_b_debug_file = false;
            CommunicationManager manager = new CommunicationManager();
            manager.driveStatus.setServoStar(servoStar);
            return manager;
        }

        /// <summary>
        /// Starts frmTerminal as Main does, with these arguments, and gives the window's text once
        /// it is shown; the window is then closed.
        /// </summary>
        public static string RunWindow(params string[] args)
        {
            string text = null;
            Thread thread = new Thread(() =>
            {
                frmTerminal form = new frmTerminal();
                form.argsI = args;
                form.Shown += (sender, e) => { text = form.Text + Environment.NewLine + form.Controls["txtData"].Text; form.Close(); };
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return text;
        }
    }
}
