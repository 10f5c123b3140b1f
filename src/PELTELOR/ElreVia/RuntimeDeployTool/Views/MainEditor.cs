/*
 * Builds the editor's layout: an owner-drawn vertical tab control with three white pages sits
 * inside a wrapper panel, with sizes and text taken from the form's resources. It also hooks up
 * the load and tab-selection handlers, which size the panel's scroll area to the shown tab.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool.Views
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.IO;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.RuntimeDeployTool.Data;
    using PELTELOR.ElreVia.RuntimeDeployTool.Device;
    using ELREVIA.VirtualPlcCommunicator;
    using Microsoft.Win32;

    partial class MainEditor : UserControl, IView
    {
        private IContainer components;


        /// <summary>
        /// Pages are added as Communication, Deployment, Operation; the selection handler looks up
        /// _allTabs by SelectedIndex, and _allTabs is filled in that same order, so reordering
        /// pages here needs the same change there.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainEditor));
            this._tabControl = new PELTELOR.ElreVia.Controls.Controls.VerticalTabControl();
            this.tabPageDeployment = new System.Windows.Forms.TabPage();
            this.tabPageOperation = new System.Windows.Forms.TabPage();
            this.wrapper_panel = new System.Windows.Forms.Panel();
            this.tabPageCommunication = new System.Windows.Forms.TabPage();
            this._tabControl.SuspendLayout();
            this.wrapper_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this.tabPageCommunication);
            this._tabControl.Controls.Add(this.tabPageDeployment);
            this._tabControl.Controls.Add(this.tabPageOperation);
            this._tabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this._tabControl.HotTrack = true;
            this._tabControl.MarkerColor = System.Drawing.SystemColors.Highlight;
            this._tabControl.Multiline = true;
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this._tabControl.SelectedIndexChanged += new System.EventHandler(this._tabControl_SelectedIndexChanged);
            // 
            // tabPageDeployment
            // 
            resources.ApplyResources(this.tabPageDeployment, "tabPageDeployment");
            this.tabPageDeployment.BackColor = System.Drawing.Color.White;
            this.tabPageDeployment.Name = "tabPageDeployment";
            // 
            // tabPageOperation
            // 
            resources.ApplyResources(this.tabPageOperation, "tabPageOperation");
            this.tabPageOperation.BackColor = System.Drawing.Color.White;
            this.tabPageOperation.Name = "tabPageOperation";
            // 
            // wrapper_panel
            // 
            resources.ApplyResources(this.wrapper_panel, "wrapper_panel");
            this.wrapper_panel.Controls.Add(this._tabControl);
            this.wrapper_panel.Name = "wrapper_panel";
            // 
            // tabPageCommunication
            // 
            resources.ApplyResources(this.tabPageCommunication, "tabPageCommunication");
            this.tabPageCommunication.BackColor = System.Drawing.Color.White;
            this.tabPageCommunication.Name = "tabPageCommunication";
            // 
            // MainEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.wrapper_panel);
            this.Name = "MainEditor";
            this.Load += new System.EventHandler(this.MainEditor_Load);
            this._tabControl.ResumeLayout(false);
            this.wrapper_panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((this.components != null))
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Properties

        private VerticalTabControl _tabControl;
        private System.Windows.Forms.TabPage tabPageDeployment;
        private System.Windows.Forms.TabPage tabPageOperation;
        private Panel wrapper_panel;
        private System.Windows.Forms.TabPage tabPageCommunication;
        #endregion Properties
    }
}
