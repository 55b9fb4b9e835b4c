namespace PelteTix
{
    partial class frmLicTransferOption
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLicTransferOption));
            this.radiothisComputer = new System.Windows.Forms.RadioButton();
            this.radioOtherComputer = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radiothisComputer
            // 
            this.radiothisComputer.AutoSize = true;
            this.radiothisComputer.Location = new System.Drawing.Point(26, 29);
            this.radiothisComputer.Name = "radiothisComputer";
            this.radiothisComputer.Size = new System.Drawing.Size(274, 17);
            this.radiothisComputer.TabIndex = 0;
            this.radiothisComputer.Text = "Flytt av program till annan CAD plattform inom datorn.";
            this.radiothisComputer.UseVisualStyleBackColor = true;
            this.radiothisComputer.CheckedChanged += new System.EventHandler(this.radiothisComputer_CheckedChanged);
            // 
            // radioOtherComputer
            // 
            this.radioOtherComputer.AutoSize = true;
            this.radioOtherComputer.Location = new System.Drawing.Point(26, 64);
            this.radioOtherComputer.Name = "radioOtherComputer";
            this.radioOtherComputer.Size = new System.Drawing.Size(164, 17);
            this.radioOtherComputer.TabIndex = 1;
            this.radioOtherComputer.Text = "Flytt av licens till annan dator.";
            this.radioOtherComputer.UseVisualStyleBackColor = true;
            this.radioOtherComputer.CheckedChanged += new System.EventHandler(this.radioOtherComputer_CheckedChanged);
            // 
            // frmLicTransferOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 113);
            this.Controls.Add(this.radioOtherComputer);
            this.Controls.Add(this.radiothisComputer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLicTransferOption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IxdeRo EL Licens flytt";
            this.Load += new System.EventHandler(this.frmLicTransferOption_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public System.Windows.Forms.RadioButton radiothisComputer;
        public System.Windows.Forms.RadioButton radioOtherComputer;
    }
}
