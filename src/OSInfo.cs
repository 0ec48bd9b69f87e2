/*
 * Gives the operating system's bitness as 64 or 32.
 */
using System;

namespace Instalador
{
    public static class OSInfo
    {
        public static int BitsOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem ? 64 : 32; }
        }
    }
}
