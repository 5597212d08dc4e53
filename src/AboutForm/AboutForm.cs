using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;

namespace AboutForm
{
	/// <summary>
	/// This is the about form
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private PictureBox IconBox;
		private Button OKButton;
		private RichTextBox richTextBox1;

		private static string shortVersion;
		private static string longVersion;
		private static string title;
		private static string copyright;
		private static string url;
		Process browserProcess;

		public static string ShortVersion
		{
			get	{ return shortVersion;	}
		}
		public static string LongVersion
		{
			get	{ return longVersion;	}
		}
		public static string Title
		{
			get	{ return title;	}
		}
		public static string Copyright
		{
			get	{ return copyright;	}
		}
		public static string URL
		{
			get	{ return url;	}
		}

		/// A Designer variable used to keep track of non-visual components. 
		private System.ComponentModel.Container components = null;

		// CONSTRUCTOR
		private AboutForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			browserProcess = new Process();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (browserProcess != null)
				{
					browserProcess.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// This is the procedure that Visual Studio uses to let you design the
		/// form, instead of in code.
		/// 
		/// The contents of this method may be modified. Do not modify its name
		/// or form.
		/// </summary>
		private void InitializeComponent()
		{
			this.IconBox = new System.Windows.Forms.PictureBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// IconBox
			// 
			this.IconBox.Location = new System.Drawing.Point(16, 8);
			this.IconBox.Name = "IconBox";
			this.IconBox.Size = new System.Drawing.Size(56, 64);
			this.IconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.IconBox.TabIndex = 0;
			this.IconBox.TabStop = false;
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(120, 88);
			this.OKButton.Name = "OKButton";
			this.OKButton.TabIndex = 2;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Location = new System.Drawing.Point(88, 8);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(216, 72);
			this.richTextBox1.TabIndex = 3;
			this.richTextBox1.Text = "richTextBox1";
			this.richTextBox1.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextBox1_LinkClicked);
			// 
			// AboutForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 125);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.IconBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(326, 160);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(326, 160);
			this.Name = "AboutForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "About: ";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);

		}

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
			// Owner must be set, which ShowDialog(owner) does. Its icon becomes both this form's
			// icon and the picture, so an owner without an icon cannot be shown here.
			Icon ownerIcon = Owner.Icon;
			Icon = ownerIcon;
			this.IconBox.Image = ownerIcon.ToBitmap();
			this.Text = "About " + title;
            // If InitializeAboutForm has not run, all five strings are null and Append adds
            // nothing for them.
            StringBuilder str = new StringBuilder("");
            str.Append(title);
            str.Append(" Version ");
            str.Append(shortVersion);
            str.Append(" (");
            str.Append(longVersion);
            str.Append(")\n\n");
            str.Append(copyright);
            str.Append("\n" + url);
			richTextBox1.Text = str.ToString();
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// You need to call this method from a form constructor, so it
		/// can load the strings that are defined in the assembly
		/// </summary>
		internal static void InitializeAboutForm()
		{
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			AssemblyName name = myAssembly.GetName();
			shortVersion = String.Format("{0:D}.{1:D}", name.Version.Major, name.Version.Minor);
			longVersion = name.Version.ToString();
			// These defaults remain for any attribute the assembly lacks.
			title = "Unknown Application";
			copyright = "Unknown Copyright";
			url = "Unknown URL";
			foreach( object o in myAssembly.GetCustomAttributes(false) )
			{
				if( o is AssemblyTitleAttribute )
					title = ((AssemblyTitleAttribute) o).Title;
				else if (o is AssemblyCopyrightAttribute)
					copyright = ((AssemblyCopyrightAttribute) o).Copyright;
				else if (o is AssemblyTrademarkAttribute)
					url = ((AssemblyTrademarkAttribute) o).Trademark;
			}
		}

		/// <summary>
		/// show this form as a dialog on top of the provided owner
		/// </summary>
		/// <remarks>this form should be the one to consume the Owner's
		/// Icon property.  If it isn't set, this will throw an Assertion.</remarks>
		/// <param name="Owner">this should be the parent form which owns this modal dialog</param>
		internal static void ShowAboutForm( IWin32Window Owner )
		{
			// Trace.Assert only reports the failure. A null owner still reaches Load, which reads
			// Owner.Icon.
			System.Diagnostics.Trace.Assert(Owner != null, "AboutForm.AboutForm.ShowAboutForm MUST be supplied with a valid parent window");
			// The constructor is private, so this is the only way to get the form.
			AboutForm theDialog = new AboutForm();
			theDialog.ShowDialog( Owner );
			theDialog.Dispose();
		}

		private void richTextBox1_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// The clicked link text is passed as the browser's argument. The cursor resets as soon
			// as Start returns, not when the page loads.
			if (browserProcess != null)
			{
				browserProcess.Dispose();
			}
			browserProcess = Process.Start("IExplore.exe", e.LinkText);
			this.Cursor = Cursors.Default;
		}
	}
}
