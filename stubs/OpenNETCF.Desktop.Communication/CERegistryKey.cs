// Stands in for the device connection's registry key: a key of the device file read by CERegistry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OpenNETCF.Desktop.Communication
{
	public class CERegistryKey
	{
		private string name;
		private Dictionary<string, CERegistryKey> subKeys = new Dictionary<string, CERegistryKey>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal CERegistryKey(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The full path from the root, such as HKEY_LOCAL_MACHINE\Comm\Tcpip.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		public int SubKeyCount
		{
			get { return subKeys.Count; }
		}

		public string[] GetSubKeyNames()
		{
			return subKeys.Keys.ToArray();
		}

		public string[] GetValueNames()
		{
			return values.Keys.ToArray();
		}

		/// <summary>
		/// Gives null for a missing value.
		/// </summary>
		public object GetValue(string name)
		{
			object value;
			values.TryGetValue(name, out value);
			return value;
		}

		/// <summary>
		/// Takes a path below this key, with or without a leading backslash, and gives null for a
		/// missing key.
		/// </summary>
		public CERegistryKey OpenSubKey(string name)
		{
			CERegistryKey key = this;
			foreach (string part in name.TrimStart('\\').Split('\\'))
			{
				if (!key.subKeys.TryGetValue(part, out key))
					return null;
			}
			return key;
		}

		/// <summary>
		/// The device file is read whole, so a key holds nothing open to release.
		/// </summary>
		public void Close()
		{
		}

		internal CERegistryKey CreateSubKey(string part)
		{
			CERegistryKey key;
			if (!subKeys.TryGetValue(part, out key))
			{
				key = new CERegistryKey(name + "\\" + part);
				subKeys.Add(part, key);
			}
			return key;
		}

		internal void SetValue(string name, object value)
		{
			values[name] = value;
		}
	}
}
