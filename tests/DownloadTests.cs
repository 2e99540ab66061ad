using System.IO;
using Xunit;

namespace DriveUpgradeTool.Tests
{
    /// <summary>One download of each type through CommunicationManager, on the stand-in drive.</summary>
    public class DownloadTests
    {
        /// <summary>
        /// Four lines; the test with a wrong checksum swaps the A514 ending of the second line for
        /// A515 so that exactly that line is refused.
        /// </summary>
        internal const string Firmware = "S005000046575D\nS2060001003FA514\nS20800010201020304EA\nS804000100FA\n";

        [Fact]
        public void FirmwareGoesThroughTheMonitorAndTheDriveComesBackInItsFirmware()
        {
            using (StandIn drive = new StandIn("S700"))
            {
                CommunicationManager manager = StandIn.Manager("FIRMWARE", "S700");
                manager.Download(drive.Port, 38400, 115200, drive.Write("7rel.s", Firmware));

                Assert.Equal(1, manager.getError());
                Assert.Equal(Firmware, drive.Stored("7rel.s"));
                // The drive starts in its firmware, so Download leaves it, sends in the monitor,
                // resets, and the firmware prompt must answer again.
                Assert.True(manager.driveStatus.isFirmWareActive());
            }
        }

        [Fact]
        public void LookupTableFromADriveInItsMonitor()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                // The drive is put in its monitor before the download, so Download does not call
                // deactivateFirmWareProgramm.
                drive.EnterMonitor();
                CommunicationManager manager = StandIn.Manager("LOOKUP", "S300");
                manager.Download(drive.Port, 38400, 115200, drive.Write("table.lut", Firmware));

                Assert.Equal(1, manager.getError());
                Assert.Equal(Firmware, drive.Stored("table.lut"));
            }
        }

        [Fact]
        public void S600MotorDatabaseIsTakenByTheFirmware()
        {
            const string database = "MNAME 6SM45S\nMICONT 1.6\nMIPEAK 4.8\n";
            using (StandIn drive = new StandIn("S600"))
            {
                CommunicationManager manager = StandIn.Manager("MDB", "S600");
                manager.Download(drive.Port, 9600, 38400, drive.Write("motor.mdb", database));

                Assert.Equal(1, manager.getError());
                Assert.Equal(database, drive.Stored("motor.mdb"));
                // Expects the path that sends the database to the firmware with no reset, so no
                // monitor prompt answers afterwards.
                Assert.False(manager.driveStatus.isMonitorActive());
            }
        }

        [Fact]
        public void PlcProgram()
        {
            const string program = "VAR\nX = 1\nEND_VAR\n";
            using (StandIn drive = new StandIn("S300"))
            {
                CommunicationManager manager = StandIn.Manager("PLC", "S300");
                // The file holds the program in lower case, yet the test expects the upper-case
                // text to reach the drive.
                manager.Download(drive.Port, 38400, 115200, drive.Write("plc.txt", program.ToLower()));

                Assert.Equal(1, manager.getError());
                Assert.Equal(program, drive.Stored("plc.txt"));
            }
        }
    }

    /// <summary>Downloads that must fail, and how they fail.</summary>
    public class DownloadErrorTests
    {
        [Fact]
        public void NoDriveAnswers()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                CommunicationManager manager = StandIn.Manager("PARAMETER", "S300");
                manager.Download(drive.Port + "-nothing", 38400, 115200, drive.Write("1.par", "DREF 0\n"));

                Assert.Equal(-1, manager.getError());
                Assert.False(manager.driveStatus.isDriveOnline());
            }
        }

        [Fact]
        public void ParameterListWhileTheDriveSitsInItsMonitor()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                drive.EnterMonitor();
                CommunicationManager manager = StandIn.Manager("PARAMETER", "S300");
                manager.Download(drive.Port, 38400, 115200, drive.Write("1.par", "DREF 0\n"));

                // Parameter lists need the firmware prompt; with the monitor answering, Download
                // fails before any transfer, so nothing is stored.
                Assert.Equal(-1, manager.getError());
                Assert.Null(drive.Stored("1.par"));
            }
        }

        [Fact]
        public void ALineWithAWrongChecksumIsSentOnceMoreThenFailsAndTheDebugFileTellsIt()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                drive.EnterMonitor();
                CommunicationManager manager = StandIn.Manager("FIRMWARE", "S300");
                // m_b_debug_file is static, so it stays set for later tests in the same process.
                CommunicationManager.m_b_debug_file = true;
                File.Delete("Debug.txt");
                manager.Download(drive.Port, 38400, 115200, drive.Write("3rel.s", DownloadTests.Firmware.Replace("A514", "A515")));

                Assert.Equal(-1, manager.getError());
                Assert.Null(drive.Stored("3rel.s"));
                string debug = File.ReadAllText("Debug.txt");
                Assert.StartsWith("[Debug-Text]", debug);
                // Splitting on the debug entry counts it: the refused line is sent once more after
                // the first NAK, and both answers are NAK.
                Assert.Equal(2, debug.Split(new[] { "S2060001003FA515: NAK" }, System.StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void AbortStopsBetweenLines()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                drive.EnterMonitor();
                CommunicationManager manager = StandIn.Manager("FIRMWARE", "S300");
                // The first progress step after a taken line sets the static abort flag, so
                // transferFile stops before the next line and sends no EOT.
                manager.IncrementProgressBar += () => CommunicationManager.m_b_abort = true;
                manager.Download(drive.Port, 38400, 115200, drive.Write("3rel.s", DownloadTests.Firmware));

                Assert.Equal(-1, manager.getError());
                Assert.Null(drive.Stored("3rel.s"));
            }
        }
    }
}
