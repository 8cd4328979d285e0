using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Alvovio.IFrameSDK.Iframe2;
using IO = System.IO;

namespace Alvovio.BackupExec.SSRSeqDlgs.Installers
{
    /// <summary>
    /// Installs the .NET Framework 4 that the product needs, from the DotNetFx folder of the media.
    /// </summary>
    class DotNetInstaller : ProductInstaller
    {
        /// <summary>
        /// Estimate in minutes, fed into the string_MINUTES format.
        /// </summary>
        public const int DOTNET_ESTIMATED_INSTALL_TIME = 5;

        public DotNetInstaller(SharedData data, InstallStatusControl statusController)
            : base(data, statusController)
        {
            ProductName = Resources.string_DOTNET_PRODUCTNAME;
            EstimatedInstallTime = string.Format(Resources.string_MINUTES, DOTNET_ESTIMATED_INSTALL_TIME);

            InstallerID = SSRInstallDefines.INSTALLER_ID_DOTNET;
        }

        public override int StartInstall(BaseDialog dlg)
        {
            m_statusController.SetOverallStatusText(Resources.string_DOTNET_PRODUCTNAME);
            m_statusController.ShowOverallStatusLabel(true);
            m_statusController.ShowTotalProgBar(true);

            Thread installer = new Thread(new ThreadStart(DotNet_Install_Product_Thread));
            installer.Start();
            return 0;
        }

        protected void DotNet_Install_Product_Thread()
        {
            m_statusController.SetTotalProgressBar(50);
            m_nMsiReturnCode = (uint)InstallDotNet();
            // 0 and 3010 (success, restart needed) both count as success further on.
            SetErrorCode(m_nMsiReturnCode);
            m_statusController.SetTotalProgressBar(100);
            m_bInstallDone = true;
        }

        /// Purpose: Runs the .NET installer quietly. This is a blocking call.
        protected int InstallDotNet()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = GetDotNetInstallEXE();
                psi.Arguments = "/q /norestart";
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;

                Logger.Log_Write("CommandExecuted - " + psi.FileName + " " + psi.Arguments);
                Process p = Process.Start(psi);
                p.WaitForExit();
                Logger.Log_Write(".NET installer returned " + p.ExitCode);
                return p.ExitCode;
            }
            catch (Exception e)
            {
                Logger.Log_Error("Exception for installing .NET");
                Logger.Log_Error(e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Looks two levels above the startup folder, at the media root, then, when adding
        /// options, on the located media.
        /// </summary>
        protected string GetDotNetInstallEXE()
        {
            string strPath = IO.Path.GetFullPath(Application.StartupPath + @"\..\..\DotNetFx\dotNetFx40_Full_x86_x64.exe");
            if (!IO.File.Exists(strPath) && m_SharedData.GetBool("BE_BOOL_INSTALL_ADDOPTIONS_MODE", false))
            {
                strPath = m_SharedData.GetString("CURR_MEDIA_PATH") + @"\DotNetFx\dotNetFx40_Full_x86_x64.exe";
            }
            return strPath;
        }

        /// <summary>
        /// Needed when setup is neither removing nor repairing and .NET 4 is missing.
        /// </summary>
        public override bool ProductNeedsToInstall()
        {
            if (m_SharedData.stringDictionary.ContainsKey(SSRInstallDefines.SWITCH_UNINSTALL))
            {
                return false;
            }
            if (m_SharedData.GetBool(SSRInstallDefines.SSR_BOOL_INSTALL_REPAIR_MODE, false))
            {
                return false;
            }
            return !new SSRInstInfo().IsDotNet4Installed();
        }
    }
}
