/*
 * Runs the launcher window, which shows one thing at a time in the root grid: either the button
 * panel or one demo control. Choosing a demo swaps the panel for that control and widens the
 * window. Closing the demo, or a ForceRemove event from it, puts the panel back and restores the
 * launcher's size. On construction, a separate thread downloads a version file, compares it with
 * StringVersion and, if the online version is newer, shows the update notice. Closing the window
 * is put off until every demo control that was opened reports IsDisposed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using iID_DEMOsoft_2020.Properties;
using Control_NDEFdemo;
using Control_RWdemo;
using System.Windows.Shell;
using Control_SCANdemo;
using Control_SENSORdemo;
using iID_DEMOsoft_2020.SecondaryControls;
using System.Windows.Controls;

namespace iID_DEMOsoft_2020
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Compared with the online version by its three numeric parts, and passed to the About
        /// window.
        /// </summary>
        public string StringVersion => "v1.1.7";


        /// <summary>
        /// Each field is set when its demo is opened and reset to null when it is closed;
        /// AllDisposed, Window_Closing and Button_Help_Click skip null fields.
        /// </summary>
        ScanDemoUserControl m_ScanDemoControl;
        SensorDemoUserControl m_TELIDDemoControl;
        ReadWriteDemoUserControl m_ReadWriteDemoControl;
        NdefDemoUserControl m_NdefDemoControl;

        /// <summary>
        /// Created once and added back to root every time the launcher view returns.
        /// </summary>
        readonly ButtonPanel m_panel = new ButtonPanel();
        /// <summary>
        /// Set from the XAML size before any layout change, so AddPanel can restore the launcher's
        /// size.
        /// </summary>
        readonly double m_originalWidth;
        readonly double m_originalHeigth;

        /// <summary>
        /// Set when the window starts closing; the download thread checks it before each read and
        /// stops without touching the UI.
        /// </summary>
        bool m_dispose;

        /// <summary>
        /// These three fields are written by the download thread and read when the About window is
        /// opened.
        /// </summary>
        bool m_IsUpdateOnlineAvailable;
        string m_LatestOnlineVersion;
        string m_LatestOnlineVersion_ReleaseNotes;

        public MainWindow()
        {
            // Selected before the window's elements are created, so resource lookups during
            // construction already see the English strings.
            App.SelectUICulture("en");

            InitializeComponent();
            // Captured before AddPanel runs, because AddPanel and RemovePanel change Width and
            // Height.
            m_originalHeigth = Height;
            m_originalWidth = Width;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            m_panel.AddClickEventHandlers(
                Button_ScanDemo_Click,
                Button_ReadWriteDemo_Click,
                Button_TELIDDemo_Click,
                Button_NdefDemo_Click);
            AddPanel();
            stackPanel_UpdateAvailable.Visibility = Visibility.Collapsed;
            // The network request runs on its own thread, so building the window does not wait for
            // it.
            StartUpdateAvailableCheck();
        }

        /// <summary>
        /// Restores the launcher view: the close button is hidden, the information area is shown,
        /// the size is fixed and only minimizing is allowed.
        /// </summary>
        void AddPanel()
        {
            root.Children.Add(m_panel);
            button_Close.Visibility = Visibility.Hidden;
            grid_Information.Visibility = Visibility.Visible;
            Background = new ImageBrush((ImageSource)FindResource("BackgroundImage"));
            image_currentOpen.Source = null;
            label_currentVersion.Text = "";
            // Leave the maximized state first, so the restored size below actually shows.
            if (WindowState == WindowState.Maximized)
            { WindowState = WindowState.Normal; }
            // MinWidth goes back down from the 750 that RemovePanel set; otherwise the original
            // width would be clamped.
            Width = MinWidth = m_originalWidth;
            Height = m_originalHeigth;
            ResizeMode = ResizeMode.CanMinimize;
            // A demo may have left a taskbar progress state; any failure while clearing it is
            // ignored.
            try
            {
                taskBarItemInfo.ProgressState = TaskbarItemProgressState.None;
            }
            catch { }
        }

        /// <summary>
        /// Prepares the window for a demo control: the close button is enabled, the window is
        /// resizable and it is at least 750 by 500.
        /// </summary>
        void RemovePanel()
        {
            root.Children.Remove(m_panel);
            button_Close.IsEnabled = true;
            button_Close.Visibility = Visibility.Visible;
            grid_Information.Visibility = Visibility.Hidden;
            Background = System.Windows.Media.Brushes.White;
            ResizeMode = ResizeMode.CanResize;
            Width = 750;
            MinWidth = 750;
            MinHeight = 500;
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            // Set first, so a download still in progress stops at its next chunk.
            m_dispose = true;
            while (root.Children.Count > 0)
            {
                root.Children.RemoveAt(0);
            }
            // If a demo has not finished disposing, cancel this close attempt and wait for it off
            // the UI thread.
            if (!AllDisposed())
            {
                e.Cancel = true;
                BackgroundWorker worker = new BackgroundWorker();
                // Checks each opened control every 100 ms until it reports IsDisposed.
                worker.DoWork += (o,args) =>
                {
                    if(m_ScanDemoControl != null)
                    {
                        while (!m_ScanDemoControl.IsDisposed)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    if(m_TELIDDemoControl != null)
                    {
                        while (!m_TELIDDemoControl.IsDisposed)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    if(m_ReadWriteDemoControl != null)
                    {
                        while (!m_ReadWriteDemoControl.IsDisposed)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    if(m_NdefDemoControl != null)
                    {
                        while (!m_NdefDemoControl.IsDisposed)
                        {
                            Thread.Sleep(100);
                        }
                    }
                };
                // RunWorkerCompleted is raised on the UI thread that started the worker; calling
                // Close there runs this handler again. At that point AllDisposed is true, so the
                // window closes.
                worker.RunWorkerCompleted += (o, args) =>
                {
                    Close();
                };
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Also called with null arguments from Control_ForceRemove. Each opened control is
        /// unhooked from ForceRemove, taken out of root and set to null, and then the launcher view
        /// is restored.
        /// </summary>
        void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            if (m_ScanDemoControl != null)
            {
                m_ScanDemoControl.ForceRemove -= Control_ForceRemove;
                root.Children.Remove(m_ScanDemoControl);
                m_ScanDemoControl = null;
            }
            if (m_TELIDDemoControl != null)
            {
                m_TELIDDemoControl.ForceRemove -= Control_ForceRemove;
                root.Children.Remove(m_TELIDDemoControl);
                m_TELIDDemoControl = null;
            }
            if(m_ReadWriteDemoControl != null)
            {
                m_ReadWriteDemoControl.ForceRemove -= Control_ForceRemove;
                root.Children.Remove(m_ReadWriteDemoControl);
                m_ReadWriteDemoControl = null;
            }
            if(m_NdefDemoControl != null)
            {
                m_NdefDemoControl.ForceRemove -= Control_ForceRemove;
                root.Children.Remove(m_NdefDemoControl);
                m_NdefDemoControl = null;
            }
            AddPanel();
        }

        /// <summary>
        /// True when every opened control reports IsDisposed, and also when no demo was opened at
        /// all.
        /// </summary>
        bool AllDisposed()
        {
            bool isDisposed = true;
            if(m_ScanDemoControl != null && !m_ScanDemoControl.IsDisposed)
            {
                isDisposed = false;
            }
            if (m_TELIDDemoControl != null && !m_TELIDDemoControl.IsDisposed)
            {
                isDisposed = false;
            }
            if (m_ReadWriteDemoControl != null && !m_ReadWriteDemoControl.IsDisposed)
            {
                isDisposed = false;
            }
            if (m_NdefDemoControl != null && !m_NdefDemoControl.IsDisposed)
            {
                isDisposed = false;
            }
            return isDisposed;
        }

        void Button_ScanDemo_Click(object sender, RoutedEventArgs e)
        {
            // The panel is removed before the control is built; if building fails, the catch puts
            // it back.
            RemovePanel();
            try
            {
                 // The scan and sensor demos receive the taskbar item so they can show progress
                 // there; AddPanel clears it again afterwards.
                 m_ScanDemoControl = new ScanDemoUserControl(){
                     WindowOwner = this, 
                     WindowTaskbarProgress = taskBarItemInfo
                 };
                m_ScanDemoControl.ForceRemove += Control_ForceRemove;
                root.Children.Add(m_ScanDemoControl);
                image_currentOpen.Source = (ImageSource)FindResource("Image_SCANdemo");
                label_currentVersion.Text = String.Format("[Version {0}]", m_ScanDemoControl.StringVersion);
            }
            catch { AddPanel(); }
        }

        void Button_ReadWriteDemo_Click(object sender, RoutedEventArgs e)
        {
            RemovePanel();
            try
            {
                m_ReadWriteDemoControl = new ReadWriteDemoUserControl
                {
                    WindowOwner = this
                };
                m_ReadWriteDemoControl.ForceRemove += Control_ForceRemove;
                // The description is two resource strings separated by a blank line.
                m_ReadWriteDemoControl.InitToolDescription = FindResource("FeatureNotAvailable").ToString() + "\n\n" + FindResource("InitToolDescription").ToString();
                root.Children.Add(m_ReadWriteDemoControl);
                image_currentOpen.Source = (ImageSource)FindResource("Image_RWdemo");
                label_currentVersion.Text = String.Format("[Version {0}]", m_ReadWriteDemoControl.StringVersion);
            }
            catch { AddPanel(); }
        }

        void Button_TELIDDemo_Click(object sender, RoutedEventArgs e)
        {
            RemovePanel();
            try
            {
                m_TELIDDemoControl = new SensorDemoUserControl(){
                    WindowOwner = this,
                    WindowTaskbarProgress = taskBarItemInfo
                };
                m_TELIDDemoControl.ForceRemove += Control_ForceRemove;
                root.Children.Add(m_TELIDDemoControl);
                image_currentOpen.Source = (ImageSource)FindResource("Image_SENSORdemo");
                label_currentVersion.Text = String.Format("[Version {0}]", m_TELIDDemoControl.StringVersion);
            }
            catch { AddPanel(); }
        }

        void Button_NdefDemo_Click(object sender, RoutedEventArgs e)
        {
            RemovePanel();
            try
            {
                m_NdefDemoControl = new NdefDemoUserControl
                {
                    WindowOwner = this
                };
                m_NdefDemoControl.ForceRemove += Control_ForceRemove;
                m_NdefDemoControl.InitToolDescription = FindResource("FeatureNotAvailable").ToString() + "\n\n" + FindResource("InitToolDescription").ToString();
                root.Children.Add(m_NdefDemoControl);
                image_currentOpen.Source = (ImageSource)FindResource("Image_NDEFdemo");
                label_currentVersion.Text = String.Format("[Version {0}]", m_NdefDemoControl.StringVersion);
            }
            catch { AddPanel(); }
        }

        void Control_ForceRemove(object sender)
        {
            // ForceRemove may be raised on another thread. Dispatcher.Invoke runs the close on the
            // UI thread and blocks the caller until it is done.
            Dispatcher.Invoke(new Action(() =>
            {
                Button_Close_Click(null, null);
            }));
        }

        void Button_Information_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow window = new AboutWindow()
            {
                Owner = this,
                StringVersion = StringVersion
            };
            // The online version and release notes are passed on only when an update was found;
            // otherwise the About window keeps its update row hidden.
            if(m_IsUpdateOnlineAvailable)
            {
                window.StringOnlineVersion = m_LatestOnlineVersion;
                window.StringOnlineReleaseNotes = m_LatestOnlineVersion_ReleaseNotes;
            }
            window.ShowDialog();
        }

        /// <summary>
        /// Forwards the request to whichever demo is open; the null-conditional calls skip demos
        /// that are not open.
        /// </summary>
        void Button_Help_Click(object sender, RoutedEventArgs e)
        {
            m_ScanDemoControl?.ShowHelp();
            m_TELIDDemoControl?.ShowHelp();
            m_ReadWriteDemoControl?.ShowHelp();
            m_NdefDemoControl?.ShowHelp();
        }

        #region Update-Available-Check
        void StartUpdateAvailableCheck()
        {
            try
            {
                // A plain Thread is a foreground thread, so m_dispose is what lets a download in
                // progress stop early. A failure to start the thread is ignored.
                new Thread(new ThreadStart(() =>
                {
                    GetLatestVersionOnline();
                })).Start();
            }
            catch { }
        }

        /// <summary>
        /// Downloads the version file in 1 KB chunks, each decoded as UTF-8. Any network error
        /// leaves responseFromServer null, which leads to the error text below.
        /// </summary>
        void GetLatestVersionOnline()
        {
            string responseFromServer = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://www.vendor.example/downloads/SW_Install/iID%c2%aeDEMOsoft2020/latest_version.txt");
                using (WebResponse response = request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        byte[] buff = new byte[1024];
                        int count = 0;
                        StringBuilder sb = new StringBuilder();
                        do
                        {
                            if (m_dispose)
                            {
                                // Returning here skips all UI updates, because the window is
                                // closing.
                                return;
                            }
                            count = stream.Read(buff, 0, buff.Length);
                            if (count != 0)
                            {
                                string tempString = Encoding.UTF8.GetString(buff, 0, count);
                                if (tempString != null)
                                {
                                    sb.Append(tempString);
                                }
                            }

                        } while (count > 0); // any more data to read?
                        responseFromServer = sb.ToString();
                    }
                }
            }
            catch { }
            if (!String.IsNullOrEmpty(responseFromServer))
            {
                // The first line is the version and the rest is the release notes. For example,
                // "v1.2.0\nFixes" gives the version "v1.2.0" and the notes "\nFixes". Without a
                // newline, the whole text is the version and the notes are empty.
                int lineEnd = responseFromServer.IndexOf('\n');
                if (lineEnd < 0)
                {
                    lineEnd = responseFromServer.Length;
                }
                m_LatestOnlineVersion = responseFromServer.Substring(0, lineEnd);
                m_LatestOnlineVersion_ReleaseNotes = responseFromServer.Substring(lineEnd);
                // Takes the first group of three numbers, for example "1.1.7" from "v1.1.7".
                Match mCurrentVersion = Regex.Match(StringVersion, @"([0-9]+)\.([0-9]+)\.([0-9]+)");
                Match mOnlineVersion = Regex.Match(m_LatestOnlineVersion, @"([0-9]+)\.([0-9]+)\.([0-9]+)");
                if (mCurrentVersion.Success && mOnlineVersion.Success)
                {
                    string stringCurrentVersion = Regex.Match(StringVersion, @"([0-9]+)\.([0-9]+)\.([0-9]+)").Value;
                    string stringOnlineVersion = Regex.Match(m_LatestOnlineVersion, @"([0-9]+)\.([0-9]+)\.([0-9]+)").Value;
                    string[] tempCurrent = stringCurrentVersion.Split('.');
                    string[] temp = stringOnlineVersion.Split('.');

                    // Compares the parts from the most significant one down, and stops at the
                    // first part that differs. Online 1.2.0 against 1.1.7: the first parts are
                    // equal, then 2 > 1 sets the flag. Online 1.0.9: 0 < 1 stops with no update.
                    // Equal versions run to the end without setting the flag.
                    for (int i = 0; i < tempCurrent.Length; i++)
                    {
                        if (temp.Length <= i || Int32.Parse(temp[i]) < Int32.Parse(tempCurrent[i]))
                        {
                            break;
                        }
                        if (Int32.Parse(temp[i]) > Int32.Parse(tempCurrent[i]))
                        {
                            m_IsUpdateOnlineAvailable = true;
                            break;
                        }
                    }
                }

                if (m_IsUpdateOnlineAvailable)
                {
                    // This code is on the download thread, so the notice is shown through the
                    // dispatcher.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        stackPanel_UpdateAvailable.Visibility = Visibility.Visible;
                    }));
                    return;
                }
            }
            else
            {
                // An empty or failed download shows the error text; a successful check with no
                // newer version shows nothing.
                Dispatcher.Invoke(new Action(() =>
                {
                    text_OnlineCheckError.Visibility = Visibility.Visible;
                }));
            }
        }
        #endregion Update-Available-Check
    }
}
