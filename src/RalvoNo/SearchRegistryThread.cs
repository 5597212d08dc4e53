/*
 * Searches the registry tree for a node matching the find criteria on a worker thread, while a
 * modeless progress dialog shows the criteria and the path being searched. The constructor shows
 * the dialog and then starts the worker. The worker first checks the descendants of the start
 * node, depth first, then the following siblings and ancestors' following siblings. Tree and
 * dialog changes are passed back to the window's thread, and the dialog's cancel event aborts the
 * worker.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using OpenNETCF.Desktop.Communication;

namespace RalvoNo
{
	public class SearchRegistryThread
	{
		private	FindCriteria find ;
		private	RalvoNoForm gui ;
		private RegistryTreeView registry ;
		SearchingDialog searchingDialog ;
		TreeNode startNode ;
		Thread thread ;

		public SearchRegistryThread(TreeNode startNode, 
									FindCriteria find,
									RegistryTreeView registry,  
									RalvoNoForm gui)
		{
			this.find = find ;
			this.gui = gui ;
			this.registry = registry ;
			this.startNode = startNode ;

			// The dialog is created and shown on the caller's thread before the worker starts, so
			// it already exists when the worker posts label updates and its close.
			searchingDialog = new SearchingDialog(find);
			searchingDialog.CancelSearchEvent += new SearchingDialog.CancelSearchDelegate(this.CancelSearching);
			searchingDialog.Show();

			thread = new Thread(new ThreadStart(this.SearchRegistryWork));
			thread.Start();
		}

		/// <summary>
		/// Handles the dialog's cancel event: it closes the dialog first and then aborts the
		/// worker.
		/// </summary>
		private void CancelSearching()
		{
			gui.UpdateStatusBarText("Canceled find");
			searchingDialog.Close();
			thread.Abort();
		}

		private void SearchRegistryWork()
		{
			DateTime t1 = DateTime.Now;

			// The start node itself is never tested, only its descendants and the nodes after it.
			TreeNode foundNode = FindInChildren(startNode);
			if (foundNode == null)
				foundNode = FindInSiblingsAndAncesters(startNode);
			if (foundNode == null)
			{
				gui.UpdateStatusBarText("Not found: " + find.What);
				MessageBox.Show("Not found: " + find.What);
			}
			else
			{
				// The selection is made on the tree's thread: under Mono, scrolling the tree from
				// this thread can deadlock with its painting.
				registry.Invoke(new MethodInvoker(delegate { registry.SelectedNode = foundNode; }));
				gui.UpdateStatusBarText("Found " + find.What);
			}

			// Closed on the window's thread, which made the dialog.
			gui.BeginInvoke(new MethodInvoker(searchingDialog.Close));

			TimeSpan took = DateTime.Now - t1;
			Console.WriteLine("SearchRegistryWork completed in " + took.ToString());			
		}

		/// <summary>
		/// Collects the key name, value names and data strings that the criteria ask for, then
		/// returns true on the first one that passes the chosen test. With What "Run", "RunOnce"
		/// passes PartialWord but not WholeWord.
		/// </summary>
		private bool Matches(TreeNode node)
		{
			ArrayList list = new ArrayList();

			if (find.InKeys)
				list.Add(node.Text);

			if (find.InValues || find.InData)
			{
				// Value names and data come from the key stored in the node's tag, and a node with
				// no tag contributes only its text.
				CERegistryKey key = node.Tag == null ? null : ((RegistryTreeView.NodeTag) node.Tag).Key ;

				if (key != null)
				{
					foreach (string name in key.GetValueNames()) 
					{
						if (find.InValues)
							list.Add(name);

						if (find.InData)
						{
							object val = key.GetValue(name);
							if (val != null)
								list.Add(val.ToString());
						}
					}
				}
			}

			Match m;
			foreach (string nodeStr in list)
			{
				switch(find.How){
					case FindCriteria.HowEnum.WholeWord:
						if(nodeStr.Equals(find.What))
							return true;
						break;
					case FindCriteria.HowEnum.PartialWord:
						if(nodeStr.IndexOf(find.What) >= 0) 
							return true;
						break;
					case FindCriteria.HowEnum.RegExp:
						m = find.RegExp.Match(nodeStr);
						if (m.Success)
							return true;
						break;
				}
			}

			return false;
		}


		/// <summary>
		/// Walks the subtree depth first, expanding each node and waiting for its children to load
		/// before testing them. It returns the first match in tree order, or null.
		/// </summary>
		private TreeNode FindInChildren(TreeNode node)
		{
			if (node == null)
				return null;

			// Shown on the window's thread: under Mono, changing the label from this thread can
			// break its painting and end the program.
			string path = node.FullPath ;
			gui.BeginInvoke(new MethodInvoker(delegate { searchingDialog.SearchingIn = path; }));
			// Children load asynchronously; waiting makes sure they are there to be read.
			registry.ExpandNode(node).AsyncWaitHandle.WaitOne();
			// Taking and releasing the node's lock waits until any other holder has released it.
			lock (node) { }

			foreach (TreeNode childNode in node.Nodes)
			{	
				if (Matches(childNode))
					return childNode;

				TreeNode found = FindInChildren(childNode);
				if (found != null)
					return found;
			} 
			return null;
		}

		/// <summary>
		/// Starting at A/B/C, this tests C's later siblings and their subtrees, then B's later
		/// siblings, then A's. Each ancestor itself is not tested.
		/// </summary>
		private TreeNode FindInSiblingsAndAncesters(TreeNode node)
		{
			TreeNode foundNode = null;
			
			TreeNode lastNode = node ;
				node = node == null ? null : node.NextNode;
				if (node != null)
					Console.WriteLine("FindInSiblingsAndAncesters: nextNode=" + node.FullPath);

			for (; node != null; node = node.NextNode)
			{	
				if (Matches(node))
					return node;


				foundNode = FindInChildren(node);
				if (foundNode != null) 
					return foundNode;
			}
			// Recursing on the parent moves the scan to the parent's later siblings.
			if (lastNode != null && lastNode.Parent != null)
			{
				foundNode = FindInSiblingsAndAncesters(lastNode.Parent);
				if (foundNode != null) 
					return foundNode;
			}

			// node is root, nothing found
			return null;

		}

	} // end SearchRegistryThread
}
