// Stands in for the device connection (RAPI over ActiveSync). The device is the .reg file that the
// environment variable RALVONO_DEVICE names, and it is present while that file exists.
using System.IO;
using System.Threading;

namespace OpenNETCF.Desktop.Communication
{
	public delegate void RAPIConnectedHandler();

	public class RAPI
	{
		public event RAPIConnectedHandler RAPIConnected;
		public event RAPIConnectedHandler RAPIDisconnected;

		private string deviceFile = CERegistry.DeviceFile;
		private Timer watch;

		public bool DevicePresent
		{
			get { return File.Exists(deviceFile); }
		}

		/// <summary>
		/// Returns at once. From then on the file is watched, and each change of presence is raised
		/// on the calling thread, through its SynchronizationContext.
		/// </summary>
		public void Connect(bool waitForConnect, int timeout)
		{
			SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
			bool present = false;
			watch = new Timer(delegate
			{
				if (DevicePresent == present)
					return;
				present = !present;
				RAPIConnectedHandler handler = present ? RAPIConnected : RAPIDisconnected;
				if (handler != null)
					context.Post(delegate { handler(); }, null);
			}, null, 0, 250);
		}
	}
}
