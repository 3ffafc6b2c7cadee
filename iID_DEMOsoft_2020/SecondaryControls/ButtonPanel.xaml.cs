/*
 * A user control holding four demo buttons whose click handlers the hosting window supplies in one
 * call.
 */
using System.Windows;
using System.Windows.Controls;

namespace iID_DEMOsoft_2020.SecondaryControls
{
	/// <summary>
	/// Interaction logic for ButtonPanel.xaml
	/// </summary>
	public partial class ButtonPanel : UserControl
	{
		public ButtonPanel() { InitializeComponent(); }

		/// <summary>
		/// Handlers are attached with +=, so calling this again adds each handler a second time.
		/// </summary>
		public void AddClickEventHandlers(RoutedEventHandler _handlerScan, RoutedEventHandler _handlerReadWrite, RoutedEventHandler _handlerTELID, RoutedEventHandler _handlerNdef)
		{
			button_ScanDemo.Click += _handlerScan;  
			button_ReadWriteDemo.Click += _handlerReadWrite;
			button_TELIDDemo.Click += _handlerTELID;
			button_NDEFDemo.Click += _handlerNdef;
		}
	}
}
