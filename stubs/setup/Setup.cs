// Stand-in for the maker's setup.exe host: loads the SSRSeqDlgs plug-in beside it and runs its pages,
// in a wizard window or, with /S:, without one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.IFrameSDK.Iframe2;

namespace Alvovio.IFrameSDK
{
    public static class Setup
    {
        [STAThread]
        public static int Main(string[] args)
        {
            SharedData sd = new SharedData();
            bool silent = false;
            try
            {
                // Switches go into shared data first: InitSharedData reads /S: and /UNINSTALL: from there.
                foreach (string arg in args)
                {
                    string name = ArgsDataParser.SwitchName(arg);
                    if (name.EndsWith(":"))
                    {
                        sd.SetString(name, arg.Substring(name.Length));
                    }
                }
                silent = sd.stringDictionary.ContainsKey("/S:");
                IProductSequence seq = LoadSequence();
                if (Array.IndexOf(args, "/?") >= 0)
                {
                    Console.WriteLine("Help: " + seq.GetHtmlHelpUrl());
                    return 0;
                }
                if (!seq.ValidateCmdLine() || !seq.InitSharedData(sd))
                {
                    return ExitCode(sd);
                }
                LogSharedData(sd);
                List<BaseDialog> dialogs = seq.GetDialogs();
                if (silent)
                {
                    RunSilent(sd, dialogs);
                }
                else
                {
                    Application.EnableVisualStyles();
                    Exception failure = null;
                    Application.ThreadException += delegate (object s, System.Threading.ThreadExceptionEventArgs e)
                    {
                        failure = e.Exception;
                        Application.Exit();
                    };
                    Application.Run(new Wizard(sd, dialogs));
                    if (failure != null) throw failure;
                }
                return ExitCode(sd);
            }
            catch (Exception ex)
            {
                Logger.Log_Error("Setup failed: " + ex);
                if (!silent)
                {
                    Iframe.ShowErrorMessageBox(ex.Message);
                }
                return 1603;
            }
        }

        private static IProductSequence LoadSequence()
        {
            Assembly plugin = Assembly.LoadFrom(Path.Combine(Application.StartupPath, "SSRSeqDlgs.dll"));
            foreach (Type type in plugin.GetTypes())
            {
                if (typeof(IProductSequence).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    return (IProductSequence)Activator.CreateInstance(type);
                }
            }
            throw new InvalidOperationException("SSRSeqDlgs.dll holds no product sequence");
        }

        /// <summary>BE_INT_INSTALL_RETVAL where set, else SHARED_INT_RETURNCODE; the log keeps it whole.</summary>
        public static int ExitCode(SharedData sd)
        {
            LogSharedData(sd);
            int code = sd.GetInt("SHARED_INT_RETURNCODE", 1602);
            if (sd.stringDictionary.ContainsKey("BE_INT_INSTALL_RETVAL"))
            {
                code = sd.GetInt("BE_INT_INSTALL_RETVAL");
            }
            Logger.Log_Write("Setup exit code: " + code);
            return code;
        }

        private static void LogSharedData(SharedData sd)
        {
            foreach (KeyValuePair<string, string> pair in sd.stringDictionary)
            {
                Logger.Log_Write("SharedData " + pair.Key + "=" + pair.Value);
            }
        }

        /// <summary>Runs the pages without a window; a nonzero OnNext ends setup as failed.</summary>
        public static bool RunSilent(SharedData sd, List<BaseDialog> dialogs)
        {
            Wizard.Attach(sd, dialogs, new NoWindow());
            foreach (BaseDialog dlg in dialogs)
            {
                if (dlg.Pass())
                {
                    continue;
                }
                Logger.Log_Write("Silent page: " + dlg.GetType().Name);
                dlg.OnShow();
                dlg.SaveParamsToSharedData();
                if (dlg.OnNext() != 0)
                {
                    Logger.Log_Error("Setup ended on page " + dlg.GetType().Name);
                    return false;
                }
            }
            return true;
        }

        private class NoWindow : IDlgController
        {
            public void SetCurrentDlgValues() { }
            public void SimulateNextClick() { }
        }
    }

