/*
 * Shows the registry of a device reached through OpenNETCF RAPI in a tree beside a list of values.
 * The constructor starts a trace log file, hooks the tree events, builds the find dialog and
 * subscribes to RAPI connect and disconnect events before connecting. A connect event fills the
 * tree. Selecting a node lists that key's values, and the find menu items start a
 * SearchRegistryThread with this form. UpdateStatusBarText and UpdateProgressBar can be called
 * from threads other than the UI thread. The connected flag, set by the RAPI events, makes most
 * handlers do nothing while no device is present.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using OpenNETCF.Desktop.Communication;
using AboutForm;

namespace RalvoNo
{
	public class RalvoNoForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// A new one-element char array holds '\0', so TrimEnd with it strips trailing null
		/// characters from value names.
		/// </summary>
		static char[] nullTerminator = new char[1];

		RAPI rapi = null;
			
		FindDialog findDialog = null;

		/// <summary>
		/// Set only by RAPIConnected and RAPIDisconnected, and checked at the top of SelectNode,
		/// ExpandNode and the refresh handler.
		/// </summary>
		private bool connected = false;

        /// <summary>
        /// Set once in the constructor and opened later by the Show Log menu item.
        /// </summary>
        private string RalvoNoLogFile;

		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem fileExitMenuItem;
		private RegistryTreeView registry;
		private ProgressStatusBar statusBar;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.StatusBarPanel statusBarTextPanel;
		private System.Windows.Forms.StatusBarPanel statusBarProgressPanel;
		private System.Windows.Forms.ColumnHeader nameColumnHeader;
		private System.Windows.Forms.ColumnHeader typeColumnHeader;
		private System.Windows.Forms.ColumnHeader dataColumnHeader;
		private System.Windows.Forms.MenuItem editMenuItem;
		private System.Windows.Forms.MenuItem editFindMenuItem;
		private System.Windows.Forms.MenuItem editFindNextMenuItem;
		private System.Windows.Forms.MenuItem viewMenuItem;
		private System.Windows.Forms.MenuItem viewRefreshMenuItem;
		private System.Windows.Forms.MenuItem helpMenuItem;
		private System.Windows.Forms.MenuItem helpAboutMenuItem;
		private System.Windows.Forms.MenuItem helpShowLogMenuItem;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public RalvoNoForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AboutForm.AboutForm.InitializeAboutForm();
			
			this.Text = AboutForm.AboutForm.Title;

            // Set up logging for any exceptions
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string appData = Path.Combine(path, "TelteRio");
            // The folder under common application data is created if absent, because the trace
            // listener needs it to exist to open the file.
            if (!Directory.Exists(appData))
            {
                Directory.CreateDirectory(appData);
            }
            RalvoNoLogFile = Path.Combine(appData, "RalvoNoLog.txt");

            // Deleting the previous log means each run's file holds only that run's output.
            if (File.Exists(RalvoNoLogFile))
            {
                File.Delete(RalvoNoLogFile);
            }

            // Clearing the listeners drops the default one, so trace output goes only to this
            // file; AutoFlush writes each line at once, so the file stays current even if the
            // process ends abruptly.
            Trace.Listeners.Clear();
            Trace.Listeners.Add(new TextWriterTraceListener(RalvoNoLogFile));
            Trace.AutoFlush = true;
            Trace.WriteLine(AboutForm.AboutForm.Title + " " + AboutForm.AboutForm.ShortVersion);
            Trace.WriteLine("Log file location: " + RalvoNoLogFile);

			statusBarTextPanel.Text = "Waiting for you to connect your device...";

			registry.AfterSelect += new TreeViewEventHandler(SelectNode);			
			registry.BeforeExpand += new TreeViewCancelEventHandler(ExpandNode);	

			// Find Next stays disabled until the find dialog reports that its Find Next button is
			// active.
			editFindNextMenuItem.Enabled = false;

			findDialog = new FindDialog();

			// Connect to RAPI
			rapi = new RAPI();
			// Both handlers are attached before Connect is called, so connection events raised
			// after the call reach this form.
			rapi.RAPIConnected += new RAPIConnectedHandler(RAPIConnected);
			rapi.RAPIDisconnected += new RAPIConnectedHandler(RAPIDisconnected);
			rapi.Connect(false, -1);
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
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.fileMenuItem = new System.Windows.Forms.MenuItem();
            this.fileExitMenuItem = new System.Windows.Forms.MenuItem();
            this.editMenuItem = new System.Windows.Forms.MenuItem();
            this.editFindMenuItem = new System.Windows.Forms.MenuItem();
            this.editFindNextMenuItem = new System.Windows.Forms.MenuItem();
            this.viewMenuItem = new System.Windows.Forms.MenuItem();
            this.viewRefreshMenuItem = new System.Windows.Forms.MenuItem();
            this.helpMenuItem = new System.Windows.Forms.MenuItem();
            this.helpAboutMenuItem = new System.Windows.Forms.MenuItem();
            this.registry = new RalvoNo.RegistryTreeView(this.components);
            this.statusBar = new RalvoNo.ProgressStatusBar();
            this.statusBarTextPanel = new System.Windows.Forms.StatusBarPanel();
            this.statusBarProgressPanel = new System.Windows.Forms.StatusBarPanel();
            this.splitter = new System.Windows.Forms.Splitter();
            this.listView = new System.Windows.Forms.ListView();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.typeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.dataColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.helpShowLogMenuItem = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarTextPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarProgressPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.fileMenuItem,
            this.editMenuItem,
            this.viewMenuItem,
            this.helpMenuItem});
            // 
            // fileMenuItem
            // 
            this.fileMenuItem.Index = 0;
            this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.fileExitMenuItem});
            this.fileMenuItem.Text = "File";
            // 
            // fileExitMenuItem
            // 
            this.fileExitMenuItem.Index = 0;
            this.fileExitMenuItem.Text = "Exit";
            this.fileExitMenuItem.Click += new System.EventHandler(this.fileExitMenuItem_Click);
            // 
            // editMenuItem
            // 
            this.editMenuItem.Index = 1;
            this.editMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.editFindMenuItem,
            this.editFindNextMenuItem});
            this.editMenuItem.Text = "Edit";
            // 
            // editFindMenuItem
            // 
            this.editFindMenuItem.Index = 0;
            this.editFindMenuItem.Text = "Find";
            this.editFindMenuItem.Click += new System.EventHandler(this.editFindMenuItem_Click);
            // 
            // editFindNextMenuItem
            // 
            this.editFindNextMenuItem.Index = 1;
            this.editFindNextMenuItem.Text = "Find Next";
            this.editFindNextMenuItem.Click += new System.EventHandler(this.editFindNextMenuItem_Click);
            // 
            // viewMenuItem
            // 
            this.viewMenuItem.Index = 2;
            this.viewMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.viewRefreshMenuItem});
            this.viewMenuItem.Text = "View";
            // 
            // viewRefreshMenuItem
            // 
            this.viewRefreshMenuItem.Index = 0;
            this.viewRefreshMenuItem.Text = "Refresh";
            this.viewRefreshMenuItem.Click += new System.EventHandler(this.viewRefreshMenuItem_Click);
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.Index = 3;
            this.helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.helpShowLogMenuItem,
            this.helpAboutMenuItem});
            this.helpMenuItem.Text = "Help";
            // 
            // helpAboutMenuItem
            // 
            this.helpAboutMenuItem.Index = 1;
            this.helpAboutMenuItem.Text = "About";
            this.helpAboutMenuItem.Click += new System.EventHandler(this.helpAboutMenuItem_Click);
            // 
            // registry
            // 
            this.registry.Dock = System.Windows.Forms.DockStyle.Left;
            this.registry.ImageIndex = -1;
            this.registry.Location = new System.Drawing.Point(0, 0);
            this.registry.Name = "registry";
            this.registry.SelectedImageIndex = -1;
            this.registry.Size = new System.Drawing.Size(200, 323);
            this.registry.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 323);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarTextPanel,
            this.statusBarProgressPanel});
            this.statusBar.ProgressBarPanel = 1;
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(600, 22);
            this.statusBar.TabIndex = 1;
            // 
            // statusBarTextPanel
            // 
            this.statusBarTextPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarTextPanel.Width = 392;
            // 
            // statusBarProgressPanel
            // 
            this.statusBarProgressPanel.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            this.statusBarProgressPanel.Width = 192;
            // 
            // splitter
            // 
            this.splitter.Location = new System.Drawing.Point(200, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(3, 323);
            this.splitter.TabIndex = 2;
            this.splitter.TabStop = false;
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader,
            this.typeColumnHeader,
            this.dataColumnHeader});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.Location = new System.Drawing.Point(203, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(397, 323);
            this.listView.TabIndex = 3;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // nameColumnHeader
            // 
            this.nameColumnHeader.Text = "Name";
            this.nameColumnHeader.Width = 120;
            // 
            // typeColumnHeader
            // 
            this.typeColumnHeader.Text = "Type";
            this.typeColumnHeader.Width = 120;
            // 
            // dataColumnHeader
            // 
            this.dataColumnHeader.Text = "Data";
            this.dataColumnHeader.Width = 120;
            // 
            // helpShowLogMenuItem
            // 
            this.helpShowLogMenuItem.Index = 0;
            this.helpShowLogMenuItem.Text = "Show Log";
            this.helpShowLogMenuItem.Click += new System.EventHandler(this.helpShowLogMenuItem_Click);
            // 
            // RalvoNoForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(600, 345);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.registry);
            this.Controls.Add(this.statusBar);
            this.Menu = this.mainMenu;
            this.Name = "RalvoNoForm";
            this.Text = "RalvoNo";
            ((System.ComponentModel.ISupportInitialize)(this.statusBarTextPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarProgressPanel)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new RalvoNoForm());
		}

		
		public void UpdateStatusBarText(string text)
		{
			// BeginInvoke followed by a wait on its handle blocks the worker until the UI thread
			// has set the text, which makes the call behave synchronously.
			if (InvokeRequired)
			{
				// we're not in the UI thread, so we need to call BeginInvoke
				UpdateStatusBarTextDelegate del =
					new UpdateStatusBarTextDelegate(UpdateStatusBarText);
				IAsyncResult iar = this.BeginInvoke(del, new object[]{text});
				iar.AsyncWaitHandle.WaitOne();
				return;
			}
			// this will only be true if we're in the UI thread already
			statusBarTextPanel.Text = text;
		}

		private delegate void UpdateStatusBarTextDelegate(string text);

		
		public void UpdateProgressBar(int minimum, int maximum, int Value)
		{
			if (InvokeRequired)
			{
				// we're not in the UI thread, so we need to call BeginInvoke
				UpdateProgressBarDelegate del =
					new UpdateProgressBarDelegate(UpdateProgressBar);
				// Same marshal-and-wait pattern as UpdateStatusBarText, with all three values
				// boxed into the argument array.
				IAsyncResult iar = this.BeginInvoke(del, new object[]{minimum, maximum, Value});
				iar.AsyncWaitHandle.WaitOne();
				return;
			}

			// this will only be true if we're in the UI thread already
			statusBar.progressBar.Minimum = minimum;
			statusBar.progressBar.Maximum = maximum;
			// Value is clamped into the new range; with minimum 0 and maximum 100, a Value of 150
			// shows 100 and a Value of -5 shows 0.
			if (Value < minimum)
			{
				statusBar.progressBar.Value = minimum;
			}
			else if (Value > maximum)
			{
				statusBar.progressBar.Value = maximum;
			}
			else
			{
				statusBar.progressBar.Value = Value;
			}
		}

		private delegate void UpdateProgressBarDelegate(int minimum, int maximum, int Value);
		private delegate TreeNode FindNodeDelegate(TreeNode node, FindCriteria find);
		
		// RAPI events

		private void RAPIConnected()
		{
			// The flag and the tree change only if a device is actually present when the event
			// fires.
			if(rapi != null && rapi.DevicePresent)
			{
				statusBarTextPanel.Text = "Connected";
				connected = true;

				registry.PopulateRegistry(this);
			}
		}

		private void RAPIDisconnected()
		{
			statusBarTextPanel.Text = "Waiting for you to connect your device...";
			connected = false;
		}

		// menu events

		private void fileExitMenuItem_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		// other events

		private void SelectNode(object sender, TreeViewEventArgs e)
		{
			if(!connected)
			{
				return;
			}

			// Nodes with no tag, or whose tag holds no key, return early and leave the list
			// showing the previous key's values.
			RegistryTreeView.NodeTag nodeTag = (RegistryTreeView.NodeTag) e.Node.Tag;
			if (nodeTag == null)
			{
				return;
			}
			CERegistryKey key = nodeTag.Key;
			if (key == null)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			// The list is cleared before refilling so that rows from the last selected key are
			// removed.
			listView.Items.Clear();

			string[] valueNames = key.GetValueNames();
			foreach(string name in valueNames)
			{
				// The trimmed name is used both for display and for the GetValue lookup.
				string valueName = name.TrimEnd(nullTerminator);
				try
				{
					ListViewItem item = new ListViewItem(valueName);

					object value = key.GetValue(valueName);
					// A null value gives a row with only the name, leaving the Type and Data
					// columns empty.
					if(value != null)
					{
						item.SubItems.Add(value.GetType().ToString());
						item.SubItems.Add(value.ToString());
					}

					listView.Items.Add(item);
				}
				catch(System.Exception ex)
				{
                    Trace.WriteLine("Exception occurred while getting key \"" + valueName + "\":");
                    Trace.WriteLine(ex.ToString());
                }
			}

			UpdateStatusBarText(key.Name);
			this.Cursor = Cursors.Default;
		}

		private void ExpandNode(object sender, TreeViewCancelEventArgs e)
		{
			if(!connected)				
			{
				return;
			}

			if(e.Node.Text != null)			
			{
				statusBarTextPanel.Text = "Expanding " + e.Node.Text;
			}

			// The event is never cancelled, so the node expands after the tree view has loaded its
			// children.
			registry.ExpandNode(e.Node);
		}

		private void viewRefreshMenuItem_Click(object sender, System.EventArgs e)
		{
			if(!connected)				
			{
				return;
			}

			// Refresh reloads the whole tree, the same way as on connect.
			registry.PopulateRegistry(this);
		}
		#region edit menu

		private void editFindMenuItem_Click(object sender, System.EventArgs e)
		{
			DialogResult result = findDialog.ShowDialog();
			if (result == DialogResult.OK)
			{
                // The search starts from the currently selected tree node, using the dialog's
                // criterion; this handler keeps no reference to the object it creates.
                new SearchRegistryThread(registry.SelectedNode, findDialog.FindCriterion, registry, this);
			}
			// Checked whatever the dialog result was, so Find Next can become enabled even after a
			// cancel; nothing here disables it again.
			if (findDialog.FindNextButtonIsActive)
			{
				editFindNextMenuItem.Enabled = true;
			}
		}

		private void editFindNextMenuItem_Click(object sender, System.EventArgs e)
		{
			if (findDialog.FindNextButtonIsActive)
			{
                new SearchRegistryThread(registry.SelectedNode, findDialog.FindCriterion, registry, this);
			}
		}
		#endregion

		#region help menu
		
		private void helpAboutMenuItem_Click(object sender, System.EventArgs e)
		{
			AboutForm.AboutForm.ShowAboutForm(this);
		}
        
		#endregion

        private void helpShowLogMenuItem_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // The path is wrapped in quotes so that spaces in the folder path do not split it into
            // several arguments for Notepad.
            Process.Start("notepad.exe", "\"" + RalvoNoLogFile + "\"");
            this.Cursor = Cursors.Default;
        }
	}
}
