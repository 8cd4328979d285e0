/*
 * Wizard page that picks and validates the install folder and shows free space for each fixed
 * drive. OnShow loads the required install size and the "/DEST:" path from the shared data, then
 * fills the drive table and the path box. The browse button and the text box feed edits back in.
 * OnNext checks the path, stores it, refreshes the table, and refuses to move on when the system
 * drive or the target drive lacks room. BuildLocalDriveList always reloads the path box from
 * "/DEST:" first, so "/DEST:" must hold the current path before each call. Required sizes are
 * treated as kilobytes in every comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Alvovio.BackupExec.SSRSeqDlgs;
using Alvovio.IFrameSDK.CommonOps;
using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.BackupExec.SSRSeqDlgs
{
    public partial class DlgChooseTarget : BaseDialog
    {
        /// <summary>
        /// Space kept free on the system drive. It is always required there, and the install size
        /// is added when the system drive is also the destination.
        /// </summary>
        public const long DEFAULT_BEWS_REQSYSSPACE_KILOBYTES = 102400; //100MB
        /// <summary>
        /// Free kilobytes on the system drive. BuildLocalDriveList refreshes it only when that
        /// drive is fixed and ready; otherwise it keeps its last value, 0 at first, and the space
        /// checks in OnNext then fail.
        /// </summary>
        long mySysDrvFreeSpace = 0;
        /// <summary>
        /// Root of the system directory, such as C:\ from C:\Windows\system32. It is uppercased so
        /// it can match DriveInfo.Name and the uppercased destination prefix.
        /// </summary>
        string mySysDrvName = Environment.SystemDirectory.Substring(0, 3).ToUpper();
        protected bool m_bLocalInstall;
        /// <summary>
        /// Install size, compared as kilobytes against free space. OnShow replaces the
        /// constructor's placeholder with INST_REQUIRED_DISK_SIZE from the shared data, which
        /// SSRInstInfo.SaveOptionsToSharedData writes.
        /// </summary>
        protected long m_RequiredInstallSpace;

        public DlgChooseTarget()
        {
            this.InitializeComponent();

            StatusText = Resources.string_DLGSTATUS_DESTINATION;
            SubTitle = Resources.string_DLGTITLE_DESTINATION;
            m_RequiredInstallSpace = 10000;    // default to 10 MB until we can caculate value
            m_bLocalInstall = true;
        }

        /// <summary>
        /// Every path returns 0. The shared "/DEST:" entry is settled here so that the text box and
        /// later steps see one path.
        /// </summary>
        public override int OnShow()
        {
            m_RequiredInstallSpace = m_sharedData.GetInt("INST_REQUIRED_DISK_SIZE");

            // This runs before any default is stored below. With an empty "/DEST:", the table and
            // text box first use SetBERetrieveDefaultInstallPath's fallback; the text box is then
            // overwritten further down without rebuilding the table.
            this.BuildLocalDriveList();

            string destPath = m_sharedData.GetString("/DEST:");

            if (!String.IsNullOrEmpty(destPath))
            {
                //if path under %ProgramFiles(x86)%, fall back to the default
                try
                {
                    // StartsWith is case-sensitive here. Where the ProgramFiles(x86) variable does
                    // not exist, GetEnvironmentVariable returns null, StartsWith throws
                    // ArgumentNullException, and the empty catch keeps the path as given.
                    if (destPath.StartsWith(Environment.GetEnvironmentVariable("ProgramFiles(x86)")))
                    {
                        destPath = null;
                    }
                }
                catch { }
            }


            if (String.IsNullOrEmpty(destPath))
            {
                string progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                // Adds exactly one separator before the fixed product subfolder, e.g. C:\Program
                // Files gains a backslash and then the subfolder, ending in a backslash. The
                // result is stored so the text box below picks it up.
                if (!progFiles.EndsWith(@"\"))
                    progFiles = progFiles + @"\";
                progFiles = progFiles + @"Alvovio\Alvovio System Recovery\";

                m_sharedData.SetString("/DEST:", progFiles);
            }


            if (!String.IsNullOrEmpty(m_sharedData.GetString("/DEST:")))
            {
                m_textBoxDestinationPath.Text = m_sharedData.GetString("/DEST:");
            }

            return 0;
        }

        /// <summary>
        /// Checks run in order: path syntax via CFileOps, fixed drive type, then space on the
        /// system and target drives. Returns -1 after reporting the first failed check and 0 when
        /// all pass.
        /// </summary>
        public override int OnNext()
        {
            CFileOps fo = new CFileOps();

            if (!fo.FO_CheckSelectedPath(m_textBoxDestinationPath.Text))
            {
                string msgText = Resources.string_INVALIDPATH;
                MessageBox.Show(this, msgText, Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }

            // Only the drive letter is handed to DriveInfo, so network, removable and optical
            // targets fail the Fixed test. Unlike the MessageBox errors in this method, this one
            // is shown only when not Silent, and it is always logged.
            System.IO.DriveInfo destDrive = new System.IO.DriveInfo(m_textBoxDestinationPath.Text.Substring(0, 1));
            if (destDrive.DriveType != System.IO.DriveType.Fixed)
            {
                string szErrorMessage = Resources.string_INVALIDPATH;

                if (!Silent)
                {
                    Alvovio.IFrameSDK.Iframe2.Iframe.ShowErrorMessageBox(szErrorMessage);
                }

                Logger.Log_Warning(szErrorMessage);
                return -1;
            }

            // add any destination to dictionary
            string szPathname = m_textBoxDestinationPath.Text;
            if (!szPathname.EndsWith(@"\"))
                szPathname = szPathname + @"\";
            // Stored before BuildLocalDriveList because that call reloads the text box from
            // "/DEST:". In the other order, a typed path would be replaced by the previously
            // stored one.
            m_sharedData.SetString("/DEST:", szPathname);

            // Rebuilding also refreshes mySysDrvFreeSpace, which the checks below read.
            BuildLocalDriveList();

            // Should we check that components fit in the selected destination path?
            string szErrMsg = string.Empty;

            // Get destination drive name
            string szDriveName = m_textBoxDestinationPath.Text.Substring(0, 3);
            szDriveName = szDriveName.ToUpper();

            // if our destination is the system drive
            if (mySysDrvName.CompareTo(szDriveName) == 0)
            {
                // A destination on the system drive needs both amounts there. With an install size
                // of 10000: 10000 + 102400 = 112400 KB, reported as 112400 / 1024 = 109 MB after
                // integer division.
                long reqSpaceKB = m_RequiredInstallSpace + DEFAULT_BEWS_REQSYSSPACE_KILOBYTES;

                if (mySysDrvFreeSpace < reqSpaceKB)
                {
                    szErrMsg = Resources.string_ADDITIONALSPACE_ERROR;
                    string szMsgStr = string.Format(szErrMsg, mySysDrvName.Substring(0, 2),
                                                    reqSpaceKB / 1024);
                    MessageBox.Show(this, szMsgStr, Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }
            }
            else
            {
                // Make sure the system drive has enough free space
                if (mySysDrvFreeSpace < DEFAULT_BEWS_REQSYSSPACE_KILOBYTES)
                {
                    szErrMsg = Resources.string_ADDITIONALSPACE_ERROR;
                    string szMsgStr = string.Format(szErrMsg, mySysDrvName.Substring(0, 2), DEFAULT_BEWS_REQSYSSPACE_KILOBYTES / 1024);
                    MessageBox.Show(this, szMsgStr, Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }

                // FO_FreeDiskSpace's result is divided by 1024 before comparing with the install
                // size, so it is handled as bytes. The message shows the install size divided by
                // 1024.
                long availSpace = 0;
                fo.FO_FreeDiskSpace(m_textBoxDestinationPath.Text.ToUpper(), ref availSpace);
                if ((availSpace / 1024) < m_RequiredInstallSpace)
                {
                    szErrMsg = Resources.string_ADDITIONALSPACE_ERROR;
                    string szMsgStr = string.Format(szErrMsg, szDriveName.Substring(0, 2),
                                                    m_RequiredInstallSpace / 1024);
                    MessageBox.Show(this, szMsgStr, Resources.string_PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns true when the repair flag is set or when any "/UNINSTALL:" key exists, whatever
        /// its value. These are the cases the comments below describe as needing no destination.
        /// </summary>
        public override bool Pass()
        {
            if (m_sharedData.GetBool("BE_BOOL_INSTALL_REPAIR_MODE", false))
            {
                // No need to go any further for repairs
                return true;
            }

            // if uninstalling, there is no need to ask for destination
            if (m_sharedData.stringDictionary.ContainsKey("/UNINSTALL:"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Refills the table with one row per fixed, ready drive: name, total MB, free MB, required
        /// MB, and a valid/invalid label, with invalid rows drawn in red. Always returns true.
        /// </summary>
        bool BuildLocalDriveList()
        {
            SetBERetrieveDefaultInstallPath();
            // The text box has just been reloaded from "/DEST:" and must hold at least three
            // characters here, or Substring throws.
            string szDestDriveName = m_textBoxDestinationPath.Text.Substring(0, 3);
            szDestDriveName = szDestDriveName.ToUpper();

            DriveListView.Items.Clear();
            DriveInfo[] drives = System.IO.DriveInfo.GetDrives();

            foreach (DriveInfo d in drives)
            {
                if ((d.DriveType == DriveType.Fixed) && (d.IsReady))
                {
                    long availKB = d.AvailableFreeSpace / 1024;

                    // Build Available Drive List
                    ListViewItem lviTemp = new ListViewItem(d.Name);
                    // Sizes are shown in whole megabytes, using integer division by 1024 * 1024,
                    // with group separators.
                    lviTemp.SubItems.Add(string.Format("{0:#,#} MB", d.TotalSize / (1024 * 1024)));
                    lviTemp.SubItems.Add(string.Format("{0:#,#} MB", (d.AvailableFreeSpace / (1024 * 1024))));

                    if (d.Name.CompareTo(mySysDrvName) == 0)
                    {
                        // store free space for downstream comparisons
                        mySysDrvFreeSpace = availKB;
                        long reqSpaceKB = DEFAULT_BEWS_REQSYSSPACE_KILOBYTES;

                        // The install size is added only when the system drive is also the
                        // destination, matching the sum that OnNext checks.
                        if (d.Name.CompareTo(szDestDriveName) == 0)
                        {
                            reqSpaceKB += m_RequiredInstallSpace;
                        }
                        lviTemp.SubItems.Add(string.Format("{0:#,#} MB", reqSpaceKB / 1024));

                        // indicate invalid drive if we don't have
                        // enough freespace for client install
                        // otherwise, everything is fine!
                        if (mySysDrvFreeSpace < reqSpaceKB)
                        {
                            // Item style applies to the sub-items too, so the whole row turns red.
                            lviTemp.UseItemStyleForSubItems = true;
                            lviTemp.ForeColor = Color.Red;
                            lviTemp.SubItems.Add(Resources.string_INVALID_TARGET_DISK);
                        }
                        else
                        {
                            lviTemp.SubItems.Add(Resources.string_VALID_TARGET_DISK);
                        }
                    }
                    else
                    {
                        // The required column shows the install size only for the destination and
                        // "0" for the others. The validity test below still compares every
                        // non-system drive against the full install size.
                        if (d.Name.CompareTo(szDestDriveName) == 0)
                        {
							lviTemp.SubItems.Add(string.Format("{0:#,#} MB", m_RequiredInstallSpace / 1024));
                        }
                        else
                        {
                            lviTemp.SubItems.Add("0");
                        }

                        if (availKB < m_RequiredInstallSpace)
                        {
                            lviTemp.UseItemStyleForSubItems = true;
                            lviTemp.ForeColor = Color.Red;
                            lviTemp.SubItems.Add(Resources.string_INVALID_TARGET_DISK);
                        }
                        else
                        {
                            lviTemp.SubItems.Add(Resources.string_VALID_TARGET_DISK);
                        }
                    }

                    DriveListView.Items.Add(lviTemp);
                }
            }

            return true;
        }

        /// <summary>
        /// The chosen folder reaches the text box indirectly: it is stored as "/DEST:", and
        /// BuildLocalDriveList reloads the box from there. SelectedPath may lack a trailing
        /// separator, which OnNext and SaveParamsToSharedData add. Any exception shows the
        /// invalid-path message unless Silent.
        /// </summary>
        private void buttonChangePath_Click(object sender, EventArgs e)
        {
            try
            {
                FolderBrowserDialog fb = new FolderBrowserDialog();
                fb.Description = Resources.string_DEST_BANNER_TITLE;
                if (fb.ShowDialog() == DialogResult.OK)
                {
                    m_sharedData.SetString("/DEST:", fb.SelectedPath);
                    BuildLocalDriveList();
                }
                fb.Dispose();
            }
            catch (Exception)
            {
                string badPathMsg = Resources.string_INVALIDPATH;
                if (!Silent)
                {
                    Alvovio.IFrameSDK.Iframe2.Iframe.ShowErrorMessageBox(badPathMsg);
                }
            }
        }

        private void textBoxDestinationPath_TextChanged(object sender, EventArgs e)
        {
            // IndexOf with a count of 1 examines only index 1 for ':' and index 2 for a backslash.
            // So D:\Apps enables Next, while D:Apps and D do not. This X:\ shape is what the
            // Substring(0, 3) calls rely on.
            if ((m_textBoxDestinationPath.Text.Length >= 3) &&
                (m_textBoxDestinationPath.Text.IndexOf(':', 1, 1) >= 0) &&
                (m_textBoxDestinationPath.Text.IndexOf('\\', 2, 1) >= 0))
            {
                EnableNext = true;
            }
            else
            {
                EnableNext = false;
            }
        }

        /// <summary>
        /// Fills the text box from "/DEST:". When that is empty, it uses the ProgramFiles variable
        /// plus a fixed vendor folder and the product name. Either way it overwrites whatever was
        /// typed, and it runs at the start of every BuildLocalDriveList.
        /// </summary>
        void SetBERetrieveDefaultInstallPath()
        {
            // set BE install directory
            string beInstallDir = m_sharedData.GetString("/DEST:", "");
            if (beInstallDir == "")
            {
                m_textBoxDestinationPath.Text = Environment.GetEnvironmentVariable("ProgramFiles") + @"\Alvovio\" + Resources.string_PRODUCT_NAME + "\\";
            }
            else
            {
                m_textBoxDestinationPath.Text = beInstallDir;
            }
        }

        /// <summary>
        /// Adds a trailing backslash only when missing, e.g. D:\Apps becomes D:\Apps\, stores the
        /// result as "/DEST:", then defers to the base class.
        /// </summary>
        public override int SaveParamsToSharedData()
        {
            string szPathname = m_textBoxDestinationPath.Text;
            if (!szPathname.EndsWith(@"\"))
                szPathname = szPathname + @"\";
            m_sharedData.SetString("/DEST:", szPathname);

            return base.SaveParamsToSharedData();
        }
    }
}
