namespace FTDI_NEXYS3
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonMeasure = new System.Windows.Forms.Button();
            this.comboBoxKind = new System.Windows.Forms.ComboBox();
            this.labelMiddleFrequency = new System.Windows.Forms.Label();
            this.textBoxMiddleFrequency = new System.Windows.Forms.TextBox();
            this.labelStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Location = new System.Drawing.Point(12, 41);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(760, 480);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(12, 12);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(75, 23);
            this.buttonOpen.TabIndex = 0;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonMeasure
            // 
            this.buttonMeasure.Location = new System.Drawing.Point(93, 12);
            this.buttonMeasure.Name = "buttonMeasure";
            this.buttonMeasure.Size = new System.Drawing.Size(75, 23);
            this.buttonMeasure.TabIndex = 1;
            this.buttonMeasure.Text = "Measure";
            this.buttonMeasure.UseVisualStyleBackColor = true;
            this.buttonMeasure.Click += new System.EventHandler(this.buttonMeasure_Click);
            // 
            // comboBoxKind
            // 
            this.comboBoxKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxKind.Items.AddRange(new object[] {
            "Linear",
            "Linear, two series",
            "Logarithmic",
            "Logarithmic with marker",
            "Logarithmic from 0.001",
            "From zero",
            "From zero with marker",
            "Two axes"});
            this.comboBoxKind.Location = new System.Drawing.Point(174, 13);
            this.comboBoxKind.Name = "comboBoxKind";
            this.comboBoxKind.Size = new System.Drawing.Size(180, 21);
            this.comboBoxKind.TabIndex = 2;
            this.comboBoxKind.SelectedIndexChanged += new System.EventHandler(this.comboBoxKind_SelectedIndexChanged);
            // 
            // labelMiddleFrequency
            // 
            this.labelMiddleFrequency.AutoSize = true;
            this.labelMiddleFrequency.Location = new System.Drawing.Point(366, 17);
            this.labelMiddleFrequency.Name = "labelMiddleFrequency";
            this.labelMiddleFrequency.TabIndex = 3;
            this.labelMiddleFrequency.Text = "Middle frequency";
            // 
            // textBoxMiddleFrequency
            // 
            this.textBoxMiddleFrequency.Location = new System.Drawing.Point(480, 13);
            this.textBoxMiddleFrequency.Name = "textBoxMiddleFrequency";
            this.textBoxMiddleFrequency.Size = new System.Drawing.Size(100, 20);
            this.textBoxMiddleFrequency.TabIndex = 4;
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelStatus.Location = new System.Drawing.Point(12, 530);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(760, 20);
            this.labelStatus.TabIndex = 5;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonMeasure);
            this.Controls.Add(this.comboBoxKind);
            this.Controls.Add(this.labelMiddleFrequency);
            this.Controls.Add(this.textBoxMiddleFrequency);
            this.Controls.Add(this.labelStatus);
            this.Name = "Form1";
            this.Text = "FTDI_NEXYS3";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.PictureBox pictureBox1;
        internal System.Windows.Forms.Button buttonOpen;
        internal System.Windows.Forms.Button buttonMeasure;
        internal System.Windows.Forms.ComboBox comboBoxKind;
        internal System.Windows.Forms.Label labelMiddleFrequency;
        internal System.Windows.Forms.TextBox textBoxMiddleFrequency;
        internal System.Windows.Forms.Label labelStatus;
    }
}
