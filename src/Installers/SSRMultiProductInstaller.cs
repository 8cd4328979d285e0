namespace Alvovio.BackupExec.SSRSeqDlgs.Installers
{
    using System;
    using System.Collections.Generic;
    using IFrameSDK.Iframe2;
    using System.ComponentModel;

    public class SSRMultiProductInstaller : MultiProductInstaller
    {
        /// <summary>
        /// Attaches a control designer to the current instance.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Boolean flag.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class is always disposed, whatever the value of disposing.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the Components.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SSRMultiProductInstaller" /> class.
        /// </summary>
        /// <param name="dlg">Dialog object.</param>
        /// <param name="sd">Shared data.</param>
        public SSRMultiProductInstaller(BaseDialog dlg, SharedData sd)
            : base(dlg, sd)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the Products to Install.
        /// </summary>
        /// <param name="sd">Shared data.</param>
        /// <param name="control">Control to handle install status.</param>
        /// <returns>List of product installers.</returns>
        protected override List<ProductInstaller> GetProductsToInstall(SharedData sd, InstallStatusControl control)
        {
            // The mode is picked only by whether the "/UNINSTALL:" key is present in the shared
            // string dictionary; its value is not read here, so any value, even empty, selects
            // removal.
            if (m_SharedData.stringDictionary.ContainsKey("/UNINSTALL:"))
            {
                // The header text is set before the list is built, so the screen shows the right
                // mode even when the list comes back empty.
                estimatedTimeHeader.Text = Resources.string_UninstallheaderText;
                return GetUninstallProductList(sd, control);
            }
            else
            {
                estimatedTimeHeader.Text = Resources.string_installheaderText;
                return GetInstallProductList(sd, control);
            }
        }

        /// <summary>
        /// Gets the list of products to install.
        /// </summary>
        /// <param name="sd">Shared data.</param>
        /// <param name="control">Control to handle install status.</param>
        /// <returns>List of product installers.</returns>
        protected override List<ProductInstaller> GetInstallProductList(SharedData sd, InstallStatusControl control)
        {
            List<ProductInstaller> installers = new List<ProductInstaller>();

            // The runtime prerequisite is checked and queued before the main product, so it is
            // installed first when both are needed.
            ProductInstaller pi = new DotNetInstaller(sd, control);
            // Each package is added only if it reports that it still needs installing; when
            // neither does, an empty list is returned.
            if (pi.ProductNeedsToInstall())
            {
                installers.Add(pi);
            }

            pi = new SSRInstaller(sd, control);
            if (pi.ProductNeedsToInstall())
            {
                installers.Add(pi);
            }
            return installers;
        }

        /// <summary>
        /// Gets the list of products to uninstall.
        /// </summary>
        /// <param name="sd">Shared data.</param>
        /// <param name="control">Control to handle install status.</param>
        /// <returns>List of product installers.</returns>
        protected override List<ProductInstaller> GetUninstallProductList(SharedData sd, InstallStatusControl control)
        {
            List<ProductInstaller> installers = new List<ProductInstaller>();

            // Removal lists only the main product; the runtime prerequisite is never removed by
            // this installer.
            ProductInstaller pi = new SSRInstaller(sd, control);
            if (pi.ProductNeedsToUninstall())
            {
                installers.Add(pi);
            }

            return installers;
        }
    }
}
