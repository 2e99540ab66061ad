using System.Diagnostics;
using System.Threading;
using Xunit;

namespace DriveUpgradeTool.Tests
{
    public class ClsRS232Tests
    {
        [Fact]
        public void SendsReturnOnceTheDataIsOutAndTheReceiveBufferTellsWhetherAnAnswerCame()
        {
            using (StandIn drive = new StandIn("S300"))
            {
                clsRS232 link = new clsRS232();
                Assert.True(link.OpenSerialPort(drive.Port, 38400));
                Assert.False(link.DataInReceiveBuffer());

                Stopwatch watch = Stopwatch.StartNew();
                link.SendString("\r");
                link.SendStringDelayed("\r");
                // Both sends must return well before 5 s.
                Assert.True(watch.Elapsed.TotalSeconds < 5);

                // This waits up to 50 × 100 ms = 5 s for the answer to arrive.
                for (int i = 0; i < 50 && !link.DataInReceiveBuffer(); i++)
                    Thread.Sleep(100);
                Assert.EndsWith("-->", link.ReceiveString());
                link.CloseSerialPort();
            }
        }
    }
}
