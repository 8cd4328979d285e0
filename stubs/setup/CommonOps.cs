// Stand-in for the maker's setup framework (Alvovio.IFrameSDK.CommonOps): registry, machine, file and
// language helpers over the .NET library, with only the overloads that SSRSeqDlgs calls.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Alvovio.IFrameSDK.CommonOps
{
    /// <summary>Registry helpers. Reads return 0 when they found the value. The server name, where given,
    /// is the local machine when empty.</summary>
    public class CRegOps
    {
        private static RegistryKey Open(string key, RegistryHive hive, bool write)
        {
            RegistryKey root = RegistryKey.OpenBaseKey(hive, RegistryView.Default);
            return write ? root.CreateSubKey(key) : root.OpenSubKey(key);
        }

        public bool IsValidKey(string key) { return IsValidKey(key, RegistryHive.LocalMachine, ""); }
        public bool IsValidKey(string key, RegistryHive hive) { return IsValidKey(key, hive, ""); }
        public bool IsValidKey(string key, RegistryHive hive, string server)
        {
            using (RegistryKey k = Open(key, hive, false)) return k != null;
        }

        public bool IsValidValue(string name, string key) { return IsValidValue(name, key, RegistryHive.LocalMachine, ""); }
        public bool IsValidValue(string name, string key, RegistryHive hive) { return IsValidValue(name, key, hive, ""); }
        public bool IsValidValue(string name, string key, RegistryHive hive, string server)
        {
            using (RegistryKey k = Open(key, hive, false)) return k != null && k.GetValue(name) != null;
        }

        public int ReadRegValue(ref string value, string name, string key) { return ReadRegValue(ref value, name, key, RegistryHive.LocalMachine, ""); }
        public int ReadRegValue(ref string value, string name, string key, RegistryHive hive) { return ReadRegValue(ref value, name, key, hive, ""); }
        public int ReadRegValue(ref string value, string name, string key, RegistryHive hive, string server)
        {
            using (RegistryKey k = Open(key, hive, false))
            {
                object o = k == null ? null : k.GetValue(name);
                if (o == null) return 2;
                value = o.ToString();
                return 0;
            }
        }
        public int ReadRegValue(ref int value, string name, string key, RegistryHive hive)
        {
            using (RegistryKey k = Open(key, hive, false))
            {
                object o = k == null ? null : k.GetValue(name);
                if (!(o is int)) return 2;
                value = (int)o;
                return 0;
            }
        }

        public int WriteRegValue(string value, string name, string key, RegistryHive hive) { return WriteRegValue(value, name, key, hive, ""); }
        public int WriteRegValue(string value, string name, string key, RegistryHive hive, string server)
        {
            using (RegistryKey k = Open(key, hive, true)) k.SetValue(name, value);
            return 0;
        }

        public int DeleteRegValue(string name, string key, RegistryHive hive)
        {
            using (RegistryKey k = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(key, true))
            {
                if (k == null || k.GetValue(name) == null) return 2;
                k.DeleteValue(name);
                return 0;
            }
        }
    }

    public static class CMiscOps
    {
        /// <summary>A 32-bit process on a 64-bit OS.</summary>
        public static bool MISC_IsWowProcess() { return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess; }
        public static bool MISC_IsX64() { return Environment.Is64BitOperatingSystem; }
        /// <summary>Stand-in: logs the restart request and never restarts this machine.</summary>
        public static void MISC_RebootSystem() { Iframe2.Logger.Log_Write("Restart requested (the stand-in does not restart this machine)."); }
    }

    public class CFileOps
    {
        public bool FO_CheckSelectedPath(string path)
        {
            return !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(path);
        }

        /// <summary>Free bytes on the drive that holds path.</summary>
        public int FO_FreeDiskSpace(string path, ref long bytes)
        {
            bytes = new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace;
            return 0;
        }
    }

    public static class CLangOps
    {
        public static string GetTwoLetterLangSuffix()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            if (culture.Name == "zh-TW") return "CH";
            if (culture.Name == "zh-CN") return "ZH";
            if (culture.TwoLetterISOLanguageName == "ja") return "JP";
            return culture.TwoLetterISOLanguageName.ToUpperInvariant();
        }
    }
}
