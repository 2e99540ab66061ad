using System.Reflection;
using Xunit;

namespace DriveUpgradeTool.Tests
{
    public class PosIoTests
    {
        const string Image = "S005000046575D\r\nS2060001003FA514\r\nS5030001FB\r\nS804000100FA\r\n";

        [Fact]
        public void FlashesTheImageOnAnS700()
        {
            using (StandIn drive = new StandIn("S700"))
            {
                CommunicationManager manager = StandIn.Manager("POSIOFIRMWARE", "S700");
                manager.Download(drive.Port, 38400, 115200, drive.Write("posio.s", Image));

                Assert.Equal(1, manager.getError());
                byte[] card = drive.PosIoCard();
                // Only the two bytes the image writes change; the bytes before and after keep the
                // erased value 0xFF.
                Assert.Equal(new byte[] { 0xFF, 0x3F, 0xA5, 0xFF }, new[] { card[0xFF], card[0x100], card[0x101], card[0x102] });
                Assert.True(manager.driveStatus.flashPosIoFirmware());

                // An image that ends with its termination record alone, with no count record.
                manager.Download(drive.Port, 38400, 115200, drive.Write("posio2.s", "S005000046575D\r\nS2060002001122C4\r\nS804000200F9\r\n"));

                Assert.Equal(1, manager.getError());
                card = drive.PosIoCard();
                // Download deletes the card before flashing, so the first image's bytes are back
                // at 0xFF while the second image's pair appears at 0x200.
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0x11, 0x22 }, new[] { card[0x100], card[0x101], card[0x200], card[0x201] });
            }
        }

        [Fact]
        public void AnS300HasNoCard()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                CommunicationManager manager = StandIn.Manager("POSIOFIRMWARE", "S300");
                manager.Download(drive.Port, 38400, 115200, drive.Write("posio.s", Image));

                Assert.Equal(-1, manager.getError());
            }
        }

        [Fact]
        public void DetDriveValuesFindsTheCardsBaseAddress()
        {
            using (StandIn drive = new StandIn("S700"))
            {
                CommunicationManager manager = StandIn.Manager("POSIOFIRMWARE", "S700");
                manager.driveStatus.setCOMPort(drive.Port);
                Assert.True(manager.isDriveOnline(0));

                Assert.True(manager.driveStatus.detDriveValues());
                Assert.True(manager.driveStatus.bFirmwareSupportsPosioFlash);
                Assert.True(manager.driveStatus.bS300NewHW);
                // sPosIoBaseAddress is a private instance field of Drive, so it is read through
                // reflection.
                Assert.Equal("40000", typeof(Drive).GetField("sPosIoBaseAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.driveStatus));
            }
        }
    }
}
