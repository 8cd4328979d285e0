using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Alvovio.IFrameSDK.Iframe2;



namespace Alvovio.BackupExec.SSRSeqDlgs
{
    /// <summary>
    /// Wizard page that shows the features from the shared SERIALINFO list as a tree under a single
    /// product root node. The first entry of featureList is the product itself and is never added
    /// as a child node.
    /// </summary>
    public class DlgChooseCustom : BaseDialog
    {
        private const int IMG_INDEX_EVAL = 4;
        private const int IMG_INDEX_EVAL_EXPIRED = 5;
        private const int IMG_INDEX_LICENSED = 6;
        private const int IMG_INDEX_NOT_AVAILABLE = 7;
        private const int IMG_INDEX_BEWS=8;

        private const int HEIGHT_EXPANDED = 387;
        private const int HEIGHT_CONTRACTED = 325;

        private TreeNode prevSelectedNode;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageListFeatureState;
        private System.Windows.Forms.ImageList imageListFeatureSelect;
        private System.Windows.Forms.Label labelOptions;
        private System.Windows.Forms.WebBrowser webBrowserDescription;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TreeView treeViewFeatures;
        private System.Windows.Forms.Panel descriptionPanel;

        public DlgChooseCustom()
        {
            InitializeComponent();
            StatusText = Resources.string_DLGSTATUS_CHOOSE_OPTIONS;
            SubTitle = Resources.string_DLGTITLE_CHOOSE_OPTIONS;
        }

        public override int OnShow()
        {
            // Build list of features
            BuildLocalComponentsList();

            return 0;
        }

        public override int OnBack()
        {
            // Before going back to previous dialog save the options' data if required
            SaveOptionsToSharedData();

            return 0;
        }

        protected void SaveOptionsToSharedData()
        {
            // Get the serial information.
            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            serialInformation.SaveOptionsToSharedData();
        }

        public override int SaveParamsToSharedData()
        {
            //We are going to save the stuff we don't want to be re-evaluated.
            SaveOptionsToSharedData();

            return base.SaveParamsToSharedData();
        }

        // Purpose		  : When a required feature is unselected, Install procedure stops.
        //					So before Next button is pressed during install, we will check if required features are selected.
        //					At least one of Console, Service or Browser has to be selected
        // Called by	  : OnNext() in the dialog object

        private bool CheckRequiredfeatures()
        {
            // Starts as true, so an exception while looking up features lets the user continue
            // rather than blocking them.
            bool bAllFeaturesSelected = true;
            try
            {
                FeatureItem consoleFeature = GetFeatureFromSwitch("/CONSOLE:");
                FeatureItem serviceFeature = GetFeatureFromSwitch("/SERVICE:");
                FeatureItem browserFeature = GetFeatureFromSwitch("/BROWSER:");

                bool bConsoleSelected = false;
                bool bServiceSelected = false;
                bool bBrowserSelected = false;

                if (consoleFeature != null)
                {
                    bConsoleSelected = consoleFeature.IsInstalling;
                }

                if (serviceFeature != null)
                {
                    bServiceSelected = serviceFeature.IsInstalling;
                }

                if (browserFeature != null)
                {
                    bBrowserSelected = browserFeature.IsInstalling;
                }

                // Fails only when all three are unselected or absent. A feature whose switch is
                // not in the list counts as unselected.
                if ((!bConsoleSelected) && (!bServiceSelected) && (!bBrowserSelected))
                {
                    bAllFeaturesSelected = false;
                }
            }
            catch (Exception e)
            {
                Logger.Log_Write("Exception while checking Feature status: " + e.Message);
            }

            return bAllFeaturesSelected;
        }

        public override int OnNext()
        {
            if (!CheckRequiredfeatures())
            {
                // The message lists all three alternatives because selecting any one of them
                // satisfies the check.
                string strError = String.Format(Resources.string_FEATUREMISSING_ERROR, "\n- " +  Resources.string_SSR_INST_FEATURE_CONSOLE
                    + "\n- " + Resources.string_SSR_INST_FEATURE_SERVICE + "\n- " + Resources.string_SSR_INST_FEATURE_BROWSER);

                Logger.Log_Error(strError);

                if (!Silent)
                {
                    Iframe.ShowErrorMessageBox(strError);
                }
                // Returning -1 keeps the wizard on this page. Silent installs log the error but
                // show no message box.
                return -1;
            }

            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            foreach (FeatureItem feature in serialInformation.featureList)
            {

                // Entry 0 is the product itself and is skipped. Every other feature that is
                // available, being installed and not yet set on the command line gets its switch
                // added with an empty value.
                if (serialInformation.featureList[0] != feature)
                {
                    if ((feature.CurrentStatus != -1) && feature.IsInstalling && (!m_sharedData.stringDictionary.ContainsKey(feature.Switch)))
                    {
                        m_sharedData.SetString(feature.Switch, "");
                    }
                }
            }

            return 0;
        }

