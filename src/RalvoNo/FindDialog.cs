/*
 * Modal find dialog that collects the search text, the areas to look in and the match mode, and
 * hands them back as a FindCriteria. Each change to the text box or an area check box re-evaluates
 * whether Find Next may be used. A Find Next click builds the criteria. Only if that succeeds does
 * the dialog close with DialogResult.OK, after which the caller reads FindCriterion. Cancel, also
 * bound to Escape, closes with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RalvoNo
{
	#region FindDialog
	public class FindDialog : System.Windows.Forms.Form
	{
		#region Properties
		/// <summary>
		/// Null until a Find Next click succeeds. Each successful click replaces it, and Cancel
		/// does not clear it.
		/// </summary>
		public FindCriteria FindCriterion
		{
			get { return findCriterion; }
		}

		/// <summary>
		/// Reports the enabled state that SetFindNextButtonEnabledState computes from the text box
		/// and the three check boxes.
		/// </summary>
		public bool FindNextButtonIsActive
		{
			get { return findNextButton.Enabled; }
		}
		#endregion

		#region Member Variables
		FindCriteria	findCriterion;
		#endregion

		#region Private Designer variables

		private System.Windows.Forms.Label		findWhatLabel;
		private System.Windows.Forms.TextBox	findWhatTextBox;
		private System.Windows.Forms.GroupBox	inGroupBox;
		private System.Windows.Forms.CheckBox	keysCheckBox;
		private System.Windows.Forms.CheckBox	valuesCheckBox;
		private System.Windows.Forms.CheckBox	dataCheckBox;
		private System.Windows.Forms.GroupBox	howGroupBox;
		private System.Windows.Forms.RadioButton wholeRadioButton;
		private System.Windows.Forms.RadioButton partialRadioButton;
		private System.Windows.Forms.RadioButton regExpRadioButton;
		private System.Windows.Forms.Button		findNextButton;
		private System.Windows.Forms.Button		cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructors
		public FindDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The text box starts empty, so Find Next starts disabled. Later changes go through
			// SetFindNextButtonEnabledState.
			findNextButton.Enabled = false;
		}
		#endregion

		#region Clean up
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
		#endregion

		#region Dialog Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.findNextButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.inGroupBox.SuspendLayout();
			this.howGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// findWhatLabel
			// 
			this.findWhatLabel.Location = new System.Drawing.Point(16, 20);
			this.findWhatLabel.Name = "findWhatLabel";
			this.findWhatLabel.Size = new System.Drawing.Size(56, 16);
			this.findWhatLabel.TabIndex = 0;
			this.findWhatLabel.Text = "Find what:";
			// 
			// findWhatTextBox
			// 
			this.findWhatTextBox.Location = new System.Drawing.Point(80, 16);
			this.findWhatTextBox.Name = "findWhatTextBox";
			this.findWhatTextBox.Size = new System.Drawing.Size(200, 20);
			this.findWhatTextBox.TabIndex = 1;
			this.findWhatTextBox.Text = "";
			this.findWhatTextBox.TextChanged += new System.EventHandler(this.findWhatTextBox_TextChanged);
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
			this.dataCheckBox.CheckedChanged += new System.EventHandler(this.dataCheckBox_CheckedChanged);
			// 
			// valuesCheckBox
			// 
			this.valuesCheckBox.Location = new System.Drawing.Point(24, 40);
			this.valuesCheckBox.Name = "valuesCheckBox";
			this.valuesCheckBox.Size = new System.Drawing.Size(64, 24);
			this.valuesCheckBox.TabIndex = 1;
			this.valuesCheckBox.Text = "Values";
			this.valuesCheckBox.CheckedChanged += new System.EventHandler(this.valuesCheckBox_CheckedChanged);
			// 
			// keysCheckBox
			// 
			this.keysCheckBox.Location = new System.Drawing.Point(24, 16);
			this.keysCheckBox.Name = "keysCheckBox";
			this.keysCheckBox.Size = new System.Drawing.Size(64, 24);
			this.keysCheckBox.TabIndex = 0;
			this.keysCheckBox.Text = "Keys";
			this.keysCheckBox.CheckedChanged += new System.EventHandler(this.keysCheckBox_CheckedChanged);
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
			// findNextButton
			// 
			this.findNextButton.Location = new System.Drawing.Point(35, 160);
			this.findNextButton.Name = "findNextButton";
			this.findNextButton.Size = new System.Drawing.Size(85, 32);
			this.findNextButton.TabIndex = 4;
			this.findNextButton.Text = "Find Next";
			this.findNextButton.Click += new System.EventHandler(this.findNextButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(160, 160);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(85, 32);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// FindDialog
			// 
			this.AcceptButton = this.findNextButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(296, 206);
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.findNextButton);
			this.Controls.Add(this.howGroupBox);
			this.Controls.Add(this.inGroupBox);
			this.Controls.Add(this.findWhatTextBox);
			this.Controls.Add(this.findWhatLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.Text = "Find";
			this.inGroupBox.ResumeLayout(false);
			this.howGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods

		/// <summary>
		/// The button is enabled only with non-empty text and at least one area checked. The
		/// regular expression is not validated here; a bad pattern is reported by
		/// findNextButton_Click.
		/// </summary>
		private void SetFindNextButtonEnabledState()
		{
			if (findWhatTextBox.Text.Length > 0)
			{
				if (keysCheckBox.Checked || valuesCheckBox.Checked || dataCheckBox.Checked)
					findNextButton.Enabled = true;
				else
					findNextButton.Enabled = false;
			}
			else
				findNextButton.Enabled = false;
		}

		#endregion

		#region Event Handlers
		private void keysCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			SetFindNextButtonEnabledState();
		}

		private void valuesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			SetFindNextButtonEnabledState();
		}

		private void dataCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			SetFindNextButtonEnabledState();
		}

		private void findWhatTextBox_TextChanged(object sender, System.EventArgs e)
		{
			SetFindNextButtonEnabledState();
		}

		/// <summary>
		/// Maps the radio buttons to a match mode. Whole word is checked at start, and RegExp is
		/// the fallback when neither of the other two is checked.
		/// </summary>
		private FindCriteria.HowEnum How()
		{
			if (this.wholeRadioButton.Checked)
				return FindCriteria.HowEnum.WholeWord;
			else if (this.partialRadioButton.Checked)
				return FindCriteria.HowEnum.PartialWord;
			else
				return FindCriteria.HowEnum.RegExp;
		}

		private void findNextButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Example: the text "a[" with Regular Expression selected makes this constructor
				// throw, so findCriterion keeps its earlier value.
				findCriterion = new FindCriteria(findWhatTextBox.Text,
					keysCheckBox.Checked, valuesCheckBox.Checked,
					dataCheckBox.Checked, How());
			}
			catch (ArgumentException ex)
			{
				// An invalid regular expression is shown, and the dialog stays open to mend it.
				MessageBox.Show(this, ex.Message);
				return;
			}
				// When the form is shown modally, setting DialogResult closes it and returns OK to
				// the caller.
				DialogResult = DialogResult.OK;
		}
		#endregion
	}
	#endregion

}
