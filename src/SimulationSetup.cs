/*
 * Builds a network of KNX IP devices, routers and switches on a WorkSpace, saves it as NED, XML,
 * ini and mrt files in a project folder, and starts INET and plove from that folder. The
 * constructor links a PropertyForm and a SettingsForm to the workspace and copies the loaded
 * standard device settings into both. The SettingsForm holds the project name, folder and output
 * choices, and UpdateValues copies its save flags into public fields after each dialog. Saving
 * checks connectivity first. A simulation run may auto-save before it starts INET, and analysis
 * needs an omnetpp.vec file written by a run.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace SimulationSetup
{
    public partial class SimulationSetup : Form
    {
        #region Variables
        /// <summary>
        /// Created once in the constructor around workSpace1 and handed to the workspace, so both
        /// share one property window for the form's lifetime.
        /// </summary>
        private PropertyForm PropertyWindow;
        /// <summary>
        /// Holds the project name, project folder, save flags, auto-save, simulation end time and
        /// standard device settings; the form reads it on every save, run, analysis and import.
        /// </summary>
        private SettingsForm settingsForm;
        private Cursor standardCursor;
        private Cursor oldCursor;
        private Cursor KNXIPDeviceCursor;
        private Cursor KNXIPRouterCursor;
        private Cursor KNXIPnetRouterCursor;
        private Bitmap KNXIPDevicePic;
        private Bitmap KNXIPRouterPic;
        private Bitmap KNXIPnetRouterPic;
        private Bitmap CurrentPic;
        private int DeviceType;
        PictureBox erstes;
        bool Mousedown01;
        bool DragMode;
        Point LastMouseCordinates;
        Process Inet;
        /// <summary>
        /// Public copies of the SettingsForm save flags, refreshed only by UpdateValues; SaveFiles
        /// reads savetoNED together with settingsForm.SaveToNED, so a stale copy can keep the NED
        /// file from being written.
        /// </summary>
        public bool savetoXML;
        public bool savetoNED;
        public bool savetoINI;
        private string projectName;
        #endregion

        #region Init
        /// <summary>
        /// SimulationSetup - Main Window
        /// </summary>
        public SimulationSetup()
        {
            InitializeComponent();
            LastMouseCordinates = new Point(0, 0);

            // die beiden Menuebefehle aktualisieren
            toolStrip1.Cursor = standardCursor;
            menuStrip1.Cursor = standardCursor;
            
            //init Workspace
            workSpace1.Parent = this;
            // These images are drawn at run time by WorkSpace and replace any image the designer
            // set, so toolbar icons match what the workspace draws for each element.
            AddSwitchButton.Image = WorkSpace.DrawSwitch();
            AddKNXIPDeviceButton.Image = WorkSpace.DrawDevice();
            AddKNXIPRouterButton.Image = WorkSpace.DrawRouter();
            AddKNXnetRouterButton.Image = WorkSpace.DrawNetRouter();
            toolStripButtonRun.Image = WorkSpace.DrawRun();
            

            // PropetyWindow initialisieren
            PropertyWindow = new PropertyForm(workSpace1);
            // Kept out of the taskbar and on top so it floats over the main window; OnResize
            // minimizes and restores it along with this form.
            PropertyWindow.ShowInTaskbar = false;
            PropertyWindow.ResumeLayout(false);
            PropertyWindow.PerformLayout();
            PropertyWindow.TopMost = true;
            // The workspace reaches the property window through this reference, so the assignment
            // must come before any element is placed.
            workSpace1.PropertyWindow = PropertyWindow;


            settingsForm = new SettingsForm();
            // Subscribed before ReadSettings, so a SimulationEndTimeChanged raised while loading
            // settings already updates the toolbar time box.
            settingsForm.SimulationEndTimeChanged += new SimulationEndTimeChangedEventHandler(this.settingsForm_SimulationEndTimeChanged);
            settingsForm.ReadSettings();
            UpdateValues();
            // ReadSettings has to run before these copies so that the property window, the device
            // list and the cached save flags get the loaded settings.
            PropertyWindow.StandardD = settingsForm.StandardD;
            PropertyWindow.StandardR = settingsForm.StandardR;
            PropertyWindow.StandardN = settingsForm.StandardN;

            // The device list gets the same three standard settings as the property window;
            // importProjectToolStripMenuItem_Click repeats this after it replaces the list.
            workSpace1.AllDevices.StandardD = settingsForm.StandardD;
            workSpace1.AllDevices.StandardR = settingsForm.StandardR;
            workSpace1.AllDevices.StandardN = settingsForm.StandardN;
            
        }
        #endregion

        #region Events
        #region toolStrip - Controls
        /// <summary>
        /// Add Connections
        /// </summary>
        private void toolStripButton1_Connection_Click(object sender, EventArgs e)
        {
            //Cursor change
            workSpace1.ChangeCursor(5);
        }
        /// <summary>
        /// Add KNX-IP Devices
        /// </summary>
        private void AddKNXIPDeviceButton_Click(object sender, EventArgs e)
        {
            //Cursor change
            workSpace1.ChangeCursor(1);
        }
        /// <summary>
        /// Add KNX-IP Router
        /// </summary>
        private void AddKNXIPRouterButton_Click(object sender, EventArgs e)
        {
            //Cursor change
            workSpace1.ChangeCursor(2);
        }
        /// <summary>
        /// Add KNXnet-Router
        /// </summary>
        private void AddKNXnetRouterButton_Click(object sender, EventArgs e)
        {
            //Cursor change
            workSpace1.ChangeCursor(3);
        }

      
        #endregion
        #region WorkSpace
        /// <summary>
        /// Each toolbar button passes a number to WorkSpace.ChangeCursor that picks the placement
        /// mode: 1 device, 2 IP router, 3 net router, 4 switch, 5 connection.
        /// </summary>
        private void AddSwitchButton_Click(object sender, EventArgs e)
        {
            workSpace1.ChangeCursor(4);
        }
        #endregion
        #region Mouse
        /// <summary>
        /// Behandelt den Mousedown Event
        /// </summary>
        private void MouseDown_handler(object sender, MouseEventArgs e)
        {
                // No branch does anything yet, so a mouse-down has no effect whichever button is
                // pressed.
                switch (e.Button)
                {
                    case MouseButtons.Left:
                        break;
                    case MouseButtons.Right:
                        break;
                    case MouseButtons.Middle:
                        break;
                    case MouseButtons.XButton1:
                        break;
                }
            
        }
        /// <summary>
        /// Behandelt den Mouseup Event
        /// </summary>
        private void MouseUp_handler(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    break;
                case MouseButtons.Right:
                        // Only a right-button release does anything: it puts the form cursor back
                        // to standardCursor, ending any placement cursor.
                        Cursor = standardCursor;                        
                    break;
                case MouseButtons.Middle:
                    break;
                case MouseButtons.XButton1:
                    break;
                case MouseButtons.XButton2:
                    break;
                default:
                    break;
            }
           
        
        }
        #endregion
        #region Form - Events
        /// <summary>
        /// Resizes the window
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Needed because resizing can happen while InitializeComponent sets ClientSize, before
            // the constructor has created PropertyWindow.
            if (PropertyWindow != null)
            {
                if (this.WindowState == FormWindowState.Minimized)
                    PropertyWindow.Minimize();
                else
                    PropertyWindow.Restore();
            }
        }
        #endregion
        #region Main_MenuStrip_Events

        private void toolStrip1_MouseClick(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                // A right click on the toolbar resets both the form cursor and the workspace
                // cursor, which leaves any pending placement mode.
                case MouseButtons.Right:
                    this.Cursor = standardCursor;
                    workSpace1.Cursor = standardCursor;
                    break;
                case MouseButtons.Left:
                    break;
                case MouseButtons.Middle:
                    break;
                case MouseButtons.XButton1:
                    break;
                case MouseButtons.XButton2:
                    break;
                default:
                    break;
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFiles();
        }

        private void SaveFiles()
        {
            // Configure save file dialog box
            saveFileDialog1.Title = "Specify Destination Filename";
            saveFileDialog1.Filter = "Filename without extension|*.*"; // Filter files by extension 
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.OverwritePrompt = true;
            bool result;
            // Saving stops here, before any dialog or file, unless all devices form exactly one
            // connected graph.
            result = workSpace1.AllDevices.checkConnectivity();
            if (!result)
            {
                MessageBox.Show("No not connected graphs allowed. Please check connections! \nThere is only one connected graph allowed \n!! Project not saved !!");
                return;
            }

            // With no project chosen yet, the settings dialog opens on its second tab (index 1);
            // ProjectIsSet is checked again below, since the user may close the dialog without
            // choosing.
            if (!settingsForm.ProjectIsSet)
            {
                //Open selection box
                settingsForm.tabControl1.SelectedIndex = 1;
                settingsForm.ShowDialog();
                UpdateValues();
            }
            if (settingsForm.ProjectIsSet)
            {
                //Create output paths
                string outputPath = settingsForm.ProjectFolder + "\\" + settingsForm.ProjectName + ".xml";
                string outputPathNED = settingsForm.ProjectFolder + "\\" + settingsForm.ProjectName + ".ned";
                string outputPathINI = settingsForm.ProjectFolder + "\\omnetpp.ini";


                // The NED file needs both the live setting and the cached flag, while XML and ini
                // below read only the live settings.
                if (settingsForm.SaveToNED && savetoNED)
                {
                    //Save ned File
                    FileStream fs = new FileStream(outputPathNED, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                    if (fs != null)
                    {
                        if (savetoNED)
                        {
                            StreamWriter sw = new StreamWriter(fs);
                            workSpace1.AllDevices.writeToNED(sw, settingsForm);
                            sw.Close();
                            fs.Close();
                        }
                    }
                }
                if (settingsForm.SaveToXML)
                {
                    // Encoding.Default writes the XML in the system's default code page.
                    XmlTextWriter textWriter = new XmlTextWriter(outputPath, System.Text.Encoding.Default);
                    if (textWriter != null)
                    {
                        // Opening XML document
                        textWriter.Formatting = Formatting.Indented;
                        textWriter.WriteStartDocument();

                        workSpace1.AllDevices.writeToXML(textWriter);
                        textWriter.Close();
                    }
                }

                if (settingsForm.SaveToINI)
                {
                    FileStream fs = new FileStream(outputPathINI, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    if (fs != null)
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        // The toolbar text is passed as-is as the simulation end time for the ini
                        // file.
                        workSpace1.AllDevices.writeToINI(sw, toolStripTextBox1.Text, settingsForm);
                        sw.Close();
                        fs.Close();
                    }
                }




                // mchost1.mrt is written only when it is missing, so an existing file in the
                // project folder is kept unchanged on later saves.
                FileInfo fileInf = new FileInfo(settingsForm.ProjectFolder + "\\mchost1.mrt");
                if (!fileInf.Exists)
                {
                    //Save mchost1.mrt
                    FileStream fs = new FileStream(settingsForm.ProjectFolder + "\\mchost1.mrt", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                    if (fs != null)
                    {
                        StreamWriter sw = new StreamWriter(fs);
                        workSpace1.AllDevices.writeToMRT(sw);
                        sw.Close();
                        fs.Close();
                    }
                }

            }
            else
            {
                MessageBox.Show("No Files saved");
            }
        }
        #endregion
        #region Menu



        #endregion
        #region toolstrip
        private void toolStripTextBox1_TextChanged(object sender, EventArgs e)
        {
            try 
	        {
                // Setting SimulationEndTime on the settings form may throw for text it rejects;
                // the catch then shows a message and resets the box text.
                settingsForm.SimulationEndTime = toolStripTextBox1.Text;
	        }
	        catch (Exception e1)
	        {
		        MessageBox.Show("Not a number");
                toolStripTextBox1.Text = workSpace1.NumberOfDevices.ToString();
	        }
            
        }
        #endregion
        #region settingsForm
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The cached save flags are refreshed only when the dialog returns Cancel; any other
            // result leaves them as they were.
            if (settingsForm.ShowDialog() == DialogResult.Cancel)
            {
                //Update data
                UpdateValues();
            }

        }
        /// <summary>
        /// Must run after every settings dialog, because SaveFiles and other callers read these
        /// copies rather than the settings form.
        /// </summary>
        public void UpdateValues()
        {
            savetoXML = settingsForm.SaveToXML;
            savetoNED = settingsForm.SaveToNED;
            savetoINI = settingsForm.SaveToINI;
            projectName = settingsForm.ProjectName;
        }
        #endregion
        #region New
        private void newProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Open selection box
            settingsForm.tabControl1.SelectedIndex = 1;
            settingsForm.ShowDialog();
            UpdateValues();
        }
        #endregion

        #region startSimulation
        private void StartSimulation()
        {
            if (settingsForm.ProjectIsSet)
            {
                // With AutoSave on, the files are saved first so INET runs on the current network;
                // if SaveFiles stops early, the start below still goes ahead.
                if (settingsForm.AutoSave)
                {
                    SaveFiles();
                }

                // create the new process object
                Inet = new Process();
                // INET is started in the project folder, so relative file names it uses resolve to
                // that folder.
                Inet.StartInfo.WorkingDirectory = settingsForm.ProjectFolder;

                // A fixed install location is tried first; if that file is missing, the bare name
                // INET.exe is used and left for the process start to find.
                FileInfo fi = new FileInfo("C:\\INET-20061020\\bin\\INET.exe");
                if (fi.Exists)
                {
                    Inet.StartInfo.FileName = "C:\\INET-20061020\\bin\\INET.exe";
                }
                else
                {
                    Inet.StartInfo.FileName = "INET.exe";
                }

                // start the process
                try
                {
                    Inet.StartInfo.Arguments = "";
                    // Process.Start throws when the executable cannot be found; the catch turns
                    // that into a message, and no output is read from the process.
                    Inet.Start();
                }
                catch
                {
                    MessageBox.Show("INET.exe not found - setup path to the exe file please");
                }

            }
            else
            {
                MessageBox.Show("Please set project first");
            }
        }

        private void toolStripButtonRun_Click(object sender, EventArgs e)
        {
            StartSimulation();

        }
        #endregion
        #region analyse
        private void toolStripButtonAnalyse_Click(object sender, EventArgs e)
        {
            
            if (settingsForm.ProjectIsSet)
            {
                // plove opens only when omnetpp.vec exists in the project folder and is not empty;
                // an empty file falls through with no message.
                FileInfo fileInf = new FileInfo(settingsForm.ProjectFolder + "\\omnetpp.vec");
                if (fileInf.Exists)
                {
                    long size = fileInf.Length;
                    if (size > 0)
                    {
                        Process Plove = new Process();
                        Plove.StartInfo.WorkingDirectory = settingsForm.ProjectFolder;
                        Plove.StartInfo.FileName = "plove.exe";

                        try
                        {
                            Plove.StartInfo.Arguments = "omnetpp.vec";
                            Plove.Start();
                        }
                        catch
                        {
                            MessageBox.Show("Plove.exe not found - setup path to the exe file please");
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Output File (*.vec) does not exist - run Simulation for generating output file");
                }
            }
            else
            {
                MessageBox.Show("Please set project first");
            }
        }


  
        private void settingsForm_SimulationEndTimeChanged(object sender, SimulationEndTimeChangedEventArgs e)
        {
            // Keeps the toolbar box in step when the end time is changed in the settings form;
            // this assignment raises TextChanged, which writes the same value back.
            toolStripTextBox1.Text = e.SimulationTimeEnd;
        }
        #endregion
        #endregion

        private void SimulationSetup_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Persists the settings when the window closes, so the next start's ReadSettings gets
            // the same project and options.
            settingsForm.SaveSettings();
        }
        #region Open Project
        public void openProject()
        {
            //Process - open project
            //Get name of project - select ned oder xml file
            //Set name of project settings
            openFileDialog1.Filter = "project files (*.ned,*.xml)|*.xml;*ned|All files (*.*)|*.*";
            openFileDialog1.Title = "Select a file which belongs to the project";
            // When the dialog is not confirmed, the name and folder stay as they were, and the
            // reads below use the current project.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string filePath = openFileDialog1.FileName;
                int index;
                
                // Example: for C:\proj\net.ned the last separator is at 7 and the last dot at 11,
                // so the name is Substring(8, 3) = net and the folder is Substring(0, 7) =
                // C:\proj. If the name has no dot, the length is negative and Substring throws;
                // the caller's catch shows that message.
                index = filePath.LastIndexOf(Path.DirectorySeparatorChar);
                
                settingsForm.ProjectName = filePath.Substring(index + 1, filePath.LastIndexOf('.') - index - 1);
                settingsForm.ProjectFolder = filePath.Substring(0,filePath.LastIndexOf(Path.DirectorySeparatorChar));
            }
            

            //Read ned and xml files of project
            workSpace1.AllDevices.readNED(settingsForm.ProjectFolder + "\\" + settingsForm.ProjectName + ".ned");
            // Files are read in a fixed order, NED, then XML, then omnetpp.ini from the project
            // folder.
            workSpace1.AllDevices.readXML(settingsForm.ProjectFolder + "\\" + settingsForm.ProjectName + ".xml");
            workSpace1.AllDevices.readINI(settingsForm.ProjectFolder + "\\omnetpp.ini");
        
        }
        #endregion


        private void importProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //clear workspace
            workSpace1.CreateDeviceList();
            // CreateDeviceList replaces the device list, so the standard settings from the
            // settings form have to be copied again before the import fills it.
            workSpace1.AllDevices.StandardD = settingsForm.StandardD;
            workSpace1.AllDevices.StandardR = settingsForm.StandardR;
            workSpace1.AllDevices.StandardN = settingsForm.StandardN;

            try
            {
                //Open new Project 
                openProject();
            }
            catch (Exception ex)
            { 
                // Any exception from choosing or reading the project files is shown as a message,
                // so a failed import leaves whatever was loaded up to that point.
                MessageBox.Show(ex.Message);
            }
            // Repaints the workspace so the imported devices, or the cleared area after a failed
            // import, become visible.
            workSpace1.Invalidate();
        }
        }
}