        public override bool Pass()
        {
            bool bUsingTypicalInstall = m_sharedData.GetBool("SSR_BOOL_INSTALL_TYPICAL");

            //Pass it if its a typical install.
            if (bUsingTypicalInstall)
            {
                return true;
            }

            // Repair and uninstall runs skip this page, as does a typical install.
            if (m_sharedData.GetBool("BE_BOOL_INSTALL_REPAIR_MODE")) return true;

            if (m_sharedData.stringDictionary.ContainsKey("/UNINSTALL:"))
            {
                return true;
            }

            return false;
        }

        private void treeViewFeatures_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            /// If the node selected is the root node, we are going to
            /// modify the text for the Product Name
            if (e.Node != treeViewFeatures.Nodes[0] && e.Node.Level == 0)
                return;

            string strDescription = "";

            if (e.Node == treeViewFeatures.Nodes[0])
            {
                // The root node is a plain TreeNode, not a FeatureItem, so its description comes
                // from featureList entry 0.
                strDescription = serialInformation.featureList[0].GetHTMLDescription();
            }
            else
            {
                FeatureItem feature = (FeatureItem)e.Node;
                strDescription = feature.GetHTMLDescription();
            }

            /// If this form is visible, populate the feature description field
            /// with the feature the user just selected
            if ((Visible && e.Node.IsSelected ))
            {
                try
                {
                    // The DocumentText cannot be set until a document has been
                    // created. So create a new one just in case, to be certain.
                    if (webBrowserDescription.Document != null) //null at the first time. hence check.
                    {
                        webBrowserDescription.Document.OpenNew(true);
                        webBrowserDescription.Document.Write("New HTML Code");
                    }

                    // Set the HTML document text of the web browser contro;
                    webBrowserDescription.DocumentText = strDescription;

                }
                catch (Exception ex)
                {
                    Logger.Log_Warning("Error creating new doc in web browser: " + ex.Message);
                }

                /// Update the last node the user selected
                /// This is so a user doesn't have to re-select the last thing
                /// he selected for object (like a server) in the listview
                prevSelectedNode = e.Node;

                /// The item did not really change, but the node selected will "jump"
                /// to the next leaf node if you de-select the checkbox. (That's just how
                /// the native datagrid works.
                treeViewFeatures.Focus();
            }
        }

        /// Purpose       : Toggles the Selected state of a feature in the tree control.
        /// Parameters    : Node in which selected state needs to be toggled.
        /// Called By     : treeViewFeatures_NodeMouseClick() when Checkbox area is clicked
        ///                 treeViewFeatures_KeyPress() when spacebar of keyboard is pressed.

        private void ToggleTreeNodeCheckState(TreeNode node)
        {
            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            // Returns for any level-0 node, the root included. Only nested FeatureItem nodes can
            // be toggled.
            if ((node == treeViewFeatures.Nodes[0]) || ((node != treeViewFeatures.Nodes[0]) && (node.Level == 0)))
                return;

            FeatureItem feature = (FeatureItem)node;

            // A status of -1 marks a feature that cannot be toggled here.
            if (feature.CurrentStatus == -1)
                return;

            if (feature.CurrentStatus == FeatureItem.INCLUDE_THIS_FEATURE)
            {
                feature.CurrentStatus = FeatureItem.DO_NOT_INCLUDE_THIS_FEATURE;
            }
            else
            {
                feature.CurrentStatus = FeatureItem.INCLUDE_THIS_FEATURE;
            }

            // GRO and AGENT are nested under the console node, so selecting either one also forces
            // the console on.
            if ((feature.Switch == "/GRO:") || (feature.Switch == "/AGENT:"))
            {
                int consoleIdx = GetNodeIndexFromSwitch("/CONSOLE:");
                if (consoleIdx >= 0)
                {
                    // The index is into featureList, where entry 0 is the product. Tree children
                    // start at the second entry, so index 3 maps to child 2.
                    FeatureItem consoleFeature = (FeatureItem)treeViewFeatures.Nodes[0].Nodes[consoleIdx - 1];
                    if ((consoleFeature.IsInstalling == false) && (feature.IsInstalling == true))
                    {
                        consoleFeature.CurrentStatus = FeatureItem.INCLUDE_THIS_FEATURE;
                    }
                }
            }


            // Clearing the console clears its first two children, which the build step places
            // there (GRO and AGENT). This assumes the console node has at least two children.
            if (feature.Switch == "/CONSOLE:" && feature.IsInstalling == false)
            {
                FeatureItem childFeature = (FeatureItem)feature.Nodes[0];
                childFeature.CurrentStatus = FeatureItem.DO_NOT_INCLUDE_THIS_FEATURE;

                childFeature = (FeatureItem)feature.Nodes[1];
                childFeature.CurrentStatus = FeatureItem.DO_NOT_INCLUDE_THIS_FEATURE;
            }

            /// Select the curr node to force the treeview to update w/ the current
            /// node index (which could have changed above).
            treeViewFeatures.SelectedNode = node;
        }

