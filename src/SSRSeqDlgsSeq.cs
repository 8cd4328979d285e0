/////////////////////////////////////////////////////////////////////////////
// Description :    This assembly represents an collection of dialogs that should be shown during install/uninstall
/////////////////////////////////////////////////////////////////////////////
using System;
using System.Collections.Generic;
using System.Text;
using Alvovio.IFrameSDK.Iframe2;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Alvovio.IFrameSDK.CommonOps;
using Alvovio.IFrameSDK.MSIDLL;
using System.Threading;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// Implements IProductSequence in three stages. The constructor sorts the machine into one
    /// install mode. InitSharedData runs the blocking checks and fills shared data. GetDialogs
    /// turns the mode into an ordered list of wizard pages. m_InstMode is fixed in the constructor,
    /// while m_bIsSilent only becomes true inside InitSharedData.
    /// </summary>
    public class SSRSeqDlgsSeq : Alvovio.IFrameSDK.Iframe2.IProductSequence
    {
        public const string LICENSE_KEY = "LICENSE_KEY";
        /// <summary>
        /// Property names passed to MsiGetProductInfo in CheckInstalledProduct to read each related
        /// product's name, full version string and major version.
        /// </summary>
        public const string INSTALLPROPERTY_INSTALLEDPRODUCTNAME = "InstalledProductName";
        public const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";
        public const string INSTALLPROPERTY_VERSIONMINOR = "VersionMinor";
        public const string INSTALLPROPERTY_VERSIONMAJOR = "VersionMajor";
        /// <summary>
        /// Reads a string field of an MSI record into value. valueSize goes in as the buffer's
        /// capacity and comes back as the length written. Both MSI queries in this class read field
        /// 2, which is the Value column of the Property table row fetched by SELECT *.
        /// </summary>
        [DllImport("msi.dll", SetLastError = true)]
        public static extern uint MsiRecordGetString(
            IntPtr record,
            uint field,
            System.Text.StringBuilder value,
            ref uint valueSize
            );
        /// <summary>
        /// Product type that GetVersionEx reports for client editions of Windows.
        /// CheckForBasicEditionPlatform compares wProductType against it.
        /// </summary>
        private const int VER_NT_WORKSTATION = 1;
        /// <summary>
        /// Created at the end of the constructor. ValidateCmdLine and InitSharedData both call into
        /// it, so neither can run before construction finishes.
        /// </summary>
        public SSRArgsParser parser;


        // platform invoke declarations
        [DllImportAttribute("msi.dll", SetLastError = true)]
        public static extern uint MsiGetPatchInfo(
            string szPatch,
            string szAttribute,
            System.Text.StringBuilder lpValueBuf,
            ref uint pcchValueBuf);

        /// <summary>
        /// Becomes true only when InitSharedData finds /S: on the upper-cased command line; until
        /// then it is false. The checks that read it run after that point, so their message boxes
        /// stay hidden in silent runs.
        /// </summary>
        protected bool m_bIsSilent;
        /// <summary>
        /// Mode constant from SSRInstallDefines, chosen once in the constructor by
        /// CheckInstalledProduct and possibly CheckForceRebootCase. GetDialogs,
        /// CheckForMaintRedirect and the Initialize methods branch on it, and InitSharedData
        /// publishes it as SSR_INSTALL_MODE.
        /// </summary>
        private int m_InstMode;

        /// <summary>
        /// Managed mirror of the native structure filled by GetVersionEx. Field order and sizes
        /// must match the native layout, and szCSDVersion is a fixed 128-character inline buffer,
        /// so moving or resizing any field shifts every value read after it.
        /// </summary>
        struct OSVERSIONINFOEX
        {
            // The OSVersionInfoSize field must be set to Marshal.SizeOf(this)
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Fills an OSVERSIONINFOEX whose size field was set beforehand and returns false on
        /// failure. CheckForBasicEditionPlatform only logs that failure and carries on.
        /// </summary>
        [DllImport("kernel32.dll")]
        // Pass API_OSVERSIONINFOEX.
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        public SSRSeqDlgsSeq()
        {
            // Get the path of the dll so we don't rely on the CurrentDirectory/AppPath.
            String strFile = Assembly.GetAssembly(this.GetType()).Location;
            System.Diagnostics.FileVersionInfo pVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(strFile);
            String strCurrentProductVersion = pVersionInfo.FileVersion;
            String strInstalledProductName = "";
            String strInstalledVersion = "";
            // GetMsiversionFromMedia returns a string on each of its paths, never null, so Trim
            // always has a value to work on.
            string sMSIProductVersion = GetMsiversionFromMedia().Trim();
            // The three branches only log. Equality is tested first, so an empty media version
            // with a non-empty file version falls to the second branch.
            if (strCurrentProductVersion == sMSIProductVersion)
            {
                Logger.Log_Write("Constructor SSRSeqDlgsSeq -Media does not contain inline patch-" + sMSIProductVersion);
            }
            else if (sMSIProductVersion == "")
            {
                Logger.Log_Write("Constructor SSRSeqDlgsSeq -Running from ADD/REMOVE-" + sMSIProductVersion);
            }
            else
            {
                Logger.Log_Write("Constructor SSRSeqDlgsSeq- Media contains inline patch-" + sMSIProductVersion);
            }

            // The product code passed here is the one treated as this product. The two versions
            // decide between maintenance, minor upgrade and major upgrade, and the ref strings
            // receive the installed version and name found during the scan.
            m_InstMode = CheckInstalledProduct("{5F5EF5EB-47BF-4717-A244-83EF3E63B335}", strCurrentProductVersion, sMSIProductVersion, ref strInstalledVersion, ref strInstalledProductName);
            Logger.Log_Write("Installed Verion Detected is - " + strInstalledVersion);

            // A machine with no related product found may still hold cached media and registry
            // entries from an earlier install. Only regular mode is re-checked, and it can turn
            // into maintenance mode.
            if (m_InstMode == SSRInstallDefines.INT_INSTALL_REGULAR_MODE)
            {
                m_InstMode = CheckForceRebootCase();
            }
            parser = new SSRArgsParser();
        }
        /// <summary>
        /// Returns the ProductVersion property of the MSI under Media beside the running
        /// executable. It returns an empty string when that file is absent or any of the MSI calls
        /// throws.
        /// </summary>
        public string GetMsiversionFromMedia()
        {
            String sql_query = "SELECT * FROM Property WHERE Property = 'ProductVersion'";
            IntPtr database = IntPtr.Zero;
            IntPtr view = IntPtr.Zero;
            IntPtr record = IntPtr.Zero;
            uint valueSize = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            StringBuilder value = new StringBuilder((int)valueSize);
            string sMSIProductVersion = "";
            // Application.StartupPath is the executable's folder, not this assembly's, so the
            // result depends on where setup was launched from.
            string SSRInstDir = Application.StartupPath;
            string strMSIPath = SSRInstDir + @"\Media\Alvovio System Recovery.msi";
            if (File.Exists(strMSIPath))
            {
            try
            {
                MsiDllWrapper.MsiOpenDatabase(strMSIPath, IntPtr.Zero, ref database);
                // The one-field record exists only to pass to MsiViewExecute. It is closed right
                // after execution so the same variable can receive the fetched row.
                record = MsiDllWrapper.MsiCreateRecord(1);

                //open the view on the database.
                MsiDllWrapper.MsiDatabaseOpenView(database, sql_query, ref view);

                // execute the view to find the guids of related product and iterate
                MsiDllWrapper.MsiViewExecute(view, record);
                MsiDllWrapper.MsiCloseHandle(record);

                // Fetches the single matching row. With SELECT * on the Property table, field 1 is
                // the property name and field 2 its value, which is why field 2 is read next.
                MsiDllWrapper.MsiViewFetch(view, ref record);

                MsiRecordGetString(record, 2, value, ref valueSize);
                MsiDllWrapper.MsiCloseHandle(database);
                MsiDllWrapper.MsiCloseHandle(view);
                MsiDllWrapper.MsiCloseHandle(record);
                // The StringBuilder keeps its text after the handles are closed, so the value is
                // read only after all three closes.
                sMSIProductVersion = value.ToString().Trim();
                Logger.Log_Write("Media MsiDllWrapper value-" + sMSIProductVersion);
            }
            catch
            {
                Logger.Log_Error("Error Reading property ProductVersion from MSI");
                sMSIProductVersion = "";
            }
            }
            return sMSIProductVersion;
        }

        /// <summary>
        /// Picks the wizard pages for this run. An /UNINSTALL: or /REMOVEALL: switch outranks the
        /// detected mode, so removal is offered even when m_InstMode says maintenance. Legacy
        /// upgrade reuses the major-upgrade list, and any mode not listed gets the fresh-install
        /// list.
        /// </summary>
        public System.Collections.Generic.List<BaseDialog> GetDialogs()
        {
            System.Collections.Generic.List<BaseDialog> dialogs = new System.Collections.Generic.List<BaseDialog>();
            // Upper-casing lets /uninstall: or /RemoveAll: in any letter case match.
            String CommandLine = System.Environment.CommandLine.ToUpper();
            if (CommandLine.Contains("/UNINSTALL:") || CommandLine.Contains("/REMOVEALL:"))
            {
                dialogs = GetUninstallDialogs();
            }
            else if (m_InstMode == SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE)
            {
                dialogs = GetMaintenanceDialogs();
            }
            else if (m_InstMode == SSRInstallDefines.INT_INSTALL_UPGRADE_MODE)
            {
                dialogs = GetMajorUpgradeDialogs();
            }
            else if (m_InstMode == SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE)
            {
                dialogs = GetMinorUpgradeDialogs();
            }
            else if (m_InstMode == SSRInstallDefines.INT_LEGACY_PRODUCT_UPGRADE_MODE)
            {
                dialogs = GetMajorUpgradeDialogs();
            }
            else
            {
                dialogs = GetInstallDialogs();
            }
            return dialogs;
        }
        /// <summary>
        /// Fresh-install order is agreement, setup type, custom choice, target folder, ready page,
        /// progress, completion, then survey. The Dlg numbers only reflect creation order; the Add
        /// calls set the real sequence, which is why Dlg6 and Dlg7 come before Dlg4.
        /// </summary>
        private System.Collections.Generic.List<BaseDialog> GetInstallDialogs()
        {
            System.Collections.Generic.List<BaseDialog> dialogs = new System.Collections.Generic.List<BaseDialog>();
            DlgWelcomeAgreement Dlg1 = new DlgWelcomeAgreement();
            DlgTypicalCustomType Dlg2 = new DlgTypicalCustomType();
            DlgChooseCustom Dlg3 = new DlgChooseCustom();
            DlgInstallProg Dlg4 = new DlgInstallProg();
            DlgInstallComplete Dlg5 = new DlgInstallComplete();
            DlgChooseTarget Dlg6 = new DlgChooseTarget();
            DlgBEInstallReady Dlg7 = new DlgBEInstallReady();
            DlgSSRSurvery Dlg8 = new DlgSSRSurvery();

            dialogs.Add(Dlg1);
            dialogs.Add(Dlg2);
            dialogs.Add(Dlg3);
            dialogs.Add(Dlg6);
            dialogs.Add(Dlg7);
            dialogs.Add(Dlg4);
            dialogs.Add(Dlg5);
            dialogs.Add(Dlg8);
            return dialogs;
        }
        /// <summary>
        /// Same pages as a fresh install except the setup-type page, so an upgrade always shows the
        /// custom feature choice.
        /// </summary>
        private System.Collections.Generic.List<BaseDialog> GetMajorUpgradeDialogs()
        {
            System.Collections.Generic.List<BaseDialog> dialogs = new System.Collections.Generic.List<BaseDialog>();
            DlgWelcomeAgreement Dlg1 = new DlgWelcomeAgreement();
            DlgChooseCustom Dlg3 = new DlgChooseCustom();
            DlgInstallProg Dlg4 = new DlgInstallProg();
            DlgInstallComplete Dlg5 = new DlgInstallComplete();
            DlgChooseTarget Dlg6 = new DlgChooseTarget();
            DlgBEInstallReady Dlg7 = new DlgBEInstallReady();
            DlgSSRSurvery Dlg8 = new DlgSSRSurvery();
            dialogs.Add(Dlg1);
            dialogs.Add(Dlg3);
            dialogs.Add(Dlg6);
            dialogs.Add(Dlg7);
            dialogs.Add(Dlg4);
            dialogs.Add(Dlg5);
            dialogs.Add(Dlg8);
            return dialogs;
        }
        /// <summary>
        /// A minor upgrade asks for nothing beyond the agreement and goes straight to progress and
        /// completion.
        /// </summary>
        private System.Collections.Generic.List<BaseDialog> GetMinorUpgradeDialogs()
        {
            System.Collections.Generic.List<BaseDialog> dialogs = new System.Collections.Generic.List<BaseDialog>();
            DlgWelcomeAgreement Dlg1 = new DlgWelcomeAgreement();
            DlgInstallProg Dlg4 = new DlgInstallProg();
            DlgInstallComplete Dlg5 = new DlgInstallComplete();

            dialogs.Add(Dlg1);
            dialogs.Add(Dlg4);
            dialogs.Add(Dlg5);
            return dialogs;
        }
        /// <summary>
        /// Maintenance starts from the maintenance-type page instead of the agreement. It has no
        /// target-folder or survey page and shows the remove-data page before the ready page.
        /// </summary>
        private System.Collections.Generic.List<BaseDialog> GetMaintenanceDialogs()
        {
            System.Collections.Generic.List<BaseDialog> dialogs = new System.Collections.Generic.List<BaseDialog>();
            DlgMaintenanceType Dlg1 = new DlgMaintenanceType();
            DlgChooseCustom Dlg2 = new DlgChooseCustom();
			DlgRemoveData Dlg4 = new DlgRemoveData();
            DlgInstallProg Dlg5 = new DlgInstallProg();
            DlgInstallComplete Dlg6 = new DlgInstallComplete();
			DlgBEInstallReady Dlg7 = new DlgBEInstallReady();

            dialogs.Add(Dlg1);
            dialogs.Add(Dlg2);
            dialogs.Add(Dlg4);
            dialogs.Add(Dlg7);
            dialogs.Add(Dlg5);
            dialogs.Add(Dlg6);
            return dialogs;
        }
        /// <summary>
        /// Removal opens on the remove-data page and ends with the survey. No agreement or ready
        /// page is shown.
        /// </summary>
        private System.Collections.Generic.List<BaseDialog> GetUninstallDialogs()
        {
            System.Collections.Generic.List<BaseDialog> dialogs = new System.Collections.Generic.List<BaseDialog>();
            DlgRemoveData Dlg1 = new DlgRemoveData();
            DlgInstallProg Dlg2 = new DlgInstallProg();
            DlgInstallComplete Dlg3 = new DlgInstallComplete();
            DlgSSRSurvery Dlg4 = new DlgSSRSurvery();

            dialogs.Add(Dlg1);
            dialogs.Add(Dlg2);
            dialogs.Add(Dlg3);
            dialogs.Add(Dlg4);
            return dialogs;
        }

        /// <summary>
        /// Checks feature combinations first, then the parser's argument rules.
        /// ValidateFeatureState gets true here, so its own message box never appears from this
        /// call. A parser failure shows a box only when /S: is absent and is logged either way.
        /// </summary>
        public bool ValidateCmdLine()
        {
            if (!ValidateFeatureState(true))
            {
                return false;
            }

            bool bSuccess = parser.ValidateArgs(true);

            if (!bSuccess)
            {
                string CommandLine = System.Environment.CommandLine.ToUpper();
                if (!CommandLine.Contains("/S:"))
                {
                    Iframe.ShowErrorMessageBox(Resources.string_INVALIDE_ARGUMENT);
                }
                Logger.Log_Error(Resources.string_INVALIDE_ARGUMENT);
            }
            return bSuccess;
        }

        /// <summary>
        /// Requires /CONSOLE: whenever /GRO: or /AGENT: is present. A command line with neither of
        /// those switches passes. The command line is not upper-cased here, so these matches are
        /// case-sensitive, unlike most switch tests in this class.
        /// </summary>
        private bool ValidateFeatureState(bool bSilent)
        {
            String strCommandLine = Environment.CommandLine;
            if (strCommandLine.Contains("/GRO:") || strCommandLine.Contains("/AGENT:"))
            {
                if (!strCommandLine.Contains("/CONSOLE:"))
                {
                    Logger.Log_Error("Feature GRO or Agent always coexist with feature console");
                    if (!bSilent)
                    {
                        MessageBox.Show(Resources.string_SSR_COMMANDLINEFEATURERROR);
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reports a pending reboot when the Windows Update RebootRequired key exists, and shows an
        /// error box unless silent. InitSharedData, its only caller here, skips this check for
        /// removals.
        /// </summary>
        bool CheckPendingReboot()
        {
            bool bResult = false;
            CRegOps objReg = new CRegOps();

            if (objReg.IsValidKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired", RegistryHive.LocalMachine))
            {
                Logger.Log_Warning("SSR: Windows Update Reboot Detected");
                bResult = true;
            }


            if (bResult)
            {
                Logger.Log_Error(Resources.string_PENDING_REBOOT_ERROR);
                if (!m_bIsSilent)
                {
                   Iframe.ShowErrorMessageBox(Resources.string_PENDING_REBOOT_ERROR);
                }
            }

            return bResult;
        }

        /// <summary>
        /// Runs once before the wizard. It seeds shared data, may hand the run over to the cached
        /// setup, runs the blocking checks in a fixed order and then builds the install info. Every
        /// false return stops the run. 1602 is stored as SHARED_INT_RETURNCODE before the first
        /// check and is never changed later in this method, so each early exit leaves it behind.
        /// </summary>
        public bool InitSharedData(SharedData pSharedData)
        {
            //Set the current product version in shared data.
            string strCurrentProductVersion;
            try
            {
                // Get the path of the dll so we don't rely on the CurrentDirectory/AppPath.
                string strFile = Assembly.GetAssembly(this.GetType()).Location;
                System.Diagnostics.FileVersionInfo fVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(strFile);
                strCurrentProductVersion = fVersionInfo.FileVersion;
            }
            catch (Exception ex)
            {
                Logger.Log_Write("Exception in reading the file version of SSRSeqDlg.dll. returning file version as 11.0.0.0." + ex.Message);
                strCurrentProductVersion = "11.0.0.0";
            }

            Logger.Log_Write("Current Product Version : " + strCurrentProductVersion);
            pSharedData.SetString("CURRENT_PRODUCT_VESION", strCurrentProductVersion);
            pSharedData.SetInt("SHARED_INT_RETURNCODE", 1602);

            // False here means the cached setup was started with the same arguments. This instance
            // stops before taking the installer mutex or showing anything.
            if (!CheckForMaintRedirect())
            {
                return false;
            }
            Logger.Log_Write("Not directed to cached media Mode or already running from cached media");
            string CommandLine = System.Environment.CommandLine.ToUpper();
			//Only try to add the UNINSTALL flag if it isn't already there.
            if ((CommandLine.Contains("/REMOVEALL:") && !pSharedData.stringDictionary.ContainsKey("/UNINSTALL:")))
            {
                pSharedData.SetString("/UNINSTALL:", "");
            }

            pSharedData.SetString("SHARED_STRING_WINDOW_TITLE", Resources.string_DLGWNDTITLE_OVERRIDE);
            pSharedData.SetString("SHARED_STRING_CANCEL_TITLE", Resources.string_DLGCANCELTITLE_OVERRIDE);
            pSharedData.SetString("SHARED_STRING_CANCEL_TEXT", Resources.string_DLGCANCELTEXT_OVERRIDE);

            // Silent mode is settled here, before the checks below. Each of those checks decides
            // whether to show a message box from m_bIsSilent or from /S: in shared data.
            if (CommandLine.Contains("/S:"))
            {
                m_bIsSilent = true;
            }

            // A silent /FULL: run is expanded into the seven feature switches listed, so later
            // code sees each of those features selected explicitly.
            if (CommandLine.Contains("/FULL:") && CommandLine.Contains("/S:"))
            {
                pSharedData.SetString("/AGENT:", "");
                pSharedData.SetString("/GRO:", "");
                pSharedData.SetString("/BROWSER:", "");
                pSharedData.SetString("/CONSOLE:", "");
                pSharedData.SetString("/SERVICE:", "");
                pSharedData.SetString("/CD:", "");
                pSharedData.SetString("/LIVEUPDATE:", "");
            }
            SSRInstInfo serial = null;

            // The first failing check ends the method. The mutex is taken in the second check, so
            // every later failure returns after this process already owns it.
            if (!CheckForWrongPlatform()) return false;
            if (!CheckForExistingInstallersRunning(pSharedData)) return false;
            if (!CheckForMSDTCService()) return false;
            if (!CheckForMinOSVersion(pSharedData)) return false;
            if (!CheckForBasicEditionPlatform()) return false;
            if (!CheckForWICInstallation()) return false;
            pSharedData.SetInt("SSR_INSTALL_MODE", m_InstMode);

            string strCommandLine = Environment.CommandLine.ToUpper();
            // Removals skip the pending-reboot check and go on to the confirmation prompt.
            if (!strCommandLine.Contains("/UNINSTALL:") &&
                !strCommandLine.Contains("/REMOVEALL:") &&
                CheckPendingReboot())
            {
                return false;
            }
            // Removal asks for confirmation here, and answering No returns false like any failed
            // check.
            if (!CheckUninstallScenarios()) return false;

            // Both run for every mode and act only in their own case. Regular mode gets a default
            // language, and maintenance mode gets the cached parameter file as /PARAMS:.
            InitializeFirstTimeInstall(pSharedData);
            InitializeMaintenanceInstall(pSharedData, serial);

            parser.InitSharedData(pSharedData);

            Logger.Log_Write("before InitializeUpgradeInstall");
            // Upgrade setup runs before the beta and legacy blocks, which read
            // SSR_PREVIOUS_INSTALLED_PRODUCTVERSION and SSR_PREVIOUS_INSTALLED_PRODUCT from shared
            // data after this call.
            if (!InitializeUpgradeInstall(pSharedData))
            {
                return false;
            }

            //Block Beta to release upgrade.
            if (CheckBetaUpgradeMode(pSharedData) == true)
            {
                //Log beta install attempted error even if in silent mode.
                if (!m_bIsSilent)
                {
                    Iframe.ShowErrorMessageBox(Resources.string_BLOCK_BETA_UPGRADE);
                }
                Logger.Log_Error(Resources.string_BLOCK_BETA_UPGRADE);
                return false;
            }

            //Block unsupported upgrade
            if (m_InstMode == SSRInstallDefines.INT_LEGACY_PRODUCT_UPGRADE_MODE)
            {
                string strMsg = String.Format(Resources.string_BLOCK_UNSUPPORTED_UPGRADE,
                    pSharedData.GetString("SSR_PREVIOUS_INSTALLED_PRODUCT"), pSharedData.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTVERSION"));

                Logger.Log_Error(strMsg);
                
                if (!m_bIsSilent)
                {
                    Iframe.ShowErrorMessageBox(strMsg);
                }

                return false;
            }


            // Reached only when every check passed. It builds the install defaults and the
            // SSRInstInfo object.
            if (!InitializeInstallInfo(pSharedData, ref serial))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the previously installed version string exactly equals one of
        /// SSRInstallDefines.BETA_VERSIONS. /BETAOVERRIDE: in shared data skips the comparison
        /// entirely.
        /// </summary>
        private bool CheckBetaUpgradeMode(SharedData pSharedData)
        {
            //Check for the override parameter.
            if (pSharedData.stringDictionary.ContainsKey("/BETAOVERRIDE:"))
            {
                return false;
            }

            //No override - always block from upgrading
            foreach (string version in SSRInstallDefines.BETA_VERSIONS)
            {
                if (pSharedData.GetString("SSR_PREVIOUS_INSTALLED_PRODUCTVERSION") == version)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// For major, legacy and minor upgrades, lets SSRUpgrade fill shared data about the
        /// installed product, and treats any nonzero result as failure. The default language is
        /// then set as for a fresh install. The error box is suppressed by /S: in shared data, not
        /// by m_bIsSilent. Other modes return true without doing anything.
        /// </summary>
        private bool InitializeUpgradeInstall(SharedData pSharedData)
        {

            if ((m_InstMode == SSRInstallDefines.INT_INSTALL_UPGRADE_MODE) ||
                (m_InstMode == SSRInstallDefines.INT_LEGACY_PRODUCT_UPGRADE_MODE) ||
                (m_InstMode == SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE))
            {
                Logger.Log_Write("upgrade mode");

                int ret;
                if ((ret = SSRUpgrade.InitUpgradeSharedData(pSharedData, "")) != 0)
                {
                    string strMsg = Resources.string_ERROR_INITIALIZING;
                    //if silent install hide the message
                    if (!pSharedData.stringDictionary.ContainsKey("/S:"))
                    {
                        Iframe.ShowErrorMessageBox(strMsg);
                    }

                    Logger.Log_Error(strMsg);
                    return false;
                }
                SetDefaultLanguage(pSharedData);
            }
            return true;
        }

        /// <summary>
        /// Only a fresh install gets the default language here. Upgrades get it in
        /// InitializeUpgradeInstall, and maintenance gets none from this class.
        /// </summary>
        private void InitializeFirstTimeInstall(SharedData pSharedData)
        {
            if (m_InstMode == SSRInstallDefines.INT_INSTALL_REGULAR_MODE)
            {
                SetDefaultLanguage(pSharedData);
            }
        }

        //Select language based upon LCID
        static void SetDefaultLanguage(SharedData pSharedData)
        {
            string CurLCID;
            int iResult = 0;
            //Set default language only if /SSRLANG: is not specified
            CRegOps objReg = new CRegOps();
            string strValue = "";
            if (objReg.IsValidValue("Language", @"Software\Alvovio\Backup Exec For Windows\Backup Exec", RegistryHive.LocalMachine))
            {
                iResult = objReg.ReadRegValue(ref strValue, "Language", @"Software\Alvovio\Backup Exec For Windows\Backup Exec", RegistryHive.LocalMachine);
                // A successful read replaces whatever /SSRLANG: held before.
                if (iResult == 0)
                {
                    pSharedData.SetString("/SSRLANG:", strValue);
                }
            }
            // First finding the culture id of the computer
            CurLCID = System.Threading.Thread.CurrentThread.CurrentCulture.LCID.ToString();
            // Trim makes a value made only of spaces count as unset, so the LCID mapping runs.
            if (pSharedData.GetString("/SSRLANG:").Trim() == "")
            {
                string TwoLetterLang;
                // Next choosing the nearest language
                TwoLetterLang = "";
                // These are independent ifs, but the LCIDs compared are all different, so at most
                // one assignment happens.
                if (CurLCID == "1028")
                {
                    TwoLetterLang = "CH";
                }
                if (CurLCID == "1031")
                {
                    TwoLetterLang = "DE";
                }
                if (CurLCID == "1033")
                {
                    TwoLetterLang = "EN";
                }
                if (CurLCID == "1034")
                {
                    TwoLetterLang = "ES";
                }
                if (CurLCID == "1036")
                {
                    TwoLetterLang = "FR";
                }
                if (CurLCID == "1040")
                {
                    TwoLetterLang = "IT";
                }
                if (CurLCID == "1041")
                {
                    TwoLetterLang = "JP";
                }
                if (CurLCID == "1042")
                {
                    TwoLetterLang = "KO";
                }
                if (CurLCID == "1046")
                {
                    TwoLetterLang = "PT";
                }
                if (CurLCID == "1049")
                {
                    TwoLetterLang = "RU";
                }
                if (CurLCID == "2052")
                {
                    TwoLetterLang = "ZH";
                }
                // An LCID not listed above leaves TwoLetterLang empty, and that empty string is
                // what gets stored.
                pSharedData.SetString("/SSRLANG:", TwoLetterLang);
            }
        }

        /// <summary>
        /// During an interactive removal the user must confirm. No returns false, while Yes or a
        /// silent run returns true. Runs that are not removals always pass.
        /// </summary>
        private bool CheckUninstallScenarios()
        {
            string CommandLine = System.Environment.CommandLine.ToUpper();
            if (CommandLine.Contains("/UNINSTALL:") || CommandLine.Contains("/REMOVEALL:"))
            {
                if (!m_bIsSilent)
                {
                    if (System.Windows.Forms.MessageBox.Show(Resources.string_REMOVE_SSR,
                        Resources.string_INSTLIST_SYSTEMRECOVERY, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// In maintenance mode, starts the _setup.exe cached under the maintenance path and returns
        /// false so this process stops. True means carry on here. That happens outside maintenance
        /// mode, when already running from a folder whose path contains the product code, when the
        /// cached _setup.exe is missing, or when anything throws.
        /// </summary>
        protected bool CheckForMaintRedirect()
        {
            if (m_InstMode == SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE)
            {
                Logger.Log_Write("Running in Maintenance Mode");
                try
                {
                    CRegOps objReg = new CRegOps();
                    string strStartUpPath = System.Windows.Forms.Application.StartupPath;
                    Logger.Log_Write("Running in Maintenance Mode-" + strStartUpPath);
                    //Check that the CurrentDir !contains {5F5EF5EB-47BF-4717-A244-83EF3E63B335}
                    if (!strStartUpPath.Contains("{5F5EF5EB-47BF-4717-A244-83EF3E63B335}"))
                    {
                        Logger.Log_Write("Trying to redirect to cached _setup.exe");
                        //This is not from cached media, let's try to launch the cached version
                        string strCachMediaDir = GetMaintenancePath("{5F5EF5EB-47BF-4717-A244-83EF3E63B335}");
                        string strCachMediaPath = String.Format("{0}\\_setup.exe", strCachMediaDir);

                        if (File.Exists(strCachMediaPath))
                        {
                            string CommandLine = System.Environment.CommandLine;
                            Logger.Log_Write("System.Environment.CommandLine value - " + CommandLine);

                            // The arguments are the raw command line minus the executable path. A
                            // quoted path adds two quote characters. Example: "C:\Kit\setup.exe"
                            // /S: with a 16-character path is cut at 18, and Trim leaves /S:.
                            if (CommandLine.StartsWith("\""))
                            {
                                CommandLine = CommandLine.Substring(System.Environment.GetCommandLineArgs()[0].Length + 2);
                                CommandLine = CommandLine.Trim();
                            }
                            else
                            {
                                CommandLine = CommandLine.Substring(System.Environment.GetCommandLineArgs()[0].Length);
                                CommandLine = CommandLine.Trim();
                            }
                            // Each Substring drops the last folder of the startup path, so
                            // C:\A\B\C becomes C:\A, the media root checked below.
                            strStartUpPath = strStartUpPath.Substring(0, strStartUpPath.LastIndexOf(Path.DirectorySeparatorChar));
                            strStartUpPath = strStartUpPath.Substring(0, strStartUpPath.LastIndexOf(Path.DirectorySeparatorChar));
                            String strMediaKey = strStartUpPath;
                            strMediaKey = strMediaKey.TrimEnd('\\');
                            // Only a root holding both platform setup folders and the .NET
                            // installer is recorded as MediaKey, so a partial copy leaves the
                            // stored value unchanged.
                            if ((File.Exists(strMediaKey + @"\SSR32\setup.exe")) &&
                                (File.Exists(strMediaKey + @"\SSRx64\setup.exe")) &&
                                (File.Exists(strMediaKey + @"\DotNetFx\dotNetFx40_Full_x86_x64.exe")))
                            {
                                //Re-cache the current media
                                objReg.WriteRegValue(strStartUpPath, "MediaKey", @"SOFTWARE\Alvovio\Alvovio System Recovery", Microsoft.Win32.RegistryHive.LocalMachine);
                            }

                            // The cached setup gets the same arguments. The false returned next
                            // makes InitSharedData end this run.
                            System.Diagnostics.Process.Start(strCachMediaPath, CommandLine);
                            Logger.Log_Write("Continuing install using Cached media");
                            return false;
                        }
                        else
                        {
                            Logger.Log_Write("The cached _setup.exe could not be found");
                        }
                    }
                    else
                    {
                        Logger.Log_Write("We are already running from cached directory. No need to redirect.");
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log_Warning("An exception was thrown during redirect to cached media: " + ex.Message);
                }
                Logger.Log_Write("Continuing install using Non-Cached media");
            }
            return true;
        }

        /// <summary>
        /// In maintenance mode, points /PARAMS: at SSRInstParams.prm in the cached folder when that
        /// file exists; otherwise shared data is left as is.
        /// </summary>
        private void InitializeMaintenanceInstall(SharedData pSharedData, SSRInstInfo serial)
        {
            if (m_InstMode == SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE)
            {
                string strMaintenancePath = GetMaintenancePath("{5F5EF5EB-47BF-4717-A244-83EF3E63B335}");
                string strParamsPath = String.Format("{0}\\{1}", strMaintenancePath, "SSRInstParams.prm");
                if (File.Exists(strParamsPath))
                {
                    pSharedData.SetString("/PARAMS:", strParamsPath);
                }
            }
        }

        /// <summary>
        /// Builds the common application data folder, then a fixed vendor folder, the MSI product
        /// name resource and the given GUID. TrimEnd avoids a doubled separator. The GUID is
        /// appended without a trailing separator, so callers add \file themselves, as
        /// CheckForMaintRedirect and CheckForceRebootCase do.
        /// </summary>
        public static string GetMaintenancePath(string strGUID)
        {
            string strMaintenancePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            strMaintenancePath = strMaintenancePath.TrimEnd('\\');
            strMaintenancePath = strMaintenancePath + @"\Alvovio\" + Resources.string_MSI_PRODUCT_NAME + @"\";
            Logger.Log_Write(String.Format("Current Maintenance Path With GUID : {0}", strMaintenancePath));
            return (strMaintenancePath + strGUID);
        }

        /// <summary>
        /// Same folder as the overload above, but without the GUID and ending in a separator.
        /// </summary>
        public static string GetMaintenancePath()
        {
            string strMaintenancePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            strMaintenancePath = strMaintenancePath.TrimEnd('\\');
            strMaintenancePath = strMaintenancePath + @"\Alvovio\" + Resources.string_MSI_PRODUCT_NAME + @"\";
            Logger.Log_Write(String.Format("Current Maintenance Path : {0}", strMaintenancePath));
            return (strMaintenancePath);
        }
        /// <summary>
        /// Maps a two-letter code from SetDefaultLanguage's set to a localized readme name. Empty,
        /// blank or unknown codes fall back to Readme.htm. Matching is exact and case-sensitive,
        /// and only the emptiness test trims, so " DE" also gives Readme.htm. CH and ZH map to the
        /// zh_TW and zh_CN files.
        /// </summary>
        static public string GetReadmeFileName(string TwoValueLangCode)
        {
            string ReadmeFileName = "Readme.htm";
            if (TwoValueLangCode.Trim() != "")
            {
                if (TwoValueLangCode == "CH")
                {
                    ReadmeFileName = "Readme_zh_TW.htm";
                }
                if (TwoValueLangCode == "DE")
                {
                    ReadmeFileName = "Readme_de.htm";
                }
                if (TwoValueLangCode == "EN")
                {
                    ReadmeFileName = "Readme.htm";
                }
                if (TwoValueLangCode == "ES")
                {
                    ReadmeFileName = "Readme_es.htm";
                }
                if (TwoValueLangCode == "FR")
                {
                    ReadmeFileName = "Readme_fr.htm";
                }
                if (TwoValueLangCode == "IT")
                {
                    ReadmeFileName = "Readme_it.htm";
                }
                if (TwoValueLangCode == "JP")
                {
                    ReadmeFileName = "Readme_ja.htm";
                }
                if (TwoValueLangCode == "KO")
                {
                    ReadmeFileName = "Readme_ko.htm";
                }
                if (TwoValueLangCode == "PT")
                {
                    ReadmeFileName = "Readme_pt.htm";
                }
                if (TwoValueLangCode == "RU")
                {
                    ReadmeFileName = "Readme_ru.htm";
                }
                if (TwoValueLangCode == "ZH")
                {
                    ReadmeFileName = "Readme_zh_CN.htm";
                }
            }
            return (ReadmeFileName);
        }

        /// <summary>
        /// Writes the SilentSwitches resource text to HtmlHelp.htm in the TEMP folder and returns
        /// that path. Each call overwrites the previous file, and a separator is added only when
        /// TEMP lacks a trailing one.
        /// </summary>
        public string GetHtmlHelpUrl()
        {
            String strHtmlHelpPath = System.Environment.GetEnvironmentVariable("TEMP");

            if (!strHtmlHelpPath.EndsWith("\\"))
            {
                strHtmlHelpPath += "\\";
            }

            strHtmlHelpPath += "HtmlHelp.htm";

            System.IO.File.WriteAllText(strHtmlHelpPath, Resources.SilentSwitches);
            return strHtmlHelpPath;
        }

        /// <summary>
        /// Fills install defaults once all checks pass. Fresh-install flags are set for every mode
        /// except maintenance, major upgrade and legacy upgrade, so minor upgrade gets them too.
        /// /SAVEDATA: is defaulted to "1" only when missing, while /TELEMETRY_SELECTED: is always
        /// set to true. Always returns true.
        /// </summary>
        private bool InitializeInstallInfo(SharedData pSharedData, ref SSRInstInfo serial)
        {
            if (m_InstMode != SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE &&
                m_InstMode != SSRInstallDefines.INT_INSTALL_UPGRADE_MODE &&
                m_InstMode != SSRInstallDefines.INT_LEGACY_PRODUCT_UPGRADE_MODE)
            {
                pSharedData.SetString("SSR_BOOL_INSTALL_FRESH", "");
                pSharedData.SetBool("SSR_BOOL_INSTALL_TYPICAL", true);
                pSharedData.SetBool("SSR_BOOL_INSTALL_CUSTOM", false);
            }

            //SR always saves
            if (!pSharedData.stringDictionary.ContainsKey("/SAVEDATA:"))
            {
                pSharedData.SetString("/SAVEDATA:", "1");
            }
           
            pSharedData.SetBool("/TELEMETRY_SELECTED:", true);



            string strDEST = pSharedData.GetString("/DEST:");
            // Only a missing or empty /DEST: gets a default. It is the Program Files folder plus
            // the product subfolders, and it always ends in a backslash.
            if (String.IsNullOrEmpty(strDEST))
            {
                String strDefDirPF = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                if (!strDefDirPF.EndsWith("\\"))
                {
                    strDefDirPF += "\\";
                }
                strDefDirPF += @"Alvovio\Alvovio System Recovery\";
                pSharedData.SetString("/DEST:", strDefDirPF);
            }

            // The new SSRInstInfo takes the silent flag and is stored as SERIALINFO. It also
            // replaces the caller's serial through the ref parameter.
            serial = new SSRInstInfo(m_bIsSilent);
            serial.SetupShareData(pSharedData);
            pSharedData.SetObject("SERIALINFO", serial);
            return true;
        }

        /// <summary>
        /// Called only when CheckInstalledProduct returned regular mode. If the cached
        /// SSRSeqDlgs.dll, the uninstall entry and the product's version registry key all exist,
        /// the run is treated as maintenance. Any missing piece or any exception keeps regular
        /// mode.
        /// </summary>
        private int CheckForceRebootCase()
        {
            Logger.Log_Write("Inside function CheckForceRebootCase");

            string strCachedMediaDir = GetMaintenancePath("{5F5EF5EB-47BF-4717-A244-83EF3E63B335}");

            CRegOps regOps = new CRegOps();
            string strRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + Resources.string_SSR_ARP_NAME;
            //first condition is that cached media directory contents are there
            //second condition is that we have the ARPENTRY is present
            //third condition is that the SSR has been installed. just to rule out the case that SAA stuff
            //is still there
            try
            {
                if (File.Exists(strCachedMediaDir + "\\SSRSeqDlgs.dll") && regOps.IsValidKey(strRegPath, RegistryHive.LocalMachine) && regOps.IsValidKey(@"SOFTWARE\Alvovio\Alvovio System Recovery\11.0", RegistryHive.LocalMachine))
                {
                    Logger.Log_Warning("Force Reboot Case detected");
                    return SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE;
                }      
            }
            catch (Exception ex)
            {
                Logger.Log_Write(ex.Message);
                return SSRInstallDefines.INT_INSTALL_REGULAR_MODE;
            }

            return SSRInstallDefines.INT_INSTALL_REGULAR_MODE;
        }

        /// <summary>
        /// Enumerates installed products related to one upgrade code, then to every code in
        /// ALLOTHER_UPGRADECODE. In the first family, the first product that passes the tests below
        /// decides the mode, and products that pass none are skipped. Any product read from the
        /// second list means legacy upgrade. If nothing decides the mode, the result is regular
        /// mode.
        /// </summary>
        private int CheckInstalledProduct(string strProductCode, String Currentver, String CurrentMediaMSIver, ref string strInstalledVersion, ref string strProductName)
        {
            uint retMajor = 0;
            uint retProductName = 0;
            uint retVersion = 0;
            uint index = 0;
            StringBuilder ProductCode = new StringBuilder(200);
            StringBuilder InstalledProductName = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            StringBuilder InstalledVersionString = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            StringBuilder InstalledVersionMajor = new StringBuilder(SSRInstallDefines.DEFAULT_STRING_LENGTH);
            uint cchInstalledProductName = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            uint cchInstalledVersionMajor = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            uint cchInstalledVersionString = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            Logger.Log_Write("Installed Verion Detected is - " + strInstalledVersion);

            // Scan through all BEWS version available.
            try
            {
                // MsiEnumRelatedProducts returns 0 while a product exists at index, and any other
                // value, including the end of the list, stops the loop. index advances on every
                // pass, even when an exception is caught, so no product is visited twice.
                while (MsiDllWrapper.MsiEnumRelatedProducts("{D0BCC62F-0440-40DC-8189-62C9A2766D0D}", 0, index, ProductCode) == 0)
                {
                    try
                    {
                        // Each read leaves its size at the value's length, so every product starts
                        // again from the buffers' 1024 characters.
                        cchInstalledProductName = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        cchInstalledVersionMajor = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        cchInstalledVersionString = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                        retMajor = MsiDllWrapper.MsiGetProductInfo(ProductCode.ToString(), INSTALLPROPERTY_VERSIONMAJOR, InstalledVersionMajor, ref cchInstalledVersionMajor);
                        retProductName = MsiDllWrapper.MsiGetProductInfo(ProductCode.ToString(), INSTALLPROPERTY_INSTALLEDPRODUCTNAME, InstalledProductName, ref cchInstalledProductName);
                        retVersion = MsiDllWrapper.MsiGetProductInfo(ProductCode.ToString(), INSTALLPROPERTY_VERSIONSTRING, InstalledVersionString, ref cchInstalledVersionString);
                        // A product is classified only when all three properties read
                        // successfully; otherwise it is skipped.
                        if (retMajor == 0 && retProductName == 0 && retVersion == 0)
                        {
                            strInstalledVersion = InstalledVersionString.ToString();
                            strProductName = InstalledProductName.ToString();

                            Logger.Log_Write("Installed Verion Detected is - " + strInstalledVersion);
                            Logger.Log_Write("Installed Product Name is - " + strProductName);
                            Logger.Log_Write("Installed Product Code Detected is - " + ProductCode.ToString());

                            if (CurrentMediaMSIver != Currentver && strProductCode == ProductCode.ToString() && strInstalledVersion == CurrentMediaMSIver)
                            {
                                //Check for AdminImage here if rc.msp already exists on the cached media fallback to maintenance mode
                                uint valueLength = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                                uint valueSize = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                                StringBuilder value = new StringBuilder((int)valueSize);
                                if (MsiGetPatchInfo("{17D20094-AC03-4780-A5F5-6D24EEBD1762}", "LocalPackage", value, ref valueLength) == 0 && value.ToString() != "")
                                {
                                    Logger.Log_Write(value.ToString());
                                    return SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE;
                                }

                                return SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE;
                            }
                            else if ((strInstalledVersion == Currentver) || (CurrentMediaMSIver == "") || (CurrentMediaMSIver == strInstalledVersion))
                            {
                                if (strProductCode == ProductCode.ToString())
                                {
                                    //this is maintenance mode
                                    return SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE;
                                }
                            }
                            // Any other version of the target product is a minor upgrade. Versions
                            // are compared only for equality, so an installed version newer than
                            // this assembly also lands here.
                            if (strProductCode == ProductCode.ToString())
                            {
                                Logger.Log_Write("Minor upgrade mode");
                                return SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE;
                            }
                            else if (ProductCode.ToString() == "{A8EA8A55-FDBE-4875-B598-DDC15B298290}" && InstalledVersionMajor.ToString() == "9")
                            {
                                Logger.Log_Write("Major Upgrade mode 9.0");
                                return SSRInstallDefines.INT_INSTALL_UPGRADE_MODE;
                            }
                            else if (ProductCode.ToString() == "{BB469E25-F875-4BAE-A64C-2B02FF7EB22B}" && InstalledVersionMajor.ToString() == "10")
                            {
                                Logger.Log_Write("Major Upgrade mode 10.0");
                                return SSRInstallDefines.INT_INSTALL_UPGRADE_MODE;
                            }
                        }
                        index++;
                    }
                    catch (System.Exception ex)
                    {
                        index++;
                        Logger.Log_Write("{D0BCC62F-0440-40DC-8189-62C9A2766D0D}-" + ex.Message);
                        Logger.Log_Write(ex.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log_Write("{D0BCC62F-0440-40DC-8189-62C9A2766D0D}-" + ex.Message);
                Logger.Log_Write(ex.Message);
            }


            //Scan through all previous versions of SSR/BESR
            foreach (string strUpgradeCode in SSRInstallDefines.ALLOTHER_UPGRADECODE)
            {
                // Each upgrade code restarts enumeration at index 0 and clears the ref outputs. If
                // the list has entries and nothing is found, the caller's version and name come
                // back empty even when the first loop had filled them.
                index = 0;
                cchInstalledProductName = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                cchInstalledVersionMajor = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                cchInstalledVersionString = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                strInstalledVersion = "";
                strProductName = "";

                try
                {
                    while (MsiDllWrapper.MsiEnumRelatedProducts(strUpgradeCode, 0, index, ProductCode) == 0)
                    {
                        try
                        {
                            cchInstalledProductName = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                            cchInstalledVersionMajor = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                            cchInstalledVersionString = SSRInstallDefines.DEFAULT_STRING_LENGTH;
                            retMajor = MsiDllWrapper.MsiGetProductInfo(ProductCode.ToString(), INSTALLPROPERTY_VERSIONMAJOR, InstalledVersionMajor, ref cchInstalledVersionMajor);
                            retProductName = MsiDllWrapper.MsiGetProductInfo(ProductCode.ToString(), INSTALLPROPERTY_INSTALLEDPRODUCTNAME, InstalledProductName, ref cchInstalledProductName);
                            retVersion = MsiDllWrapper.MsiGetProductInfo(ProductCode.ToString(), INSTALLPROPERTY_VERSIONSTRING, InstalledVersionString, ref cchInstalledVersionString);
                            if (retMajor == 0 && retProductName == 0 && retVersion == 0)
                            {
                                strInstalledVersion = InstalledVersionString.ToString();
                                strProductName = InstalledProductName.ToString();

                                Logger.Log_Write("Installed Verion Detected is - " + strInstalledVersion);
                                Logger.Log_Write("Installed Product Name is - " + strProductName);
                                Logger.Log_Write("Installed Product Code Detected is - " + ProductCode.ToString());
                                // Any product here whose properties all read ends the search as
                                // legacy upgrade, whatever its version. InitSharedData later
                                // refuses that mode.
                                return SSRInstallDefines.INT_LEGACY_PRODUCT_UPGRADE_MODE;
                            }
                            index++;
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Log_Write(strUpgradeCode + "-" + ex.Message);
                            index++;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log_Write(strUpgradeCode + "-" + ex.Message);
                    Logger.Log_Write(ex.Message);
                }
            }
            //Fresh install
            return SSRInstallDefines.INT_INSTALL_REGULAR_MODE;
        }

        /// <summary>
        /// Refuses Win32Windows minor versions 0, 10 and 90, NT versions packed as 400 or 500, and
        /// any user outside the Administrators role. Versions are packed as major*100+minor, so 5.0
        /// gives 500 and 6.1 gives 601. When both an OS problem and a rights problem exist, the
        /// rights message is shown. The box is suppressed by /S: in shared data.
        /// </summary>
        private bool CheckForMinOSVersion(SharedData pSharedData)
        {
            int iNTVer = 0;
            bool bResult = true;
            String strMsg = "";

            System.OperatingSystem osInfo = System.Environment.OSVersion;
            iNTVer = osInfo.Version.Major * 100 + osInfo.Version.Minor;

            if (osInfo.Platform == System.PlatformID.Win32Windows)
            {
                if ((osInfo.Version.Minor == 0) || (osInfo.Version.Minor == 10) || (osInfo.Version.Minor == 90))
                {
                    strMsg = Resources.string_INVALIDOS;
                    bResult = false;
                }
            }

            if (osInfo.Platform == System.PlatformID.Win32NT)
            {
                if (iNTVer == 400)
                {
                    strMsg = Resources.string_INVALIDOS;
                    bResult = false;
                }

                if (iNTVer == 500)
                {
                    strMsg = Resources.string_INVALIDOS2000;
                    bResult = false;
                }
            }

            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                // Checking for normal and UAC based admin users. An unsupported Windows stays refused.
                if (principal.IsInRole(WindowsBuiltInRole.Administrator) == false)
                {
                    bResult = false;
                    strMsg = "You must have Administrator rights in order to install this program.";
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                bResult = false;
                strMsg = "You must have Administrator rights in order to install this program.";
                Logger.Log_Error(ex.Message);
            }
            catch (System.Exception ex)
            {
                bResult = false;
                strMsg = "You must have Administrator rights in order to install this program.";
                Logger.Log_Error(ex.Message);
            }
            if (false == bResult)
            {
                //if silent install hide the message
                if (!pSharedData.stringDictionary.ContainsKey("/S:"))
                {
                    MessageBox.Show(strMsg, Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Logger.Log_Error(strMsg);
            }
            return bResult;
        }


        private static void InitializeResdll()
        {
        }

        /// <summary>
        /// Fails when GetBEWSMutex cannot obtain the installer mutex within its timeout, and shows
        /// the already-running message unless silent.
        /// </summary>
        private bool CheckForExistingInstallersRunning(SharedData pSharedData)
        {
            //Logic to prevent multiple installers from running.
            bool bInvalid = false;
            if (GetBEWSMutex(pSharedData) == false)
            {
                bInvalid = true;
            }

            if (bInvalid)
            {
                string strMsg = Resources.string_SETUPRUNNING;
                if (!m_bIsSilent)
                {
                    Iframe.ShowErrorMessageBox(strMsg);
                }
                Logger.Log_Error(strMsg);
                return false;
            }
            return true;
        }

        // This is the code to prevent other installers from running while we are upgrading...
        static public bool GetBEWSMutex(SharedData sd)
        {
            Mutex mut_BEWSInstRunning = new Mutex(false, @"Global\Alvovio.BackupExec.InstallRunning");
            int iTimeout = 5000; //Very hard matrix environment might be having process that belong to BESR..hence increasing the time out.
            try
            {
                if (!mut_BEWSInstRunning.WaitOne(iTimeout, false))
                {
                    return (false);
                }
                sd.SetObject(@"Global\Alvovio.BackupExec.InstallRunning", mut_BEWSInstRunning);
            }
            catch
            {
                if (!mut_BEWSInstRunning.WaitOne(iTimeout, false))
                {
                    return (false);
                }
                sd.SetObject(@"Global\Alvovio.BackupExec.InstallRunning", mut_BEWSInstRunning);
            }
            return (true);
        }

        private bool CheckForWrongPlatform()
        {
            // A 32-bit process under WOW64 is running on 64-bit Windows, and this build refuses to
            // go on there. The message is formatted with 64 and the SSRx64 folder name.
            if (CMiscOps.MISC_IsWowProcess())
            {
                String strMsg = string.Format(Resources.string_64BIT_PROCESSOR, 64, "SSRx64");
                if (!m_bIsSilent)
                {
                    Iframe.ShowErrorMessageBox(strMsg);
                }
                Logger.Log_Error(strMsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matters only when the .NET Framework 4 Full key is absent. In that case, Windows version
        /// 5.1 or 5.2 without WindowsCodecs.dll in the System folder blocks the install. Machines
        /// with .NET 4, other Windows versions, or the DLL present all pass.
        /// </summary>
        private bool CheckForWICInstallation()
        {
            CRegOps objRegOps = new CRegOps();
            // First check whether the .NET Framework 4.0 is installed on the system or not.
            if (!objRegOps.IsValidKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", RegistryHive.LocalMachine))
            {
                Logger.Log_Write(".NET 4.0 is not installed on the system, so checking for WIC");
                // If not installed, then check whether the WIC is installed or not.
                Version v = System.Environment.OSVersion.Version;
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\WindowsCodecs.dll")
                    && (v.Major == 5) && ((v.Minor == 2) || (v.Minor == 1)))
                {
                    // To deal the .NET install reboot scenario we need to block the installer.
                    if (!m_bIsSilent)
                    {
                        Iframe.ShowErrorMessageBox(Resources.string_INSTALL_WIC);
                    }
                    Logger.Log_Error(Resources.string_INSTALL_WIC);
                    return false;
                }
                Logger.Log_Write("System is other then windows XP/2003 or WIC is already installed");
            }
            return true;
        }

        /// <summary>
        /// Passes only when the MSDTC service key exists and its Start value read differs from 4.
        /// iMSDTC starts at 4, so a missing key fails and shows the MSDTC error.
        /// </summary>
        private bool CheckForMSDTCService()
        {
            CRegOps objRegOps = new CRegOps();
            int iMSDTC = 4;

            if (objRegOps.IsValidKey(@"SYSTEM\CurrentControlSet\Services\MSDTC", RegistryHive.LocalMachine))
            {
                objRegOps.ReadRegValue(ref iMSDTC, "Start",
                    @"SYSTEM\CurrentControlSet\Services\MSDTC", RegistryHive.LocalMachine);

                if (iMSDTC != 4)
                {
                    Logger.Log_Write("MSDTC service is running");
                    return true;
                }
            }

            if (!m_bIsSilent)
            {
                Iframe.ShowErrorMessageBox(Resources.string_SYM_MSDTC_ERROR);
            }
            Logger.Log_Error(Resources.string_SYM_MSDTC_ERROR);

            return false;
        }

        /// <summary>
        /// Has two independent blocks. The first refuses non-workstation product types from packed
        /// version 500 up, and version 500 of any type, when the product-name resource equals one
        /// of two fixed names. The second reads OPTION from the media MSI and, for "Basic Edition",
        /// refuses workstation product types. Exceptions in either block are only logged.
        /// </summary>
        private bool CheckForBasicEditionPlatform()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;

            int iNTVer = osInfo.Version.Major * 100 + osInfo.Version.Minor;

            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
            // The OSVersionInfoSize field must be set to the size of the OSVERSIONINFOEX
            // structure before calling GetVersionEx.
            try
            {
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                // On failure the code goes on with the struct as it stands, so wProductType may
                // keep its initial 0, which does not equal VER_NT_WORKSTATION.
                if (!GetVersionEx(ref osVersionInfo))
                {
                    Logger.Log_Error("Not able to determine OS Version through GetVersionEx function. Calling it as supported as Min OS check is already done");
                }

                if ((((iNTVer >= 500) && (osVersionInfo.wProductType != VER_NT_WORKSTATION)) ||
                       (iNTVer == 500)) &&
                       (Resources.string_PRODUCT_NAME == "Selsarex Save & Restore" || Resources.string_PRODUCT_NAME == "Selsarex Ghost"))
                {
                    if (!m_bIsSilent)
                    {
                        Iframe.ShowErrorMessageBox(Resources.string_INVALIDOS);
                    }
                    Logger.Log_Error(Resources.string_INVALIDOS);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log_Error(ex.Message);
            }

            // Same single-property query pattern as GetMsiversionFromMedia, here reading OPTION. A
            // missing MSI or a read error leaves the edition empty, and an empty edition passes.
            String sql_query = "SELECT * FROM Property WHERE Property = 'OPTION'";
            IntPtr database = IntPtr.Zero;
            IntPtr view = IntPtr.Zero;
            IntPtr record = IntPtr.Zero;
            uint valueSize = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            StringBuilder value = new StringBuilder((int)valueSize);
            string strMSIPath = Application.StartupPath + @"\Media\Alvovio System Recovery.msi";
            string sMSIProductEdition = "";
            if (File.Exists(strMSIPath))
            {
                try
                {
                    MsiDllWrapper.MsiOpenDatabase(strMSIPath, IntPtr.Zero, ref database);
                    record = MsiDllWrapper.MsiCreateRecord(1);
                    MsiDllWrapper.MsiDatabaseOpenView(database, sql_query, ref view);
                    MsiDllWrapper.MsiViewExecute(view, record);
                    MsiDllWrapper.MsiCloseHandle(record);
                    MsiDllWrapper.MsiViewFetch(view, ref record);
                    MsiRecordGetString(record, 2, value, ref valueSize);
                    MsiDllWrapper.MsiCloseHandle(database);
                    MsiDllWrapper.MsiCloseHandle(view);
                    MsiDllWrapper.MsiCloseHandle(record);
                    sMSIProductEdition = value.ToString().Trim();
                }
                catch
                {
                    Logger.Log_Error("Error Reading property option from MSI");
                    sMSIProductEdition = "";
                }
            }

            // The comparison is exact and case-sensitive, so any other OPTION value returns true.
            if (sMSIProductEdition == "Basic Edition")
            {
                Logger.Log_Write("Basic Edition Detected");

                try
                {
            // osVersionInfo is the struct from the first block. If that block threw before
            // GetVersionEx ran, wProductType is still 0 and the Basic Edition check passes.
            if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
            {
                    if (!m_bIsSilent)
                    {
                        Iframe.ShowErrorMessageBox(Resources.string_INVALIDFORBASICEDITION);
                    }
                    Logger.Log_Error(Resources.string_INVALIDFORBASICEDITION);
                    return false;
            }
            else
            {
                    return true;
            }
                }
                catch (Exception ex)
                {
                    Logger.Log_Error(ex.Message);
            return true;
        }
            }
            else
            {
                Logger.Log_Write("Not a Basic Edition");
                return true;
            }


        }

    }
}
