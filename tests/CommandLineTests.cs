using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DriveUpgradeTool.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void HelpShowsTheSyntaxInTheWindow()
        {
            string text = StandIn.RunWindow("help");

            Assert.Contains("help", text.Split('\n')[0]);
            Assert.Contains("Syntax:", text);
            Assert.Contains("\"Parameter\"\tDownload a Parameterlist to the drive.", text);
        }

        [Fact]
        public void AWrongArgumentCountIsASyntaxError()
        {
            string text = StandIn.RunWindow("COM1", "Firmware");

            Assert.Contains("Syntax Error", text);
            Assert.DoesNotContain("Parameterdescription:", text);
        }

        [Fact]
        public void AParameterListGivenByBareNameComesFromTheProgramsFolder()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            File.WriteAllText(Path.Combine(folder, "1.par"), "PRBASE 1\nDREF 0\nVLIM 3000\n");
            using (StandIn drive = new StandIn("S300"))
            {
                // The arguments are port, type Parameter, the bare name 1 and the drive type; the
                // working directory is the program folder, where 1.par was written.
                Process program = Process.Start(new ProcessStartInfo("mono", "DriveUpgradeTool.exe " + drive.Port + " Parameter 1 S300")
                {
                    UseShellExecute = false,
                    WorkingDirectory = folder
                });
                // Waits up to 300000 ms, five minutes, for the program to end before the stored
                // copy is compared.
                Assert.True(program.WaitForExit(300000));

                Assert.Equal(File.ReadAllText(Path.Combine(folder, "1.par")), drive.Stored("1.par"));
            }
        }
    }
}
