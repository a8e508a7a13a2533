/*
 * Shows a live graph of the firmware data items the user picks, and can also write the same
 * samples to a comma-separated log file. SetFirmwareReference copies the firmware's items into a
 * checkable tree, builds the curves through InitializeGraph, then starts the stopwatch and the 50
 * ms timer. On each timer tick, the current value of every plotted item is read from the firmware,
 * scaled and appended to its curve. While logging is on, the same values are also written as one
 * log row. dataItemIndexes maps each curve slot to a firmware item index, and both the tick and
 * the log header walk its first dataListCount entries.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ZedGraph;
using StopWatch;


namespace ElmeRio
{
    public class DataGraphDialog : System.Windows.Forms.Form
    {
        #region fields
        private ZedGraph.ZedGraphControl graphControl;
        private System.Windows.Forms.TabControl tabControl;
        /// <summary>
        /// One rolling point list per plotted curve. Slots 0 to dataListCount-1 are in use, and
        /// slot k feeds the k-th curve added to the pane.
        /// </summary>
        private RollingPointPairList[] dataGraphList;
        /// <summary>
        /// Number of curves currently plotted. ClearGraph resets it to zero and InitializeGraph
        /// counts it back up.
        /// </summary>
        private uint dataListCount;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TreeView dataItemTreeView;
        private System.Windows.Forms.TextBox textBox_title;
        private FirmwareDefinition firmware;
        /// <summary>
        /// Duplicates of the firmware items that serve as the tree's nodes, so their check marks
        /// choose the curves. Plotted values are still read from the firmware's own items, not from
        /// these copies.
        /// </summary>
        private FirmwareItem[] dataItemsCopy;
        /// <summary>
        /// Maps each curve slot to the firmware data-item index it plots. It is filled in step with
        /// dataGraphList.
        /// </summary>
        private uint[] dataItemIndexes;
        /// <summary>
        /// Palette shared by the curves, picked by slot number modulo its length.
        /// </summary>
        private System.Drawing.Color[] colors;
        private Stopwatch graphTime;
        private StreamWriter logFile;
        /// <summary>
        /// True only between a successful Start Logging and either Stop Logging or the form
        /// closing. The timer tick and the tree's BeforeCheck guard both read it.
        /// </summary>
        private bool loggingEnabled;
        private bool autoSetAxes;
        private string title;
        private string xLabel;
        private string yLabel;
        private int dataHistorySize;
        private double yMin;
        private double yMax;
        private double time;
        private System.Windows.Forms.Label staticText1;
        private System.Windows.Forms.TextBox textBox_xlabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBox_autoSetRange;
        private System.Windows.Forms.TextBox textBox_ylabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_yMax;
        private System.Windows.Forms.TextBox textBox_yMin;
        private System.Windows.Forms.Button button_applyChanges;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBox_historySize;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TextBox logFileTextBox;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button stopLoggingButton;
        private System.Windows.Forms.Button startLoggingButton;
        private System.Windows.Forms.Button logFileBrowseButton;
        private System.ComponentModel.IContainer components;
        #endregion

        #region window constructors and destructors
        public DataGraphDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            graphTime = new Stopwatch();
            // Both slot arrays are fixed at 255 entries and are not resized later.
            dataGraphList = new RollingPointPairList[255];
            dataListCount = 0;
            loggingEnabled = false;
            dataItemIndexes = new uint[255];
            autoSetAxes = true;
            dataHistorySize = 100;
            title = "";
            xLabel = "Time (s)";
            yLabel = "Sensor Output";
            yMin = 0;
            yMax = 0;
            // At 50 ms the timer samples about 20 times a second, once SetFirmwareReference starts
            // it.
            timer1.Interval = 50;
            time = 0;
            colors = new System.Drawing.Color[10];
            colors[0] = System.Drawing.Color.Blue;
            colors[1] = System.Drawing.Color.Red;
            colors[2] = System.Drawing.Color.Green;
            colors[3] = System.Drawing.Color.Brown;
            colors[4] = System.Drawing.Color.DarkBlue;
            colors[5] = System.Drawing.Color.DarkRed;
            colors[6] = System.Drawing.Color.DarkGreen;
            colors[7] = System.Drawing.Color.Cyan;
            colors[8] = System.Drawing.Color.DarkKhaki;
            colors[9] = System.Drawing.Color.Aquamarine;
            
            // Copies these defaults into the settings-tab controls. Any text that changes raises
            // TextChanged, which can enable Apply Changes.
            PopulateGraphSettings();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region functions to facilitate communication with other dialogs and classes
        /// <summary>
        /// Returns the internal 255-entry array itself, not a copy. Only its first
        /// GetDataListCount() entries are meaningful.
        /// </summary>
        public uint[] GetDataIndices()
        {
            return dataItemIndexes;
        }

        public int GetDataListCount()
        {
            return (int)dataListCount;
        }

        public string GetXLabel()
        {
            return xLabel;
        }

        /// <summary>
        /// Each setter stores its value and refreshes the settings-tab controls. The graph keeps
        /// its old title, labels, range and history size until InitializeGraph runs again, for
        /// example through Apply Changes.
        /// </summary>
        public void SetXLabel(string new_label)
        {
            xLabel = new_label;
            PopulateGraphSettings();
        }

        public string GetYLabel()
        {
            return yLabel;
        }

        public void SetYLabel(string new_label)
        {
            yLabel = new_label;
            PopulateGraphSettings();
        }

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string new_title)
        {
            title = new_title;
            PopulateGraphSettings();
        }

        public bool GetAxisAutoset()
        {
            return autoSetAxes;
        }

        public void SetAxisAutoset(bool new_setting)
        {
            autoSetAxes = new_setting;
            PopulateGraphSettings();
        }

        public double GetYMin()
        {
            return yMin;
        }

        public void SetYMin(double new_min)
        {
            yMin = new_min;
            PopulateGraphSettings();
        }

        public double GetYMax()
        {
            return yMax;
        }

        public void SetYMax(double new_max)
        {
            yMax = new_max;
            PopulateGraphSettings();
        }

        public int GetHistorySize()
        {
            return dataHistorySize;
        }

        public void SetHistorySize(int new_size)
        {
            dataHistorySize = new_size;
            PopulateGraphSettings();
        }
        #endregion

        #region functions to control dialog behavior
        /// <summary>
        /// Sizes the tab control to the form, then sizes the graph and the tree to the selected
        /// page's client area. All tab pages share the same size.
        /// </summary>
        public void UpdateGraphSize()
        {
            tabControl.Size = ClientSize;
            graphControl.Size = tabControl.SelectedTab.ClientSize;
            dataItemTreeView.Size = tabControl.SelectedTab.ClientSize;
        }
        
        /// <summary>
        /// Rebuilds every curve from the current check marks and settings. It reads dataItemsCopy,
        /// so it must run only after SetFirmwareReference has filled that array.
        /// </summary>
        public void InitializeGraph()
        {
            ClearGraph();
            graphControl.GraphPane.Title.Text = title;
            graphControl.GraphPane.XAxis.Title.Text = xLabel;
            graphControl.GraphPane.YAxis.Title.Text = yLabel;
            // When auto-set is off, the Y scale is pinned to yMin and yMax; otherwise these fields
            // are not applied.
            if(autoSetAxes == false)
            {
                graphControl.GraphPane.YAxis.Scale.Max = yMax;
                graphControl.GraphPane.YAxis.Scale.Min = yMin;
            }
            for(int i = 0; i < dataItemsCopy.Length; i++)
            {
                // Top-level items (those whose parent index equals their own index) are group
                // nodes and never become curves. Only checked child items are plotted.
                if((dataItemsCopy[i].GetParentIndex() != i) && (dataItemsCopy[i].Checked == true))
                {
                    // Each rolling list keeps only the most recent dataHistorySize points, so
                    // older samples are overwritten as new ones arrive.
                    dataGraphList[dataListCount] = new RollingPointPairList(dataHistorySize);
                    dataItemIndexes[dataListCount] = (uint)i;
                    // Colours repeat every 10 curves. For example, slot 10 gets colors[0], which
                    // is blue, the same as slot 0.
                    System.Drawing.Color c = colors[dataListCount % 10];
                    graphControl.GraphPane.AddCurve(dataItemsCopy[i].Text, dataGraphList[dataListCount], c, SymbolType.None);
                    dataListCount++;
                }
            }
            RefreshGraph();
        }

        /// <summary>
        /// Builds the tree from duplicates of the firmware's data items, then draws the graph and
        /// starts sampling. Items are assumed to come in order, each child following its group
        /// item.
        /// </summary>
        public void SetFirmwareReference(FirmwareDefinition firmware)
        {
            this.firmware = firmware;
            
            dataItemTreeView.Nodes.Clear();
            dataItemsCopy = new FirmwareItem[this.firmware.GetDataItemCount()];
            int last_parent = 0;
            for (int i = 0; i < dataItemsCopy.Length; i++)
            {
                dataItemsCopy[i] = this.firmware.GetDataItem(i).Duplicate();
                if (dataItemsCopy[i].GetParentIndex() == i)
                {
                    dataItemTreeView.Nodes.Add(dataItemsCopy[i]);
                    last_parent = i;
                }
                else
                {
                    // A child attaches under the most recent group item. For parent indices
                    // [0,0,0,3,3], item 0 holds items 1 and 2, and item 3 holds item 4.
                    dataItemsCopy[last_parent].Nodes.Add(dataItemsCopy[i]);
                }
            }
            // The curves and slot map must exist before the timer starts, because each tick walks
            // them.
            InitializeGraph();
            graphTime.Start();
            timer1.Start();
        }
        #endregion

        #region functions to interface with the dialog boxes on the settings tab
        /// <summary>
        /// Copies the setting fields into the settings-tab controls, so those controls show the
        /// stored values.
        /// </summary>
        private void PopulateGraphSettings()
        {
            checkBox_autoSetRange.Checked = autoSetAxes;
            textBox_historySize.Text = dataHistorySize.ToString();
            textBox_title.Text = title;
            textBox_xlabel.Text = xLabel;
            textBox_ylabel.Text = yLabel;
            textBox_yMax.Text = yMax.ToString();
            textBox_yMin.Text = yMin.ToString();
        }

        /// <summary>
        /// Reads the settings-tab controls back into the fields. Text fields are taken as typed,
        /// while numbers are parsed.
        /// </summary>
        private void RetrieveGraphSettingsFromDialog()
        {
            title = textBox_title.Text;
            xLabel = textBox_xlabel.Text;
            yLabel = textBox_ylabel.Text;
            try
            {
                yMax = Double.Parse(textBox_yMax.Text);
            }
            catch (Exception)
            {
                textBox_yMax.Text = yMax.ToString();
            }
            try
            {
                yMin = Double.Parse(textBox_yMin.Text);
            }
            catch (Exception)
            {
                textBox_yMin.Text = yMin.ToString();
            }

            autoSetAxes = checkBox_autoSetRange.Checked;

            try
            {
                dataHistorySize = Int32.Parse(textBox_historySize.Text);
            }
            catch (Exception)
            {
                textBox_historySize.Text = dataHistorySize.ToString();
            }
        }
        #endregion

        #region functions to control to the graphs
        /// <summary>
        /// Empties the pane's curve list and the slot count. The old rolling lists stay in
        /// dataGraphList until InitializeGraph replaces them.
        /// </summary>
        private void ClearGraph()
        {
            graphControl.GraphPane.CurveList.Clear();
            dataListCount = 0;
        }
        
        /// <summary>
        /// Recomputes the axis scales from the current data and repaints the control.
        /// </summary>
        private void RefreshGraph()
        {
            graphControl.AxisChange();
            graphControl.Invalidate();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the four tabs: Graph, Data, Settings and Log File. It also wires every event
        /// handler used below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGraphDialog));
            this.graphControl = new ZedGraph.ZedGraphControl();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dataItemTreeView = new System.Windows.Forms.TreeView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.textBox_historySize = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.button_applyChanges = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBox_ylabel = new System.Windows.Forms.TextBox();
            this.textBox_xlabel = new System.Windows.Forms.TextBox();
            this.textBox_title = new System.Windows.Forms.TextBox();
            this.staticText1 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox_autoSetRange = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_yMax = new System.Windows.Forms.TextBox();
            this.textBox_yMin = new System.Windows.Forms.TextBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.stopLoggingButton = new System.Windows.Forms.Button();
            this.startLoggingButton = new System.Windows.Forms.Button();
            this.logFileBrowseButton = new System.Windows.Forms.Button();
            this.logFileTextBox = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // graphControl
            // 
            this.graphControl.Location = new System.Drawing.Point(-4, 0);
            this.graphControl.Name = "graphControl";
            this.graphControl.ScrollGrace = 0D;
            this.graphControl.ScrollMaxX = 0D;
            this.graphControl.ScrollMaxY = 0D;
            this.graphControl.ScrollMaxY2 = 0D;
            this.graphControl.ScrollMinX = 0D;
            this.graphControl.ScrollMinY = 0D;
            this.graphControl.ScrollMinY2 = 0D;
            this.graphControl.Size = new System.Drawing.Size(354, 183);
            this.graphControl.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Controls.Add(this.tabPage4);
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(354, 204);
            this.tabControl.TabIndex = 1;
            this.tabControl.Resize += new System.EventHandler(this.tabControl_Resize);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.graphControl);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(346, 178);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Graph";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dataItemTreeView);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(346, 178);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Data";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dataItemTreeView
            // 
            this.dataItemTreeView.CheckBoxes = true;
            this.dataItemTreeView.Location = new System.Drawing.Point(0, 0);
            this.dataItemTreeView.Name = "dataItemTreeView";
            this.dataItemTreeView.Size = new System.Drawing.Size(350, 182);
            this.dataItemTreeView.TabIndex = 0;
            this.dataItemTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.dataItemTreeView_BeforeCheck);
            this.dataItemTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.dataItemTreeView_AfterCheck);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.textBox_historySize);
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Controls.Add(this.button_applyChanges);
            this.tabPage3.Controls.Add(this.groupBox1);
            this.tabPage3.Controls.Add(this.groupBox2);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(346, 178);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Settings";
            this.tabPage3.UseVisualStyleBackColor = true;
            this.tabPage3.Click += new System.EventHandler(this.tabPage3_Click);
            // 
            // textBox_historySize
            // 
            this.textBox_historySize.Location = new System.Drawing.Point(25, 139);
            this.textBox_historySize.Name = "textBox_historySize";
            this.textBox_historySize.Size = new System.Drawing.Size(100, 20);
            this.textBox_historySize.TabIndex = 6;
            this.textBox_historySize.TextChanged += new System.EventHandler(this.textBox_historySize_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(22, 123);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(123, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "History Size (data points)";
            // 
            // button_applyChanges
            // 
            this.button_applyChanges.Enabled = false;
            this.button_applyChanges.Location = new System.Drawing.Point(235, 136);
            this.button_applyChanges.Name = "button_applyChanges";
            this.button_applyChanges.Size = new System.Drawing.Size(100, 23);
            this.button_applyChanges.TabIndex = 11;
            this.button_applyChanges.Text = "Apply Changes";
            this.button_applyChanges.UseVisualStyleBackColor = true;
            this.button_applyChanges.Click += new System.EventHandler(this.button_applyChanges_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBox_ylabel);
            this.groupBox1.Controls.Add(this.textBox_xlabel);
            this.groupBox1.Controls.Add(this.textBox_title);
            this.groupBox1.Controls.Add(this.staticText1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(201, 107);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Graph Text";
            // 
            // textBox_ylabel
            // 
            this.textBox_ylabel.Location = new System.Drawing.Point(63, 71);
            this.textBox_ylabel.Name = "textBox_ylabel";
            this.textBox_ylabel.Size = new System.Drawing.Size(100, 20);
            this.textBox_ylabel.TabIndex = 5;
            this.textBox_ylabel.TextChanged += new System.EventHandler(this.textBox_ylabel_TextChanged);
            // 
            // textBox_xlabel
            // 
            this.textBox_xlabel.Location = new System.Drawing.Point(63, 45);
            this.textBox_xlabel.Name = "textBox_xlabel";
            this.textBox_xlabel.Size = new System.Drawing.Size(100, 20);
            this.textBox_xlabel.TabIndex = 3;
            this.textBox_xlabel.TextChanged += new System.EventHandler(this.textBox_xlabel_TextChanged);
            // 
            // textBox_title
            // 
            this.textBox_title.Location = new System.Drawing.Point(63, 18);
            this.textBox_title.Name = "textBox_title";
            this.textBox_title.Size = new System.Drawing.Size(100, 20);
            this.textBox_title.TabIndex = 1;
            this.textBox_title.TextChanged += new System.EventHandler(this.textBox_title_TextChanged);
            // 
            // staticText1
            // 
            this.staticText1.AutoSize = true;
            this.staticText1.Location = new System.Drawing.Point(30, 22);
            this.staticText1.Name = "staticText1";
            this.staticText1.Size = new System.Drawing.Size(27, 13);
            this.staticText1.TabIndex = 0;
            this.staticText1.Text = "Title";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "X Label";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Y Label";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBox_autoSetRange);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.textBox_yMax);
            this.groupBox2.Controls.Add(this.textBox_yMin);
            this.groupBox2.Location = new System.Drawing.Point(216, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(130, 106);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Range";
            // 
            // checkBox_autoSetRange
            // 
            this.checkBox_autoSetRange.AutoSize = true;
            this.checkBox_autoSetRange.Checked = true;
            this.checkBox_autoSetRange.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_autoSetRange.Location = new System.Drawing.Point(12, 17);
            this.checkBox_autoSetRange.Name = "checkBox_autoSetRange";
            this.checkBox_autoSetRange.Size = new System.Drawing.Size(95, 17);
            this.checkBox_autoSetRange.TabIndex = 6;
            this.checkBox_autoSetRange.Text = "Auto-set range";
            this.checkBox_autoSetRange.UseVisualStyleBackColor = true;
            this.checkBox_autoSetRange.CheckedChanged += new System.EventHandler(this.autoScaleCheckBox_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 47);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Y Min";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 74);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(37, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Y Max";
            // 
            // textBox_yMax
            // 
            this.textBox_yMax.Enabled = false;
            this.textBox_yMax.Location = new System.Drawing.Point(56, 71);
            this.textBox_yMax.Name = "textBox_yMax";
            this.textBox_yMax.Size = new System.Drawing.Size(63, 20);
            this.textBox_yMax.TabIndex = 10;
            this.textBox_yMax.TextChanged += new System.EventHandler(this.textBox_yMax_TextChanged);
            // 
            // textBox_yMin
            // 
            this.textBox_yMin.Enabled = false;
            this.textBox_yMin.Location = new System.Drawing.Point(56, 44);
            this.textBox_yMin.Name = "textBox_yMin";
            this.textBox_yMin.Size = new System.Drawing.Size(63, 20);
            this.textBox_yMin.TabIndex = 9;
            this.textBox_yMin.TextChanged += new System.EventHandler(this.textBox_yMin_TextChanged);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.stopLoggingButton);
            this.tabPage4.Controls.Add(this.startLoggingButton);
            this.tabPage4.Controls.Add(this.logFileBrowseButton);
            this.tabPage4.Controls.Add(this.logFileTextBox);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(346, 178);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Log File";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // stopLoggingButton
            // 
            this.stopLoggingButton.Enabled = false;
            this.stopLoggingButton.Location = new System.Drawing.Point(120, 59);
            this.stopLoggingButton.Name = "stopLoggingButton";
            this.stopLoggingButton.Size = new System.Drawing.Size(88, 23);
            this.stopLoggingButton.TabIndex = 3;
            this.stopLoggingButton.Text = "Stop Logging";
            this.stopLoggingButton.UseVisualStyleBackColor = true;
            this.stopLoggingButton.Click += new System.EventHandler(this.stopLoggingButton_Click);
            // 
            // startLoggingButton
            // 
            this.startLoggingButton.Enabled = false;
            this.startLoggingButton.Location = new System.Drawing.Point(17, 59);
            this.startLoggingButton.Name = "startLoggingButton";
            this.startLoggingButton.Size = new System.Drawing.Size(88, 23);
            this.startLoggingButton.TabIndex = 2;
            this.startLoggingButton.Text = "Start Logging";
            this.startLoggingButton.UseVisualStyleBackColor = true;
            this.startLoggingButton.Click += new System.EventHandler(this.startLoggingButton_Click);
            // 
            // logFileBrowseButton
            // 
            this.logFileBrowseButton.Location = new System.Drawing.Point(256, 17);
            this.logFileBrowseButton.Name = "logFileBrowseButton";
            this.logFileBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.logFileBrowseButton.TabIndex = 1;
            this.logFileBrowseButton.Text = "Browse";
            this.logFileBrowseButton.UseVisualStyleBackColor = true;
            this.logFileBrowseButton.Click += new System.EventHandler(this.logFileBrowseButton_Click);
            // 
            // logFileTextBox
            // 
            this.logFileTextBox.Location = new System.Drawing.Point(8, 19);
            this.logFileTextBox.Name = "logFileTextBox";
            this.logFileTextBox.ReadOnly = true;
            this.logFileTextBox.Size = new System.Drawing.Size(242, 20);
            this.logFileTextBox.TabIndex = 0;
            this.logFileTextBox.Text = "Click \"Browse\" to select a file";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv|Log Files (*.log)|*.log|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            // 
            // DataGraphDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 205);
            this.Controls.Add(this.tabControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(370, 243);
            this.Name = "DataGraphDialog";
            this.Text = "Data Graph";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataGraphDialog_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DataGraphDialog_FormClosed);
            this.Load += new System.EventHandler(this.DataGraphDialog_Load);
            this.Resize += new System.EventHandler(this.DataGraphDialog_Resize);
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region event handlers
        private void DataGraphDialog_Resize(object sender, EventArgs e)
        {
            UpdateGraphSize();
        }

        private void DataGraphDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void DataGraphDialog_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the graph and the tree filling the selected page whenever the tab control changes
        /// size.
        /// </summary>
        private void tabControl_Resize(object sender, EventArgs e)
        {
            graphControl.Size = tabControl.SelectedTab.ClientSize;
            dataItemTreeView.Size = tabControl.SelectedTab.ClientSize;
        }

        private void tabPage3_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fixed Y min and max can be edited only while auto-set is unchecked. Any toggle marks the
        /// settings as changed.
        /// </summary>
        private void autoScaleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_autoSetRange.Checked)
            {
                textBox_yMax.Enabled = false;
                textBox_yMin.Enabled = false;
            }
            else
            {
                textBox_yMax.Enabled = true;
                textBox_yMin.Enabled = true;
            }
            button_applyChanges.Enabled = true;
        }

        /// <summary>
        /// While logging, check marks stay as they are, so the curves keep the columns that the
        /// log's header names.
        /// </summary>
        private void dataItemTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = loggingEnabled;
        }

        /// <summary>
        /// Any check change rebuilds all curves, so previously plotted points are discarded.
        /// </summary>
        private void dataItemTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            ClearGraph();
            InitializeGraph();
        }

        /// <summary>
        /// Takes one sample of every plotted item and, while logging, writes the matching log row.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            graphTime.Stop();
            time = graphTime.Elapsed;

            if (loggingEnabled)
            {
                logFile.Write(time.ToString());
                logFile.Write(",");
            }

            // Values are read live from the firmware's item at the mapped index, not from the
            // tree's copies.
            for (uint i = 0; i < dataListCount; i++)
            {
                FirmwareItem item = firmware.GetDataItem((int)dataItemIndexes[i]);
                string data_type = item.GetDataType();
                double value;

                // Numeric types are scaled, so an int16 reading of 200 with scale factor 0.5 plots
                // as 100.
                if (data_type == "float")
                {
                    value = (double)item.GetFloatData() * (double)item.GetScaleFactor();
                }
                else if (data_type == "int16" || data_type == "int32")
                {
                    value = (double)item.GetIntData() * (double)item.GetScaleFactor();
                }
                else if (data_type == "uint16" || data_type == "uint32")
                {
                    value = (double)item.GetUIntData() * (double)item.GetScaleFactor();
                }
                else if (data_type == "binary" || data_type == "en/dis")
                {
                    if (item.GetBinaryData())
                    {
                        value = 1;
                    }
                    else
                    {
                        value = 0;
                    }
                }
                else
                {
                    value = -1;
                }

                // Slot i of dataGraphList lines up with slot i of dataItemIndexes, so each value
                // lands on its own curve.
                dataGraphList[i].Add(time, value);

                if (loggingEnabled)
                {
                    logFile.Write(value.ToString());
                    // A comma goes between values but not after the last one. With two curves a
                    // row looks like "1.5,100,0".
                    if (i < dataListCount - 1)
                    {
                        logFile.Write(",");
                    }
                }
            }

            if (loggingEnabled)
            {
                // Every tick ends its row with a newline, so each line of the file holds one
                // sample time.
                logFile.Write(logFile.NewLine);
            }

            RefreshGraph();
        }

        /// <summary>
        /// Applies edited settings by rebuilding the graph. This restarts every curve with the new
        /// history size and range.
        /// </summary>
        private void button_applyChanges_Click(object sender, EventArgs e)
        {
            RetrieveGraphSettingsFromDialog();
            ClearGraph();
            InitializeGraph();
            button_applyChanges.Enabled = false;
        }

        /// <summary>
        /// Each text edit only enables Apply Changes; nothing takes effect until that button is
        /// clicked.
        /// </summary>
        private void textBox_yMin_TextChanged(object sender, EventArgs e)
        {
            button_applyChanges.Enabled = true;
        }

        private void textBox_yMax_TextChanged(object sender, EventArgs e)
        {
            button_applyChanges.Enabled = true;
        }

        private void textBox_historySize_TextChanged(object sender, EventArgs e)
        {
            button_applyChanges.Enabled = true;
        }

        private void textBox_title_TextChanged(object sender, EventArgs e)
        {
            button_applyChanges.Enabled = true;
        }

        private void textBox_xlabel_TextChanged(object sender, EventArgs e)
        {
            button_applyChanges.Enabled = true;
        }

        private void textBox_ylabel_TextChanged(object sender, EventArgs e)
        {
            button_applyChanges.Enabled = true;
        }

        /// <summary>
        /// Start Logging is enabled whenever FileName is non-empty after the dialog closes.
        /// </summary>
        private void logFileBrowseButton_Click(object sender, EventArgs e)
        {
            saveFileDialog1.ShowDialog();
            if (saveFileDialog1.FileName != "")
            {
                logFileTextBox.Text = saveFileDialog1.FileName;
                startLoggingButton.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the chosen file, writes a header row naming the plotted items in slot order, then
        /// turns logging on.
        /// </summary>
        private void startLoggingButton_Click(object sender, EventArgs e)
        {
            // Closes any writer left from an earlier session before opening a new one.
            if (logFile != null)
            {
                logFile.Close();
            }

            try
            {
                // StreamWriter with only a path overwrites any existing file. If the open fails,
                // the reason is shown, the method returns and logging stays off.
                logFile = new StreamWriter(saveFileDialog1.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            // The header columns match the tick's row layout: time first, then one column per
            // curve.
            logFile.Write("Time (s),");
            for (uint i = 0; i < dataListCount; i++)
            {
                FirmwareItem item = firmware.GetDataItem((int)dataItemIndexes[i]);
                logFile.Write(item.Text);
                if (i < dataListCount - 1)
                {
                    logFile.Write(",");
                }
            }
            logFile.Write(logFile.NewLine);

            // Browse stays disabled while logging, so the file cannot change during a session.
            loggingEnabled = true;
            startLoggingButton.Enabled = false;
            stopLoggingButton.Enabled = true;
            logFileBrowseButton.Enabled = false;
        }

        /// <summary>
        /// Closes the writer and restores the buttons so the same file can be restarted or another
        /// one chosen.
        /// </summary>
        private void stopLoggingButton_Click(object sender, EventArgs e)
        {
            logFile.Close();
            loggingEnabled = false;
            startLoggingButton.Enabled = true;
            stopLoggingButton.Enabled = false;
            logFileBrowseButton.Enabled = true;
        }

        /// <summary>
        /// Closes any open log writer when the form closes.
        /// </summary>
        private void DataGraphDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (logFile != null)
            {
                logFile.Close();
                loggingEnabled = false;
            }
        }
        #endregion
    }
}
