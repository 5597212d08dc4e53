/*
 * Tests RalvoNoForm as FormDriver starts it, with no device file, FormDriver.Device or an edited
 * file: title, status, log, tree loading, value list, refresh and the File and Help menus. The
 * About and Show Log tests put a script on PATH under the program's name and read back the
 * argument the form starts it with.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RalvoNo.Tests
{
	public class RalvoNoFormTests
	{
		[Fact]
		public void StartShowsTitleStartsLogAndWaitsForTheDevice()
		{
			// No device file exists, so the status stays at Waiting.
			FormDriver.Run(null, driver =>
			{
				Assert.Equal("RalvoNo", driver.Form.Text);
				Assert.Equal(FormDriver.Waiting, driver.Status);
				Assert.StartsWith("RalvoNo 1.0", File.ReadAllText(FormDriver.Log));
			});
		}

		[Fact]
		public void ConnectedDeviceFillsTheTreeLevelByLevel()
		{
			FormDriver.Loaded(driver =>
			{
				TreeNode device = driver.Tree.Nodes.Cast<TreeNode>().Single();
				Assert.Equal("TestDevice", device.Text);
				// The roots come in this order although the device file lists HKEY_LOCAL_MACHINE
				// first.
				Assert.Equal(new[] { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" },
					device.Nodes.Cast<TreeNode>().Select(n => n.Text));
				// Subkeys keep file order: Ident before Comm.
				Assert.Equal(new[] { "Ident", "Comm" }, driver.Node(@"TestDevice\HKEY_LOCAL_MACHINE").Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.NotNull(driver.Node(@"TestDevice\HKEY_LOCAL_MACHINE\Comm\Tcpip"));
				ProgressBar progress = driver.StatusBar.progressBar;
				Assert.True(progress.Maximum > 0);
				Assert.Equal(progress.Maximum, progress.Value);
			});
		}

		[Fact]
		public void ALoadThatFailsIsLogged()
		{
			// This file has no Ident key and so no device name; the load is expected to log a
			// NullReferenceException and add no node.
			FormDriver.Run("[HKEY_LOCAL_MACHINE\\Comm]\n", driver =>
			{
				driver.WaitFor(() => File.ReadAllText(FormDriver.Log).Contains("Exception occurred while loading the registry:\nSystem.NullReferenceException"));
				Assert.Empty(driver.Tree.Nodes);
			});
		}

		[Fact]
		public void DisconnectingWaitsAgainAndReadsNothing()
		{
			FormDriver.Loaded(driver =>
			{
				// The deleted file makes DevicePresent false; the RAPI timer's next 250 ms poll
				// posts RAPIDisconnected, after which the status reads Waiting again.
				File.Delete(driver.DeviceFile);
				driver.WaitFor(() => driver.Status == FormDriver.Waiting);

				driver.Tree.SelectedNode = driver.Node(@"TestDevice\HKEY_LOCAL_MACHINE\Ident");
				Assert.Empty(driver.List.Items);
				Assert.Equal(FormDriver.Waiting, driver.Status);
			});
		}

		[Fact]
		public void SelectingAKeyListsItsValues()
		{
			FormDriver.Loaded(driver =>
			{
				driver.Tree.SelectedNode = driver.Node(@"TestDevice\HKEY_LOCAL_MACHINE\Comm\Tcpip");

				// Each row is name, type name and data; dword:0000002a reads as the Int32 42.
				Assert.Equal(new[] { "Domain System.String example.org", "Port System.Int32 42" },
					driver.List.Items.Cast<ListViewItem>().Select(item =>
						string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
				// The status shows the key's registry path, without the device node.
				Assert.Equal(@"HKEY_LOCAL_MACHINE\Comm\Tcpip", driver.Status);
			});
		}

		[Fact]
		public void ExpandingAKeyLoadsItsSubkeys()
		{
			FormDriver.Run(FormDriver.Device, driver =>
			{
				TreeNode users = FormDriver.LockUsersBeforeTheLoad(driver);
				// Expanding here, before the held load reaches HKEY_USERS, sets the status at
				// once.
				users.Expand();
				Assert.Equal("Expanding HKEY_USERS", driver.Status);
				// The background load reaches HKEY_USERS meanwhile, and waits on its lock too.
				DateTime later = DateTime.Now.AddMilliseconds(500);
				driver.WaitFor(() => DateTime.Now > later);
				Monitor.Exit(users);

				driver.WaitFor(() => driver.Status == FormDriver.Finished);
				// Single checks that, with both the expansion and the background load reaching
				// HKEY_USERS, Default appears only once.
				Assert.Equal("Default", users.Nodes.Cast<TreeNode>().Single().Text);
			});
		}

		[Fact]
		public void RefreshLoadsTheEditedDeviceAgain()
		{
			FormDriver.Loaded(driver =>
			{
				// The device node is renamed and a key appended, so both show only if Refresh
				// reads the file again.
				File.WriteAllText(driver.DeviceFile, FormDriver.Device.Replace("TestDevice", "Renamed") + "[HKEY_USERS\\Added]\n");
				// Clearing the panel keeps the wait below from matching the first load's Finished
				// status.
				driver.StatusBar.Panels[0].Text = "";
				driver.Menu("View", "Refresh").PerformClick();

				driver.WaitFor(() => driver.Status == FormDriver.Finished);
				Assert.Equal("Renamed", driver.Tree.Nodes.Cast<TreeNode>().Single().Text);
				Assert.NotNull(driver.Node(@"Renamed\HKEY_USERS\Added"));
			});
		}

		[Fact]
		public void AboutBoxShowsTheAssemblyAndOpensItsAddress()
		{
			string browser = FormDriver.StandIn("IExplore.exe");
			FormDriver.Run(null, driver =>
			{
				string title = null, text = null;
				bool hasIcon = false;
				FormDriver.Answer<global::AboutForm.AboutForm>(about =>
				{
					title = about.Text;
					hasIcon = FormDriver.Named<PictureBox>(about, "IconBox").Image != null;
					RichTextBox box = FormDriver.Named<RichTextBox>(about, "richTextBox1");
					text = box.Text;
					// OnLinkClicked is protected, so reflection raises the link click that a mouse
					// click would.
					typeof(RichTextBox).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(box, new object[] { new LinkClickedEventArgs("http://www.example.com/ralvono") });
					FormDriver.Named<Button>(about, "OKButton").PerformClick();
				});
				driver.Menu("Help", "About").PerformClick();

				Assert.Equal("About RalvoNo", title);
				Assert.True(hasIcon);
				Assert.Equal("RalvoNo Version 1.0 (1.0.0.0)\n\nCopyright © TelteRio\nhttp://www.example.com/ralvono", text);
				Assert.False(Application.OpenForms.OfType<global::AboutForm.AboutForm>().Any());
				driver.WaitFor(() => File.Exists(browser));
				// The script's echo adds the trailing newline.
				Assert.Equal("http://www.example.com/ralvono\n", File.ReadAllText(browser));
			});
		}

		[Fact]
		public void ShowLogOpensTheLogInNotepad()
		{
			string notepad = FormDriver.StandIn("notepad.exe");
			FormDriver.Run(null, driver =>
			{
				driver.Menu("Help", "Show Log").PerformClick();

				driver.WaitFor(() => File.Exists(notepad));
				// Trim drops the newline echo adds, and the log must record its own path.
				string log = File.ReadAllText(notepad).Trim();
				Assert.EndsWith(Path.Combine("TelteRio", "RalvoNoLog.txt"), log);
				Assert.Contains("Log file location: " + log, File.ReadAllText(log));
			});
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			FormDriver.Run(null, driver =>
			{
				driver.Menu("File", "Exit").PerformClick();
				// A disposed form makes Run's cleanup skip both the wait for Waiting and the
				// Dispose.
				Assert.True(driver.Form.IsDisposed);
			});
		}
	}
}
