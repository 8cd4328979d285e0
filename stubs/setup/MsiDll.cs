// Stand-in for the maker's setup framework (Alvovio.IFrameSDK.MSIDLL): Windows Installer's calls as
// declared on Windows. What answers them here is the msi.dll stand-in in stubs/msi.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvovio.IFrameSDK.MSIDLL
{
    public static class MsiDllWrapper
    {
        [DllImport("msi.dll")] public static extern uint MsiOpenDatabase(string szDatabasePath, IntPtr szPersist, ref IntPtr phDatabase);
        [DllImport("msi.dll")] public static extern IntPtr MsiCreateRecord(uint cParams);
        [DllImport("msi.dll")] public static extern uint MsiDatabaseOpenView(IntPtr hDatabase, string szQuery, ref IntPtr phView);
        [DllImport("msi.dll")] public static extern uint MsiViewExecute(IntPtr hView, IntPtr hRecord);
        [DllImport("msi.dll")] public static extern uint MsiViewFetch(IntPtr hView, ref IntPtr phRecord);
        [DllImport("msi.dll")] public static extern uint MsiCloseHandle(IntPtr hAny);
        [DllImport("msi.dll")] public static extern uint MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);
        [DllImport("msi.dll")] public static extern uint MsiGetProductInfo(string szProduct, string szProperty, StringBuilder lpValueBuf, ref uint pcchValueBuf);
        [DllImport("msi.dll")] public static extern uint MsiQueryFeatureState(string szProduct, string szFeature);
        [DllImport("msi.dll")] public static extern uint MsiInstallProduct(string szPackagePath, string szCommandLine);
    }

    public class constants
    {
        public enum INSTALLSTATE
        {
            INSTALLSTATE_UNKNOWN = -1,
            INSTALLSTATE_ADVERTISED = 1,
            INSTALLSTATE_ABSENT = 2,
            INSTALLSTATE_LOCAL = 3,
            INSTALLSTATE_SOURCE = 4,
            INSTALLSTATE_DEFAULT = 5,
        }
    }
}
