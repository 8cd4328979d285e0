using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;

using Alvovio.IFrameSDK.Iframe2;
using Alvovio.IFrameSDK.CommonOps;
using IO = System.IO;


namespace Alvovio.BackupExec.SSRSeqDlgs.Installers
{
    class WIMInstaller : ProductInstaller
    {
        /// <summary>
        /// Estimate in minutes, fed into the string_MINUTES format.
        /// </summary>
        public const int WIM_ESTIMATED_INSTALL_TIME = 2;
        public const int WIM_ESTIMATED_INSTALL_SIZE = 16655571;

      

        public WIMInstaller(SharedData data, InstallStatusControl statusController)
            : base(data, statusController)
        {
            ProductName = Resources.string_WIM;
            EstimatedInstallTime = string.Format(Resources.string_MINUTES, WIM_ESTIMATED_INSTALL_TIME);

            InstallerID = SSRInstallDefines.INSTALLER_ID_WIM;
        }

        public override int StartInstall(BaseDialog dlg)
        {
            m_statusController.SetOverallStatusText(Resources.string_INSTALLING_WIM);

            m_statusController.ShowOverallStatusLabel(true);
            m_statusController.ShowTotalProgBar(true);
            m_statusController.ShowActionDescriptionLabel(false);
            m_statusController.ShowActionProgBar(false);
            m_statusController.ShowActionTitleLabel(false);

            // The install and the progress display run on separate threads. They coordinate only
            // through m_bInstallDone, which the install thread sets last.
            Thread installer = new Thread(new ThreadStart(WIM_Install_Product_Thread));
            installer.Start();

            Thread progressBarReporter = new Thread(new ThreadStart(WIM_STATUS_Thread));
            progressBarReporter.Start();

            return 0;
        }

        /*
         * WIM will not provide any indication to its progress or its final error codes,
         * so we are going to have to fake its progress w/ a progress bar set to 50% after
         * the install starts.
         */

        protected void WIM_STATUS_Thread()
        {
            m_statusController.SetTotalProgressBarRange(100);
            m_statusController.SetTotalProgressBar(0);

            // The installer reports no progress, so the bar is held at 50 until the install
            // finishes and then jumps to 100.
            while (!m_bInstallDone)
            {
                m_statusController.SetTotalProgressBar(50);

                Thread.Sleep(500);
            }

            // Set final progress indicator
            m_statusController.SetTotalProgressBar(100);
        }

        protected void WIM_Install_Product_Thread()
        {
            string strCurrMediaPath = "";

            if (m_SharedData.stringDictionary.ContainsKey("CURR_MEDIA_PATH") == true)
            {
                strCurrMediaPath = m_SharedData.GetString("CURR_MEDIA_PATH");
            }
            else
            {
                //From this path, we are defaulting to path
                //MEDIA_ROOT\WIM
                //m_sInstallFilesPath = MEDIA_ROOT\scripts\install_v20\bin\install.exe
                
                strCurrMediaPath = Application.StartupPath;            
                // Removes the last two folder levels from the startup path. For
                // X:\media\scripts\install_v20\bin this gives X:\media\scripts.
                strCurrMediaPath = strCurrMediaPath.Substring(0, strCurrMediaPath.LastIndexOf('\\'));
                strCurrMediaPath = strCurrMediaPath.Substring(0, strCurrMediaPath.LastIndexOf('\\'));
            }


            OperatingSystem osInfo = Environment.OSVersion;
            PlatformID pid = osInfo.Platform;
            // Major version 6 and above are NT 6.x or later. On those systems nothing is run and
            // the result is still success.
            if (pid == PlatformID.Win32NT && osInfo.Version.Major >= 6)
            {

                Logger.Log_Write(@"Install has detected the operating system is Windows 2008 R2 or higher, skipping WIM install.");

                SetErrorCode(0);
            }
            else
            {
                m_nMsiReturnCode = (uint)BE_InstallWIM();

                // The error code is set to 0 whatever the installer's exit code was. That exit
                // code is kept only in m_nMsiReturnCode.
                SetErrorCode(0);
            }

            m_bInstallDone = true;
        }

        /// Purpose: Function to install WIM exe. This is a blocking call

