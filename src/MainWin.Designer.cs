namespace SealProcesser
{
    partial class MainWin
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.DealProgressBar = new System.Windows.Forms.ProgressBar();
            this.resultPictureBox = new System.Windows.Forms.PictureBox();
            this.bgpic = new System.Windows.Forms.PictureBox();
            this.SelectPanel = new System.Windows.Forms.Panel();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.MessageLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bgpic)).BeginInit();
            this.contentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // DealProgressBar
            // 
            this.DealProgressBar.Location = new System.Drawing.Point(0, 650);
            this.DealProgressBar.Name = "DealProgressBar";
            this.DealProgressBar.Size = new System.Drawing.Size(650, 20);
            this.DealProgressBar.TabIndex = 0;
            // 
            // resultPictureBox
            // 
            this.resultPictureBox.Location = new System.Drawing.Point(0, 0);
            this.resultPictureBox.Name = "resultPictureBox";
            this.resultPictureBox.Size = new System.Drawing.Size(650, 650);
            this.resultPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.resultPictureBox.TabIndex = 1;
            this.resultPictureBox.TabStop = false;
            // 
            // bgpic
            // 
            this.bgpic.Location = new System.Drawing.Point(0, 0);
            this.bgpic.Name = "bgpic";
            this.bgpic.Size = new System.Drawing.Size(650, 650);
            this.bgpic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.bgpic.TabIndex = 9;
            this.bgpic.TabStop = false;
            // 
            // SelectPanel
            // 
            this.SelectPanel.Location = new System.Drawing.Point(0, 0);
            this.SelectPanel.Name = "SelectPanel";
            this.SelectPanel.Size = new System.Drawing.Size(1, 1);
            this.SelectPanel.TabIndex = 2;
            this.SelectPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SelectPanel_Paint);
            this.SelectPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SelectPanel_MouseDown);
            this.SelectPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SelectPanel_MouseMove);
            this.SelectPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SelectPanel_MouseUp);
            this.SelectPanel.Resize += new System.EventHandler(this.SelectPanel_Resize);
            // 
            // contentPanel
            // 
            this.contentPanel.AutoScroll = true;
            this.contentPanel.Controls.Add(this.SelectPanel);
            this.contentPanel.Controls.Add(this.label2);
            this.contentPanel.Controls.Add(this.bgpic);
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(650, 650);
            this.contentPanel.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(3, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(126, 11);
            this.label2.TabIndex = 2;
            this.label2.Text = "示例单位";
            // 
            // MessageLabel
            // 
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Font = new System.Drawing.Font("宋体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.MessageLabel.Location = new System.Drawing.Point(2, 655);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(0, 11);
            this.MessageLabel.TabIndex = 2;
            // 
            // MainWin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.resultPictureBox);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.DealProgressBar);
            this.Name = "MainWin";
            this.Size = new System.Drawing.Size(650, 670);
            this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.MainWin_ControlRemoved);
            ((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bgpic)).EndInit();
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ProgressBar DealProgressBar;
        private System.Windows.Forms.PictureBox resultPictureBox;
        private System.Windows.Forms.Panel SelectPanel;
        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox bgpic;
        private System.Windows.Forms.Label MessageLabel;
    }
}
