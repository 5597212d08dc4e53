using System;
using OpenNETCF.Desktop.Communication;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace RalvoNo
{
	public class RegistryTreeView : TreeView
	{
		private static char[]	backSlash = {'\\'};

		/// <summary>
		/// IsDummy marks a placeholder child that gives a key with subkeys an expand button before
		/// those subkeys load. Expanded stops a key from being loaded twice.
		/// </summary>
		public class NodeTag
		{
			public CERegistryKey Key;
			public bool Expanded;
			public bool IsDummy;

			public NodeTag(CERegistryKey key)
			{
				Key = key;
				Expanded = false;
				IsDummy = false;
			}
			public NodeTag(CERegistryKey key, bool expanded, bool isDummy)
			{
				Key = key;
				Expanded = expanded;
				IsDummy = isDummy;
			}
		}

		private delegate void AddTreeNodeDelegate(TreeNodeCollection nodes, TreeNode child);
		private delegate void ClearRegistryNodesDelegate(TreeNodeCollection nodes);
		private delegate void ExpandRegistryNodeDelegate(TreeNode node);
		private delegate void PopulateRegistryDelegate();
		private delegate void TreeTraversalAction(TreeNode node);

		private RalvoNoForm gui;
		private int estimatedMaximumKeys	= 0;
		private int expandedKeys	= 0;
		private System.ComponentModel.Container components = null;

		public RegistryTreeView(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();

			estimatedMaximumKeys = 0;
			expandedKeys = 0;
		}

		public RegistryTreeView()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();

			estimatedMaximumKeys = 0;
			expandedKeys = 0;
		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region Thread-safe methods

		private void ClearRegistryNodes(TreeNodeCollection nodes)
		{
			if (this.InvokeRequired)
			{
				ClearRegistryNodesDelegate dlg = new ClearRegistryNodesDelegate(ClearRegistryNodes);
				// Waiting on the handle blocks the worker until the UI thread has made the change.
				// Later calls therefore see the node in its collection.
				IAsyncResult ar = this.BeginInvoke(dlg, new object[]{nodes});
				ar.AsyncWaitHandle.WaitOne();
			}
			else
			{
				// Mono's TreeView keeps a removed node selected, so the selection is cleared first.
				SelectedNode = null;
				nodes.Clear();
			}
		}

		private void AddTreeNode(TreeNodeCollection nodes, TreeNode child)
		{
			if (this.InvokeRequired)
			{
				AddTreeNodeDelegate dlg = new AddTreeNodeDelegate(AddTreeNode);
				IAsyncResult ar = this.BeginInvoke(dlg, new object[]{nodes, child});
				ar.AsyncWaitHandle.WaitOne();
			}
			else
				nodes.Add(child);
		}

		#endregion

		#region Populate Tree
		/// <summary>
		/// This returns at once, and loading continues on a thread-pool thread. gui must accept
		/// progress and status calls from that thread.
		/// </summary>
		public void PopulateRegistry(RalvoNoForm gui)
		{
			this.gui = gui;

			PopulateRegistryDelegate dlg = new PopulateRegistryDelegate(PopulateRegistryWork);
			dlg.BeginInvoke(new AsyncCallback(EndBackgroundWork), new AsyncCallback(dlg.EndInvoke));
		}

		/// <summary>
		/// Ends a load or an expansion through its EndInvoke, given as the state, and logs what it
		/// threw, such as a device that is no longer reachable.
		/// </summary>
		private void EndBackgroundWork(IAsyncResult ar)
		{
			try
			{
				((AsyncCallback)ar.AsyncState)(ar);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception occurred while loading the registry:");
				Trace.WriteLine(ex.ToString());
			}
		}

		// Don't call this method directly!  Use the BeginInvoke method
		private void PopulateRegistryWork()
		{
			DateTime start = DateTime.Now;

			// We will assign a lower priority to this work, since it can be slow.
			System.Threading.Thread.CurrentThread.Priority =
				System.Threading.ThreadPriority.BelowNormal;

			// clear any previous registry tab
			ClearRegistryNodes(this.Nodes);
			estimatedMaximumKeys = 0;
			expandedKeys = 0;

			// Grab the device name from the registry
			CERegistryKey k = CERegistry.LocalMachine.OpenSubKey(@"\Ident");
			TreeNode device = new TreeNode(k.GetValue("Name").ToString());
			k.Close();

			AddTreeNode(this.Nodes, device);
			// ExpandRegistryNode locks the same node, so user expansion and background loading do
			// not fill one node at the same time.
			lock(device)
			{
				// add the 4 initial nodes, expanding only the first level
				AddRegistryNode(device, CERegistry.ClassesRoot);
				AddRegistryNode(device, CERegistry.CurrentUser);
				AddRegistryNode(device, CERegistry.LocalMachine);
				AddRegistryNode(device, CERegistry.Users);
			}
			// Expanded on the tree's thread: under Mono, scrolling the tree from this thread can
			// deadlock with its painting.
			Invoke(new MethodInvoker(device.Expand));

			// Now expand these nodes level by level
			TreeTraversalAction expandNode = new TreeTraversalAction(ExpandRegistryNode);
			// Breadth-first order fills shallow levels before deep ones, and each visit loads one
			// more level.
			LevelOrderTraversal(device, expandNode);

			TimeSpan totalTime = DateTime.Now - start;
			System.Diagnostics.Trace.WriteLine("PopulateRegistryWork completed in " + totalTime.ToString());
			gui.UpdateStatusBarText("Finished background loading of registry");
		}

		private void AddRegistryNode(TreeNode node, CERegistryKey key)
		{
			// Example: "HKEY_LOCAL_MACHINE\Comm\Tcpip" gives "Tcpip". A name without a backslash
			// is used whole.
			string[] array = key.Name.Split(backSlash);
			string keyName = array[array.Length-1];

			TreeNode tn = new TreeNode(keyName);
			tn.Tag = new NodeTag(key);

			AddTreeNode(node.Nodes, tn);

			if (key.SubKeyCount > 0)
			{
				// set a dummy node so we can expand later on
				TreeNode dummy = new TreeNode("Working...");
				dummy.Tag = new NodeTag(key, false, true);
				AddTreeNode(tn.Nodes, dummy);

				// The maximum grows as subkey counts are discovered, so the bar can move back
				// during loading. Example: a key with 5 subkeys raises the maximum by 5, then the
				// value rises by 1 for the key itself.
				Interlocked.Add(ref estimatedMaximumKeys, key.SubKeyCount);
				gui.UpdateProgressBar(0, estimatedMaximumKeys, expandedKeys);
			}

			gui.UpdateProgressBar(0, estimatedMaximumKeys, Interlocked.Increment(ref expandedKeys));
		}

		/// <summary>
		/// This turns the dummy placeholder into the first real child in place instead of adding a
		/// new node. The new tag clears IsDummy.
		/// </summary>
		private void UpdateRegistryNode(TreeNode node, CERegistryKey key)
		{
			string[] array = key.Name.Split(backSlash);
			string keyName = array[array.Length-1];

			// Renamed on the tree's thread, as AddTreeNode adds nodes there.
			Invoke(new MethodInvoker(delegate { node.Text = keyName; }));
			node.Tag = new NodeTag(key);

			if (key.SubKeyCount > 0)
			{
				TreeNode dummy = new TreeNode("");
				dummy.Tag = new NodeTag(key, false, true);
				AddTreeNode(node.Nodes, dummy);

				Interlocked.Add(ref estimatedMaximumKeys, key.SubKeyCount);
				gui.UpdateProgressBar(0, estimatedMaximumKeys, expandedKeys);
			}
		
			gui.UpdateProgressBar(0, estimatedMaximumKeys, Interlocked.Increment(ref expandedKeys));
		}

		public IAsyncResult ExpandNode(TreeNode node)
		{
			ExpandRegistryNodeDelegate dlg = new ExpandRegistryNodeDelegate(ExpandRegistryNode);
			return dlg.BeginInvoke(node, new AsyncCallback(EndBackgroundWork), new AsyncCallback(dlg.EndInvoke));
		}

		private void ExpandRegistryNode(TreeNode node)
		{
			// Nodes without a tag, such as the device node, have nothing to load.
			NodeTag nodeTag = (NodeTag)node.Tag;
			if (nodeTag == null)
				return;

			CERegistryKey key = nodeTag.Key;
			if (key == null)
				return;

			lock(node)
			{
				// Checked under the lock, so a second expansion waiting here adds nothing again.
				if (nodeTag.Expanded)
					return;

				foreach (string str in key.GetSubKeyNames())
				{
					// we replace the dummy nodes, the rest we add
					if (node.Nodes.Count == 1)
					{
						NodeTag childNodeTag = (NodeTag)node.FirstNode.Tag;
						if ((childNodeTag != null) && childNodeTag.IsDummy)
						{
							CERegistryKey childKey = key.OpenSubKey(str);
							UpdateRegistryNode(node.FirstNode, childKey);
							continue;
						}
					}

					CERegistryKey k = key.OpenSubKey(str);
					AddRegistryNode(node, k);
				}

				nodeTag.Expanded = true;
			}
		}

		private void LevelOrderTraversal(TreeNode root, TreeTraversalAction action)
		{
			// Enqueue the root
			Queue q = new Queue();
			q.Enqueue(root);

			while (!q.Empty)
			{
				// Dequeue the first node
				// Invoke the execution of a given node, at the time of dequeuing, not enqueuing.
				TreeNode node = (TreeNode)q.Dequeue();
				action(node);

				// Loop through its children and enqueue them.
				foreach (TreeNode child in node.Nodes)
					q.Enqueue(child);
			}
		}
		#endregion
	}
}