        protected int BE_InstallWIM()
        {
            string strWIMInstaller = GetWIMInstallEXE();

            try
            {
                // Setup the log file for this product and installtion run.
                string strMaintDir = SSRSeqDlgsSeq.GetMaintenancePath();
                string strLogDir =  strMaintDir + "\\Logs";

                if (!Directory.Exists(strLogDir))
                {
                    Directory.CreateDirectory(strLogDir);
                }

                string strLogFileTempPath = strLogDir + "\\" + "WimInstalllog.log";

                Process p = null;
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = strWIMInstaller;

                // Runs silently with no reboot, and the log is written to the maintenance Logs
                // folder.
                psi.Arguments = "/quiet /norestart /overwriteoem /log:\"" + strLogFileTempPath + "\"";

                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;

          

                Logger.Log_Write("CommandExecuted - /quiet /norestart /overwriteoem /log:\"" + strLogFileTempPath + "\"");

                p = Process.Start(psi);
                // This blocks the install thread until the installer process exits.
                p.WaitForExit();

                return p.ExitCode;                
            }
            catch (Exception e)
            {
                Logger.Log_Error("Exception for installing Wim");

                Logger.Log_Error(e.Message);
                Trace.WriteLine(e.Message);

                // Start or path failures return -1, and that value is stored through a uint cast.
                return -1;
            }
        }

        protected string GetWIMInstallEXE()
	    {
		    // First looks two levels above the startup folder. In add-options mode it then tries
		    // CURR_MEDIA_PATH.
		    string strWICPath = Application.StartupPath +  @"\..\..\WIM\wic_x64_enu.exe";

            Logger.Log_Write("Application.StartupPath - Current media WIC path - " + strWICPath);

		    // Check if the Current media has the WIC
		    if (IO.File.Exists(strWICPath))
		    {
			    return strWICPath;
		    }

		    // If we are upgrading BE Install package the add-options mode flag will be false
		    // If we are adding options to existing install the add-options mode flag will be true

		    if(m_SharedData.GetBool("BE_BOOL_INSTALL_ADDOPTIONS_MODE", false))
		    {
			    strWICPath = m_SharedData.GetString("CURR_MEDIA_PATH") + @"\WIM\wic_x64_enu.exe";

                Logger.Log_Write("SSRInstallDefines.CURRENT_MEDIA_PATH - Current media WIC path - " + strWICPath);
			    // Check if the Current media has the WIC
			    if (IO.File.Exists(strWICPath))
			    {
				    return strWICPath;
			    }		
		    }	

		    Logger.Log_Error("Not able to locate WIM executable");

		    // If the file is not found, the last path tried is still returned, so the start
		    // failure is logged in BE_InstallWIM.
		    return strWICPath;
	    }
        /*
         * Check if WIM needs to be installed or not.
         * 
         */
        public override bool ProductNeedsToInstall()
        {
            if (m_SharedData.stringDictionary.ContainsKey("/UNINSTALL:"))
            {
                return false;
            }

            if (m_SharedData.GetBool("BE_BOOL_INSTALL_REPAIR_MODE", false))
            {
                return false;
            }

            CRegOps crops = new CRegOps();

            string strWICKeyName = string.Format(@"{0}\{1}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"WIC");
            // An existing WIC uninstall key means it is already installed.
            if (crops.IsValidKey(strWICKeyName, Microsoft.Win32.RegistryHive.LocalMachine, ""))
            {
                Logger.Log_Write("Windows Imaging (WIM) is detected.");

                return false;
            }

            OperatingSystem osInfo = Environment.OSVersion;
            PlatformID pid = osInfo.Platform;
            if (pid == PlatformID.Win32NT && osInfo.Version.Major >= 6)
            {
                Logger.Log_Write("Install has detected the operating system is Windows 2008 R2 or higher, skipping WIM install.");
                return false;
            }

            //We cannot solely check wether the product was scheduled, because that's based off of the 
            //status that gets set to the control upon navigation.  We need to account for status that 
            //was previously installing yet not re-selected on subsequent navigation.
            return  m_SharedData.stringDictionary.ContainsKey("/CONSOLE:");

        }
    }
}
