namespace velridex.UserControls
{
  /// <summary>
  /// Properties user control.
  /// </summary>
  public partial class ScriptPropertiesUserControl
  {
    /// <summary>
    /// Some kind of old visual studio thing, just ignore.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Method label.
    /// </summary>
    private System.Windows.Forms.Label MethodLabel;

    /// <summary>
    /// Method dropdown list.
    /// </summary>
    private System.Windows.Forms.ComboBox ddlMethod;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label DocumentURLLabel;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.CheckBox cbInfiniteDuration;
    private System.Windows.Forms.CheckBox cbInfiniteLoopCount;
    private System.Windows.Forms.Label DurationLabel;
    private System.Windows.Forms.Label RampUpLabel;
    private System.Windows.Forms.Label IterationsLabel;
    private System.Windows.Forms.Label ConcurrentUsersLabel;
    private System.Windows.Forms.NumericUpDown pickerDuration;
    private System.Windows.Forms.NumericUpDown pickerRampUp;
    private System.Windows.Forms.NumericUpDown pickerLoopCount;
    private System.Windows.Forms.NumericUpDown pickerThreadCount;
    private System.Windows.Forms.TextBox txtURL;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.TextBox txtChartRnd;
    private System.Windows.Forms.TextBox txtStdRand;
    private System.Windows.Forms.TextBox txtLogFile;
    private System.Windows.Forms.Label randomFile2Label;
    private System.Windows.Forms.Label randomFile1Label;
    private System.Windows.Forms.Label LogFileLabel;
    private System.Windows.Forms.Label GarvovexViewVersionLabel;
    private System.Windows.Forms.ComboBox ddlGarvovexViewVersion;
    private System.Windows.Forms.Label ScriptTypeLabel;
    private System.Windows.Forms.ComboBox ddlScriptType;
    private System.Windows.Forms.ErrorProvider errLogFile;
    private System.Windows.Forms.Button btnBrowseChartRnd;
    private System.Windows.Forms.Button btnBrowseStdRnd;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.Button btnBrowseReducedDocumentList;
    private System.Windows.Forms.CheckBox cbUseReducedDocument;
    private System.Windows.Forms.TextBox txtReducedDocument;
    private System.Windows.Forms.GroupBox authenticationGroupBox;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Button btnBrowseAuthenticationFile;
    private System.Windows.Forms.Label FileLabel;
    private System.Windows.Forms.TextBox txtHeaders;
    private System.Windows.Forms.TextBox txtAuthenticationFile;
    private System.Windows.Forms.Label HeaderLabel;
    private System.Windows.Forms.RadioButton rbHeader;
    private System.Windows.Forms.RadioButton rbWebticket;
    private System.Windows.Forms.RadioButton rbAnonymous;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button btnBrowseSectionAccessFile;
    private System.Windows.Forms.TextBox txtSectionAccessFile;
    private System.Windows.Forms.CheckBox cbSectionAccess;
    private System.Windows.Forms.LinkLabel headerHelpLinkLabel;
    private System.Windows.Forms.LinkLabel AnonymousHelpLinkLabel;
    private System.Windows.Forms.LinkLabel WebticketHelpLinkLabel;
    private System.Windows.Forms.CheckBox cbSaveBinaries;
    #region Windows Form Designer generated code

