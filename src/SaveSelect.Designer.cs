namespace CybeZo
{
  partial class SaveSelect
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
      this.chkDev1 = new System.Windows.Forms.CheckBox();
      this.chkDev2 = new System.Windows.Forms.CheckBox();
      this.chkDev3 = new System.Windows.Forms.CheckBox();
      this.chkDev4 = new System.Windows.Forms.CheckBox();
      this.chkDev5 = new System.Windows.Forms.CheckBox();
      this.chkDev6 = new System.Windows.Forms.CheckBox();
      this.chkDev7 = new System.Windows.Forms.CheckBox();
      this.chkDev8 = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.btnCheckAll = new System.Windows.Forms.Button();
      this.btnClearAll = new System.Windows.Forms.Button();
      this.btnDone = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // chkDev1
      // 
      this.chkDev1.AutoSize = true;
      this.chkDev1.Location = new System.Drawing.Point(23, 40);
      this.chkDev1.Name = "chkDev1";
      this.chkDev1.Size = new System.Drawing.Size(80, 17);
      this.chkDev1.TabIndex = 0;
      this.chkDev1.Text = "checkBox1";
      this.chkDev1.UseVisualStyleBackColor = true;
      // 
      // chkDev2
      // 
      this.chkDev2.AutoSize = true;
      this.chkDev2.Location = new System.Drawing.Point(23, 63);
      this.chkDev2.Name = "chkDev2";
      this.chkDev2.Size = new System.Drawing.Size(80, 17);
      this.chkDev2.TabIndex = 1;
      this.chkDev2.Text = "checkBox1";
      this.chkDev2.UseVisualStyleBackColor = true;
      // 
      // chkDev3
      // 
      this.chkDev3.AutoSize = true;
      this.chkDev3.Location = new System.Drawing.Point(23, 86);
      this.chkDev3.Name = "chkDev3";
      this.chkDev3.Size = new System.Drawing.Size(80, 17);
      this.chkDev3.TabIndex = 2;
      this.chkDev3.Text = "checkBox1";
      this.chkDev3.UseVisualStyleBackColor = true;
      // 
      // chkDev4
      // 
      this.chkDev4.AutoSize = true;
      this.chkDev4.Location = new System.Drawing.Point(23, 109);
      this.chkDev4.Name = "chkDev4";
      this.chkDev4.Size = new System.Drawing.Size(80, 17);
      this.chkDev4.TabIndex = 3;
      this.chkDev4.Text = "checkBox1";
      this.chkDev4.UseVisualStyleBackColor = true;
      // 
      // chkDev5
      // 
      this.chkDev5.AutoSize = true;
      this.chkDev5.Location = new System.Drawing.Point(23, 132);
      this.chkDev5.Name = "chkDev5";
      this.chkDev5.Size = new System.Drawing.Size(80, 17);
      this.chkDev5.TabIndex = 4;
      this.chkDev5.Text = "checkBox1";
      this.chkDev5.UseVisualStyleBackColor = true;
      // 
      // chkDev6
      // 
      this.chkDev6.AutoSize = true;
      this.chkDev6.Location = new System.Drawing.Point(23, 155);
      this.chkDev6.Name = "chkDev6";
      this.chkDev6.Size = new System.Drawing.Size(80, 17);
      this.chkDev6.TabIndex = 5;
      this.chkDev6.Text = "checkBox1";
      this.chkDev6.UseVisualStyleBackColor = true;
      // 
      // chkDev7
      // 
      this.chkDev7.AutoSize = true;
      this.chkDev7.Location = new System.Drawing.Point(23, 178);
      this.chkDev7.Name = "chkDev7";
      this.chkDev7.Size = new System.Drawing.Size(80, 17);
      this.chkDev7.TabIndex = 6;
      this.chkDev7.Text = "checkBox1";
      this.chkDev7.UseVisualStyleBackColor = true;
      // 
      // chkDev8
      // 
      this.chkDev8.AutoSize = true;
      this.chkDev8.Location = new System.Drawing.Point(23, 201);
      this.chkDev8.Name = "chkDev8";
      this.chkDev8.Size = new System.Drawing.Size(80, 17);
      this.chkDev8.TabIndex = 7;
      this.chkDev8.Text = "checkBox1";
      this.chkDev8.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(20, 13);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(227, 13);
      this.label1.TabIndex = 8;
      this.label1.Text = "Save calibration data for the following devices:";
      // 
      // btnCheckAll
      // 
      this.btnCheckAll.Location = new System.Drawing.Point(179, 40);
      this.btnCheckAll.Name = "btnCheckAll";
      this.btnCheckAll.Size = new System.Drawing.Size(68, 25);
      this.btnCheckAll.TabIndex = 9;
      this.btnCheckAll.Text = "Check All";
      this.btnCheckAll.UseVisualStyleBackColor = true;
      this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
      // 
      // btnClearAll
      // 
      this.btnClearAll.Location = new System.Drawing.Point(179, 79);
      this.btnClearAll.Name = "btnClearAll";
      this.btnClearAll.Size = new System.Drawing.Size(67, 23);
      this.btnClearAll.TabIndex = 10;
      this.btnClearAll.Text = "Clear All";
      this.btnClearAll.UseVisualStyleBackColor = true;
      this.btnClearAll.Click += new System.EventHandler(this.btnClearAll_Click);
      // 
      // btnDone
      // 
      this.btnDone.Location = new System.Drawing.Point(179, 193);
      this.btnDone.Name = "btnDone";
      this.btnDone.Size = new System.Drawing.Size(68, 24);
      this.btnDone.TabIndex = 11;
      this.btnDone.Text = "Done";
      this.btnDone.UseVisualStyleBackColor = true;
      this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
      // 
      // SaveSelect
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(266, 247);
      this.Controls.Add(this.btnDone);
      this.Controls.Add(this.btnClearAll);
      this.Controls.Add(this.btnCheckAll);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.chkDev8);
      this.Controls.Add(this.chkDev7);
      this.Controls.Add(this.chkDev6);
      this.Controls.Add(this.chkDev5);
      this.Controls.Add(this.chkDev4);
      this.Controls.Add(this.chkDev3);
      this.Controls.Add(this.chkDev2);
      this.Controls.Add(this.chkDev1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "SaveSelect";
      this.Text = "Save";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.Windows.Forms.CheckBox chkDev1;
    private System.Windows.Forms.CheckBox chkDev2;
    private System.Windows.Forms.CheckBox chkDev3;
    private System.Windows.Forms.CheckBox chkDev4;
    private System.Windows.Forms.CheckBox chkDev5;
    private System.Windows.Forms.CheckBox chkDev6;
    private System.Windows.Forms.CheckBox chkDev7;
    private System.Windows.Forms.CheckBox chkDev8;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnCheckAll;
    private System.Windows.Forms.Button btnClearAll;
    private System.Windows.Forms.Button btnDone;
  }
}
