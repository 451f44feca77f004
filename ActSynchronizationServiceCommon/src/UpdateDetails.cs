/*
 * Shows a fixed-size dialog with an update description in a read-only rich text box under a
 * heading label. Download and Cancel set DialogResult, which closes the modal dialog and tells
 * PopupBalloon which choice was made.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Act.Synchronization.Service.Common
{
	public class UpdateDetails : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RichTextBox labelDescription;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonDownload;

		public UpdateDetails()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Both texts replace the designer defaults; a null description or label is passed straight
		/// to the controls.
		/// </summary>
		public UpdateDetails(string description, string label) : this()
		{
			labelDescription.Text = description;

			label1.Text = label;
		}
		private void buttonDownload_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it and returns this value from
			// ShowDialog.
			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateDetails));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelDescription = new System.Windows.Forms.RichTextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonDownload = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(78, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(402, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "You have the following ACT! Network Sync Service Update available for download.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
			this.pictureBox1.Location = new System.Drawing.Point(7, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(50, 50);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 9;
			this.pictureBox1.TabStop = false;
			// 
			// labelDescription
			// 
			this.labelDescription.BackColor = System.Drawing.SystemColors.Control;
			this.labelDescription.Location = new System.Drawing.Point(7, 62);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.ReadOnly = true;
			this.labelDescription.Size = new System.Drawing.Size(526, 242);
			this.labelDescription.TabIndex = 13;
			this.labelDescription.Text = "";
			// 
			// buttonCancel
			// 
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(454, 313);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 12;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonDownload
			// 
			this.buttonDownload.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonDownload.Location = new System.Drawing.Point(373, 313);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(75, 23);
			this.buttonDownload.TabIndex = 11;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
			// 
			// UpdateDetails
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(540, 343);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonDownload);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateDetails";
			this.ShowIcon = false;
			this.Text = "ACT! Update Details";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
