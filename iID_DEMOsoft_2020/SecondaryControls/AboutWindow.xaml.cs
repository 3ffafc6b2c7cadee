/*
 * Shows the launcher's version, each demo control's version read from its static property, and a
 * Windows name built from the OS version number. When a newer online version is set, a link to it
 * becomes visible, and clicking it opens a dialog with that version's release notes. The
 * properties write straight into the window's elements, so they are set after construction, as in
 * an object initializer.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace iID_DEMOsoft_2020.SecondaryControls
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Kept so the link click can pass the version on to the update dialog.
        /// </summary>
        string m_StringOnlineVersion;
        /// <summary>
        /// Must be set before the link is clicked, because the link click reads it.
        /// </summary>
        public string StringOnlineReleaseNotes;

        public string StringVersion
        {
            set { textBlock_Version.Text = value; }
        }

        /// <summary>
        /// Replaces the link text, for example with "v1.2.0 available online", and shows the update
        /// row that the constructor hid.
        /// </summary>
        public string StringOnlineVersion
        {
            set {
                m_StringOnlineVersion = value;
                hyperlink_UpdateAvailable.Inlines.Clear();
                hyperlink_UpdateAvailable.Inlines.Add(value + " available online");
                stackPanel_UpdateAvailable.Visibility = Visibility.Visible;
            }
        }

        public AboutWindow()
        {
            InitializeComponent();
            stackPanel_UpdateAvailable.Visibility = Visibility.Collapsed;

            // One "name, tab, version" line per demo, with no newline after the last line.
            string versions = "";
            versions += String.Format("SCANdemo:\t{0}\n", Control_SCANdemo.ScanDemoUserControl.StaticStringVersion);
            versions += String.Format("TEXTdemo:\t{0}\n", Control_RWdemo.ReadWriteDemoUserControl.StaticStringVersion);
            versions += String.Format("SENSORdemo:\t{0}\n", Control_SENSORdemo.SensorDemoUserControl.StaticStringVersion);
            versions += String.Format("NDEFdemo:\t{0}", Control_NDEFdemo.NdefDemoUserControl.StaticStringVersion);
            textBlock_AppsVersions.Text = versions;

            // Display the Name of the current platform.
            String platform = "Windows ";
            // Maps the major and minor version to a name; for example, 6.1 gives "Windows 7 ". A
            // minor number that is not listed leaves just "Windows ", and any major number that is
            // not listed replaces the whole text.
            switch (Environment.OSVersion.Version.Major)
            {
                case 5:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            platform += "2000 ";
                            break;
                        case 1:
                            platform += "XP ";
                            break;
                        case 2:
                            platform += "XP 64-Bit Edition ";
                            break;
                    }
                    break;
                case 6:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            platform += "Vista ";
                            break;
                        case 1:
                            platform += "7 ";
                            break;
                        case 2:
                            platform += "8 ";
                            break;
                        case 3:
                            platform += "8.1";
                            break;
                    }
                    break;
                case 10:
                    platform += (Environment.OSVersion.Version.Minor == 0) ? "10 " : " Not defined ";
                    break;
                default:
                    platform = " Not defined ";
                    break;
            }
            // Any name without "XP" gets the 64-bit suffix on a 64-bit system. For example, 6.1
            // gives "Windows 7  64-Bit".
            if (platform.IndexOf("XP") < 0 && Environment.Is64BitOperatingSystem) //  Vista/7/8 Editions
            {
                platform += " 64-Bit";
            }
            textBlock_Platform.Text = platform;
        }

        void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the address with the shell's default handler; failures are ignored.
                Process.Start(e.Uri.ToString());
            }
            catch { }
        }

        void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Both Escape and Enter close the window.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        void Hyperlink_UpdateAvailable_Click(object sender, RoutedEventArgs e)
        {
            // The update dialog is modal and owned by this window.
            new UpdateInfoWindow(m_StringOnlineVersion, StringOnlineReleaseNotes)
            {
                Owner = this
            }.ShowDialog();
        }
    }
}
