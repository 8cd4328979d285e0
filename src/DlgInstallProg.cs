using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using Alvovio.IFrameSDK.Iframe2;
using Alvovio.IFrameSDK.CommonOps;

using Alvovio.BackupExec.SSRSeqDlgs.Installers;
using Alvovio.BackupExec.SSRSeqDlgs.HelperDlg;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
	public class DlgInstallProg : BaseDialog
	{

        private IContainer components;
        private SSRMultiProductInstaller inst;

		protected System.Windows.Forms.Timer statusTimer;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgInstallProg));		
            this.SuspendLayout();
            // 
            // DlgInstallProg
            // 
            this.AlreadyShown = true;
            resources.ApplyResources(this, "$this");
            this.EnableNext = false;
            this.Name = "DlgInstallProg";
            this.ResumeLayout(false);
		}
		#endregion

		public DlgInstallProg()
		{

			InitializeComponent();
			
			StatusText = Resources.string_DLGSTATUS_INSTALL_PROGRESS;
		}

		/// <summary>
		/// The page has no Next or Back buttons, and Cancel starts disabled; the install finishing
		/// moves the wizard on.
		/// </summary>
		public override int OnShow()
		{
			ShowNext = false;
			ShowBack = false;
			ShowCancel = true;
			this.EnableCancel = false;

			// The timer checks every 2 seconds for the install to finish and only starts in
			// interactive mode.
			statusTimer = new System.Windows.Forms.Timer();
			statusTimer.Interval = 2000;
			statusTimer.Tick += new EventHandler(statusTimer_Tick);
			statusTimer.Stop();
			statusTimer.Enabled = false;

			
            // If media is needed and the prompt is cancelled, the install never starts.
            if (CheckMediaRequirement() != 0)
            {
                return -1;
            }

            inst = new Alvovio.BackupExec.SSRSeqDlgs.Installers.SSRMultiProductInstaller(this, m_sharedData);
			this.Controls.Add(inst);
			inst.StartInstall();
			if (this.Silent == true)
			{
				// Silent mode blocks this thread, checking every second, until the install reports
				// that it is complete.
				while (inst.InstallComplete == false)
				{
					System.Threading.Thread.Sleep(1000);
				}
                uint retVal = inst.RetVal;
                // A zero result with a reboot pending is reported as 3010, which is both success
                // and a reboot request.
                if (retVal == 0 && inst.RebootRequired)
                {
                    retVal = 3010;
                }
                if (retVal == 0 || retVal == 3010)
                {
                    m_sharedData.SetBool("BOOL_SSR_INSTALL_SUCCESSFUL", true);
                }
                if (retVal == 3010)
                {
                    m_sharedData.SetBool("BOOL_BER_INSTALL_REBOOT", true);
                }

					
                Logger.Log_Write("Installation return value: " + retVal.ToString());
                m_sharedData.SetInt("BE_INT_INSTALL_RETVAL", (int)retVal);
			}
			else
			{
				statusTimer.Enabled = true;
			}
			return base.OnShow();
		}

        /// <summary>
        /// Only mode 1 can need media, and then only when the product reports it or a repair was
        /// chosen. The lookup order is the last used source, then the MediaKey registry value, then
        /// the user prompt. It always returns 0 unless the prompt is cancelled.
        /// </summary>
        private int CheckMediaRequirement()
        {
            int retCode = 0;
            //Do we need Media?
            if (m_sharedData.GetInt("SSR_INSTALL_MODE") == SSRInstallDefines.INT_INSTALL_MAINTENANCE_MODE)
            {
                SSRInstInfo serialInfo = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");
                bool bNeedsMedia = serialInfo.NeedsMedia();
                //Repair needs media.
                bool bIsRepair = m_sharedData.GetBool("BE_BOOL_INSTALL_REPAIR_MODE");

                if (bNeedsMedia || bIsRepair)
                {
                    // 1 picks the 32-bit layout and 2 the x64 layout, both for the prompt and for
                    // the Media subfolder.
                    int msitype = 1;
                    if (CMiscOps.MISC_IsX64())
                    {
                        msitype = 2;
                    }

                    LocateMediaDlg dlg = new LocateMediaDlg(msitype);

                    //Before we even prompt, check the last known good location
                    bool bMediaFound = false;
                    string lastUsedSource = ""; 
                    string MediaPath="";
                    string strMediaPath;
                    if (serialInfo.BE_GetLastUsedSource(ref lastUsedSource) == 0)
                    {
                        try
                        {
                            //The product specific registry key is valid...but verify that the active
                            //source still exists on the machine. (IE: If key contains G:\1\, verify
                            //that 1 is still a valid directory.
                            if (System.IO.Directory.Exists(lastUsedSource))
                            {
                                MediaPath = lastUsedSource.TrimEnd('\\');
                                //Strip off any trailing dir(s) (2006 has an extra 1 directory)-here
                                MediaPath = MediaPath.Substring(0, MediaPath.LastIndexOf(@"\"));
                                MediaPath = MediaPath.Substring(0, MediaPath.LastIndexOf(@"\"));
                                MediaPath = MediaPath.Substring(0, MediaPath.LastIndexOf(@"\"));
                                bMediaFound = true;
                                m_sharedData.SetString("CURR_MEDIA_PATH", MediaPath);
                            }
                        }
                        catch (System.Exception)
                        {   //Suppress the exception..just means we can't use the specified
                            //previous or ping'ed source.
                        }
                    }


                    if (!bMediaFound)
                    {
                        //Check last good known source for backup exec.  Now that we know where they
                        //installed ssr from, check for the key that captures the last known good media
                        //source.
                        CRegOps ro = new CRegOps();
                        if (ro.IsValidValue("MediaKey",
                        "SOFTWARE\\Alvovio\\Alvovio System Recovery",
                        Microsoft.Win32.RegistryHive.LocalMachine))
                        {

                            string lastGoodSource = "";
                            if (ro.ReadRegValue(ref lastGoodSource, "MediaKey",
                            "SOFTWARE\\Alvovio\\Alvovio System Recovery",
                            Microsoft.Win32.RegistryHive.LocalMachine) == 0)
                            {
                                // The registry value holds the root; the install media folder is
                                // below it under SSR32 or SSRx64.
                                m_sharedData.SetString("CURR_MEDIA_PATH", lastGoodSource);
                                //We have a matching media path..now adjust for relative path structures.
                                string fullMediaPath = lastGoodSource + @"\SSR32\Install\Media";
                                if (CMiscOps.MISC_IsX64())
                                {
                                    fullMediaPath = lastGoodSource + @"\SSRx64\Install\Media";
                                }
                                try
                                {
                                    //Remove SSR specific registry key capturing last known good
                                    //source.  After this is persisted in the SSR key, we don't
                                    //need it anymore.
                                    ro.DeleteRegValue("MediaKey",
                                    "SOFTWARE\\Alvovio\\Alvovio System Recovery",
                                    Microsoft.Win32.RegistryHive.LocalMachine);
                                }
                                catch { }

                                //Update the products own registry key to point to the last known
                                //good media path.
                                serialInfo.SetMSIMediaKey(fullMediaPath, "{5F5EF5EB-47BF-4717-A244-83EF3E63B335}");
                                bMediaFound = true;
                            }
                        }

                    }

                    if (!bMediaFound)
                    {
                        DialogResult d= dlg.ShowDialog();
                        if (d != DialogResult.OK)
                        {
                            Logger.Log_Error("Media is required for additional options to be installed.  Prompt for media location was cancelled.  Installation can not continue.");
                            m_sharedData.SetInt("BE_INT_INSTALL_RETVAL", 3);
                            // A cancelled prompt records return value 3 and moves the wizard past
                            // this page.
                            m_DlgController.SimulateNextClick();
                            return -1;    
                        }
                        strMediaPath = dlg.MediaPath.TrimEnd('\\');
                        // The user picks the media root, and the SSR folder below it is used.
                        strMediaPath += @"\SSR";
                        m_sharedData.SetString("CURR_MEDIA_PATH", strMediaPath);

                        //We have a matching media path..now adjust for relative path structures.
                        string fullMediaPath = strMediaPath + @"\SSR32\Install\Media";
                        if (msitype == 2)
                        {
                            fullMediaPath = strMediaPath + @"\SSRx64\Install\Media";
                        }
                        serialInfo.SetMSIMediaKey(fullMediaPath, "{5F5EF5EB-47BF-4717-A244-83EF3E63B335}");
                        bMediaFound = true;
                    }                    
                }

            }
            return retCode;
        }

		protected void statusTimer_Tick(object sender, EventArgs e)
		{
			lock(this)
			{
				// The lock stops ticks from overlapping while the result is handled and the page
				// moves on.
				if (inst.InstallComplete)
				{
					this.statusTimer.Enabled = false;
					uint retVal = inst.RetVal;
                    // As in silent mode, a zero result with a reboot pending is reported as 3010.
                    if (retVal == 0 && inst.RebootRequired)
                    {
                        retVal = 3010;
                    }
                    if (retVal == 0 || retVal == 3010)
                    {
                        m_sharedData.SetBool("BOOL_SSR_INSTALL_SUCCESSFUL", true);
                    }
                    if (retVal == 3010)
                    {
                        m_sharedData.SetBool("BOOL_BER_INSTALL_REBOOT", true);
                    }
					Logger.Log_Write("Installation return value: " + retVal.ToString());
					m_sharedData.SetInt("BE_INT_INSTALL_RETVAL", (int)retVal);
					m_DlgController.SimulateNextClick();
				}
			}
		}

		public override int OnCancel()
		{
			// Once Next is enabled, the install is over and the base handling applies; during the
			// install, cancel always returns -1 and does not close the page.
			if (base.EnableNext)
			{
				return base.OnCancel();
			}
			else
			{
				if (this.EnableCancel == false) 
				{
					return -1;
				}
				if (!this.Silent)
				{
					string title = string.Format(Resources.string_CANCELBEINSTALL, Resources.string_MSI_PRODUCT_NAME);
					
					try	
					{
						// Write the regkey for BERemoteAgentMSIBasedIframe waiting for user
						// cancel permission
						Microsoft.Win32.RegistryKey regKeySoftware = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Alvovio\\SyvenorInstall", true);
						// "Cancel Prompt" is set while the question is shown; "Cancel Install" is
						// set only after Yes, and the prompt value is removed after No.
						regKeySoftware.SetValue("Cancel Prompt", 1);
						if (MessageBox.Show(title, Resources.string_PRODUCT_NAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
						{
							//The BERAMSiframe is waiting for this key to get set with 1. Once it is set
							//iframe will cancel the MSI install. To cancel, 1 second the time interval.
							Logger.Log_Error("User has selected to cancel the install. Waiting for the install to exit.");
							//Micromanage progressbar and status updates
							this.EnableCancel = false;
							// The same key is opened again for each write rather than reusing the
							// one opened earlier.
							inst.CancelPending = true;
							inst.SetOverallStatusText(Resources.string_CANCEL_PROGRESS);

							regKeySoftware = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Alvovio\\SyvenorInstall", true);
							regKeySoftware.SetValue("Cancel Install", 1);
                            m_sharedData.SetString("SHARED_STRING_FAILED_INSTALLER_ID", SSRInstallDefines.INSTALLER_ID_USER_CANCEL.ToString());
						}
						else
						{
							regKeySoftware = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Alvovio\\SyvenorInstall", true);
							regKeySoftware.DeleteValue("Cancel Prompt");
						}
					}
					catch (Exception ex)
					{
						//ignore if user can't add the rk value...
						Logger.Log_Error("Exception while canceling the installer.");
						Logger.Log_Error(ex.Message);
					}
					
				}
				return -1;
			}
		}
	}
}
