using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvoNo.Tests
{
	/// <summary>
	/// Runs a RalvoNoForm as Main does, on a device file the test writes, and drives it through its
	/// controls and menu. Every form lives on one thread, because Mono hands every posted call to the
	/// thread that made the first form.
	/// </summary>
	public class FormDriver
	{
		public const string Device = @"[HKEY_LOCAL_MACHINE\Ident]
""Name""=""TestDevice""
[HKEY_LOCAL_MACHINE\Comm\Tcpip]
""Domain""=""example.org""
""Port""=dword:0000002a
[HKEY_CURRENT_USER\ControlPanel\Owner]
""Owner""=""Jane""
[HKEY_CLASSES_ROOT\txtfile]
[HKEY_USERS\Default\Owner]
""Owner""=""John""
";
		public const string Waiting = "Waiting for you to connect your device...";
		public const string Finished = "Finished background loading of registry";
		public static readonly string Log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelteRio", "RalvoNoLog.txt");

		private static BlockingCollection<Action> work = new BlockingCollection<Action>();

		static FormDriver()
		{
			Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public RalvoNoForm Form;
		public string DeviceFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".reg");

		/// <summary>
		/// Starts the form with this device file (none when device is null) and runs the test.
		/// </summary>
		public static void Run(string device, Action<FormDriver> test)
		{
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			work.Add(() =>
			{
				FormDriver driver = new FormDriver();
				try
				{
					if (device != null)
						File.WriteAllText(driver.DeviceFile, device);
					Environment.SetEnvironmentVariable("RALVONO_DEVICE", driver.DeviceFile);
					driver.Form = new RalvoNoForm();
					driver.Form.Show();
					test(driver);
				}
				catch (Exception e)
				{
					error = e;
				}
				finally
				{
					File.Delete(driver.DeviceFile);
					if (!driver.Form.IsDisposed)
					{
						driver.WaitFor(() => driver.Status == Waiting);
						driver.Form.Dispose();
					}
					done.Set();
				}
			});
			done.WaitOne();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Runs the test once the device's registry has finished loading.
		/// </summary>
		public static void Loaded(Action<FormDriver> test)
		{
			Run(Device, driver =>
			{
				driver.WaitFor(() => driver.Status == Finished);
				test(driver);
			});
		}

		/// <summary>
		/// Starts the device and locks its HKEY_USERS node as the device node expands, so the
		/// background load adds the keys under the other roots and then waits on that lock before
		/// it loads any key below them. The caller releases the node with Monitor.Exit.
		/// </summary>
		public static TreeNode LockUsersBeforeTheLoad(FormDriver driver)
		{
			TreeNode users = null;
			driver.Tree.AfterExpand += (sender, e) =>
			{
				if (users == null && e.Node.Parent == null)
				{
					users = e.Node.Nodes[3];
					Monitor.Enter(users);
				}
			};
			driver.WaitFor(() => users != null);
			return users;
		}

		public RegistryTreeView Tree
		{
			get { return Named<RegistryTreeView>(Form, "registry"); }
		}

		public ListView List
		{
			get { return Named<ListView>(Form, "listView"); }
		}

		public ProgressStatusBar StatusBar
		{
			get { return Named<ProgressStatusBar>(Form, "statusBar"); }
		}

		public string Status
		{
			get { return StatusBar.Panels[0].Text; }
		}

		public static T Named<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// The node at a path such as TestDevice\HKEY_LOCAL_MACHINE\Ident, or null.
		/// </summary>
		public TreeNode Node(string path)
		{
			TreeNodeCollection nodes = Tree.Nodes;
			TreeNode node = null;
			foreach (string text in path.Split('\\'))
			{
				node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
				if (node == null)
					return null;
				nodes = node.Nodes;
			}
			return node;
		}

		public MenuItem Menu(string menu, string item)
		{
			return Form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu)
				.MenuItems.Cast<MenuItem>().Single(m => m.Text == item);
		}

		/// <summary>
		/// Pumps the form's messages until the condition holds, for ten seconds at most.
		/// </summary>
		public void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("Status: " + Status);
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Once a modal dialog of type T shows, hands it to answer, which must close it.
		/// </summary>
		public static void Answer<T>(Action<T> answer) where T : Form
		{
			EventHandler idle = null;
			idle = delegate
			{
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (dialog == null)
					return;
				Application.Idle -= idle;
				answer(dialog);
			};
			Application.Idle += idle;
		}

		/// <summary>
		/// Edit > Find with what, in one area (keys, values or data) and one way (whole, partial or
		/// regExp); then waits for the search to end, closing its "Not found" message box.
		/// </summary>
		public void Find(string what, string area, string how)
		{
			Answer<FindDialog>(dialog =>
			{
				Fill(dialog, what, area, how);
				Named<Button>(dialog, "findNextButton").PerformClick();
			});
			Menu("Edit", "Find").PerformClick();
			WaitForSearch();
		}

		public static void Fill(FindDialog dialog, string what, string area, string how)
		{
			Named<TextBox>(dialog, "findWhatTextBox").Text = what;
			foreach (string name in new[] { "keys", "values", "data" })
				Named<CheckBox>(dialog, name + "CheckBox").Checked = name == area;
			Named<RadioButton>(dialog, how + "RadioButton").Checked = true;
		}

		public void WaitForSearch()
		{
			WaitFor(() =>
			{
				Form message = OpenMessageBox();
				if (message != null)
					message.Invoke(new MethodInvoker(message.Close));
				return !Application.OpenForms.OfType<SearchingDialog>().Any();
			});
		}

		/// <summary>
		/// The message box that is open, or null.
		/// </summary>
		public static Form OpenMessageBox()
		{
			return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().DeclaringType == typeof(MessageBox));
		}

		/// <summary>
		/// Puts a stand-in for a Windows program on PATH that writes its argument to the file this
		/// returns.
		/// </summary>
		public static string StandIn(string program)
		{
			string bin = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(bin);
			string output = Path.Combine(bin, "argument");
			File.WriteAllText(Path.Combine(bin, program), "#!/bin/sh\necho \"$1\" > " + output + ".tmp && mv " + output + ".tmp " + output + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, program)).WaitForExit();
			Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
			return output;
		}
	}
}