    /// <summary>The wizard window: texts, the page, and Back, Next, Cancel and Print.</summary>
    public class Wizard : Form, IDlgController
    {
        private readonly SharedData sd;
        private readonly List<BaseDialog> dialogs;
        private readonly Stack<BaseDialog> shown = new Stack<BaseDialog>();
        private readonly Label status = new Label(), subTitle = new Label();
        private readonly Panel page = new Panel();
        private readonly Button back = new Button(), next = new Button(), cancel = new Button(), print = new Button();

        public Wizard(SharedData sd, List<BaseDialog> dialogs)
        {
            this.sd = sd;
            this.dialogs = dialogs;
            Attach(sd, dialogs, this);
            ClientSize = new Size(520, 470);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            status.SetBounds(10, 6, 500, 36);
            status.Font = new Font(Font, FontStyle.Bold);
            subTitle.SetBounds(10, 42, 500, 22);
            page.SetBounds(10, 66, 500, 350);
            print.SetBounds(10, 428, 90, 30);
            back.SetBounds(230, 428, 90, 30);
            next.SetBounds(325, 428, 90, 30);
            cancel.SetBounds(420, 428, 90, 30);
            print.Text = "Print";
            back.Text = "< Back";
            cancel.Text = "Cancel";
            print.Click += delegate { CurrentPage.onMiscButton(); };
            back.Click += delegate { Back(); };
            next.Click += delegate { Next(); };
            cancel.Click += delegate { Cancel(); };
            Controls.AddRange(new Control[] { status, subTitle, page, print, back, next, cancel });
            BaseDialog first = dialogs.Find(d => !d.Pass());
            if (first == null)
            {
                Finished = true;
                Load += delegate { Close(); };
                return;
            }
            first.OnShow();
            Display(first);
        }

        public static void Attach(SharedData sd, List<BaseDialog> dialogs, IDlgController controller)
        {
            foreach (BaseDialog dlg in dialogs)
            {
                dlg.m_sharedData = sd;
                dlg.m_DlgController = controller;
            }
        }

        public BaseDialog CurrentPage { get { return shown.Count > 0 ? shown.Peek() : null; } }
        public bool Finished { get; private set; }

        private void Display(BaseDialog dlg)
        {
            shown.Push(dlg);
            page.Controls.Clear();
            dlg.Location = Point.Empty;
            page.Controls.Add(dlg);
            SetCurrentDlgValues();
        }

        public void SetCurrentDlgValues()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(SetCurrentDlgValues));
                return;
            }
            BaseDialog dlg = CurrentPage;
            if (dlg == null) return;
            Text = sd.GetString("SHARED_STRING_WINDOW_TITLE");
            status.Text = dlg.StatusText;
            subTitle.Text = dlg.SubTitle;
            next.Text = string.IsNullOrEmpty(dlg.NextButtonText) ? "Next >" : dlg.NextButtonText;
            next.Visible = dlg.ShowNext;
            next.Enabled = dlg.EnableNext;
            back.Visible = dlg.ShowBack;
            back.Enabled = shown.Count > 1;
            cancel.Visible = dlg.ShowCancel;
            cancel.Enabled = dlg.EnableCancel;
            print.Visible = dlg.ShowMisc;
        }

        public void SimulateNextClick()
        {
            BeginInvoke(new MethodInvoker(Next));
        }

        public void Next()
        {
            BaseDialog dlg = CurrentPage;
            dlg.SaveParamsToSharedData();
            if (dlg.OnNext() != 0) return;
            for (int i = dialogs.IndexOf(dlg) + 1; i < dialogs.Count; i++)
            {
                if (!dialogs[i].Pass())
                {
                    dialogs[i].OnShow();
                    Display(dialogs[i]);
                    return;
                }
            }
            Finished = true;
            Close();
        }

        public void Back()
        {
            if (shown.Count < 2) return;
            CurrentPage.OnBack();
            shown.Pop();
            Display(shown.Pop());
        }

        public void Cancel()
        {
            if (CurrentPage.OnCancel() != 0) return;
            if (MessageBox.Show(sd.GetString("SHARED_STRING_CANCEL_TEXT"), sd.GetString("SHARED_STRING_CANCEL_TITLE"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Close();
            }
        }
    }
}
