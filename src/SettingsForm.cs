/*
 * Holds the simulation setup's settings: which project files to save, whether to save before a
 * run, the simulation end time, the project name and folder, and three default KNX objects.
 * ReadSettings loads them from SimulationSetupSettings.xml next to the executable, and
 * SaveSettings writes the same element names back, so the two must be kept in step. ProjectIsSet
 * becomes true only once both the name and the folder setters have run. The path button writes
 * machine-level environment variables for the program's bin, Tcl library and bitmap folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace SimulationSetup
{
    public partial class SettingsForm : Form
    {
        /// <summary>
        /// Raised from the SimulationEndTime setter on every assignment, including the one in
        /// ReadSettings, even when the value has not changed.
        /// </summary>
        public event SimulationEndTimeChangedEventHandler SimulationEndTimeChanged;

        /// <summary>
        /// Kept as text: it is neither parsed nor range-checked here, and it is written to the XML
        /// unchanged.
        /// </summary>
        private string _simulationEndTime = "10";
        /// <summary>
        /// Set in the constructor and used by textBox1_TextChanged to decide whether the name can
        /// be applied.
        /// </summary>
        private Regex _objPattern;
        private string _projectFolder;
        private string _projectName;
        /// <summary>
        /// Once set to true, these two flags are never reset. A null or empty value assigned
        /// through the setters still counts as set.
        /// </summary>
        private bool _projectFolderIsSet;
        private bool _projectNameIsSet;
        /// <summary>
        /// Replaced by a new document on every read and every save.
        /// </summary>
        private XmlDocument doc;

        /// <summary>
        /// Created in the constructor so that ReadSettings and SaveSettings can call ReadFromXML
        /// and WriteToXML on them. If one is set to null, ReadSettings ends in its catch block.
        /// </summary>
        private KNXIPDevice _StandardD;
        private KNXIPRouter _StandardR;
        private KNXIPnetRouter _StandardN;
        #region knx settings
        public KNXIPDevice StandardD
        {
            get { return _StandardD; }
            set { _StandardD = value; }
        }
        public KNXIPRouter StandardR
        {
            get { return _StandardR; }
            set { _StandardR = value; }
        }
        public KNXIPnetRouter StandardN
        {
            get { return _StandardN; }
            set { _StandardN = value; }
        }
        #endregion

        #region Accessors for the public properties

        public string SimulationEndTime
        {
            get { return _simulationEndTime; }
            set
            {
                _simulationEndTime = value;
                OnSimulationEndTimeChanged(new SimulationEndTimeChangedEventArgs(_simulationEndTime));
            }
        }

        /// <summary>
        /// These four properties have no backing field; they read and write the check boxes
        /// directly. Assigning one fires its CheckedChanged handler, which updates the warning
        /// label.
        /// </summary>
        public bool AutoSave
        {
            get { return checkBoxAutoSave.Checked; }
            set {checkBoxAutoSave.Checked=value;}
        }

        public bool SaveToXML
        {
            get { return checkBoxXML.Checked; }
            set { checkBoxXML.Checked = value; }
        }

        public bool SaveToNED
        {
            get { return checkBoxNED.Checked; }
            set { checkBoxNED.Checked = value; }
        }
        public bool SaveToINI
        {
            get { return checkBoxINI.Checked; }
            set { checkBoxINI.Checked=value;}
        }
        /// <summary>
        /// The setter also copies the path into the read-only textBox2 and its tooltip, so long
        /// paths can still be read in full.
        /// </summary>
        public string ProjectFolder
        {
            set
            {
                _projectFolder = value;
                _projectFolderIsSet = true;
                textBox2.Text = value;
                toolTip1.SetToolTip(textBox2, value);
            }
            get
            {
                return _projectFolder;
            }
        }
        public string ProjectName
        {
            set
            {
                _projectName = value;
                _projectNameIsSet = true;
                // For example, "net1" shows as "Project name: <net1>". Setting textBox1.Text fires
                // TextChanged, which re-checks the name against the pattern and enables or
                // disables buttonName.
                label2.Text = "Project name: <" + value + ">";
                textBox1.Text = value;
            }
            get
            {
                return _projectName;
            }
        }
        public bool ProjectIsSet
        {
            get
            {
                return _projectFolderIsSet && _projectNameIsSet;
            }
        }
        #endregion

        #region Constructor
        public SettingsForm()
        {
            InitializeComponent();

            // InitializeComponent already checks these boxes, so these assignments leave the state
            // unchanged and the handlers keep label1 hidden.
            checkBoxNED.Checked = true;
            checkBoxINI.Checked = true;
            checkBoxXML.Checked = true;

            // A name must start with a letter or underscore, followed by letters, digits, '_', '.'
            // or '-'. For example, "knx_net.v2" matches, while "2net", "my net" and "" do not.
            _objPattern = new Regex("^[A-Za-z_][A-Za-z0-9_.-]*$");
            textBox2.Text = "<not set>";
            // Shows the dialog's SelectedPath as it stands before any folder has been chosen.
            toolTip1.SetToolTip(textBox2,folderBrowserDialog1.SelectedPath);
            StandardD = new KNXIPDevice();
            StandardN = new KNXIPnetRouter();
            StandardR = new KNXIPRouter();
        }
        #endregion 
        #region Event handlers

        protected virtual void OnSimulationEndTimeChanged(SimulationEndTimeChangedEventArgs e)
        {
            if (SimulationEndTimeChanged != null)
                SimulationEndTimeChanged(this, e);
        }

        private void checkBoxNED_CheckedChanged(object sender, EventArgs e)
        {
            // All three check box handlers compute the same expression, so the warning appears
            // only when every save target is unchecked, whichever box changed last.
            label1.Visible = !checkBoxINI.Checked && !checkBoxXML.Checked && !checkBoxNED.Checked;
        }

        private void checkBoxXML_CheckedChanged(object sender, EventArgs e)
        {
            label1.Visible = !checkBoxINI.Checked && !checkBoxXML.Checked && !checkBoxNED.Checked;
        }

        private void checkBoxINI_CheckedChanged(object sender, EventArgs e)
        {
            label1.Visible = !checkBoxINI.Checked && !checkBoxXML.Checked && !checkBoxNED.Checked;
        }

        private void button1_Click(object sender, EventArgs e)
        {
           SetProjectFolder();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // An empty text fails the pattern, so "set" stays disabled until a valid name is
            // typed.
            if (_objPattern.IsMatch(textBox1.Text))
            {
                buttonName.Enabled = true;
            }
            else
            {
                buttonName.Enabled = false;
            }
        }

        private void buttonName_Click(object sender, EventArgs e)
        {
            // Only names that matched the pattern reach here, because the button is disabled
            // otherwise. Code that sets ProjectName directly bypasses this check.
            ProjectName = textBox1.Text;
        }
        #endregion
        #region Public Methods

        public void SetProjectFolder()
        {
            // The description is rebuilt from the current check boxes each time. If the dialog is
            // cancelled, ProjectFolder and its set flag are left as they were.
            folderBrowserDialog1.Description = FolderDescription();
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                ProjectFolder = folderBrowserDialog1.SelectedPath;
            }
        }
        public void ReadSettings()
        {
            try
            {
                doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                // Any failure aborts the rest of the load and shows one message: a missing file, a
                // missing element (null node), or a value XmlConvert rejects. Values applied
                // before the failure are kept.
                doc.Load(Application.StartupPath + "\\SimulationSetupSettings.xml");

                XmlElement root = doc.DocumentElement;
                // guiSettings
                XmlNode xnod = root.SelectSingleNode("guiSettings");
                // XmlConvert.ToBoolean accepts only "true", "false", "1" or "0" (after trimming
                // whitespace), which is why SaveSettings lowercases the output of bool.ToString().
                SaveToNED =  XmlConvert.ToBoolean( xnod.SelectSingleNode("saveToNED").InnerText);
                SaveToINI =  XmlConvert.ToBoolean(xnod.SelectSingleNode("saveToINI").InnerText);
                SaveToXML =  XmlConvert.ToBoolean(xnod.SelectSingleNode("saveToXML").InnerText);
                AutoSave =  XmlConvert.ToBoolean(xnod.SelectSingleNode("autoSave").InnerText);
                // Assigning through the property raises SimulationEndTimeChanged.
                SimulationEndTime = xnod.SelectSingleNode("simulationTimeEnd").InnerText;
                // knxSettings
                xnod = root.SelectSingleNode("knxSettings");
                XmlNode node= xnod.SelectSingleNode("knxIpDevice");
                StandardD.ReadFromXML(node);
                node = xnod.SelectSingleNode("knxIpRouter");
                StandardR.ReadFromXML(node);
                node = xnod.SelectSingleNode("knxNetIpRouter");
                StandardN.ReadFromXML(node);
                
            }
            catch
            {
                MessageBox.Show("Loading of settings aborted");
            }
        }
        /// <summary>
        /// Builds settings/guiSettings with five child elements and settings/knxSettings with one
        /// child element per KNX object. Reading looks elements up by name, so their order does not
        /// matter. There is no try block here, so a failed Save reaches the caller.
        /// </summary>
        public void SaveSettings()
        {
            doc = new XmlDocument();
            XmlNode docNode = doc.CreateNode(XmlNodeType.Element, "settings", "");
            doc.AppendChild(docNode);
            // gui settings
            XmlNode sNode = doc.CreateNode(XmlNodeType.Element, "guiSettings", "");
            docNode.AppendChild(sNode);
            // save to ini
            XmlElement xe = doc.CreateElement("saveToINI");
            // bool.ToString() gives "True", so it is lowercased to "true" to keep the text in XML
            // boolean form.
            XmlText xt = doc.CreateTextNode(SaveToINI.ToString().ToLower());
            xe.AppendChild(xt);
            sNode.AppendChild(xe);
            //save to ned
            xe = doc.CreateElement("saveToNED");
            xt = doc.CreateTextNode(SaveToNED.ToString().ToLower());
            xe.AppendChild(xt);
            sNode.AppendChild(xe);
            // save to xml
            xe = doc.CreateElement("saveToXML");
            xt = doc.CreateTextNode(SaveToXML.ToString().ToLower());
            xe.AppendChild(xt);
            sNode.AppendChild(xe);
            // auto save
            xe = doc.CreateElement("autoSave");
            xt = doc.CreateTextNode(AutoSave.ToString().ToLower());
            xe.AppendChild(xt);
            sNode.AppendChild(xe);
            //simulation end time
            xe = doc.CreateElement("simulationTimeEnd");
            xt = doc.CreateTextNode(SimulationEndTime);
            xe.AppendChild(xt);
            sNode.AppendChild(xe);
            
           // knx settings
            sNode = doc.CreateNode(XmlNodeType.Element, "knxSettings", "");
            docNode.AppendChild(sNode);
            // knx ip device
            XmlNode kNode = doc.CreateNode(XmlNodeType.Element, "knxIpDevice", "");
            sNode.AppendChild(kNode);
            // Each KNX object writes its values into the empty node created for it, using this
            // document to create those nodes.
            StandardD.WriteToXML(doc, kNode);
            kNode = doc.CreateNode(XmlNodeType.Element, "knxIpRouter", "");
            sNode.AppendChild(kNode);
            StandardR.WriteToXML(doc, kNode);
            kNode = doc.CreateNode(XmlNodeType.Element, "knxNetIpRouter", "");
            sNode.AppendChild(kNode);
            StandardN.WriteToXML(doc, kNode);
           // write file 'SimulationSetupSettings.xml' in home directory of .exe file
            doc.Save(Application.StartupPath + "\\SimulationSetupSettings.xml");
          
        }
        #endregion


        #region Helper Methods

        /// <summary>
        /// For example, with NED and INI checked and XML unchecked, this returns "Select Project
        /// folder\nProject files (*.ned, omnetpp.ini) will be saved here". Remove(Length-2, 2)
        /// drops the last ", " before the closing parenthesis. With nothing checked, no parentheses
        /// are added.
        /// </summary>
        public string FolderDescription()
        {
            StringBuilder b = new StringBuilder("Select Project folder\nProject files ");
            if (SaveToNED || SaveToINI || SaveToXML)
            {
                b.Append("(");
            }
            if (SaveToNED)
            {
                b.Append("*.ned, ");
            }
            if (SaveToXML)
            {
                b.Append("*.XML, ");
            }
            if (SaveToINI)
            {
                b.Append("omnetpp.ini, ");
            }
            if (SaveToNED || SaveToINI || SaveToXML)
            {
                b.Remove(b.Length - 2, 2);
                b.Append(")");
            }
            b.Append(" will be saved here");
                return b.ToString();
        }
        #endregion

        private void buttonPathVariables_Click(object sender, EventArgs e)
        {
            string tcl = "";
            string ompath = "";
            // This is the last folder name of the startup path: for C:\Tools\Sim it is "Sim", and
            // the check looks for "Sim\bin".
            string installPath = Application.StartupPath.Substring(Application.StartupPath.LastIndexOf('\\') + 1);
            bool change=false;
            // Path is read at machine level, but the later OMNETPP_BITMAP_PATH and TCL_LIBRARY
            // reads use the current process environment while their writes go to machine level.
            string path = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine);
            if (path != null)
            {
                // Presence is tested by substring, so any existing entry containing the text
                // counts as already set.
                if (!path.Contains(installPath + "\\bin"))
                {
                    path = path + (";" + Application.StartupPath + "\\bin");
                    change = true;
                }
                if (!path.Contains("RESOURCES\\bin"))
                {
                    path = path + (";" + Application.StartupPath + "\\RESOURCES\\bin");
                    change = true;
                }
                if (!path.Contains("Omnet\\bin"))
                {
                    path = path + (";" + Application.StartupPath + "\\Omnet\\bin");
                    change = true;
                }
            }
            else
            {
                // When no machine Path exists, only bin and RESOURCES\bin are added; Omnet\bin is
                // not.
                path = Application.StartupPath + "\\bin" + ";" + Application.StartupPath + "\\RESOURCES\\bin";
                change = true;
            }
            // OMNETPP_BITMAP_PATH
            if (Environment.GetEnvironmentVariable("OMNETPP_BITMAP_PATH") != null)
            {
                if (
                    !Environment.GetEnvironmentVariable("OMNETPP_BITMAP_PATH").Contains(Application.StartupPath +
                                                                                       "\\RESOURCES\\bitmaps"))
                {
                    ompath = Environment.GetEnvironmentVariable("OMNETPP_BITMAP_PATH") + ";" +
                             Application.StartupPath + "\\RESOURCES\\bitmaps";
                    Environment.SetEnvironmentVariable("OMNETPP_BITMAP_PATH", ompath, EnvironmentVariableTarget.Machine);
                    change = true;
                }
            }
            else
            {
                ompath = Application.StartupPath + "\\RESOURCES\\bitmaps";
                Environment.SetEnvironmentVariable("OMNETPP_BITMAP_PATH", ompath, EnvironmentVariableTarget.Machine);
                change = true;
            }
            if (Environment.GetEnvironmentVariable("TCL_LIBRARY") != null)
            {
                if (!Environment.GetEnvironmentVariable("TCL_LIBRARY").Contains(Application.StartupPath + "\\RESOURCES\\lib\\tcl8.4"))
                {
                    tcl = Environment.GetEnvironmentVariable("TCL_LIBRARY") + ";" + Application.StartupPath + "\\RESOURCES\\lib\\tcl8.4";
                    Environment.SetEnvironmentVariable("TCL_LIBRARY", tcl, EnvironmentVariableTarget.Machine);
                    change = true;
                }
            }
            else
            {
                tcl = Application.StartupPath + "\\RESOURCES\\lib\\tcl8.4";
                Environment.SetEnvironmentVariable("TCL_LIBRARY", tcl, EnvironmentVariableTarget.Machine);
                change = true;
            }
            // Path is written only here, after the other two variables may already have been
            // written. The message shows tcl or ompath as empty if that variable was left
            // unchanged.
            if (change)
            {
                Environment.SetEnvironmentVariable("Path", path, EnvironmentVariableTarget.Machine);
                // Machine-level writes do not change this process's own environment, so the new
                // values take effect only after a restart.
                MessageBox.Show("Path is set to:\n" + path + "\nTCL_LIBRARY is set to:\n" + tcl + "\nOMNETPP_BITMAP_PATH is set to:\n" + ompath + "\n\nPlease restart program for full functionality");
            }
            else
            {
                MessageBox.Show("Path variables are already set");
            }
        }
    }
}
