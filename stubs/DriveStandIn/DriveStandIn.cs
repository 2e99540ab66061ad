// Stand-in drive, not a servo drive and not part of the tool: it plays an S300, S400, S600 or S700
// on a pseudo-terminal and answers as ../shared/drive-dialogue.md says, so that the tool's download
// jobs can run on a machine without a drive or a serial port.
// Use: mono DriveStandIn.exe LINK S300|S400|S600|S700 FOLDER
// LINK becomes a link to the pseudo-terminal, the path the tool opens as its port. Each transfer is
// written to FOLDER under the name the tool sends, the POS I/O card's memory (S700) as posio.bin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DriveStandIn
{
    class StandInDrive
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);

        const int O_RDWR = 2;
        const int O_NOCTTY = 0x100;
        const byte EOT = 0x04;
        const byte ENQ = 0x05;
        const byte ACK = 0x06;
        const byte NAK = 0x15;
        const uint PosIoBase = 0x40000000;

        readonly string type;
        readonly string folder;
        readonly bool posio;
        int master;
        bool monitor;
        bool prompt133;
        int state;                  // 0 commands, 1 the transfer's name, 2 the transfer's lines
        bool lastWasCr;
        string fileName;
        readonly List<string> lines = new List<string>();
        readonly StringBuilder line = new StringBuilder();
        readonly Dictionary<uint, uint> memory = new Dictionary<uint, uint>();
        readonly byte[] card = new byte[0x20000];

        StandInDrive(string type, string folder)
        {
            this.type = type;
            this.folder = folder;
            posio = type == "S700";
            for (int i = 0; i < card.Length; i++)
                card[i] = 0xFF;
        }

        static int Main(string[] args)
        {
            if (args.Length != 3 || Array.IndexOf(new[] { "S300", "S400", "S600", "S700" }, args[1].ToUpper()) < 0)
            {
                Console.Error.WriteLine("usage: DriveStandIn.exe LINK S300|S400|S600|S700 FOLDER");
                return 2;
            }
            new StandInDrive(args[1].ToUpper(), args[2]).Run(args[0]);
            return 0;
        }

        void Run(string link)
        {
            byte[] termios = new byte[256];
            byte[] buffer = new byte[4096];

            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("no pseudo-terminal, errno " + Marshal.GetLastWin32Error());
            string slavePath = Marshal.PtrToStringAnsi(ptsname(master));
            // The slave side stays open here, so the tool may close and reopen the port.
            int slave = open(slavePath, O_RDWR | O_NOCTTY);
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            Directory.CreateDirectory(folder);
            File.Delete(link);
            if (symlink(slavePath, link) != 0)
                throw new IOException("cannot link " + link + ", errno " + Marshal.GetLastWin32Error());
            Console.WriteLine("{0} stand-in on {1} ({2}), files in {3}", type, link, slavePath, folder);

            while (true)
            {
                int count = (int)read(master, buffer, (IntPtr)buffer.Length);
                for (int i = 0; i < count; i++)
                    Take(buffer[i]);
            }
        }

        void Take(byte b)
        {
            bool skip = b == '\n' && lastWasCr;
            lastWasCr = b == '\r';
            if (state == 0 && b == ENQ)
            {
                // The monitor takes a transfer; the firmware only after "prompt 133".
                Send(new[] { monitor || prompt133 ? ACK : NAK });
                state = monitor || prompt133 ? 1 : 0;
                return;
            }
            if (state == 2 && b == EOT)
            {
                File.WriteAllText(Path.Combine(folder, Path.GetFileName(fileName.Replace('\\', '/'))), string.Join("\n", lines) + "\n");
                Console.WriteLine("stored {0}: {1} lines", fileName, lines.Count);
                Send(new[] { ACK });
                Send(Prompt());
                prompt133 = false;
                state = 0;
                return;
            }
            if (skip)
                return;
            if (b != '\r' && b != '\n')
            {
                line.Append((char)b);
                return;
            }

            string text = line.ToString();
            line.Length = 0;
            Console.WriteLine("> " + text);
            if (state == 0)
            {
                try
                {
                    Answer(text);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    Send(text + "\r\nERROR\r\n" + Prompt());
                }
            }
            else if (state == 1)
            {
                fileName = text.Trim();
                lines.Clear();
                Send(fileName + "\r\n");
                state = 2;
            }
            else if (text.Length > 0)
            {
                // Only the monitor checks the lines; the firmware takes them as they come.
                if (monitor && !IsSRecord(text))
                {
                    Send(new[] { NAK });
                }
                else
                {
                    lines.Add(text);
                    Send(new[] { ACK });
                }
            }
        }

        void Answer(string text)
        {
            string[] words = text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToUpper() : "";
            string reply = null;

            if (verb == "")
            {
                Send("\r\n" + Prompt());
                return;
            }
            if (verb == "DRIVE")
                reply = "S0" + type.Substring(1) + "0500 " + type;
            else if (verb == "UPDATE")
                reply = posio ? "FIRMWARE POSIO" : "FIRMWARE";
            else if (verb == "OPTION")
                reply = posio ? "0x2000" : "0x0000";
            else if (verb == "OPTION2")
                reply = "0x0000";
            else if (words.Length >= 2 && (monitor ? verb == "MW" || verb == "ML" : verb == "MEMW" || verb == "MEML"))
                reply = Memory(verb.EndsWith("W"), Convert.ToUInt32(words[1], 16), words.Length > 2 ? words[2] : null);
            else if (!monitor && verb == "_EXIT")
                monitor = true;
            else if (!monitor && verb == "COLDSTART")
                prompt133 = false;
            else if (!monitor && verb == "PROMPT" && words.Length == 2 && words[1] == "133")
                prompt133 = true;
            else if (monitor && verb == "RES")
                monitor = type == "S400" || type == "S600";   // these need their 24 V switched
            else if (monitor && verb == "FW")
                monitor = false;
            else if (!(monitor ? verb == "SB" : verb == "DIS"))
                reply = "ERROR";
            Send(text + "\r\n" + (reply == null ? "" : reply + "\r\n") + Prompt());
        }

        // Reads (value null) or writes a word or long; writes to the POS I/O card's registers act.
        string Memory(bool word, uint address, string value)
        {
            uint stored;

            if (value == null)
            {
                memory.TryGetValue(address, out stored);
                return word ? string.Format("0x{0:X4}", stored & 0xFFFF) : string.Format("0x{0:X8}", stored);
            }
            stored = value.StartsWith("0X", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt32(value.Substring(2), 16) : Convert.ToUInt32(value);
            memory[address] = stored;
            if (!posio)
                return null;

            memory.TryGetValue(PosIoBase + 0x400, out uint flashAddress);
            flashAddress &= (uint)card.Length - 1;
            if (address == PosIoBase + 0x408 && stored == 0x100)
            {
                memory.TryGetValue(PosIoBase + 0x404, out uint data);
                card[flashAddress] = (byte)data;
                File.WriteAllBytes(Path.Combine(folder, "posio.bin"), card);
            }
            else if (address == PosIoBase + 0x408 && stored == 0x1)
            {
                memory[PosIoBase + 0x405] = card[flashAddress];
            }
            else if (address == PosIoBase + 0x40A && stored == 0x100)
            {
                for (uint i = flashAddress & ~0x7FFFu; i < (flashAddress & ~0x7FFFu) + 0x8000; i++)
                    card[i] = 0xFF;
                File.WriteAllBytes(Path.Combine(folder, "posio.bin"), card);
            }
            return null;
        }

        // An S-record: "S", its type, the count of the bytes that follow, and a checksum that makes
        // the sum of those bytes 0xFF in its low byte.
        static bool IsSRecord(string text)
        {
            int sum = 0;

            if (text.Length < 10 || text.Length % 2 != 0 || text[0] != 'S')
                return false;
            try
            {
                for (int i = 2; i < text.Length; i += 2)
                    sum += Convert.ToInt32(text.Substring(i, 2), 16);
            }
            catch (FormatException)
            {
                return false;
            }
            return Convert.ToInt32(text.Substring(2, 2), 16) == text.Length / 2 - 2 && (sum & 0xFF) == 0xFF;
        }

        string Prompt()
        {
            return !monitor ? "-->" : type == "S400" || type == "S600" ? "SRMON> " : "CMON> ";
        }

        void Send(string text)
        {
            Send(Encoding.ASCII.GetBytes(text));
        }

        void Send(byte[] data)
        {
            write(master, data, (IntPtr)data.Length);
        }
    }
}
