using System;
using System.Globalization;
using System.Threading;

namespace DriveUpgradeTool
{
    public static class Module1
    {
        /// <summary>
        /// Reads hexadecimal text, with or without a 0x/0X prefix, into value. Returns false and
        /// leaves value as it was when the text holds no hex number.
        /// </summary>
        public static bool str2hex(string text, ref uint value)
        {
            uint result;

            text = text.Trim();
            if (text.StartsWith("0x") || text.StartsWith("0X"))
            {
                text = text.Substring(2);
            }
            if (!uint.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result))
            {
                return false;
            }
            value = result;
            return true;
        }

        public static unsafe bool str2hex(sbyte* text, ref uint value)
        {
            return str2hex(new string(text), ref value);
        }

        public static void Sleep(int iTime_msec)
        {
            Thread.Sleep(iTime_msec);
        }
    }
}
