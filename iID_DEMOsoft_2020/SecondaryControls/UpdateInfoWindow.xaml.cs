/*
 * A dialog showing an online version number and release notes, closed by Escape, with a button
 * that opens a download page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

namespace iID_DEMOsoft_2020.SecondaryControls
{
	/// <summary>
	/// Interaction logic for UpdateInfoWindow.xaml
	/// </summary>
	public partial class UpdateInfoWindow : Window
	{
		public string OnlineVersionNumber { set { textBlock_Version.Text = string.Format("iID® DEMOsoft {0}", value); } }

		public string OnlineVersionReleaseNotes { set { textBlock_ReleaseNotes.Text = value; } }

		public UpdateInfoWindow() { InitializeComponent(); }
		public UpdateInfoWindow(string _versionNum, string _releaseNotes) : this()
		{
			OnlineVersionNumber = _versionNum;
			// Only leading newline and carriage-return characters are trimmed; a null argument
			// would throw here.
			OnlineVersionReleaseNotes = _releaseNotes.TrimStart(new char[] { '\n', '\r' });
		}

		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Escape)
				Close();
		}

		private void Button_Download_Click(object sender, RoutedEventArgs e)
		{
			// Any failure to start the page is swallowed, so the dialog stays open without
			// reporting an error.
			try { Process.Start("https://www.vendor.example/downloads/SW_Install/iID%c2%aeDEMOsoft2020/"); } catch { };
		}
	}
}
