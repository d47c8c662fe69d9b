namespace SimulationSetup
{
    partial class SimulationSetup
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationSetup));
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1_Connection = new System.Windows.Forms.ToolStripButton();
            this.AddKNXIPDeviceButton = new System.Windows.Forms.ToolStripButton();
            this.AddKNXIPRouterButton = new System.Windows.Forms.ToolStripButton();
            this.AddKNXnetRouterButton = new System.Windows.Forms.ToolStripButton();
            this.AddSwitchButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripTextBox1 = new global::SimulationSetup.ToolStripNumericTextBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonRun = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAnalyse = new System.Windows.Forms.ToolStripButton();
            this.workSpace1 = new global::SimulationSetup.WorkSpace();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newProjectToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.importProjectToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newProjectToolStripMenuItem
            // 
            this.newProjectToolStripMenuItem.Name = "newProjectToolStripMenuItem";
            this.newProjectToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.newProjectToolStripMenuItem.Text = "New Project";
            this.newProjectToolStripMenuItem.Click += new System.EventHandler(this.newProjectToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.saveToolStripMenuItem.Text = "Save Project";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // importProjectToolStripMenuItem
            // 
            this.importProjectToolStripMenuItem.Name = "importProjectToolStripMenuItem";
            this.importProjectToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.importProjectToolStripMenuItem.Text = "Import Project";
            this.importProjectToolStripMenuItem.Click += new System.EventHandler(this.importProjectToolStripMenuItem_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(792, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1_Connection,
            this.AddKNXIPDeviceButton,
            this.AddKNXIPRouterButton,
            this.AddKNXnetRouterButton,
            this.AddSwitchButton,
            this.toolStripTextBox1,
            this.toolStripSeparator1,
            this.toolStripButtonRun,
            this.toolStripButtonAnalyse});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(792, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.toolStrip1_MouseClick);
            // 
            // toolStripButton1_Connection
            // 
            this.toolStripButton1_Connection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1_Connection.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1_Connection.Image")));
            this.toolStripButton1_Connection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1_Connection.Name = "toolStripButton1_Connection";
            this.toolStripButton1_Connection.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1_Connection.Text = "Connection";
            this.toolStripButton1_Connection.Click += new System.EventHandler(this.toolStripButton1_Connection_Click);
            // 
            // AddKNXIPDeviceButton
            // 
            this.AddKNXIPDeviceButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddKNXIPDeviceButton.Name = "AddKNXIPDeviceButton";
            this.AddKNXIPDeviceButton.Size = new System.Drawing.Size(78, 22);
            this.AddKNXIPDeviceButton.Text = "KNX IP Device";
            this.AddKNXIPDeviceButton.ToolTipText = "Left Click for single Device "; 
            this.AddKNXIPDeviceButton.Click += new System.EventHandler(this.AddKNXIPDeviceButton_Click);
            // 
            // AddKNXIPRouterButton
            // 
            this.AddKNXIPRouterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddKNXIPRouterButton.Name = "AddKNXIPRouterButton";
            this.AddKNXIPRouterButton.Size = new System.Drawing.Size(79, 22);
            this.AddKNXIPRouterButton.Text = "KNX IP Router";
            this.AddKNXIPRouterButton.Click += new System.EventHandler(this.AddKNXIPRouterButton_Click);
            // 
            // AddKNXnetRouterButton
            // 
            this.AddKNXnetRouterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddKNXnetRouterButton.Name = "AddKNXnetRouterButton";
            this.AddKNXnetRouterButton.Size = new System.Drawing.Size(82, 22);
            this.AddKNXnetRouterButton.Text = "KNXnet Router";
            this.AddKNXnetRouterButton.Click += new System.EventHandler(this.AddKNXnetRouterButton_Click);
            // 
            // AddSwitchButton
            // 
            this.AddSwitchButton.Image = ((System.Drawing.Image)(resources.GetObject("AddSwitchButton.Image")));
            this.AddSwitchButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddSwitchButton.Name = "AddSwitchButton";
            this.AddSwitchButton.Size = new System.Drawing.Size(58, 22);
            this.AddSwitchButton.Text = "Switch";
            this.AddSwitchButton.Click += new System.EventHandler(this.AddSwitchButton_Click);
            // 
            // toolStripTextBox1
            // 
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            this.toolStripTextBox1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStripTextBox1.Size = new System.Drawing.Size(40, 25);
            this.toolStripTextBox1.Text = "1";
            this.toolStripTextBox1.ToolTipText = "Simulation time end [s]";
            this.toolStripTextBox1.TextChanged += new System.EventHandler(this.toolStripTextBox1_TextChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonRun
            // 
            this.toolStripButtonRun.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRun.Image")));
            this.toolStripButtonRun.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRun.Name = "toolStripButtonRun";
            this.toolStripButtonRun.Size = new System.Drawing.Size(67, 22);
            this.toolStripButtonRun.Text = "Simulate";
            this.toolStripButtonRun.Click += new System.EventHandler(this.toolStripButtonRun_Click);
            // 
            // toolStripButtonAnalyse
            // 
            this.toolStripButtonAnalyse.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAnalyse.Image")));
            this.toolStripButtonAnalyse.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAnalyse.Name = "toolStripButtonAnalyse";
            this.toolStripButtonAnalyse.Size = new System.Drawing.Size(65, 22);
            this.toolStripButtonAnalyse.Text = "Analyze";
            this.toolStripButtonAnalyse.Click += new System.EventHandler(this.toolStripButtonAnalyse_Click);
            // 
            // workSpace1
            // 
            this.workSpace1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.workSpace1.BackColor = System.Drawing.Color.AliceBlue;
            this.workSpace1.Location = new System.Drawing.Point(0, 52);
            this.workSpace1.Name = "workSpace1";
            this.workSpace1.NumberOfDevices = 0u;
            this.workSpace1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.workSpace1.Size = new System.Drawing.Size(792, 714);
            this.workSpace1.TabIndex = 2;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // SimulationSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(792, 766);
            this.Controls.Add(this.workSpace1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "SimulationSetup";
            this.Text = "SimulationBuilder";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SimulationSetup_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton AddKNXIPDeviceButton;
        private System.Windows.Forms.ToolStripButton AddKNXIPRouterButton;
        private System.Windows.Forms.ToolStripButton AddKNXnetRouterButton;
        private WorkSpace workSpace1;
        private System.Windows.Forms.ToolStripButton toolStripButton1_Connection;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private ToolStripNumericTextBox toolStripTextBox1;
        private System.Windows.Forms.ToolStripButton AddSwitchButton;
        
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ToolStripButton toolStripButtonRun;
        private System.Windows.Forms.ToolStripButton toolStripButtonAnalyse;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem importProjectToolStripMenuItem;
    }
}
