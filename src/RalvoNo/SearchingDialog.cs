/*
 * Modeless, read-only form that shows the search criteria and the path being searched, and lets
 * the user cancel through an event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalvoNo
{
	public class SearchingDialog : System.Windows.Forms.Form
	{

		public delegate void CancelSearchDelegate();
		public event CancelSearchDelegate CancelSearchEvent;

		private System.Windows.Forms.Label findWhatLabel;
		private System.Windows.Forms.TextBox findWhatTextBox;
		private System.Windows.Forms.GroupBox inGroupBox;
		private System.Windows.Forms.CheckBox keysCheckBox;
		private System.Windows.Forms.CheckBox valuesCheckBox;
		private System.Windows.Forms.CheckBox dataCheckBox;
		private System.Windows.Forms.GroupBox howGroupBox;
		private System.Windows.Forms.RadioButton wholeRadioButton;
		private System.Windows.Forms.RadioButton partialRadioButton;
		private System.Windows.Forms.RadioButton regExpRadioButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label searchingInLabel;

		/// <summary>
		/// Copies each criterion into its control and then disables the control, so the form only
		/// displays the criteria and cannot change them.
		/// </summary>
		public SearchingDialog(FindCriteria find)
		{
			InitializeComponent();

			this.findWhatTextBox.Text = find.What;
			findWhatTextBox.Enabled = false;

			this.keysCheckBox.Checked = find.InKeys;
			keysCheckBox.Enabled = false;

			this.valuesCheckBox.Checked = find.InValues;
			valuesCheckBox.Enabled = false;

			this.dataCheckBox.Checked = find.InData;
			dataCheckBox.Enabled = false;

			// If How is none of the three cases, the designer default, Whole word, stays checked.
			switch(find.How)
			{
				case FindCriteria.HowEnum.WholeWord:
					wholeRadioButton.Checked = true;
					break;
				case FindCriteria.HowEnum.PartialWord:
					partialRadioButton.Checked = true;
					break;
				case FindCriteria.HowEnum.RegExp:
					regExpRadioButton.Checked = true;
					break;
			}

			wholeRadioButton.Enabled = false;
			partialRadioButton.Enabled = false;
			regExpRadioButton.Enabled = false;

		}

		/// <summary>
		/// This property is write-only. Because it sets a label, it has to run on the form's
		/// thread, which is why the worker posts it through BeginInvoke.
		/// </summary>
		public string SearchingIn
		{
			set
			{
				searchingInLabel.Text = value;
			}

		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.findWhatLabel = new System.Windows.Forms.Label();
			this.findWhatTextBox = new System.Windows.Forms.TextBox();
			this.inGroupBox = new System.Windows.Forms.GroupBox();
			this.dataCheckBox = new System.Windows.Forms.CheckBox();
			this.valuesCheckBox = new System.Windows.Forms.CheckBox();
			this.keysCheckBox = new System.Windows.Forms.CheckBox();
			this.howGroupBox = new System.Windows.Forms.GroupBox();
			this.regExpRadioButton = new System.Windows.Forms.RadioButton();
			this.partialRadioButton = new System.Windows.Forms.RadioButton();
			this.wholeRadioButton = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.searchingInLabel = new System.Windows.Forms.Label();
			this.inGroupBox.SuspendLayout();
			this.howGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// findWhatLabel
			// 
			this.findWhatLabel.Location = new System.Drawing.Point(16, 20);
			this.findWhatLabel.Name = "findWhatLabel";
			this.findWhatLabel.Size = new System.Drawing.Size(80, 16);
			this.findWhatLabel.TabIndex = 0;
			this.findWhatLabel.Text = "Searching for:";
			// 
			// findWhatTextBox
			// 
			this.findWhatTextBox.Location = new System.Drawing.Point(88, 16);
			this.findWhatTextBox.Name = "findWhatTextBox";
			this.findWhatTextBox.Size = new System.Drawing.Size(192, 20);
			this.findWhatTextBox.TabIndex = 1;
			this.findWhatTextBox.Text = "";
			// 
			// inGroupBox
			// 
			this.inGroupBox.Controls.Add(this.dataCheckBox);
			this.inGroupBox.Controls.Add(this.valuesCheckBox);
			this.inGroupBox.Controls.Add(this.keysCheckBox);
			this.inGroupBox.Location = new System.Drawing.Point(16, 48);
			this.inGroupBox.Name = "inGroupBox";
			this.inGroupBox.Size = new System.Drawing.Size(96, 96);
			this.inGroupBox.TabIndex = 2;
			this.inGroupBox.TabStop = false;
			this.inGroupBox.Text = "In:";
			// 
			// dataCheckBox
			// 
			this.dataCheckBox.Location = new System.Drawing.Point(24, 64);
			this.dataCheckBox.Name = "dataCheckBox";
			this.dataCheckBox.Size = new System.Drawing.Size(64, 24);
			this.dataCheckBox.TabIndex = 2;
			this.dataCheckBox.Text = "Data";
			// 
			// valuesCheckBox
			// 
			this.valuesCheckBox.Location = new System.Drawing.Point(24, 40);
			this.valuesCheckBox.Name = "valuesCheckBox";
			this.valuesCheckBox.Size = new System.Drawing.Size(64, 24);
			this.valuesCheckBox.TabIndex = 1;
			this.valuesCheckBox.Text = "Values";
			// 
			// keysCheckBox
			// 
			this.keysCheckBox.Location = new System.Drawing.Point(24, 16);
			this.keysCheckBox.Name = "keysCheckBox";
			this.keysCheckBox.Size = new System.Drawing.Size(64, 24);
			this.keysCheckBox.TabIndex = 0;
			this.keysCheckBox.Text = "Keys";
			// 
			// howGroupBox
			// 
			this.howGroupBox.Controls.Add(this.regExpRadioButton);
			this.howGroupBox.Controls.Add(this.partialRadioButton);
			this.howGroupBox.Controls.Add(this.wholeRadioButton);
			this.howGroupBox.Location = new System.Drawing.Point(120, 48);
			this.howGroupBox.Name = "howGroupBox";
			this.howGroupBox.Size = new System.Drawing.Size(160, 96);
			this.howGroupBox.TabIndex = 3;
			this.howGroupBox.TabStop = false;
			this.howGroupBox.Text = "How:";
			// 
			// regExpRadioButton
			// 
			this.regExpRadioButton.Location = new System.Drawing.Point(24, 64);
			this.regExpRadioButton.Name = "regExpRadioButton";
			this.regExpRadioButton.Size = new System.Drawing.Size(128, 24);
			this.regExpRadioButton.TabIndex = 2;
			this.regExpRadioButton.Text = "Regular Expression";
			// 
			// partialRadioButton
			// 
			this.partialRadioButton.Location = new System.Drawing.Point(24, 40);
			this.partialRadioButton.Name = "partialRadioButton";
			this.partialRadioButton.Size = new System.Drawing.Size(128, 24);
			this.partialRadioButton.TabIndex = 1;
			this.partialRadioButton.Text = "Partial word";
			// 
			// wholeRadioButton
			// 
			this.wholeRadioButton.Checked = true;
			this.wholeRadioButton.Location = new System.Drawing.Point(24, 16);
			this.wholeRadioButton.Name = "wholeRadioButton";
			this.wholeRadioButton.Size = new System.Drawing.Size(128, 24);
			this.wholeRadioButton.TabIndex = 0;
			this.wholeRadioButton.TabStop = true;
			this.wholeRadioButton.Text = "Whole word";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(96, 224);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(85, 32);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// searchingInLabel
			// 
			this.searchingInLabel.Location = new System.Drawing.Point(8, 160);
			this.searchingInLabel.Name = "searchingInLabel";
			this.searchingInLabel.Size = new System.Drawing.Size(272, 56);
			this.searchingInLabel.TabIndex = 0;
			// 
			// SearchingDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(298, 264);
			this.ControlBox = false;
			this.Controls.Add(this.searchingInLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.howGroupBox);
			this.Controls.Add(this.inGroupBox);
			this.Controls.Add(this.findWhatTextBox);
			this.Controls.Add(this.findWhatLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchingDialog";
			this.Text = "Searching";
			this.inGroupBox.ResumeLayout(false);
			this.howGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Raises the cancel event only if something has subscribed. This handler does not close
		/// the form: the search's cancel handler closes it and stops the worker.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			if(CancelSearchEvent != null)
			{
				CancelSearchEvent();		
			}
		}

	}
}
