// Stand-in for the maker's setup framework (Alvovio.IFrameSDK.Iframe2): only the types and members
// that SSRSeqDlgs uses, each doing its work. The real framework cannot be had.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Alvovio.IFrameSDK.Iframe2
{
    /// <summary>Strings, bools and ints are kept as text in stringDictionary; objects apart.</summary>
    public class SharedData
    {
        public Dictionary<string, string> stringDictionary = new Dictionary<string, string>();
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void SetString(string key, string value) { stringDictionary[key] = value; }
        public string GetString(string key) { return GetString(key, ""); }
        public string GetString(string key, string def)
        {
            string value;
            return stringDictionary.TryGetValue(key, out value) ? value : def;
        }
        public void SetBool(string key, bool value) { stringDictionary[key] = value.ToString(); }
        public bool GetBool(string key) { return GetBool(key, false); }
        public bool GetBool(string key, bool def)
        {
            bool value;
            return bool.TryParse(GetString(key, null), out value) ? value : def;
        }
        public void SetInt(string key, int value) { stringDictionary[key] = value.ToString(); }
        public int GetInt(string key) { return GetInt(key, 0); }
        public int GetInt(string key, int def)
        {
            int value;
            return int.TryParse(GetString(key, null), out value) ? value : def;
        }
        public void SetObject(string key, object value) { objects[key] = value; }
        public object GetObject(string key)
        {
            object value;
            return objects.TryGetValue(key, out value) ? value : null;
        }
    }

    public interface IDlgController
    {
        /// <summary>The window takes the page's buttons and texts again.</summary>
        void SetCurrentDlgValues();
        /// <summary>Presses Next.</summary>
        void SimulateNextClick();
    }

    public interface IProductSequence
    {
        bool ValidateCmdLine();
        bool InitSharedData(SharedData sd);
        List<BaseDialog> GetDialogs();
        string GetHtmlHelpUrl();
    }

    /// <summary>A wizard page.</summary>
    public class BaseDialog : UserControl
    {
        public SharedData m_sharedData;
        public IDlgController m_DlgController;

        private string statusText = "", subTitle = "", nextButtonText;
        private bool enableNext = true, showNext = true, showBack = true, showCancel = true, enableCancel = true, showMisc;

        public string StatusText { get { return statusText; } set { statusText = value; Changed(); } }
        public string SubTitle { get { return subTitle; } set { subTitle = value; Changed(); } }
        public string NextButtonText { get { return nextButtonText; } set { nextButtonText = value; Changed(); } }
        public bool EnableNext { get { return enableNext; } set { enableNext = value; Changed(); } }
        public bool ShowNext { get { return showNext; } set { showNext = value; Changed(); } }
        public bool ShowBack { get { return showBack; } set { showBack = value; Changed(); } }
        public bool ShowCancel { get { return showCancel; } set { showCancel = value; Changed(); } }
        public bool EnableCancel { get { return enableCancel; } set { enableCancel = value; Changed(); } }
        public bool ShowMisc { get { return showMisc; } set { showMisc = value; Changed(); } }
        public bool AlreadyShown { get; set; }

        public bool Silent { get { return m_sharedData != null && m_sharedData.stringDictionary.ContainsKey("/S:"); } }

        private void Changed()
        {
            if (m_DlgController != null) m_DlgController.SetCurrentDlgValues();
        }

        public virtual int OnShow() { return 0; }
        public virtual int OnNext() { return 0; }
        public virtual int OnBack() { return 0; }
        public virtual int OnCancel() { return 0; }
        public virtual bool Pass() { return false; }
        public virtual int SaveParamsToSharedData() { return 0; }
        public virtual int onMiscButton() { return 0; }
    }

    /// <summary>The setup framework's switch parser.</summary>
    public class ArgsDataParser
    {
        protected List<string> m_SwitchList = new List<string>();

        public ArgsDataParser()
        {
            InitDictionary();
        }

        public virtual void InitDictionary()
        {
            m_SwitchList.Add("/REMOVEALL:");
        }

        /// <summary>The "/NAME:" part of an argument, in capitals, or the whole argument.</summary>
        public static string SwitchName(string arg)
        {
            int colon = arg.IndexOf(':');
            return (colon < 0 ? arg : arg.Substring(0, colon + 1)).ToUpperInvariant();
        }

        public bool ValidateArgs(bool bSilent)
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {
                if (!m_SwitchList.Contains(SwitchName(args[i])))
                {
                    Logger.Log_Error("Unknown switch: " + args[i]);
                    return false;
                }
            }
            return true;
        }

        public virtual bool InitSharedData(SharedData sd)
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {
                string name = SwitchName(args[i]);
                if (m_SwitchList.Contains(name))
                {
                    sd.SetString(name, args[i].Substring(Math.Min(name.Length, args[i].Length)));
                }
            }
            return true;
        }
    }

    public static class Iframe
    {
        public static void ShowErrorMessageBox(string text)
        {
            MessageBox.Show(text, "Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>Writes lines into a log file in TEMP.</summary>
    public static class Logger
    {
        private static readonly object sync = new object();

        public static string LogFilePath
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath(), "SSRSetup.log"); }
        }

        private static void Write(string level, string text)
        {
            lock (sync)
            {
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("HH:mm:ss ") + level + text + Environment.NewLine);
            }
        }

        public static void Log_Write(string text) { Write("", text); }
        public static void Log_Warning(string text) { Write("WARNING: ", text); }
        public static void Log_Error(string text) { Write("ERROR: ", text); }
        /// <summary>Every line is written as it comes, so there is nothing left to flush.</summary>
        public static void Log_ShutDownAndWait(int milliseconds) { lock (sync) { } }
    }

    /// <summary>One feature of the product as a node of the feature tree.</summary>
    public class FeatureItem : TreeNode
    {
        public const int INCLUDE_THIS_FEATURE = 1;
        public const int DO_NOT_INCLUDE_THIS_FEATURE = 0;

        private string featureName = "";
        private int currentStatus;

        public int FeatureID;
        public int InitialStatus;
        public string Switch = "";
        public string MSIFeatureName = "";
        public string strDescription = "";
        public string Description = "";
        public bool RequiresMedia;
        public bool bRequiresMSI;
        public int DiskSize;

        public string FeatureName { get { return featureName; } set { featureName = value; Text = value; } }

        /// <summary>1 installing, 0 not, -1 not available; the check image follows it.</summary>
        public int CurrentStatus
        {
            get { return currentStatus; }
            set { currentStatus = value; StateImageIndex = value == 1 ? 1 : (value == 0 ? 0 : 2); }
        }

        public bool IsInstalling { get { return CurrentStatus == 1; } }
        public bool IsInstalled { get { return InitialStatus == 1; } }

        public string GetHTMLDescription()
        {
            return "<html><body style=\"font-family: sans-serif; font-size: 9pt\"><b>" + FeatureName + "</b><br/>" + strDescription + "</body></html>";
        }
    }

    /// <summary>Status labels and two progress bars. The setters only store the values, and a timer
    /// on the window's thread shows them, so they never block the thread that calls them.</summary>
    public class InstallStatusControl : UserControl
    {
        protected Label estimatedTimeHeader = new Label();
        private readonly Label overallStatus = new Label(), actionTitle = new Label(), actionDescription = new Label();
        private readonly ProgressBar totalBar = new ProgressBar(), actionBar = new ProgressBar();
        private readonly System.Windows.Forms.Timer refresh = new System.Windows.Forms.Timer();
        private volatile string overallText = "";
        private volatile bool showOverall = true, showTotal = true, showActionTitle, showActionDescription, showAction;
        private volatile int totalRange = 100, totalValue;

        public InstallStatusControl()
        {
            Size = new Size(460, 200);
            Control[] rows = { estimatedTimeHeader, overallStatus, totalBar, actionTitle, actionDescription, actionBar };
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i].SetBounds(10, i == 0 ? 10 : 24 + i * 30, 440, i == 0 ? 38 : 24);
                Controls.Add(rows[i]);
            }
            refresh.Interval = 200;
            refresh.Tick += delegate { ShowValues(); };
            refresh.Start();
        }

        private void ShowValues()
        {
            overallStatus.Text = overallText;
            overallStatus.Visible = showOverall;
            totalBar.Visible = showTotal;
            actionTitle.Visible = showActionTitle;
            actionDescription.Visible = showActionDescription;
            actionBar.Visible = showAction;
            totalBar.Maximum = Math.Max(1, totalRange);
            totalBar.Value = Math.Min(totalValue, totalBar.Maximum);
        }

        public void SetOverallStatusText(string text) { overallText = text; }
        public void ShowOverallStatusLabel(bool show) { showOverall = show; }
        public void ShowTotalProgBar(bool show) { showTotal = show; }
        public void ShowActionDescriptionLabel(bool show) { showActionDescription = show; }
        public void ShowActionProgBar(bool show) { showAction = show; }
        public void ShowActionTitleLabel(bool show) { showActionTitle = show; }
        public void SetTotalProgressBarRange(int range) { totalRange = range; }
        public void SetTotalProgressBar(int value) { totalValue = value; }
    }

    /// <summary>Runs the listed product installers one after another on a worker thread.</summary>
    public class MultiProductInstaller : InstallStatusControl
    {
        protected SharedData m_SharedData;
        private readonly BaseDialog m_Dialog;
        private volatile bool installComplete, rebootRequired, cancelPending;
        private volatile uint retVal;

        public MultiProductInstaller(BaseDialog dlg, SharedData sd)
        {
            m_Dialog = dlg;
            m_SharedData = sd;
        }

        public bool InstallComplete { get { return installComplete; } }
        public uint RetVal { get { return retVal; } }
        public bool RebootRequired { get { return rebootRequired; } }
        public bool CancelPending { get { return cancelPending; } set { cancelPending = value; } }

        protected virtual List<ProductInstaller> GetProductsToInstall(SharedData sd, InstallStatusControl control) { return GetInstallProductList(sd, control); }
        protected virtual List<ProductInstaller> GetInstallProductList(SharedData sd, InstallStatusControl control) { return new List<ProductInstaller>(); }
        protected virtual List<ProductInstaller> GetUninstallProductList(SharedData sd, InstallStatusControl control) { return new List<ProductInstaller>(); }

        public void StartInstall()
        {
            List<ProductInstaller> installers = GetProductsToInstall(m_SharedData, this);
            new Thread(delegate () { RunInstallers(installers); }) { IsBackground = true }.Start();
        }

        private void RunInstallers(List<ProductInstaller> installers)
        {
            try
            {
                foreach (ProductInstaller pi in installers)
                {
                    if (cancelPending)
                    {
                        retVal = 1602;
                        break;
                    }
                    Logger.Log_Write("Installing " + pi.ProductName);
                    pi.StartInstall(m_Dialog);
                    while (!pi.m_bInstallDone)
                    {
                        Thread.Sleep(100);
                    }
                    if (pi.ErrorCode == 3010)
                    {
                        rebootRequired = true;
                    }
                    else if (pi.ErrorCode != 0)
                    {
                        Logger.Log_Error(pi.ProductName + " failed with " + pi.ErrorCode);
                        retVal = pi.ErrorCode;
                        m_SharedData.SetString("SHARED_STRING_FAILED_INSTALLER_ID", pi.InstallerID.ToString());
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log_Error(ex.ToString());
                retVal = 1603;
            }
            installComplete = true;
        }
    }

    /// <summary>Installs one product.</summary>
    public class ProductInstaller
    {
        protected SharedData m_SharedData;
        protected InstallStatusControl m_statusController;
        public volatile bool m_bInstallDone;
        protected uint m_nMsiReturnCode;
        private volatile uint errorCode;

        public ProductInstaller(SharedData data, InstallStatusControl statusController)
        {
            m_SharedData = data;
            m_statusController = statusController;
        }

        public string ProductName { get; set; }
        public string EstimatedInstallTime { get; set; }
        public int InstallerID { get; set; }
        public uint ErrorCode { get { return errorCode; } }

        public void SetErrorCode(uint code) { errorCode = code; }
        public virtual int StartInstall(BaseDialog dlg) { m_bInstallDone = true; return 0; }
        public virtual bool ProductNeedsToInstall() { return false; }
        public virtual bool ProductNeedsToUninstall() { return false; }
    }
}
