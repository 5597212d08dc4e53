/*
 * Tests Edit > Find and Find Next on the FormDriver.Device registry, checking which tree node the
 * search selects and what the status shows. Most tests wait for the load, start at the device
 * node, fill FindDialog and wait for SearchingDialog to close. Two hold a TreeNode lock to stop
 * the search or the load at a known point.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RalvoNo.Tests
{
	public class FindTests
	{
		private const string Tcpip = @"TestDevice\HKEY_LOCAL_MACHINE\Comm\Tcpip";
		private const string OwnerOfCurrentUser = @"TestDevice\HKEY_CURRENT_USER\ControlPanel\Owner";

		/// <summary>
		/// Selecting the device node, the tree's only top node, makes the search start above all
		/// four roots.
		/// </summary>
		private static void FromDevice(FormDriver driver)
		{
			driver.Tree.SelectedNode = driver.Tree.Nodes[0];
		}

		[Fact]
		public void FindsAKeyByWholeWord()
		{
			FormDriver.Loaded(driver =>
			{
				FromDevice(driver);
				driver.Find("Tcpip", "keys", "whole");

				Assert.Equal(Tcpip, driver.Tree.SelectedNode.FullPath);
				Assert.Equal("Found Tcpip", driver.Status);
			});
		}

		[Fact]
		public void FindsValueNamesByPartialWordAndDataByRegularExpression()
		{
			FormDriver.Loaded(driver =>
			{
				FromDevice(driver);
				// "omai" lies inside the value name Domain, which only the Tcpip key holds.
				driver.Find("omai", "values", "partial");
				Assert.Equal(Tcpip, driver.Tree.SelectedNode.FullPath);

				FromDevice(driver);
				// "^Ja" matches the data Jane but not John, example.org or TestDevice, so only the
				// Owner key under HKEY_CURRENT_USER qualifies.
				driver.Find("^Ja", "data", "regExp");
				Assert.Equal(OwnerOfCurrentUser, driver.Tree.SelectedNode.FullPath);
			});
		}

		[Fact]
		public void FindNextSelectsTheNextMatch()
		{
			FormDriver.Loaded(driver =>
			{
				FromDevice(driver);
				// Both Owner keys hold a value named Owner, and the one under HKEY_CURRENT_USER
				// comes first in tree order.
				driver.Find("Owner", "values", "whole");
				Assert.Equal(OwnerOfCurrentUser, driver.Tree.SelectedNode.FullPath);

				// Find Next shows no FindDialog and searches on from the selected node with the
				// last text, area and way.
				driver.Menu("Edit", "Find Next").PerformClick();
				driver.WaitForSearch();
				Assert.Equal(@"TestDevice\HKEY_USERS\Default\Owner", driver.Tree.SelectedNode.FullPath);
			});
		}

		[Fact]
		public void FindsUnderALaterSiblingThatHasNotLoadedYet()
		{
			FormDriver.Run(FormDriver.Device, driver =>
			{
				// The held HKEY_USERS lock stops the background load after the keys under the
				// roots, so Comm exists but Tcpip below it is not loaded yet.
				TreeNode users = FormDriver.LockUsersBeforeTheLoad(driver);
				driver.WaitFor(() => driver.Node(@"TestDevice\HKEY_LOCAL_MACHINE\Comm") != null);
				driver.Tree.SelectedNode = driver.Node(@"TestDevice\HKEY_LOCAL_MACHINE\Ident");
				// Find returns only once the search has ended, which is before the lock is
				// released, so Tcpip has to be found while the load is still held.
				driver.Find("Tcpip", "keys", "whole");
				Monitor.Exit(users);
				driver.WaitFor(() => driver.Status == FormDriver.Finished);

				Assert.Equal(Tcpip, driver.Tree.SelectedNode.FullPath);
			});
		}

		[Fact]
		public void AnInvalidRegularExpressionIsShownAndTheDialogStaysOpen()
		{
			FormDriver.Run(null, driver =>
			{
				bool shown = false, open = false;
				FormDriver.Answer<FindDialog>(dialog =>
				{
					FormDriver.Fill(dialog, "(", "keys", "regExp");
					EventHandler close = null;
					close = delegate
					{
						Form message = FormDriver.OpenMessageBox();
						if (message == null)
							return;
						Application.Idle -= close;
						shown = true;
						message.Close();
					};
					// The error message box is modal inside the Find Next click, so it is closed
					// from the Idle event that its own loop raises.
					Application.Idle += close;
					FormDriver.Named<Button>(dialog, "findNextButton").PerformClick();
					open = dialog.Visible;
					FormDriver.Named<Button>(dialog, "cancelButton").PerformClick();
				});
				// The Find item shows FindDialog modally and returns once the queued Answer
				// handler has closed it.
				driver.Menu("Edit", "Find").PerformClick();

				Assert.True(shown);
				Assert.True(open);
			});
		}

		[Fact]
		public void CancelStopsTheSearch()
		{
			FormDriver.Loaded(driver =>
			{
				FromDevice(driver);
				TreeNode device = driver.Tree.SelectedNode;
				// The search waits on the start node's lock, so it can find nothing before Cancel.
				lock (device)
				{
					FormDriver.Answer<FindDialog>(dialog =>
					{
						FormDriver.Fill(dialog, "Tcpip", "keys", "whole");
						FormDriver.Named<Button>(dialog, "findNextButton").PerformClick();
					});
					driver.Menu("Edit", "Find").PerformClick();
					SearchingDialog searching = Application.OpenForms.OfType<SearchingDialog>().Single();
					FormDriver.Named<Button>(searching, "cancelButton").PerformClick();
				}
				// The lock is released by now, so the search may resume; the wait, the sleep and
				// the pumping let any late update land before the asserts.
				driver.WaitForSearch();
				Thread.Sleep(500);
				Application.DoEvents();

				Assert.Equal("Canceled find", driver.Status);
				Assert.Same(device, driver.Tree.SelectedNode);
			});
		}

		[Fact]
		public void FindNextNeedsTextAndAnArea()
		{
			FormDriver.Run(null, driver =>
			{
				Assert.False(driver.Menu("Edit", "Find Next").Enabled);
				bool[] active = new bool[3];
				FormDriver.Answer<FindDialog>(dialog =>
				{
					FormDriver.Fill(dialog, "Tcpip", null, "whole");
					active[0] = dialog.FindNextButtonIsActive;
					FormDriver.Fill(dialog, "", "data", "whole");
					active[1] = dialog.FindNextButtonIsActive;
					FormDriver.Fill(dialog, "Tcpip", "data", "whole");
					active[2] = dialog.FindNextButtonIsActive;
					FormDriver.Named<Button>(dialog, "cancelButton").PerformClick();
				});
				driver.Menu("Edit", "Find").PerformClick();

				Assert.Equal(new[] { false, false, true }, active);
				// Find Next is enabled once the dialog has held text and an area, even though it
				// closed by Cancel.
				Assert.True(driver.Menu("Edit", "Find Next").Enabled);
			});
		}

		[Fact]
		public void FindAfterRefreshHasNoStartAndEndsNotFound()
		{
			FormDriver.Loaded(driver =>
			{
				driver.Tree.SelectedNode = driver.Node(Tcpip);
				driver.StatusBar.Panels[0].Text = "";
				driver.Menu("View", "Refresh").PerformClick();
				driver.WaitFor(() => driver.Status == FormDriver.Finished);
				Assert.Null(driver.Tree.SelectedNode);

				// With no node selected after Refresh, the search has no start and ends with a Not
				// found message, which Find closes.
				driver.Find("Tcpip", "keys", "whole");
				Assert.Equal("Not found: Tcpip", driver.Status);
			});
		}
	}
}
