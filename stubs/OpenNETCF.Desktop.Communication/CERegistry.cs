// Stands in for the device connection's registry access: each root key is read afresh from the
// device file (see RAPI.cs), in the .reg export form: [HKEY_LOCAL_MACHINE\Comm\Tcpip] opens a key,
// and under it "Name"="text" gives a string value and "Name"=dword:0000002a an Int32 value.
using System;
using System.IO;

namespace OpenNETCF.Desktop.Communication
{
	public class CERegistry
	{
		internal static string DeviceFile
		{
			get { return Environment.GetEnvironmentVariable("RALVONO_DEVICE"); }
		}

		public static CERegistryKey ClassesRoot
		{
			get { return Read("HKEY_CLASSES_ROOT"); }
		}

		public static CERegistryKey CurrentUser
		{
			get { return Read("HKEY_CURRENT_USER"); }
		}

		public static CERegistryKey LocalMachine
		{
			get { return Read("HKEY_LOCAL_MACHINE"); }
		}

		public static CERegistryKey Users
		{
			get { return Read("HKEY_USERS"); }
		}

		private static CERegistryKey Read(string root)
		{
			CERegistryKey rootKey = new CERegistryKey(root);
			CERegistryKey key = null;
			foreach (string line in File.ReadAllLines(DeviceFile))
			{
				string text = line.Trim();
				if (text.StartsWith("[") && text.EndsWith("]"))
				{
					string[] path = text.Substring(1, text.Length - 2).Split('\\');
					key = path[0] == root ? rootKey : null;
					for (int i = 1; key != null && i < path.Length; i++)
						key = key.CreateSubKey(path[i]);
				}
				else if (key != null && text.StartsWith("\""))
				{
					int equals = text.IndexOf("\"=");
					string name = text.Substring(1, equals - 1);
					string data = text.Substring(equals + 2);
					if (data.StartsWith("dword:"))
						key.SetValue(name, Convert.ToInt32(data.Substring(6), 16));
					else
						key.SetValue(name, data.Trim('"'));
				}
			}
			return rootKey;
		}
	}
}
