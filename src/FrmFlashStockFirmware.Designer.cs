namespace ValdeTra
{
    partial class FrmFlashStockFirmware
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
            this.cbbDeviceType = new System.Windows.Forms.ComboBox();
            this.btnAcceptFlash = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cbbDeviceType
            // 
            this.cbbDeviceType.FormattingEnabled = true;
            this.cbbDeviceType.Items.AddRange(new object[] {
            "Pixel",
            "Xiaomi"});
            this.cbbDeviceType.Location = new System.Drawing.Point(13, 13);
            this.cbbDeviceType.Name = "cbbDeviceType";
            this.cbbDeviceType.Size = new System.Drawing.Size(229, 24);
            this.cbbDeviceType.TabIndex = 0;
            // 
            // btnAcceptFlash
            // 
            this.btnAcceptFlash.Location = new System.Drawing.Point(13, 56);
            this.btnAcceptFlash.Name = "btnAcceptFlash";
            this.btnAcceptFlash.Size = new System.Drawing.Size(112, 35);
            this.btnAcceptFlash.TabIndex = 1;
            this.btnAcceptFlash.Text = "Flash";
            this.btnAcceptFlash.UseVisualStyleBackColor = true;
            this.btnAcceptFlash.Click += new System.EventHandler(this.btnAcceptFlash_Click);
            // 
            // FrmFlashStockFirmware
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 118);
            this.Controls.Add(this.btnAcceptFlash);
            this.Controls.Add(this.cbbDeviceType);
            this.Name = "FrmFlashStockFirmware";
            this.Text = "FrmFlashStockFirmware";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ComboBox cbbDeviceType;
        private System.Windows.Forms.Button btnAcceptFlash;
    }
}
