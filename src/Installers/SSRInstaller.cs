/*
 * Runs the product's Windows Installer package on a worker thread while a second thread drives the
 * overall progress bar. StartInstall launches both threads. The worker builds the package path and
 * command line from shared data, calls MsiInstallProduct and records the return code. After a
 * successful install or change it writes the telemetry choice to the registry, and only then sets
 * m_bInstallDone, which ends the progress loop. Removal uses REMOVE=ALL; other modes send
 * per-feature ADDLOCAL and REMOVE lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Alvovio.IFrameSDK.Iframe2;
using Alvovio.IFrameSDK.CommonOps;
using Alvovio.IFrameSDK.MSIDLL;
using Microsoft.Win32;

namespace Alvovio.BackupExec.SSRSeqDlgs.Installers
{
    /// <summary>
    /// Installs, changes, repairs, upgrades or removes the product through Windows Installer.
    /// </summary>
    class SSRInstaller : ProductInstaller
    {
        public const int SSR_ESTIMATED_INSTALL_TIME = 10;

        public SSRInstaller(SharedData data, InstallStatusControl statusController)
            : base(data, statusController)
        {
            ProductName = Resources.string_PRODUCT_NAME;
            EstimatedInstallTime = string.Format(Resources.string_MINUTES, SSR_ESTIMATED_INSTALL_TIME);

            InstallerID = SSRInstallDefines.INSTALLER_ID_SSR;
        }

        /// <summary>
        /// Every branch in this class turns on whether the uninstall switch key exists in shared
        /// data, not on its value.
        /// </summary>
        private bool IsUninstall
        {
            get { return m_SharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_UNINSTALL); }
        }

        public override bool ProductNeedsToInstall()
        {
            return !IsUninstall;
        }

        public override bool ProductNeedsToUninstall()
        {
            // Removal is needed only when Windows Installer reports a version string for the
            // product code; GetProductInfo yields an empty string when the query fails, so an
            // absent product makes this false.
            return IsUninstall && GetProductInfo(SSRSeqDlgsSeq.INSTALLPROPERTY_VERSIONSTRING) != "";
        }

        /// <summary>
        /// Returns 0 at once; completion is signalled later through m_bInstallDone, which the
        /// worker thread sets and the status thread polls.
        /// </summary>
        public override int StartInstall(BaseDialog dlg)
        {
            m_statusController.SetOverallStatusText(IsUninstall ? Resources.string_DLGSTATUS_UNINSTALL_PROGRESS : Resources.string_DLGSTATUS_INSTALL_PROGRESS);

            m_statusController.ShowOverallStatusLabel(true);
            m_statusController.ShowTotalProgBar(true);
            // Only the overall label and total bar are used here, so the per-action controls are
            // hidden.
            m_statusController.ShowActionDescriptionLabel(false);
            m_statusController.ShowActionProgBar(false);
            m_statusController.ShowActionTitleLabel(false);

            Thread installer = new Thread(new ThreadStart(SSR_Install_Product_Thread));
            installer.Start();

            // The reporter runs beside the installer and stops by itself once m_bInstallDone turns
            // true.
            Thread progressBarReporter = new Thread(new ThreadStart(SSR_STATUS_Thread));
            progressBarReporter.Start();

            return 0;
        }

        /// <summary>
        /// Windows Installer is called without a progress handler, so the bar is held at 50 until
        /// the install finishes.
        /// </summary>
        protected void SSR_STATUS_Thread()
        {
            m_statusController.SetTotalProgressBarRange(100);
            m_statusController.SetTotalProgressBar(0);
            while (!m_bInstallDone)
            {
                m_statusController.SetTotalProgressBar(50);
                Thread.Sleep(500);
            }
            // Reached only after the worker sets m_bInstallDone, so 100 never shows before Windows
            // Installer has returned and the registry write is done.
            m_statusController.SetTotalProgressBar(100);
        }

        protected void SSR_Install_Product_Thread()
        {
            string strPackage = GetPackagePath();
            string strCommandLine = GetCommandLine();

            Logger.Log_Write("CommandExecuted - \"" + strPackage + "\" " + strCommandLine);
            // A blocking call; the whole install runs on this worker thread, so the thread that
            // called StartInstall is not held.
            m_nMsiReturnCode = MsiDllWrapper.MsiInstallProduct(strPackage, strCommandLine);
            Logger.Log_Write("Windows Installer returned " + m_nMsiReturnCode);

            // The code is recorded for success and failure alike, before any follow-up work.
            SetErrorCode(m_nMsiReturnCode);
            // 3010 means success with a restart pending, so it counts like 0; a cancel such as
            // 1602, or any other failure, skips the registry write.
            if (!IsUninstall && (m_nMsiReturnCode == 0 || m_nMsiReturnCode == 3010))
            {
                // The telemetry choice of the licence or maintenance page, which DlgSSRSurvery.Pass reads.
                new CRegOps().WriteRegValue(m_SharedData.GetBool(SSRInstallDefines.SWITCH_TELEMETRY_SELECTED) ? "TRUE" : "FALSE",
                    SSRInstallDefines.SSR_TELEMETRY_VALUE, SSRInstallDefines.SSR_KEY, RegistryHive.LocalMachine);
            }
            // Set last, so the status thread sees completion only after the return code and
            // telemetry value are stored.
            m_bInstallDone = true;
        }

        /// <summary>
        /// Removal uses the cached package. Otherwise the media that DlgInstallProg located in
        /// maintenance, or the package beside setup.
        /// </summary>
        protected string GetPackagePath()
        {
            if (IsUninstall)
            {
                return GetProductInfo(SSRUpgrade.INSTALLPROPERTY_LOCALPACKAGE);
            }
            string strMsiName = @"\" + Resources.string_MSI_PRODUCT_NAME + ".msi";
            // Only the presence of the media path key matters, and the architecture folder follows
            // the OS: a stored path X on 64-bit Windows gives X\SSRx64\Install\Media\ followed by
            // the msi name.
            if (m_SharedData.stringDictionary.ContainsKey(SSRInstallDefines.CURRENT_MEDIA_PATH))
            {
                string strMediaPath = m_SharedData.GetString(SSRInstallDefines.CURRENT_MEDIA_PATH) + @"\SSR32\Install\Media";
                if (CMiscOps.MISC_IsX64())
                {
                    strMediaPath = m_SharedData.GetString(SSRInstallDefines.CURRENT_MEDIA_PATH) + @"\SSRx64\Install\Media";
                }
                return strMediaPath + strMsiName;
            }
            // Without located media, the package is expected in a Media folder beside the running
            // setup.
            return Application.StartupPath + @"\Media" + strMsiName;
        }

        protected string GetCommandLine()
        {
            if (IsUninstall)
            {
                // Removal passes the SAVEDATA switch value through unchanged and stops Windows
                // Installer from restarting the machine itself.
                return "REMOVE=ALL SAVEDATA=" + m_SharedData.GetString(SSRInstallDefines.SWITCH_SAVEDATA) + " REBOOT=ReallySuppress";
            }

            // Features whose switch is in shared data are installed; installed ones that are no
            // longer chosen are removed.
            List<string> addLocal = new List<string>();
            List<string> remove = new List<string>();
            SSRInstInfo serialInformation = (SSRInstInfo)m_SharedData.GetObject(SSRInstallDefines.SSR_INSTALL_INFO);
            foreach (FeatureItem feature in serialInformation.featureList)
            {
                // Features without an MSI feature name never appear on the command line.
                if (feature.MSIFeatureName == null || feature.MSIFeatureName == "")
                {
                    continue;
                }
                // A chosen feature goes to ADDLOCAL even when already installed; an unchosen one
                // is removed only when Windows Installer reports it installed locally, so absent
                // features are left alone.
                if (m_SharedData.stringDictionary.ContainsKey(feature.Switch))
                {
                    addLocal.Add(feature.MSIFeatureName);
                }
                else if (MsiDllWrapper.MsiQueryFeatureState(SSRInstallDefines.CURRENT_SSRINSTALL_PRODUCT_CODE, feature.MSIFeatureName) == (uint)constants.INSTALLSTATE.INSTALLSTATE_LOCAL)
                {
                    remove.Add(feature.MSIFeatureName);
                }
            }

            StringBuilder strCommandLine = new StringBuilder();
            // INSTALLDIR is always sent and always quoted, in repair and change modes too.
            strCommandLine.Append("INSTALLDIR=\"" + m_SharedData.GetString(SSRInstallDefines.SWITCH_DEST) + "\"");
            if (addLocal.Count > 0)
            {
                strCommandLine.Append(" ADDLOCAL=" + string.Join(",", addLocal.ToArray()));
            }
            if (remove.Count > 0)
            {
                strCommandLine.Append(" REMOVE=" + string.Join(",", remove.ToArray()));
            }
            // Example: feature A chosen and feature B installed but unchosen, in repair mode, give
            // INSTALLDIR="<dest>" ADDLOCAL=A REMOVE=B REINSTALL=ALL REBOOT=ReallySuppress.
            if (m_SharedData.GetBool(SSRInstallDefines.SSR_BOOL_INSTALL_REPAIR_MODE) ||
                m_SharedData.GetInt(SSRInstallDefines.INT_MODE_INSTALL) == SSRInstallDefines.INT_INSTALL_MINOR_UPGRADE_MODE)
            {
                strCommandLine.Append(" REINSTALL=ALL");
            }
            strCommandLine.Append(" REBOOT=ReallySuppress");
            return strCommandLine.ToString();
        }

        /// <summary>
        /// A property of the installed product, or "" when Windows Installer does not know it.
        /// </summary>
        private static string GetProductInfo(string strProperty)
        {
            // The buffer starts at the default length with size passed by reference; any non-zero
            // result, a too-small buffer included, is treated like an unknown property and gives
            // an empty string.
            uint size = SSRInstallDefines.DEFAULT_STRING_LENGTH;
            StringBuilder value = new StringBuilder((int)size);
            if (MsiDllWrapper.MsiGetProductInfo(SSRInstallDefines.CURRENT_SSRINSTALL_PRODUCT_CODE, strProperty, value, ref size) != 0)
            {
                return "";
            }
            return value.ToString();
        }
    }
}