        /// Purpose       : Called when a node in the treeview got clicked.
        /// Called By     : Form
        private void treeViewFeatures_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            /// If the user clicks on the node where the check img is...
            Rectangle r = e.Node.Bounds;

            // Only clicks in the band 20 to 35 pixels left of the node text toggle the check. For
            // a node at X=100, that means 65 < X < 80.
            if ((r.X - 35 < e.X) && (e.X < r.X - 20))
            {
                ToggleTreeNodeCheckState(e.Node);
            }
        }

        /// Purpose       : Called when user presses any key within the feature list.
        /// Parameters    : keypress event
        /// Called By     : treeview_keypress
        private void treeViewFeatures_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 32 is the space character.
            if (e.KeyChar == 32)    // spacebar represents a selection - "toggle"
            {
                TreeNode selectedNode = treeViewFeatures.SelectedNode;
                if (selectedNode == null)
                    return;

                ToggleTreeNodeCheckState(selectedNode);
            }
        }

        /// Purpose                 : Builds the list of local features for column treeview
        /// Called By				: OnShow()
        private bool BuildLocalComponentsList()
        {
            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            // BuildingList is set while nodes are being added and reset at the end. An exception
            // in between leaves it set.
            serialInformation.BuildingList = true;

            // Clear the tree view.
            treeViewFeatures.Nodes.Clear();

            TreeNode nodeParent = new TreeNode(Resources.string_PRODUCT_NAME);
            nodeParent.SelectedImageIndex = nodeParent.ImageIndex = IMG_INDEX_BEWS;
            treeViewFeatures.Nodes.Add(nodeParent);
            treeViewFeatures.SelectedNode = nodeParent;

            foreach (FeatureItem feature in serialInformation.featureList)
            {
                // Add every feature except the product entry itself
                if (serialInformation.featureList[0] != feature)
                {
                    // GRO and AGENT go under the console node, using the same index-minus-one
                    // mapping as the toggle code. If there is no console entry, they are left out
                    // of the tree. The Parent check keeps a rebuild from adding the same node
                    // twice.
                    if ((feature.Switch == "/GRO:") || (feature.Switch == "/AGENT:"))
                    {
                        int consoleIdx = GetNodeIndexFromSwitch("/CONSOLE:");
                        if (consoleIdx >= 0)
                        {
                            if(feature.Parent != nodeParent.Nodes[consoleIdx - 1])
                                nodeParent.Nodes[consoleIdx - 1].Nodes.Add(feature);
                        }
                    }
                    else
                    {
                        nodeParent.Nodes.Add(feature);
                    }
                }
            }

            // Expand.
            nodeParent.ExpandAll();

            serialInformation.BuildingList = false;

            return true;
        }

        //Purpose       : Gets the index of node from featurelist for the given switch
        //Called By     : ToggleTreeNodeCheckState and BuildLocalComponentsList
        public int GetNodeIndexFromSwitch(string strSwitch)
        {
            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            // This searches only the first iFeatureCount entries and returns the first match, or
            // -1 if none match.
            for (int idx = 0; idx < serialInformation.iFeatureCount; idx++)
            {
                if (serialInformation.featureList[idx].Switch == strSwitch)
                {
                    return idx;
                }
            }
            return -1;
        }

        //Purpose       : Gets the feature from featurelist for the given switch
        //Called By     : CheckRequiredfeatures
        public FeatureItem GetFeatureFromSwitch(string strSwitch)
        {
            SSRInstInfo serialInformation = (SSRInstInfo)m_sharedData.GetObject("SERIALINFO");

            for (int idx = 0; idx < serialInformation.iFeatureCount; idx++)
            {
                if (serialInformation.featureList[idx].Switch == strSwitch)
                {
                    return serialInformation.featureList[idx];
                }
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgChooseCustom));
            this.imageListFeatureSelect = new System.Windows.Forms.ImageList(this.components);
            this.imageListFeatureState = new System.Windows.Forms.ImageList(this.components);
            this.labelOptions = new System.Windows.Forms.Label();
            this.webBrowserDescription = new System.Windows.Forms.WebBrowser();
            this.labelDescription = new System.Windows.Forms.Label();
            this.treeViewFeatures = new System.Windows.Forms.TreeView();
            this.descriptionPanel = new System.Windows.Forms.Panel();
            this.descriptionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListFeatureSelect
            // 
            this.imageListFeatureSelect.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFeatureSelect.ImageStream")));
            this.imageListFeatureSelect.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListFeatureSelect.Images.SetKeyName(0, "feature_unselected.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(1, "feature_selected.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(2, "feature_removed.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(3, "feature_selected.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(4, "options_evaluation.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(5, "options_expired.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(6, "options_licensed.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(7, "options_not4eval.bmp");
            this.imageListFeatureSelect.Images.SetKeyName(8, "icn_BESRtray_16.bmp");
            // 
            // imageListFeatureState
            // 
            this.imageListFeatureState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFeatureState.ImageStream")));
            this.imageListFeatureState.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListFeatureState.Images.SetKeyName(0, "feature_excluded.bmp");
            this.imageListFeatureState.Images.SetKeyName(1, "feature_included.bmp");
            this.imageListFeatureState.Images.SetKeyName(2, "feature_disabled.bmp");
            this.imageListFeatureState.Images.SetKeyName(3, "feature_partial.bmp");
            // 
            // labelOptions
            // 
            resources.ApplyResources(this.labelOptions, "labelOptions");
            this.labelOptions.Name = "labelOptions";
            // 
            // webBrowserDescription
            // 
            this.webBrowserDescription.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.webBrowserDescription, "webBrowserDescription");
            this.webBrowserDescription.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserDescription.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserDescription.Name = "webBrowserDescription";
            this.webBrowserDescription.TabStop = false;
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // treeViewFeatures
            // 
            this.treeViewFeatures.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewFeatures.HideSelection = false;
            resources.ApplyResources(this.treeViewFeatures, "treeViewFeatures");
            this.treeViewFeatures.ImageList = this.imageListFeatureSelect;
            this.treeViewFeatures.Name = "treeViewFeatures";
            this.treeViewFeatures.ShowNodeToolTips = true;
            this.treeViewFeatures.StateImageList = this.imageListFeatureState;
            this.treeViewFeatures.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFeatures_AfterSelect);
            this.treeViewFeatures.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewFeatures_NodeMouseClick);
            this.treeViewFeatures.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.treeViewFeatures_KeyPress);
            // 
            // descriptionPanel
            // 
            this.descriptionPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.descriptionPanel.Controls.Add(this.webBrowserDescription);
            resources.ApplyResources(this.descriptionPanel, "descriptionPanel");
            this.descriptionPanel.Name = "descriptionPanel";
            // 
            // DlgChooseCustom
            // 
            this.AlreadyShown = true;
            this.Controls.Add(this.descriptionPanel);
            this.Controls.Add(this.labelOptions);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.treeViewFeatures);
            this.Name = "DlgChooseCustom";
            resources.ApplyResources(this, "$this");
            this.descriptionPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // Purpose		  : Used in sorting the nodes by alphabetical order

        public class NodeSorter : System.Collections.IComparer
        {
            // Method		  : Compare
            // Parameters	  : Nodes to be compared
            // Return		  : 1 if x > y
            //					0 if x == y
            //				 :-1 if x < y
            public int Compare(object x, object y)
            {
                TreeNode tx = x as TreeNode;
                TreeNode ty = y as TreeNode;

                // Level-0 nodes are ordered by reverse position in the root collection, so they
                // never return 0. Nodes at deeper levels are compared by their text.
                if ((tx.Level == 0) || (ty.Level == 0))
                {
                    /// When we're sorting feature levels, sort in
                    /// the opposite order of how the switches apear
                    /// in the MSI (if the switch appears first in the MSI
                    /// place it at the end of the level).
                    int iX;
                    int iY;
                    if ((tx.Level == 0) || (ty.Level == 0))
                    {
                        iX = tx.TreeView.Nodes.IndexOf(ty);
                        iY = tx.TreeView.Nodes.IndexOf(tx);
                    }
                    else
                    {
                        iX = tx.Parent.Nodes.IndexOf(tx);
                        iY = ty.Parent.Nodes.IndexOf(ty);
                    }
                    if (iX > iY)
                    {
                        return 1;
                    }
                    return -1;
                }

                return string.Compare(tx.Text, ty.Text);
            }
        }
    }
}
