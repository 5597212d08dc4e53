/*
 * Status bar that hosts a progress bar inside one of its panels. The bar stays hidden until that
 * panel is first drawn.
 */
using System.Windows.Forms;
using System.Drawing;

namespace RalvoNo
{
	public class ProgressStatusBar : System.Windows.Forms.StatusBar
	{
		public ProgressBar  progressBar = new ProgressBar();
		private int _progressBarPanel = -1;
		
		public ProgressStatusBar()
		{
			progressBar.Hide();
			Controls.Add(progressBar);

			DrawItem += new StatusBarDrawItemEventHandler(Reposition);
		}

		public int ProgressBarPanel
		{
			get {return _progressBarPanel;}
			set
			{
				_progressBarPanel = value;
				// Making the panel owner-drawn is what raises DrawItem for it, and Reposition then
				// lays the bar over the panel's bounds. The index must exist in Panels.
				Panels[_progressBarPanel].Style = StatusBarPanelStyle.OwnerDraw;
			}
		}

		private void Reposition(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			progressBar.Location = new Point(sbdevent.Bounds.X,sbdevent.Bounds.Y);
			progressBar.Size = new Size(sbdevent.Bounds.Width,sbdevent.Bounds.Height);
			progressBar.Show();
		}

	}
}