    protected override void Dispose( bool disposing )
    {
      if ( disposing
          && (this.components != null) )
      {
        this.components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Does the initialization of the form.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.ScriptTypeLabel = new System.Windows.Forms.Label();
      this.ddlScriptType = new System.Windows.Forms.ComboBox();
      this.GarvovexViewVersionLabel = new System.Windows.Forms.Label();
      this.ddlGarvovexViewVersion = new System.Windows.Forms.ComboBox();
      this.MethodLabel = new System.Windows.Forms.Label();
      this.ddlMethod = new System.Windows.Forms.ComboBox();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.cbSaveBinaries = new System.Windows.Forms.CheckBox();
      this.cbInfiniteDuration = new System.Windows.Forms.CheckBox();
      this.cbInfiniteLoopCount = new System.Windows.Forms.CheckBox();
      this.DurationLabel = new System.Windows.Forms.Label();
      this.RampUpLabel = new System.Windows.Forms.Label();
      this.IterationsLabel = new System.Windows.Forms.Label();
      this.ConcurrentUsersLabel = new System.Windows.Forms.Label();
      this.pickerDuration = new System.Windows.Forms.NumericUpDown();
      this.pickerRampUp = new System.Windows.Forms.NumericUpDown();
      this.pickerLoopCount = new System.Windows.Forms.NumericUpDown();
      this.pickerThreadCount = new System.Windows.Forms.NumericUpDown();
      this.txtURL = new System.Windows.Forms.TextBox();
      this.DocumentURLLabel = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.btnBrowseReducedDocumentList = new System.Windows.Forms.Button();
      this.cbUseReducedDocument = new System.Windows.Forms.CheckBox();
      this.txtReducedDocument = new System.Windows.Forms.TextBox();
      this.btnBrowseChartRnd = new System.Windows.Forms.Button();
      this.btnBrowseStdRnd = new System.Windows.Forms.Button();
      this.txtChartRnd = new System.Windows.Forms.TextBox();
      this.txtStdRand = new System.Windows.Forms.TextBox();
      this.txtLogFile = new System.Windows.Forms.TextBox();
      this.randomFile2Label = new System.Windows.Forms.Label();
      this.randomFile1Label = new System.Windows.Forms.Label();
      this.LogFileLabel = new System.Windows.Forms.Label();
      this.errLogFile = new System.Windows.Forms.ErrorProvider(this.components);
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.authenticationGroupBox = new System.Windows.Forms.GroupBox();
      this.AnonymousHelpLinkLabel = new System.Windows.Forms.LinkLabel();
      this.WebticketHelpLinkLabel = new System.Windows.Forms.LinkLabel();
      this.headerHelpLinkLabel = new System.Windows.Forms.LinkLabel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.btnBrowseAuthenticationFile = new System.Windows.Forms.Button();
      this.FileLabel = new System.Windows.Forms.Label();
      this.txtHeaders = new System.Windows.Forms.TextBox();
      this.txtAuthenticationFile = new System.Windows.Forms.TextBox();
      this.HeaderLabel = new System.Windows.Forms.Label();
      this.rbHeader = new System.Windows.Forms.RadioButton();
      this.rbWebticket = new System.Windows.Forms.RadioButton();
      this.rbAnonymous = new System.Windows.Forms.RadioButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.btnBrowseSectionAccessFile = new System.Windows.Forms.Button();
      this.txtSectionAccessFile = new System.Windows.Forms.TextBox();
      this.cbSectionAccess = new System.Windows.Forms.CheckBox();
      this.groupBox1.SuspendLayout();
      this.groupBox3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pickerDuration)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pickerRampUp)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pickerLoopCount)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pickerThreadCount)).BeginInit();
      this.groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errLogFile)).BeginInit();
      this.groupBox4.SuspendLayout();
      this.authenticationGroupBox.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox1.Controls.Add(this.ScriptTypeLabel);
      this.groupBox1.Controls.Add(this.ddlScriptType);
      this.groupBox1.Controls.Add(this.GarvovexViewVersionLabel);
      this.groupBox1.Controls.Add(this.ddlGarvovexViewVersion);
      this.groupBox1.Controls.Add(this.MethodLabel);
      this.groupBox1.Controls.Add(this.ddlMethod);
      this.groupBox1.Controls.Add(this.groupBox3);
      this.groupBox1.Controls.Add(this.txtURL);
      this.groupBox1.Controls.Add(this.DocumentURLLabel);
      this.groupBox1.Location = new System.Drawing.Point(4, 5);
      this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox1.Size = new System.Drawing.Size(987, 259);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Settings";
      // 
      // ScriptTypeLabel
      // 
      this.ScriptTypeLabel.AutoSize = true;
      this.ScriptTypeLabel.Location = new System.Drawing.Point(45, 151);
      this.ScriptTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.ScriptTypeLabel.Name = "ScriptTypeLabel";
      this.ScriptTypeLabel.Size = new System.Drawing.Size(85, 20);
      this.ScriptTypeLabel.TabIndex = 8;
      this.ScriptTypeLabel.Text = "Script Type:";
      this.ScriptTypeLabel.MouseHover += new System.EventHandler(this.ScriptTypeLabel_MouseHover);
      // 
      // ddlScriptType
      // 
      this.ddlScriptType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ddlScriptType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ddlScriptType.FormattingEnabled = true;
      this.ddlScriptType.Location = new System.Drawing.Point(139, 145);
      this.ddlScriptType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.ddlScriptType.Name = "ddlScriptType";
      this.ddlScriptType.Size = new System.Drawing.Size(383, 28);
      this.ddlScriptType.TabIndex = 3;
      this.ddlScriptType.Tag = "Type";
      this.ddlScriptType.SelectedIndexChanged += new System.EventHandler(this.ddlScriptType_SelectedIndexChanged);
      // 
      // GarvovexViewVersionLabel
      // 
      this.GarvovexViewVersionLabel.AutoSize = true;
      this.GarvovexViewVersionLabel.Location = new System.Drawing.Point(12, 111);
      this.GarvovexViewVersionLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.GarvovexViewVersionLabel.Name = "GarvovexViewVersionLabel";
      this.GarvovexViewVersionLabel.Size = new System.Drawing.Size(122, 20);
      this.GarvovexViewVersionLabel.TabIndex = 6;
      this.GarvovexViewVersionLabel.Text = "GarvovexView Version:";
      this.GarvovexViewVersionLabel.MouseHover += new System.EventHandler(this.GarvovexViewVersionLabel_MouseHover);
      // 
      // ddlGarvovexViewVersion
      // 
      this.ddlGarvovexViewVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ddlGarvovexViewVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ddlGarvovexViewVersion.FormattingEnabled = true;
      this.ddlGarvovexViewVersion.Location = new System.Drawing.Point(139, 106);
      this.ddlGarvovexViewVersion.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.ddlGarvovexViewVersion.Name = "ddlGarvovexViewVersion";
      this.ddlGarvovexViewVersion.Size = new System.Drawing.Size(383, 28);
      this.ddlGarvovexViewVersion.TabIndex = 2;
      this.ddlGarvovexViewVersion.Tag = "QvVersionEnum";
      this.ddlGarvovexViewVersion.SelectedIndexChanged += new System.EventHandler(this.ddlGarvovexViewVersion_SelectedIndexChanged);
      // 
      // MethodLabel
      // 
      this.MethodLabel.AutoSize = true;
      this.MethodLabel.Location = new System.Drawing.Point(69, 68);
      this.MethodLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.MethodLabel.Name = "MethodLabel";
      this.MethodLabel.Size = new System.Drawing.Size(64, 20);
      this.MethodLabel.TabIndex = 4;
      this.MethodLabel.Text = "Method:";
      this.MethodLabel.MouseHover += new System.EventHandler(this.MethodLabel_MouseHover);
      // 
      // ddlMethod
      // 
      this.ddlMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ddlMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ddlMethod.FormattingEnabled = true;
      this.ddlMethod.Items.AddRange(new object[] {
            "JMeter"});
      this.ddlMethod.Location = new System.Drawing.Point(139, 62);
      this.ddlMethod.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.ddlMethod.Name = "ddlMethod";
      this.ddlMethod.Size = new System.Drawing.Size(383, 28);
      this.ddlMethod.TabIndex = 1;
      this.ddlMethod.Tag = "Method";
      this.ddlMethod.SelectedIndexChanged += new System.EventHandler(this.ddlMethod_SelectedIndexChanged);
      // 
      // groupBox3
      // 
      this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox3.Controls.Add(this.cbSaveBinaries);
      this.groupBox3.Controls.Add(this.cbInfiniteDuration);
      this.groupBox3.Controls.Add(this.cbInfiniteLoopCount);
      this.groupBox3.Controls.Add(this.DurationLabel);
      this.groupBox3.Controls.Add(this.RampUpLabel);
      this.groupBox3.Controls.Add(this.IterationsLabel);
      this.groupBox3.Controls.Add(this.ConcurrentUsersLabel);
      this.groupBox3.Controls.Add(this.pickerDuration);
      this.groupBox3.Controls.Add(this.pickerRampUp);
      this.groupBox3.Controls.Add(this.pickerLoopCount);
      this.groupBox3.Controls.Add(this.pickerThreadCount);
      this.groupBox3.Location = new System.Drawing.Point(531, 29);
      this.groupBox3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox3.Size = new System.Drawing.Size(448, 211);
      this.groupBox3.TabIndex = 5;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "Run settings";
      // 
      // cbSaveBinaries
      // 
      this.cbSaveBinaries.AutoSize = true;
      this.cbSaveBinaries.Location = new System.Drawing.Point(25, 39);
      this.cbSaveBinaries.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.cbSaveBinaries.Name = "cbSaveBinaries";
      this.cbSaveBinaries.Size = new System.Drawing.Size(138, 24);
      this.cbSaveBinaries.TabIndex = 12;
      this.cbSaveBinaries.Text = "Save binary files";
      this.cbSaveBinaries.UseVisualStyleBackColor = true;
      this.cbSaveBinaries.Visible = false;
      this.cbSaveBinaries.CheckedChanged += new System.EventHandler(this.cbSaveBinaries_CheckedChanged);
      this.cbSaveBinaries.MouseHover += new System.EventHandler(this.cbSaveBinaries_MouseHover);
      // 
      // cbInfiniteDuration
      // 
      this.cbInfiniteDuration.AutoSize = true;
      this.cbInfiniteDuration.Location = new System.Drawing.Point(325, 162);
      this.cbInfiniteDuration.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.cbInfiniteDuration.Name = "cbInfiniteDuration";
      this.cbInfiniteDuration.Size = new System.Drawing.Size(77, 24);
      this.cbInfiniteDuration.TabIndex = 11;
      this.cbInfiniteDuration.Text = "Infinite";
      this.cbInfiniteDuration.UseVisualStyleBackColor = true;
      this.cbInfiniteDuration.CheckStateChanged += new System.EventHandler(this.cbInfiniteDuration_CheckStateChanged);
      // 
      // cbInfiniteLoopCount
      // 
      this.cbInfiniteLoopCount.AutoSize = true;
      this.cbInfiniteLoopCount.Location = new System.Drawing.Point(325, 80);
      this.cbInfiniteLoopCount.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.cbInfiniteLoopCount.Name = "cbInfiniteLoopCount";
      this.cbInfiniteLoopCount.Size = new System.Drawing.Size(77, 24);
      this.cbInfiniteLoopCount.TabIndex = 8;
      this.cbInfiniteLoopCount.Text = "Infinite";
      this.cbInfiniteLoopCount.UseVisualStyleBackColor = true;
      this.cbInfiniteLoopCount.CheckStateChanged += new System.EventHandler(this.cbInfiniteLoopCount_CheckStateChanged);
      // 
      // DurationLabel
      // 
      this.DurationLabel.AutoSize = true;
      this.DurationLabel.Location = new System.Drawing.Point(61, 165);
      this.DurationLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.DurationLabel.Name = "DurationLabel";
      this.DurationLabel.Size = new System.Drawing.Size(90, 20);
      this.DurationLabel.TabIndex = 7;
      this.DurationLabel.Text = "Duration (s):";
      this.DurationLabel.MouseHover += new System.EventHandler(this.DurationLabel_MouseHover);
      // 
      // RampUpLabel
      // 
      this.RampUpLabel.AutoSize = true;
      this.RampUpLabel.Location = new System.Drawing.Point(57, 121);
      this.RampUpLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.RampUpLabel.Name = "RampUpLabel";
      this.RampUpLabel.Size = new System.Drawing.Size(92, 20);
      this.RampUpLabel.TabIndex = 6;
      this.RampUpLabel.Text = "Ramp up (s):";
      this.RampUpLabel.MouseHover += new System.EventHandler(this.RampUpLabel_MouseHover);
      // 
      // IterationsLabel
      // 
      this.IterationsLabel.AutoSize = true;
      this.IterationsLabel.Location = new System.Drawing.Point(21, 80);
      this.IterationsLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.IterationsLabel.Name = "IterationsLabel";
      this.IterationsLabel.Size = new System.Drawing.Size(131, 20);
      this.IterationsLabel.TabIndex = 5;
      this.IterationsLabel.Text = "Iterations per user:";
      this.IterationsLabel.MouseHover += new System.EventHandler(this.IterationsLabel_MouseHover);
      // 
      // ConcurrentUsersLabel
      // 
      this.ConcurrentUsersLabel.AutoSize = true;
      this.ConcurrentUsersLabel.Location = new System.Drawing.Point(27, 39);
      this.ConcurrentUsersLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.ConcurrentUsersLabel.Name = "ConcurrentUsersLabel";
      this.ConcurrentUsersLabel.Size = new System.Drawing.Size(121, 20);
      this.ConcurrentUsersLabel.TabIndex = 4;
      this.ConcurrentUsersLabel.Text = "Concurrent users:";
      this.ConcurrentUsersLabel.MouseHover += new System.EventHandler(this.ConcurrentUsersLabel_MouseHover);
      // 
      // pickerDuration
      // 
      this.pickerDuration.Location = new System.Drawing.Point(155, 160);
      this.pickerDuration.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.pickerDuration.Name = "pickerDuration";
      this.pickerDuration.Size = new System.Drawing.Size(160, 27);
      this.pickerDuration.TabIndex = 10;
      this.pickerDuration.ValueChanged += new System.EventHandler(this.pickerDuration_ValueChanged);
      this.pickerDuration.KeyUp += new System.Windows.Forms.KeyEventHandler(this.pickerDuration_KeyUp);
      // 
      // pickerRampUp
      // 
      this.pickerRampUp.Location = new System.Drawing.Point(155, 119);
      this.pickerRampUp.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.pickerRampUp.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.pickerRampUp.Name = "pickerRampUp";
      this.pickerRampUp.Size = new System.Drawing.Size(160, 27);
      this.pickerRampUp.TabIndex = 9;
      this.pickerRampUp.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.pickerRampUp.ValueChanged += new System.EventHandler(this.pickerRampUp_ValueChanged);
      this.pickerRampUp.KeyUp += new System.Windows.Forms.KeyEventHandler(this.pickerRampUp_KeyUp);
      // 
      // pickerLoopCount
      // 
      this.pickerLoopCount.Location = new System.Drawing.Point(155, 78);
      this.pickerLoopCount.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.pickerLoopCount.Name = "pickerLoopCount";
      this.pickerLoopCount.Size = new System.Drawing.Size(160, 27);
      this.pickerLoopCount.TabIndex = 7;
      this.pickerLoopCount.ValueChanged += new System.EventHandler(this.pickerLoopCount_ValueChanged);
      this.pickerLoopCount.KeyUp += new System.Windows.Forms.KeyEventHandler(this.pickerLoopCount_KeyUp);
      // 
      // pickerThreadCount
      // 
      this.pickerThreadCount.Location = new System.Drawing.Point(155, 35);
      this.pickerThreadCount.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.pickerThreadCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.pickerThreadCount.Name = "pickerThreadCount";
      this.pickerThreadCount.Size = new System.Drawing.Size(160, 27);
      this.pickerThreadCount.TabIndex = 6;
      this.pickerThreadCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.pickerThreadCount.ValueChanged += new System.EventHandler(this.pickerThreadCount_ValueChanged);
      this.pickerThreadCount.KeyUp += new System.Windows.Forms.KeyEventHandler(this.pickerThreadCount_KeyUp);
      // 
      // txtURL
      // 
      this.txtURL.AllowDrop = true;
      this.txtURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtURL.Location = new System.Drawing.Point(139, 188);
      this.txtURL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtURL.Name = "txtURL";
      this.txtURL.Size = new System.Drawing.Size(383, 27);
      this.txtURL.TabIndex = 4;
      this.txtURL.TextChanged += new System.EventHandler(this.txtURL_TextChanged);
      this.txtURL.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtCopyFileDrop_DragDrop);
      this.txtURL.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtAllowTextAndFile_DragEnter);
      // 
      // DocumentURLLabel
      // 
      this.DocumentURLLabel.AutoSize = true;
      this.DocumentURLLabel.Location = new System.Drawing.Point(19, 192);
      this.DocumentURLLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.DocumentURLLabel.Name = "DocumentURLLabel";
      this.DocumentURLLabel.Size = new System.Drawing.Size(111, 20);
      this.DocumentURLLabel.TabIndex = 0;
      this.DocumentURLLabel.Text = "Document URL:";
      this.DocumentURLLabel.MouseHover += new System.EventHandler(this.DocumentURLLabel_MouseHover);
      // 
      // groupBox2
      // 
      this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox2.Controls.Add(this.btnBrowseReducedDocumentList);
      this.groupBox2.Controls.Add(this.cbUseReducedDocument);
      this.groupBox2.Controls.Add(this.txtReducedDocument);
      this.groupBox2.Controls.Add(this.btnBrowseChartRnd);
      this.groupBox2.Controls.Add(this.btnBrowseStdRnd);
      this.groupBox2.Controls.Add(this.txtChartRnd);
      this.groupBox2.Controls.Add(this.txtStdRand);
      this.groupBox2.Controls.Add(this.txtLogFile);
      this.groupBox2.Controls.Add(this.randomFile2Label);
      this.groupBox2.Controls.Add(this.randomFile1Label);
      this.groupBox2.Controls.Add(this.LogFileLabel);
      this.groupBox2.Location = new System.Drawing.Point(4, 265);
      this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox2.Size = new System.Drawing.Size(987, 198);
      this.groupBox2.TabIndex = 12;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Variables";
      // 
      // btnBrowseReducedDocumentList
      // 
      this.btnBrowseReducedDocumentList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBrowseReducedDocumentList.Enabled = false;
      this.btnBrowseReducedDocumentList.Location = new System.Drawing.Point(825, 28);
      this.btnBrowseReducedDocumentList.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.btnBrowseReducedDocumentList.Name = "btnBrowseReducedDocumentList";
      this.btnBrowseReducedDocumentList.Size = new System.Drawing.Size(124, 31);
      this.btnBrowseReducedDocumentList.TabIndex = 15;
      this.btnBrowseReducedDocumentList.Text = "Browse";
      this.btnBrowseReducedDocumentList.UseVisualStyleBackColor = true;
      this.btnBrowseReducedDocumentList.Click += new System.EventHandler(this.btnBrowseReducedDocumentList_Click_1);
      // 
      // cbUseReducedDocument
      // 
      this.cbUseReducedDocument.AutoSize = true;
      this.cbUseReducedDocument.Location = new System.Drawing.Point(16, 32);
      this.cbUseReducedDocument.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.cbUseReducedDocument.Name = "cbUseReducedDocument";
      this.cbUseReducedDocument.Size = new System.Drawing.Size(213, 24);
      this.cbUseReducedDocument.TabIndex = 13;
      this.cbUseReducedDocument.Text = "Use Reduced Document list";
      this.cbUseReducedDocument.UseVisualStyleBackColor = true;
      this.cbUseReducedDocument.CheckStateChanged += new System.EventHandler(this.cbUseReducedDocument_CheckStateChanged_1);
      this.cbUseReducedDocument.MouseHover += new System.EventHandler(this.cbUseReducedDocument_MouseHover);
      // 
      // txtReducedDocument
      // 
      this.txtReducedDocument.AllowDrop = true;
      this.txtReducedDocument.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtReducedDocument.Enabled = false;
      this.txtReducedDocument.Location = new System.Drawing.Point(240, 29);
      this.txtReducedDocument.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtReducedDocument.Name = "txtReducedDocument";
      this.txtReducedDocument.Size = new System.Drawing.Size(576, 27);
      this.txtReducedDocument.TabIndex = 14;
      this.txtReducedDocument.TextChanged += new System.EventHandler(this.txtReducedDocument_TextChanged);
      this.txtReducedDocument.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtCopyFileDrop_DragDrop);
      this.txtReducedDocument.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtAllowTextAndFile_DragEnter);
      // 
      // btnBrowseChartRnd
      // 
      this.btnBrowseChartRnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBrowseChartRnd.Location = new System.Drawing.Point(825, 152);
      this.btnBrowseChartRnd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.btnBrowseChartRnd.Name = "btnBrowseChartRnd";
      this.btnBrowseChartRnd.Size = new System.Drawing.Size(127, 31);
      this.btnBrowseChartRnd.TabIndex = 20;
      this.btnBrowseChartRnd.Text = "Browse";
      this.btnBrowseChartRnd.UseVisualStyleBackColor = true;
      this.btnBrowseChartRnd.Click += new System.EventHandler(this.btnBrowseChartRnd_Click);
      // 
      // btnBrowseStdRnd
      // 
      this.btnBrowseStdRnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBrowseStdRnd.Location = new System.Drawing.Point(825, 109);
      this.btnBrowseStdRnd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.btnBrowseStdRnd.Name = "btnBrowseStdRnd";
      this.btnBrowseStdRnd.Size = new System.Drawing.Size(128, 32);
      this.btnBrowseStdRnd.TabIndex = 18;
      this.btnBrowseStdRnd.Text = "Browse";
      this.btnBrowseStdRnd.UseVisualStyleBackColor = true;
      this.btnBrowseStdRnd.Click += new System.EventHandler(this.btnBrowseStdRnd_Click);
      // 
      // txtChartRnd
      // 
      this.txtChartRnd.AllowDrop = true;
      this.txtChartRnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtChartRnd.Location = new System.Drawing.Point(240, 152);
      this.txtChartRnd.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtChartRnd.Name = "txtChartRnd";
      this.txtChartRnd.Size = new System.Drawing.Size(576, 27);
      this.txtChartRnd.TabIndex = 19;
      this.txtChartRnd.TextChanged += new System.EventHandler(this.txtChartRnd_TextChanged);
      this.txtChartRnd.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtCopyFileDrop_DragDrop);
      this.txtChartRnd.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtAllowTextAndFile_DragEnter);
      // 
      // txtStdRand
      // 
      this.txtStdRand.AllowDrop = true;
      this.txtStdRand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtStdRand.Location = new System.Drawing.Point(240, 111);
      this.txtStdRand.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtStdRand.Name = "txtStdRand";
      this.txtStdRand.Size = new System.Drawing.Size(576, 27);
      this.txtStdRand.TabIndex = 17;
      this.txtStdRand.TextChanged += new System.EventHandler(this.txtStdRand_TextChanged);
      this.txtStdRand.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtCopyFileDrop_DragDrop);
      this.txtStdRand.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtAllowTextAndFile_DragEnter);
      // 
      // txtLogFile
      // 
      this.txtLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLogFile.Location = new System.Drawing.Point(240, 69);
      this.txtLogFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtLogFile.Name = "txtLogFile";
      this.txtLogFile.Size = new System.Drawing.Size(712, 27);
      this.txtLogFile.TabIndex = 16;
      this.txtLogFile.TextChanged += new System.EventHandler(this.txtLogFile_TextChanged);
      // 
      // randomFile2Label
      // 
      this.randomFile2Label.AutoSize = true;
      this.randomFile2Label.Location = new System.Drawing.Point(148, 159);
      this.randomFile2Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.randomFile2Label.Name = "randomFile2Label";
      this.randomFile2Label.Size = new System.Drawing.Size(82, 20);
      this.randomFile2Label.TabIndex = 2;
      this.randomFile2Label.Text = "Seed file 2:";
      this.randomFile2Label.MouseHover += new System.EventHandler(this.randomFile2Label_MouseHover);
      // 
      // randomFile1Label
      // 
      this.randomFile1Label.AutoSize = true;
      this.randomFile1Label.Location = new System.Drawing.Point(148, 115);
      this.randomFile1Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.randomFile1Label.Name = "randomFile1Label";
      this.randomFile1Label.Size = new System.Drawing.Size(82, 20);
      this.randomFile1Label.TabIndex = 1;
      this.randomFile1Label.Text = "Seed file 1:";
      this.randomFile1Label.MouseHover += new System.EventHandler(this.randomFile1Label_MouseHover);
      // 
      // LogFileLabel
      // 
      this.LogFileLabel.AutoSize = true;
      this.LogFileLabel.Location = new System.Drawing.Point(173, 74);
      this.LogFileLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.LogFileLabel.Name = "LogFileLabel";
      this.LogFileLabel.Size = new System.Drawing.Size(58, 20);
      this.LogFileLabel.TabIndex = 0;
      this.LogFileLabel.Text = "Logfile:";
      this.LogFileLabel.MouseHover += new System.EventHandler(this.LogFileLabel_MouseHover);
      // 
      // errLogFile
      // 
      this.errLogFile.ContainerControl = this;
      // 
      // groupBox4
      // 
      this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox4.Controls.Add(this.authenticationGroupBox);
      this.groupBox4.Controls.Add(this.panel1);
      this.groupBox4.Location = new System.Drawing.Point(4, 462);
      this.groupBox4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.groupBox4.Size = new System.Drawing.Size(987, 272);
      this.groupBox4.TabIndex = 21;
      this.groupBox4.TabStop = false;
      this.groupBox4.Text = "Security settings";
      // 
      // authenticationGroupBox
      // 
      this.authenticationGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.authenticationGroupBox.Controls.Add(this.AnonymousHelpLinkLabel);
      this.authenticationGroupBox.Controls.Add(this.WebticketHelpLinkLabel);
      this.authenticationGroupBox.Controls.Add(this.headerHelpLinkLabel);
      this.authenticationGroupBox.Controls.Add(this.panel2);
      this.authenticationGroupBox.Controls.Add(this.rbHeader);
      this.authenticationGroupBox.Controls.Add(this.rbWebticket);
      this.authenticationGroupBox.Controls.Add(this.rbAnonymous);
      this.authenticationGroupBox.Location = new System.Drawing.Point(8, 89);
      this.authenticationGroupBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.authenticationGroupBox.Name = "authenticationGroupBox";
      this.authenticationGroupBox.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.authenticationGroupBox.Size = new System.Drawing.Size(971, 171);
      this.authenticationGroupBox.TabIndex = 25;
      this.authenticationGroupBox.TabStop = false;
      this.authenticationGroupBox.Text = "Authentication";
      // 
      // AnonymousHelpLinkLabel
      // 
      this.AnonymousHelpLinkLabel.AutoSize = true;
      this.AnonymousHelpLinkLabel.Location = new System.Drawing.Point(112, 62);
      this.AnonymousHelpLinkLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.AnonymousHelpLinkLabel.Name = "AnonymousHelpLinkLabel";
      this.AnonymousHelpLinkLabel.Size = new System.Drawing.Size(16, 20);
      this.AnonymousHelpLinkLabel.TabIndex = 32;
      this.AnonymousHelpLinkLabel.TabStop = true;
      this.AnonymousHelpLinkLabel.Text = "?";
      this.AnonymousHelpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AnonymousHelpLinkLabel_LinkClicked);
      this.AnonymousHelpLinkLabel.MouseHover += new System.EventHandler(this.AnonymousHelpLinkLabel_MouseHover);
      // 
      // WebticketHelpLinkLabel
      // 
      this.WebticketHelpLinkLabel.AutoSize = true;
      this.WebticketHelpLinkLabel.Location = new System.Drawing.Point(112, 100);
      this.WebticketHelpLinkLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.WebticketHelpLinkLabel.Name = "WebticketHelpLinkLabel";
      this.WebticketHelpLinkLabel.Size = new System.Drawing.Size(16, 20);
      this.WebticketHelpLinkLabel.TabIndex = 32;
      this.WebticketHelpLinkLabel.TabStop = true;
      this.WebticketHelpLinkLabel.Text = "?";
      this.WebticketHelpLinkLabel.Visible = false;
      this.WebticketHelpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WebticketHelpLinkLabel_LinkClicked);
      this.WebticketHelpLinkLabel.MouseHover += new System.EventHandler(this.WebticketHelpLinkLabel_MouseHover);
      // 
      // headerHelpLinkLabel
      // 
      this.headerHelpLinkLabel.AutoSize = true;
      this.headerHelpLinkLabel.Location = new System.Drawing.Point(112, 32);
      this.headerHelpLinkLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.headerHelpLinkLabel.Name = "headerHelpLinkLabel";
      this.headerHelpLinkLabel.Size = new System.Drawing.Size(16, 20);
      this.headerHelpLinkLabel.TabIndex = 31;
      this.headerHelpLinkLabel.TabStop = true;
      this.headerHelpLinkLabel.Text = "?";
      this.headerHelpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.headerHelpLinkLabel_LinkClicked);
      this.headerHelpLinkLabel.MouseHover += new System.EventHandler(this.headerHelpLinkLabel_MouseHover);
      // 
      // panel2
      // 
      this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panel2.Controls.Add(this.btnBrowseAuthenticationFile);
      this.panel2.Controls.Add(this.FileLabel);
      this.panel2.Controls.Add(this.txtHeaders);
      this.panel2.Controls.Add(this.txtAuthenticationFile);
      this.panel2.Controls.Add(this.HeaderLabel);
      this.panel2.Location = new System.Drawing.Point(169, 20);
      this.panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(793, 141);
      this.panel2.TabIndex = 30;
      // 
      // btnBrowseAuthenticationFile
      // 
      this.btnBrowseAuthenticationFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBrowseAuthenticationFile.Location = new System.Drawing.Point(651, 5);
      this.btnBrowseAuthenticationFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.btnBrowseAuthenticationFile.Name = "btnBrowseAuthenticationFile";
      this.btnBrowseAuthenticationFile.Size = new System.Drawing.Size(125, 31);
      this.btnBrowseAuthenticationFile.TabIndex = 32;
      this.btnBrowseAuthenticationFile.Text = "Browse";
      this.btnBrowseAuthenticationFile.UseVisualStyleBackColor = true;
      this.btnBrowseAuthenticationFile.Visible = false;
      this.btnBrowseAuthenticationFile.Click += new System.EventHandler(this.btnBrowseAuthenticationFile_Click);
      // 
      // FileLabel
      // 
      this.FileLabel.AutoSize = true;
      this.FileLabel.Location = new System.Drawing.Point(4, 12);
      this.FileLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.FileLabel.Name = "FileLabel";
      this.FileLabel.Size = new System.Drawing.Size(35, 20);
      this.FileLabel.TabIndex = 13;
      this.FileLabel.Text = "File:";
      this.FileLabel.Visible = false;
      this.FileLabel.MouseHover += new System.EventHandler(this.FileLabel_MouseHover);
      // 
      // txtHeaders
      // 
      this.txtHeaders.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtHeaders.Enabled = false;
      this.txtHeaders.Location = new System.Drawing.Point(63, 48);
      this.txtHeaders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtHeaders.Name = "txtHeaders";
      this.txtHeaders.Size = new System.Drawing.Size(576, 27);
      this.txtHeaders.TabIndex = 33;
      this.txtHeaders.Visible = false;
      this.txtHeaders.TextChanged += new System.EventHandler(this.txtHeaders_TextChanged);
      // 
      // txtAuthenticationFile
      // 
      this.txtAuthenticationFile.AllowDrop = true;
      this.txtAuthenticationFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtAuthenticationFile.Location = new System.Drawing.Point(63, 5);
      this.txtAuthenticationFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtAuthenticationFile.Name = "txtAuthenticationFile";
      this.txtAuthenticationFile.Size = new System.Drawing.Size(576, 27);
      this.txtAuthenticationFile.TabIndex = 31;
      this.txtAuthenticationFile.Visible = false;
      this.txtAuthenticationFile.TextChanged += new System.EventHandler(this.txtAuthenticationFile_TextChanged);
      this.txtAuthenticationFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtCopyFileDrop_DragDrop);
      this.txtAuthenticationFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtAllowTextAndFile_DragEnter);
      // 
      // HeaderLabel
      // 
      this.HeaderLabel.AutoSize = true;
      this.HeaderLabel.Location = new System.Drawing.Point(4, 48);
      this.HeaderLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.HeaderLabel.Name = "HeaderLabel";
      this.HeaderLabel.Size = new System.Drawing.Size(61, 20);
      this.HeaderLabel.TabIndex = 15;
      this.HeaderLabel.Text = "Header:";
      this.HeaderLabel.Visible = false;
      this.HeaderLabel.MouseHover += new System.EventHandler(this.HeaderLabel_MouseHover);
      // 
      // rbHeader
      // 
      this.rbHeader.AutoSize = true;
      this.rbHeader.Location = new System.Drawing.Point(11, 30);
      this.rbHeader.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.rbHeader.Name = "rbHeader";
      this.rbHeader.Size = new System.Drawing.Size(79, 24);
      this.rbHeader.TabIndex = 26;
      this.rbHeader.Text = "Header";
      this.rbHeader.UseVisualStyleBackColor = true;
      this.rbHeader.CheckedChanged += new System.EventHandler(this.rbHeader_CheckedChanged);
      this.rbHeader.MouseHover += new System.EventHandler(this.rbHeader_MouseHover);
      // 
      // rbWebticket
      // 
      this.rbWebticket.AutoSize = true;
      this.rbWebticket.Enabled = false;
      this.rbWebticket.Location = new System.Drawing.Point(11, 96);
      this.rbWebticket.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.rbWebticket.Name = "rbWebticket";
      this.rbWebticket.Size = new System.Drawing.Size(96, 24);
      this.rbWebticket.TabIndex = 29;
      this.rbWebticket.Text = "Webticket";
      this.rbWebticket.UseVisualStyleBackColor = true;
      this.rbWebticket.Visible = false;
      this.rbWebticket.CheckedChanged += new System.EventHandler(this.rbWebticket_CheckChanged);
      this.rbWebticket.MouseHover += new System.EventHandler(this.rbWebticket_MouseHover);
      // 
      // rbAnonymous
      // 
      this.rbAnonymous.AutoSize = true;
      this.rbAnonymous.Location = new System.Drawing.Point(11, 61);
      this.rbAnonymous.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.rbAnonymous.Name = "rbAnonymous";
      this.rbAnonymous.Size = new System.Drawing.Size(108, 24);
      this.rbAnonymous.TabIndex = 28;
      this.rbAnonymous.Text = "Anonymous";
      this.rbAnonymous.UseVisualStyleBackColor = true;
      this.rbAnonymous.CheckedChanged += new System.EventHandler(this.rbAnonymous_CheckedChanged);
      this.rbAnonymous.MouseHover += new System.EventHandler(this.rbAnonymous_MouseHover);
      // 
      // panel1
      // 
      this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.Controls.Add(this.btnBrowseSectionAccessFile);
      this.panel1.Controls.Add(this.txtSectionAccessFile);
      this.panel1.Controls.Add(this.cbSectionAccess);
      this.panel1.Location = new System.Drawing.Point(8, 25);
      this.panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(971, 55);
      this.panel1.TabIndex = 19;
      // 
      // btnBrowseSectionAccessFile
      // 
      this.btnBrowseSectionAccessFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBrowseSectionAccessFile.Enabled = false;
      this.btnBrowseSectionAccessFile.Location = new System.Drawing.Point(820, 14);
      this.btnBrowseSectionAccessFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.btnBrowseSectionAccessFile.Name = "btnBrowseSectionAccessFile";
      this.btnBrowseSectionAccessFile.Size = new System.Drawing.Size(125, 31);
      this.btnBrowseSectionAccessFile.TabIndex = 24;
      this.btnBrowseSectionAccessFile.Text = "Browse";
      this.btnBrowseSectionAccessFile.UseVisualStyleBackColor = true;
      this.btnBrowseSectionAccessFile.Click += new System.EventHandler(this.btnBrowseSAFile_Click);
      // 
      // txtSectionAccessFile
      // 
      this.txtSectionAccessFile.AllowDrop = true;
      this.txtSectionAccessFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtSectionAccessFile.Enabled = false;
      this.txtSectionAccessFile.Location = new System.Drawing.Point(156, 14);
      this.txtSectionAccessFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.txtSectionAccessFile.Name = "txtSectionAccessFile";
      this.txtSectionAccessFile.Size = new System.Drawing.Size(652, 27);
      this.txtSectionAccessFile.TabIndex = 23;
      this.txtSectionAccessFile.TextChanged += new System.EventHandler(this.txtSectionAccessFile_TextChanged);
      this.txtSectionAccessFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtCopyFileDrop_DragDrop);
      this.txtSectionAccessFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtAllowTextAndFile_DragEnter);
      // 
      // cbSectionAccess
      // 
      this.cbSectionAccess.AutoSize = true;
      this.cbSectionAccess.Location = new System.Drawing.Point(15, 19);
      this.cbSectionAccess.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.cbSectionAccess.Name = "cbSectionAccess";
      this.cbSectionAccess.Size = new System.Drawing.Size(128, 24);
      this.cbSectionAccess.TabIndex = 22;
      this.cbSectionAccess.Text = "Section Access";
      this.cbSectionAccess.UseVisualStyleBackColor = true;
      this.cbSectionAccess.CheckedChanged += new System.EventHandler(this.cbSectionAccess_CheckChanged);
      this.cbSectionAccess.MouseHover += new System.EventHandler(this.cbSectionAccess_MouseHover);
      // 
      // ScriptPropertiesUserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox4);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.MinimumSize = new System.Drawing.Size(1020, 615);
      this.Name = "ScriptPropertiesUserControl";
      this.Size = new System.Drawing.Size(1020, 774);
      this.Validating += new System.ComponentModel.CancelEventHandler(this.ScriptPropertiesForm_Validating);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pickerDuration)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pickerRampUp)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pickerLoopCount)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pickerThreadCount)).EndInit();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errLogFile)).EndInit();
      this.groupBox4.ResumeLayout(false);
      this.authenticationGroupBox.ResumeLayout(false);
      this.authenticationGroupBox.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
