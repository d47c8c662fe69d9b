namespace SimulationSetup
{
    partial class SettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.checkBoxAutoSave = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxINI = new System.Windows.Forms.CheckBox();
            this.checkBoxXML = new System.Windows.Forms.CheckBox();
            this.checkBoxNED = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.buttonPathVariables = new System.Windows.Forms.Button();
            this.labelSetPath = new System.Windows.Forms.Label();
            this.buttonName = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(279, 346);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.checkBoxAutoSave);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.checkBoxINI);
            this.tabPage1.Controls.Add(this.checkBoxXML);
            this.tabPage1.Controls.Add(this.checkBoxNED);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(271, 320);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "save settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoSave
            // 
            this.checkBoxAutoSave.AutoSize = true;
            this.checkBoxAutoSave.Checked = true;
            this.checkBoxAutoSave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoSave.Location = new System.Drawing.Point(15, 164);
            this.checkBoxAutoSave.Name = "checkBoxAutoSave";
            this.checkBoxAutoSave.Size = new System.Drawing.Size(100, 17);
            this.checkBoxAutoSave.TabIndex = 4;
            this.checkBoxAutoSave.Text = "save before run";
            this.toolTip1.SetToolTip(this.checkBoxAutoSave, "saves files automatically before starting simulation");
            this.checkBoxAutoSave.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(52, 107);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(169, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "! nothing will be saved !";
            this.label1.Visible = false;
            // 
            // checkBoxINI
            // 
            this.checkBoxINI.AutoSize = true;
            this.checkBoxINI.Checked = true;
            this.checkBoxINI.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxINI.Location = new System.Drawing.Point(15, 72);
            this.checkBoxINI.Name = "checkBoxINI";
            this.checkBoxINI.Size = new System.Drawing.Size(118, 17);
            this.checkBoxINI.TabIndex = 2;
            this.checkBoxINI.Text = "save to omnetpp.ini";
            this.checkBoxINI.UseVisualStyleBackColor = true;
            this.checkBoxINI.CheckedChanged += new System.EventHandler(this.checkBoxINI_CheckedChanged);
            // 
            // checkBoxXML
            // 
            this.checkBoxXML.AutoSize = true;
            this.checkBoxXML.Checked = true;
            this.checkBoxXML.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxXML.Location = new System.Drawing.Point(15, 49);
            this.checkBoxXML.Name = "checkBoxXML";
            this.checkBoxXML.Size = new System.Drawing.Size(86, 17);
            this.checkBoxXML.TabIndex = 1;
            this.checkBoxXML.Text = "save to XML";
            this.checkBoxXML.UseVisualStyleBackColor = true;
            this.checkBoxXML.CheckedChanged += new System.EventHandler(this.checkBoxXML_CheckedChanged);
            // 
            // checkBoxNED
            // 
            this.checkBoxNED.AutoSize = true;
            this.checkBoxNED.Checked = true;
            this.checkBoxNED.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNED.Location = new System.Drawing.Point(15, 26);
            this.checkBoxNED.Name = "checkBoxNED";
            this.checkBoxNED.Size = new System.Drawing.Size(87, 17);
            this.checkBoxNED.TabIndex = 0;
            this.checkBoxNED.Text = "save to NED";
            this.checkBoxNED.UseVisualStyleBackColor = true;
            this.checkBoxNED.CheckedChanged += new System.EventHandler(this.checkBoxNED_CheckedChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.buttonPathVariables);
            this.tabPage2.Controls.Add(this.labelSetPath);
            this.tabPage2.Controls.Add(this.buttonName);
            this.tabPage2.Controls.Add(this.button1);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.textBox2);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.textBox1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(271, 320);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Project settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // buttonPathVariables
            // 
            this.buttonPathVariables.Location = new System.Drawing.Point(19, 194);
            this.buttonPathVariables.Name = "buttonPathVariables";
            this.buttonPathVariables.Size = new System.Drawing.Size(91, 22);
            this.buttonPathVariables.TabIndex = 7;
            this.buttonPathVariables.Text = "Set Path Variables";
            this.buttonPathVariables.UseVisualStyleBackColor = true;
            this.buttonPathVariables.Click += new System.EventHandler(this.buttonPathVariables_Click);
            // 
            // labelSetPath
            // 
            this.labelSetPath.AutoSize = true;
            this.labelSetPath.Location = new System.Drawing.Point(16, 178);
            this.labelSetPath.Name = "labelSetPath";
            this.labelSetPath.Size = new System.Drawing.Size(29, 13);
            this.labelSetPath.TabIndex = 6;
            this.labelSetPath.Text = "Path";
            // 
            // buttonName
            // 
            this.buttonName.Enabled = false;
            this.buttonName.Location = new System.Drawing.Point(213, 26);
            this.buttonName.Name = "buttonName";
            this.buttonName.Size = new System.Drawing.Size(36, 20);
            this.buttonName.TabIndex = 5;
            this.buttonName.Text = "set";
            this.buttonName.UseVisualStyleBackColor = true;
            this.buttonName.Click += new System.EventHandler(this.buttonName_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(213, 92);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(36, 20);
            this.button1.TabIndex = 4;
            this.button1.Text = "set";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Project folder";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(19, 92);
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new System.Drawing.Size(192, 20);
            this.textBox2.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(119, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Project name: <not set>";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(19, 27);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(192, 20);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(303, 370);
            this.Controls.Add(this.tabControl1);
            this.Name = "SettingsForm";
            this.Text = "Settings";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckBox checkBoxNED;
        private System.Windows.Forms.CheckBox checkBoxINI;
        private System.Windows.Forms.CheckBox checkBoxXML;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button buttonName;
        public System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.CheckBox checkBoxAutoSave;
        private System.Windows.Forms.Button buttonPathVariables;
        private System.Windows.Forms.Label labelSetPath;

        
    }
}
