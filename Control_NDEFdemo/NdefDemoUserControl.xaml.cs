/*
 * Hosts an NFC read/write screen that edits an NDEF message as a stack of record controls in
 * panelScroll, and reads that message from tags or writes it to them through an InterfaceControl
 * connection. On load it opens the reader connection, queues reader-detection commands and keeps
 * the buttons disabled until the "reader Detected" marker command has passed
 * CheckReaderInformation. Read, write and format each run through a handler object whose events
 * update the progress bar, the last-tag text blocks and the panel, marshalled with
 * Dispatcher.Invoke. When m_IsInitTool is set, config files fix the record layout, dataset files
 * fill the controls row by row, and each successful write is logged to XML and CSV before the next
 * dataset is loaded. Settings are loaded in UserControl_Loaded and saved in UserControl_Unloaded
 * under AppName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.Communication.InterfaceControl.ExtraHandlers;
using System.Media;
using SharedClasses;
using SharedControls.HelperWindows;
using System.Windows.Input;
using microsensys.DevTools.DataStructures.NFC.TLV_Blocks;
using microsensys.DevTools.DataStructures.NFC;
using Control_NDEFdemo.Settings;
using Control_NDEFdemo.SecondaryControls;
using Microsoft.Win32;
using Control_NDEFdemo.SecondaryWindows;
using Control_NDEFdemo.HelperClasses;
using Control_NDEFdemo.Help;
using static microsensys.DevTools.Folder;
using microsensys.DevTools;
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures.NFC.CCBlocks;
using System.IO;
using static microsensys.DevTools.Serializer.XML;
using microsensys.DevTools.Serializer;
using SharedClasses.Settings;

namespace Control_NDEFdemo
{
	/// <summary>
	/// Interaction logic for NdefDemoUserControl.xaml
	/// </summary>
	public partial class NdefDemoUserControl : UserControl
	{
		# region global fields

		/// <summary>
		/// Selects between the two modes. It must be set through IsInitTool before Loaded, because
		/// AppName, and with it the settings key, the trace name and the log folder, is derived
		/// from it there.
		/// </summary>
		bool m_IsInitTool = false;
		string m_InitToolDescription;

		/// <summary>
		/// Connection to the reader. It is replaced in InitializeConnection and disposed in
		/// Unloaded, and every read, write and format handler is built on it.
		/// </summary>
		InterfaceControl m_IntControl;
		public bool IsDisposed = false;
		public Window WindowOwner = null;

		/// <summary>
		/// Taken from the shared global settings in Loaded, not from this control's own settings;
		/// it gates the beep after successful reads and writes.
		/// </summary>
		bool m_beepEnabled = false;

		/// <summary>
		/// Filled step by step by the detection commands in the two InterfaceControl handlers;
		/// DetectionCompleted stops detection from being queued again.
		/// </summary>
		ReaderInfo m_ReaderInfo;

		/// <summary>
		/// At most one of these three handlers is meant to be live; each button and the format path
		/// dispose all three before creating a new one.
		/// </summary>
		IntControlHandler_NDEF_Read m_IntControl_NdefRead;
		IntControlHandler_NDEF_Write m_IntControl_NdefWrite;
		IntControlHandler_NDEF_Format m_IntControl_NdefFormat;

		WindowHelp m_helpWindow = null;
		DetectingReaderWindow m_detectingWindow = null;

		/// <summary>
		/// Created in Loaded after InitializeConnection; ReadSettings, UI_SetEnabled and every
		/// dataset method dereference it, so none of them may run before Loaded.
		/// </summary>
		DatasetParameters m_DatasetParams;

		/// <summary>
		/// Created in Ndef_TagFound when m_IsInitTool is set, then completed and consumed (set back
		/// to null) by the read or write completion handler.
		/// </summary>
		XmlLoggingInfo m_currentLoggingInfo = null;

		#endregion


		#region properties

		/// <summary>
		/// Instance wrapper so the version string can be bound or read from an instance as well as
		/// statically.
		/// </summary>
		public string StringVersion
		{
			get
			{
				return StaticStringVersion;

			}
		}

		public static string StaticStringVersion
		{
			get { return "v1.1.7"; }
		}

		/// <summary>
		/// Used as the key for SaveSettings, as the Tracer name and as the log-folder name in
		/// LogResult, so the two modes keep separate settings and logs.
		/// </summary>
		string AppName
		{
			get
			{
				if (m_IsInitTool)
				{
					return "iID® INITtool NFC";
				}
				else
				{
					return "iID® DEMOsoft 2020\\NDEFdemo";
				}
			}
		}

		/// <summary>
		/// Write-only; read back only through m_IsInitTool.
		/// </summary>
		public bool IsInitTool
		{
			set { m_IsInitTool = value; }
		}

		/// <summary>
		/// Text shown in the InitToolInfoWindow when a config-file button is pressed outside
		/// m_IsInitTool mode.
		/// </summary>
		public string InitToolDescription
		{
			get { return m_InitToolDescription; }
			set { m_InitToolDescription = value; }
		}

		#endregion

		/// <summary>
		/// Raised when the control cannot continue (unsupported interface, port failure, declined
		/// stop-script or unsupported frequency) and m_IsInitTool is false; in m_IsInitTool mode
		/// the process exits instead.
		/// </summary>
		public delegate void ForceRemoveEventHandler(object sender);
		public event ForceRemoveEventHandler ForceRemove;

		/// <summary>
		/// Starts with every action disabled; the Read button Tag and the reader-ID Tag hold
		/// placeholders until CheckReaderInformation writes the detected reader ID and
		/// UI_SetEnabled unlocks the buttons.
		/// </summary>
		public NdefDemoUserControl()
		{
			this.InitializeComponent();
			this.button_Read.Tag = "Start";
			this.textBlock_ReaderID.Tag = -10;
			this.panel_DatasetControls.Visibility = System.Windows.Visibility.Collapsed;
			this.grid_ConfigFileName.Visibility = System.Windows.Visibility.Collapsed;
			this.grid_DatasetFileName.Visibility = System.Windows.Visibility.Collapsed;

			UI_SetDisabled();
			this.button_Read.IsEnabled = false;
			this.button_Write.IsEnabled = false;
			this.panelScroll.IsEnabled = false;
		}

		#region control events

		/// <summary>
		/// Order matters: the Tracer is initialised first so every later step is traced, the
		/// connection is opened before settings are applied, and m_DatasetParams must exist before
		/// ReadSettings, which uses it in m_IsInitTool mode. A failed settings load falls back to
		/// default-constructed settings instead of aborting.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			Tracer.Initialize(AppName);
			Tracer.WriteLine("App version: " + StringVersion);
			Tracer.WriteLine("", "DevTools version: " + microsensys.DevTools.Version.GetDevToolsVersion);
			Tracer.WriteLine("Loaded started");

			InitializeConnection(null);

			m_DatasetParams = new DatasetParameters(textBox_currentDataset);

			//load Settings
			NdefDemoSettings appSettings;
			if (!SaveSettings.Load(AppName, out appSettings))
			{
				appSettings = new NdefDemoSettings();
			}
			Tracer.WriteLine("Settings loaded");

			DEMOsoft_Settings demoSettings;
			if (!SaveSettings.Load("iID® DEMOsoft 2020", out demoSettings))
			{
				demoSettings = new DEMOsoft_Settings();
			}
			m_beepEnabled = demoSettings.BeepEnabled;
			Tracer.WriteLine("Settings (Demo Global) loaded");

			ReadSettings(appSettings);

			Tracer.WriteLine("Loaded");
		}

		/// <summary>
		/// Tears down in a fixed order: cancel and dispose the connection, save its settings,
		/// snapshot the panel records and dataset state into a fresh settings object, close any
		/// child windows, and dispose the Tracer last so all earlier steps are still logged.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			m_IntControl.CancelOperation();
			m_IntControl.Dispose();
			Tracer.WriteLine("InterfaceControl class disposed");

			m_IntControl.ConnectionSettings.Save();
			// A profile is saved only when one was named; with an empty ProfileName only the
			// default connection settings above are written.
			if (m_IntControl.ConnectionSettings.ProfileName != "")
			{
				m_IntControl.ConnectionSettings.SaveAsProfile(m_IntControl.ConnectionSettings.ProfileName);
				Tracer.WriteLine("ReaderConnection Profile updated");
			}
			else
			{
				Tracer.WriteLine("No ReaderConnection Profile used");
			}

			/***** Save again updated Program Settings *****/
			NdefDemoSettings appSettings = new NdefDemoSettings();

			// GetNdefMessage returns null if any record control throws, in which case no records
			// are stored for the next start.
			NdefMessageTlv currentMessage = GetNdefMessage();
			if (currentMessage != null && currentMessage.GetRecords() != null)
			{
				appSettings.ListOfRecords.AddRange(GetNdefMessage().GetRecords());
			}

			// Dataset state is stored in either mode; ReadSettings only restores it when
			// m_IsInitTool is set.
			if (m_DatasetParams != null)
			{
				appSettings.LastLoadedConfigFileName = m_DatasetParams.LastLoadedFile;
				appSettings.LastSelectedDataset = m_DatasetParams.DatasetPointer;
				appSettings.LastLoadedDatasetFileName = m_DatasetParams.LastLoadedDatasetFile;
				appSettings.Datasets.AddRange(m_DatasetParams.DatasetList);
			}

			SaveSettings.Save(AppName, appSettings);
			Tracer.WriteLine("Settings saved");

			//if Help Window open -> close
			if (m_helpWindow != null && !m_helpWindow.IsClosed)
			{
				Tracer.WriteLine("Help Window still open -> CLOSE");
				m_helpWindow.Close();
			}

			//if Detect Reader Window is open -> close
			if (m_detectingWindow != null && !m_detectingWindow.IsClosed)
			{
				Tracer.WriteLine("Reader Detect Window still open -> CLOSE");
				m_detectingWindow.Close();
			}

			IsDisposed = true;
			Tracer.WriteLine("Unloaded and \"disposed\"");

			Tracer.Dispose();
		}
		#endregion

		#region private functions

		/// <summary>
		/// Builds the connection from a named profile, the saved settings, or built-in HF defaults,
		/// in that order of preference. Any non-HF interface type or a port that will not open ends
		/// here with an error box and either Environment.Exit or ForceRemove. On success it shows
		/// the detecting window and starts the communication thread, after which
		/// ReaderInformationChanged begins detection.
		/// </summary>
		private void InitializeConnection(string _profile)
		{
			// Disposing the previous connection first means that calling this again (with a
			// profile) does not leave two connections holding the port.
			m_IntControl?.Dispose();

			ReaderConnectionSettings settings;
			if (_profile != null)
			{
				settings = ReaderConnectionSettings.LoadProfile(_profile);
			}
			else
			{
				//load existing connection profile
				if (ReaderConnectionSettings.ExistReaderConnectionSettings())
				{
					settings = ReaderConnectionSettings.Load();
				}
				else
				{
					//define Connection Settings used by InterfaceControl
					settings = new ReaderConnectionSettings()
					{
						InterfaceType = (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.HF,
						PortType = 4,
						ProtocolType = 3
					};
				}
			}
			m_ReaderInfo = new ReaderInfo();

			Tracer.WriteLine("ReaderConnection Settings loaded");
			Tracer.WriteLine(string.Format("Values-- Frequency: {0}, ProtocolType: {1}, AutoOff: {2:X}, TagSystem: {3:X}", settings.InterfaceType, settings.ProtocolType, settings.AutoOff, settings.TagSystem));

			// The profile name is appended to the title text, so each call with a named profile
			// adds another bracketed suffix.
			if (settings.ProfileName != "")
			{
				textBlock_ReaderTitle.Text += string.Format("[{0}]:", settings.ProfileName);
			}

			//define InterfaceControl
			m_IntControl = new InterfaceControl(settings);
			// The interface type is checked on the constructed object's settings, so a non-HF
			// value coming from a saved profile is rejected too.
			if (m_IntControl.ConnectionSettings.InterfaceType != (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.HF)
			{
				Tracer.WriteLine("HF not selected! -> NOT SUPPORTED --> EXIT");
				MessageBox.Show(WindowOwner, "The iID®CONNECTIONtool settings does not support NDEF read/write.\nPlease check Reader or iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				//unload control from main window
				if (m_IsInitTool)
				{
					Environment.Exit(0);
				}
				else
				{
					// Exceptions from ForceRemove subscribers are swallowed so this method can
					// still return normally.
					try
					{
						ForceRemove?.Invoke(this);
					}
					catch { }
				}
				return;
			}
			Tracer.WriteLine("InterfaceControl initialized");

			//open Communication Port (COMxx, USB or TCP)
			if (!m_IntControl.OpenPort())
			{
				Tracer.WriteLine("OpenPort failed. Unload control");
				MessageBox.Show(WindowOwner, "Port could not be opened.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				//unload control from main window
				if (m_IsInitTool)
				{
					Environment.Exit(0);
				}
				else
				{
					try
					{
						ForceRemove?.Invoke(this);
					}
					catch { }
				}
				return;
			}

			//Detecting Reader window
			m_detectingWindow = new DetectingReaderWindow();
			// The owner is set only when one was given; the window is closed again in
			// CheckReaderInformation or in Unloaded.
			if (WindowOwner != null)
			{
				m_detectingWindow.Owner = WindowOwner;
			}
			m_detectingWindow.Show();

			//Declare event asscociated to Reader response
			m_IntControl.CommandResultChanged += InterfaceControl_CommandResultChanged;
			//Declare Interface Events
			m_IntControl.ReaderInformationChanged += InterfaceControl_ReaderInformationChanged;

			//Start Communication Thread
			m_IntControl.StartCommunicationThread(true);
			// Both handlers must be attached before the thread starts, or the first
			// reader-information and command-result events would be lost.
			Tracer.WriteLine("InterfaceControl Communication Thread started");
			Tracer.WriteLine(string.Format("AutoOff set: {0}", m_IntControl.SetAutoOffBeforeStart));

		}

		/// <summary>
		/// Rebuilds the record controls from stored records using the same TNF dispatch as a tag
		/// read: each record goes to a typed control, and any record whose typed builder returns
		/// false, or whose TNF has no case, becomes a CustomRecordControl. In m_IsInitTool mode it
		/// also restores the config and dataset file state.
		/// </summary>
		private void ReadSettings(NdefDemoSettings _appSettings)
		{
			//Load Records from Settings file
			if (_appSettings.ListOfRecords.Count > 0)
			{
				// The panel is cleared only when there is something to load; empty settings leave
				// the current controls in place.
				panelScroll.Children.Clear();

				progressBar1.IsIndeterminate = false;
				progressBar1.Value = 0;

				foreach (NdefMessageTlv.NDEF_Record item in _appSettings.ListOfRecords)
				{
					bool res = false;

					switch (item.Tnf)
					{
						case (byte)Tnf_NdefRecord.WELL_KNOWN:
							res = AddWktRecord(item);
							break;
						case (byte)Tnf_NdefRecord.MEDIA_TYPE:
							res = AddMimeRecord(item);
							break;
						case (byte)Tnf_NdefRecord.ABSOLUTE_URI:
							res = AddAbsoluteUriRecord(item);
							break;
						case (byte)Tnf_NdefRecord.EXTERNAL_TYPE:
							res = AddExternalTypeRecord(item);
							break;
						default:
							break;
					}
					if (!res)
					{
						AddCustomRecord(item);
					}
				}
			}

			//Dataset handling
			if (m_IsInitTool)
			{
				// A stored config file name locks the config parts of the controls, so the dataset
				// columns keep matching the record layout.
				Tracer.WriteLine("INITTool: load Datasets from settings");
				m_DatasetParams.LastLoadedFile = _appSettings.LastLoadedConfigFileName;
				if (!string.IsNullOrEmpty(m_DatasetParams.LastLoadedFile))
				{
					textBlock_ConfigFile.Text = _appSettings.LastLoadedConfigFileName;
					grid_ConfigFileName.Visibility = System.Windows.Visibility.Visible;
					SetControlsConfigEnabled(false);
				}

				m_DatasetParams.LastLoadedDatasetFile = _appSettings.LastLoadedDatasetFileName;
				textBlock_DatasetFile.Text = _appSettings.LastLoadedDatasetFileName;
				// The dataset list and pointer are taken over only when a dataset file name was
				// stored; otherwise DatasetsPresent decides on the list as already held.
				if (!string.IsNullOrEmpty(m_DatasetParams.LastLoadedDatasetFile))
				{
					m_DatasetParams.DatasetList = _appSettings.Datasets;
					m_DatasetParams.DatasetPointer = _appSettings.LastSelectedDataset;
				}
				if (m_DatasetParams.DatasetsPresent)
				{
					ShowDatasetsControls();
					label_TotalDatasets.Text = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
				}
				else
				{
					HideDatasetsControls();
				}

			}

		}

		/// <summary>
		/// Outside m_IsInitTool mode this only shows an information dialog. In m_IsInitTool mode it
		/// writes the panel records and the chosen file name to XML. Datasets are not part of the
		/// saved config, and on save failure the UI is left unchanged.
		/// </summary>
		private void Button_SaveConfigFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Tracer.WriteLine("Save Config file button pressed");
				if (!m_IsInitTool)
				{
					InitToolInfoWindow infoWnd = new InitToolInfoWindow();
					if (WindowOwner != null)
					{
						infoWnd.Owner = WindowOwner;
					}
					infoWnd.Description = this.InitToolDescription;

					Tracer.WriteLine("TEXTdemo -> Show INITTool Info Dialog");
					infoWnd.ShowDialog();
				}
				else
				{

					SaveFileDialog sf = new SaveFileDialog();
					sf.Filter = "ConfigFiles (*.xml)|*.xml";
					sf.InitialDirectory = SpecialFolders.Personal;
					sf.CheckPathExists = true;
					sf.OverwritePrompt = true;

					Tracer.WriteLine("Show SaveFile Dialog");
					if ((bool)sf.ShowDialog())
					{
						Tracer.WriteLine("OK Pressed");
						string fileName = sf.FileName;

						/*** Save again updated Program Settings ***/
						NdefDemoSettings appSettings = new NdefDemoSettings();

						NdefMessageTlv currentMessage = GetNdefMessage();
						if (currentMessage != null && currentMessage.GetRecords() != null)
						{
							appSettings.ListOfRecords.AddRange(GetNdefMessage().GetRecords());
						}
						appSettings.LastLoadedConfigFileName = sf.SafeFileName;

						if (!XML.SaveToXML<NdefDemoSettings>(fileName, appSettings))
						{
							Tracer.WriteLine(string.Format("ERROR! Config File could not be saved. Location: {0}", fileName));
							return;
						}
						m_DatasetParams.LastLoadedFile = sf.SafeFileName;

						//activate Config File Name TextBlock
						textBlock_ConfigFile.Text = sf.SafeFileName;
						grid_ConfigFileName.Visibility = System.Windows.Visibility.Visible;
						// After saving, the controls' configuration is locked, as after loading a
						// config file.
						SetControlsConfigEnabled(false);

						Tracer.WriteLine("Config File saved");
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Outside m_IsInitTool mode this only shows an information dialog. Otherwise a chooser
		/// decides between a config file (XML, replaces the record controls) and a dataset file
		/// (CSV, fills the existing controls). Each branch has its own catch, so a failed load
		/// shows its own error box.
		/// </summary>
		private void Button_LoadConfigFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Tracer.WriteLine("Save Config file button pressed");
				if (!m_IsInitTool)
				{
					InitToolInfoWindow infoWnd = new InitToolInfoWindow();
					if (WindowOwner != null)
					{
						infoWnd.Owner = WindowOwner;
					}
					infoWnd.Description = this.InitToolDescription;

					Tracer.WriteLine("TEXTdemo -> Show INITTool Info Dialog");
					infoWnd.ShowDialog();
				}
				else
				{
					//show dialog able to select files type
					LoadFileTypeSelectWindow loadFileDialog = new LoadFileTypeSelectWindow();
					// The two TextRecordControl instances are passed in for the chooser to display
					// on its buttons.
					loadFileDialog.Owner = WindowOwner;
					loadFileDialog.SetConfigButtonControls(new TextRecordControl(), new TextRecordControl());

					Tracer.WriteLine("Show LoadFileType dialog");
					if (loadFileDialog.ShowDialog().Value != true)
					{
						return;
					}

					//load selected config file
					if (loadFileDialog.IsConfigFile == true)
					{
						Tracer.WriteLine("Config File selected");
						try
						{
							OpenFileDialog sf = new OpenFileDialog();
							sf.Filter = "ConfigFiles (*.xml)|*.xml";
							sf.Multiselect = false;
							sf.InitialDirectory = SpecialFolders.Personal;
							sf.CheckPathExists = true;

							Tracer.WriteLine("Show Open Config File Dialog");
							if ((bool)sf.ShowDialog())
							{
								Tracer.WriteLine("OK Pressed");
								string fileName = sf.FileName;

								// Clearing first removes the old controls and dataset state; if
								// the file then fails to load, the panel stays empty.
								Button_Clear_Click(null, null);

								NdefDemoSettings appSetting;
								if (XML.LoadFromXML(fileName, out appSetting))
								{
									Tracer.WriteLine("Config file successfully load");
									ReadSettings(appSetting);
									m_DatasetParams.LastLoadedFile = sf.SafeFileName;
								}
								else
								{
									MessageBox.Show(WindowOwner, "Config file could not be loaded", "Load error", MessageBoxButton.OK, MessageBoxImage.Error);
									Tracer.WriteLine("Config file could not be load");
								}
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(WindowOwner, "Error loading Config File");
							Tracer.WriteLine(ex.ToString());
							Tracer.WriteLine(ex.StackTrace);
						}
					}

					//load selected dataset
					else
					{
						Tracer.WriteLine("Dataset file selected");

						try
						{
							OpenFileDialog sf = new OpenFileDialog();
							sf.Filter = "Dataset Files (*.csv)|*.csv";
							sf.Multiselect = false;
							sf.InitialDirectory = SpecialFolders.Personal;
							sf.CheckPathExists = true;

							Tracer.WriteLine("Show Open Dataset File Dialog");
							if ((bool)sf.ShowDialog())
							{
								Tracer.WriteLine("OK Pressed");

								// Existing datasets and their controls are dropped before parsing,
								// so a failed load leaves no stale datasets; the catch below also
								// resets the list to empty.
								m_DatasetParams.DatasetList.Clear();
								m_DatasetParams.LastLoadedDatasetFile = "";
								HideDatasetsControls();
								m_DatasetParams.DatasetList = InitToolDataset.GetDatasetsFromFile(sf.FileName);
								if (m_DatasetParams.DatasetList == null)
								{
									throw new Exception("DatasetList is null after reading file");
								}
								if (m_DatasetParams.DatasetList.Count <= 0)
								{
									throw new Exception("DatasetList is empty after reading file");
								}
								// Column i of a dataset feeds control i in panelScroll. With more
								// columns than controls, e.g. 5 columns and 3 controls, the user
								// picks 3 columns and the list is filtered to them. Fewer columns
								// than controls, or a cancelled selection, aborts the load.
								if (m_DatasetParams.DatasetList[0].ContentList.Count != panelScroll.Children.Count)
								{
									Tracer.WriteLine("Current config file and dataset file are not compatible");
									Tracer.WriteLine(string.Format("Datasets: {0}, Controls: {1}", m_DatasetParams.DatasetList[0].ContentList.Count, panelScroll.Children.Count));
									if (m_DatasetParams.DatasetList[0].ContentList.Count > panelScroll.Children.Count)
									{
										SelectDatasetContentsWindow selDatasetWnd = new SelectDatasetContentsWindow(m_DatasetParams.DatasetList, panelScroll.Children.Count);
										selDatasetWnd.Owner = WindowOwner;
										if (selDatasetWnd.ShowDialog().Value != true)
										{
											throw new Exception("Number of fields in Dataset is different of number of controls in SW");
										}
										else
										{
											m_DatasetParams.DatasetList = InitToolDataset.GetFilteredDatasets(m_DatasetParams.DatasetList, selDatasetWnd.SelectedColumnIndexes);
										}
									}
									else
									{
										throw new Exception("Number of fields in Dataset is different of number of controls in SW");
									}
								}

								// Pointer values are dataset numbers, not list indexes:
								// LoadDatasetContentsToControls looks the dataset up by
								// DatasetNumber, so 1 selects the dataset numbered 1.
								m_DatasetParams.DatasetPointer = 1; // first dataset
								ShowDatasetsControls();
								label_TotalDatasets.Text = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
								LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
								m_DatasetParams.LastLoadedDatasetFile = sf.SafeFileName;
								textBlock_DatasetFile.Text = sf.SafeFileName;

								// With datasets present, UI_SetEnabled keeps Read and the record
								// panel disabled, so values change only through dataset
								// navigation.
								UI_SetEnabled();

								Tracer.WriteLine("Datasets load");
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(WindowOwner, "Error loading Dataset File");
							m_DatasetParams.DatasetList = new List<InitToolDataset>();
							Tracer.WriteLine(ex.ToString());
							Tracer.WriteLine(ex.StackTrace);
						}
					}

				}

			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Adds one empty record control of the chosen kind, wired to the common remove handler.
		/// The dataset state is reset first because adding a control breaks the column-to-control
		/// mapping.
		/// </summary>
		private void Button_EditControlList_Click(object sender, RoutedEventArgs e)
		{
			NewNdefRecordWindow newRec = new NewNdefRecordWindow();
			newRec.Owner = WindowOwner;
			if ((bool)newRec.ShowDialog())
			{

				//InitTool: reset dataset info, if present
				ResetDatasetInfo(true);
				UI_SetEnabled();

				//Generate NewRecord control and add to panel
				switch (newRec.SelectedRecordType)
				{
					// These indexes must stay in the same order as the record types offered by
					// NewNdefRecordWindow; an unknown index adds nothing.
					case 0: //Text
						TextRecordControl newText = new TextRecordControl();
						newText.RemoveButton_AddClickHandler(NdefRecordControl_RemoveButtonPressed);
						this.panelScroll.Children.Add(newText);
						break;

					case 1: //URI
						UriRecordControl newUri = new UriRecordControl();
						newUri.RemoveButton_AddClickHandler(NdefRecordControl_RemoveButtonPressed);
						this.panelScroll.Children.Add(newUri);
						break;

					case 2: //Mime
						MimeRecordControl newMime = new MimeRecordControl();
						newMime.RemoveButton_AddClickHandler(NdefRecordControl_RemoveButtonPressed);
						this.panelScroll.Children.Add(newMime);
						break;

					case 3: //External Type
						ExternalRecordControl newExt = new ExternalRecordControl();
						newExt.RemoveButton_AddClickHandler(NdefRecordControl_RemoveButtonPressed);
						this.panelScroll.Children.Add(newExt);
						break;

					case 4: //Custom
						CustomRecordControl newCustom = new CustomRecordControl();
						newCustom.RemoveButton_AddClickHandler(NdefRecordControl_RemoveButtonPressed);
						this.panelScroll.Children.Add(newCustom);
						break;

					case 5: //URL
						UrlISO61406RecordControl newUrl = new UrlISO61406RecordControl();
						newUrl.RemoveButton_AddClickHandler(NdefRecordControl_RemoveButtonPressed);
						this.panelScroll.Children.Add(newUrl);
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Also called with null arguments before a config file is loaded, so it must not rely on
		/// sender or e.
		/// </summary>
		private void Button_Clear_Click(object sender, RoutedEventArgs e)
		{
			this.panelScroll.Children.Clear();

			//InitTool: reset dataset info, if present
			ResetDatasetInfo(true);

			UI_SetEnabled();
		}

		/// <summary>
		/// Starts a tag read; results arrive through the handler's events. In m_IsInitTool mode
		/// with a config file loaded the panel is kept, so NdefRead_NdefMessageRead can check the
		/// read message against the expected layout.
		/// </summary>
		private void Button_Read_Click(object sender, RoutedEventArgs e)
		{
			m_IntControl_NdefFormat?.Dispose();
			m_IntControl_NdefRead?.Dispose();
			m_IntControl_NdefWrite?.Dispose();

			bool clearPanel = true;
			if (m_IsInitTool && !string.IsNullOrEmpty(m_DatasetParams.LastLoadedFile))
			{
				clearPanel = false;
			}

			if (clearPanel)
			{
				panelScroll.Children.Clear();
			}

			// The last-tag fields are cleared before the read; Ndef_TagFound fills them again, and
			// the completion handlers parse the memory size back out of
			// textBlock_LastTag_MemBytes.
			this.textBlock_LastTag_MemBytes.Text = "";
			this.textBlock_LastTag_MemPercUsed.Text = "";
			this.textBlock_LastTag_Type.Text = "";
			this.textBlock_LastTag_UID.Text = "";

			m_IntControl_NdefRead = new IntControlHandler_NDEF_Read(this.m_IntControl, m_ReaderInfo.SupportsNewTransparent, 500, 80);
			m_IntControl_NdefRead.TagFound += Ndef_TagFound;
			m_IntControl_NdefRead.ReadingProgressChanged += NdefRead_ReadingProgressChanged;
			m_IntControl_NdefRead.NfcTlvReadCompleted += NdefRead_NfcTlvReadCompleted;
			m_IntControl_NdefRead.NdefMessageRead += NdefRead_NdefMessageRead;
			m_IntControl_NdefRead.NdefFormatError += NdefRead_NdefFormatError;
			m_IntControl_NdefRead.StartReading();
			progressBar1.IsIndeterminate = true;
		}

		/// <summary>
		/// Builds the message from the panel and starts writing it. Nothing happens when the panel
		/// gives no message or an empty one. It is also re-run from NdefFormat_NdefFormatCompleted
		/// once a tag has been formatted.
		/// </summary>
		private void Button_Write_Click(object sender, RoutedEventArgs e)
		{
			m_IntControl_NdefFormat?.Dispose();
			m_IntControl_NdefRead?.Dispose();
			m_IntControl_NdefWrite?.Dispose();

			NdefMessageTlv message = GetNdefMessage();
			if (message != null && message.GetRecords().Length > 0)
			{
				this.textBlock_LastTag_MemBytes.Text = "";
				this.textBlock_LastTag_MemPercUsed.Text = "";
				this.textBlock_LastTag_Type.Text = "";
				this.textBlock_LastTag_UID.Text = "";

				m_IntControl_NdefWrite = new IntControlHandler_NDEF_Write(message, this.m_IntControl, m_ReaderInfo.SupportsNewTransparent);
				m_IntControl_NdefWrite.TagFound += Ndef_TagFound;
				m_IntControl_NdefWrite.WritingProgressChanged += NdefWrite_WritingProgressChanged;
				m_IntControl_NdefWrite.NdefMessageWritten += NdefWrite_NdefMessageWritten;
				m_IntControl_NdefWrite.NdefFormatError += NdefWrite_NdefFormatError;
				m_IntControl_NdefWrite.StartWriting();
				progressBar1.IsIndeterminate = true;
			}
		}

		/// <summary>
		/// This handler does not take the control out of panelScroll itself; in m_IsInitTool mode
		/// it drops datasets and the config lock, because the control count changes.
		/// </summary>
		private void NdefRecordControl_RemoveButtonPressed(object sender, RoutedEventArgs e)
		{
			try
			{
				Tracer.WriteLine("Remove Record Control pressed");

				//InitTool: reset dataset info, if present
				if (m_IsInitTool)
				{
					ResetDatasetInfo(true);
					UI_SetEnabled();
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Moves to the dataset numbered one lower; if no dataset has that number, the controls
		/// keep their current values.
		/// </summary>
		private void Button_PrevDataset_Click(object sender, RoutedEventArgs e)
		{
			m_DatasetParams.DatasetPointer--;
			LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
		}

		private void Button_NextDataset_Click(object sender, RoutedEventArgs e)
		{
			m_DatasetParams.DatasetPointer++;
			LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
		}

		private void Button_Help_Click(object sender, RoutedEventArgs e)
		{
			Tracer.WriteLine("Help button pressed");
			ShowHelp();
		}

		/// <summary>
		/// Lets through only input made of digits or backspace, so the box cannot hold letters
		/// typed by the user.
		/// </summary>
		private void TextBox_currentDataset_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if ("0123456789\b".IndexOf(e.Text) < 0)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// On Enter the typed number becomes the dataset pointer; empty or unparseable text is
		/// ignored and the pointer is left unchanged.
		/// </summary>
		private void TextBox_currentDataset_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				uint datasetNumber;
				if (!uint.TryParse(textBox_currentDataset.Text, out datasetNumber))
				{
					return;
				}
				m_DatasetParams.DatasetPointer = datasetNumber;
				LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
			}
		}

		#endregion

		/// <summary>
		/// Collects one record per recognised control type, in panel order. Controls of other types
		/// are skipped, and any exception from a control makes the whole result null instead of a
		/// partial message.
		/// </summary>
		private NdefMessageTlv GetNdefMessage()
		{
			try
			{
				NdefMessageTlv ndefMessage = new NdefMessageTlv();
				foreach (UserControl uc in panelScroll.Children)
				{
					if (uc is CustomRecordControl)
					{
						ndefMessage.AddRecord(((CustomRecordControl)uc).GetNdefRecord());
					}
					if (uc is ExternalRecordControl)
					{
						ndefMessage.AddRecord(((ExternalRecordControl)uc).GetNdefRecord());
					}
					if (uc is MimeRecordControl)
					{
						ndefMessage.AddRecord(((MimeRecordControl)uc).GetNdefRecord());
					}
					if (uc is TextRecordControl)
					{
						ndefMessage.AddRecord(((TextRecordControl)uc).GetNdefRecord());
					}
					if (uc is UriRecordControl)
					{
						ndefMessage.AddRecord(((UriRecordControl)uc).GetNdefRecord());
					}
					if (uc is UrlISO61406RecordControl)
					{
						ndefMessage.AddRecord(((UrlISO61406RecordControl)uc).GetNdefRecord());
					}
				}
				return ndefMessage;
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Each record control is locked or unlocked; a locked config keeps the record structure
		/// fixed while dataset contents are loaded.
		/// </summary>
		private void SetControlsConfigEnabled(bool _enabled)
		{
			foreach (UserControl uc in panelScroll.Children)
			{
				if (uc is CustomRecordControl)
				{
					((CustomRecordControl)uc).SetConfigControlsEnabled(_enabled);
				}
				if (uc is ExternalRecordControl)
				{
					((ExternalRecordControl)uc).SetConfigControlsEnabled(_enabled);
				}
				if (uc is MimeRecordControl)
				{
					((MimeRecordControl)uc).SetConfigControlsEnabled(_enabled);
				}
				if (uc is TextRecordControl)
				{
					((TextRecordControl)uc).SetConfigControlsEnabled(_enabled);
				}
				if (uc is UriRecordControl)
				{
					((UriRecordControl)uc).SetConfigControlsEnabled(_enabled);
				}
				if (uc is UrlISO61406RecordControl)
				{
					((UrlISO61406RecordControl)uc).SetConfigControlsEnabled(_enabled);
				}
			}
		}

		/// <summary>
		/// Starts reader detection once: on the first UNKNOWN_READER state with DetectionCompleted
		/// still false, the reader ID is stored and a command list is queued. The final command
		/// carries only a name; it works as a marker whose result in
		/// InterfaceControl_CommandResultChanged triggers CheckReaderInformation after the three
		/// queries.
		/// </summary>
		private void InterfaceControl_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
		{
			try
			{

				Tracer.WriteLine(e.readerState.ToString());
				if (e.readerState == ReaderState.UNKNOWN_READER && !m_ReaderInfo.DetectionCompleted)
				{
					//Save info about connected reader
					m_ReaderInfo.SetReaderIdInfo(e, m_IntControl.ConnectionSettings.InterfaceType);

					// The operation names are the keys matched in
					// InterfaceControl_CommandResultChanged; renaming one here without renaming
					// its case there drops its result.
					List<Command> lista = new List<Command>();
					lista.Add(new Command("get HW Information", m_IntControl.getv4Command(0x10, Reader_CMDs.GetHardwareInformation, new byte[] { StdParams.GET_byte, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));
					lista.Add(new Command("get Reader Mode", m_IntControl.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1E, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
					lista.Add(new Command("get Antenna Info", m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, StdParams.GET), null, new CommandInfo.ErrorHandling(true, true)));
					//Inform User Interface about Reader Detection result
					lista.Add(new Command("reader Detected"));
					Tracer.WriteLine(string.Format("Reader ID: {0}", e.readerIDAsInteger));
					Tracer.WriteLine("Reader detect commands added");
					//Program commands to be sent
					m_IntControl.StartSendingCommands(lista);
				}

			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Stores each successful detection reply in m_ReaderInfo by operation name and finishes
		/// detection on the marker. A Break result reports repeated errors and resets the progress
		/// bar. Empty reply data for the mode or antenna query throws, and the catch below only
		/// traces it.
		/// </summary>
		private void InterfaceControl_CommandResultChanged(object sender, CommandResultEventArgs e)
		{
			try
			{
				Tracer.WriteCMD_Result(e.Result, e.OperationName);
				if (e.Result == (byte)eCommandResult.Success)
				{
					switch (e.OperationName)
					{
						case "reading Reader-ID":
							break;
						case "get HW Information":
							if (e.Data != null)
							{
								m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
							}
							break;
						case "get Reader Mode":
							m_ReaderInfo.ModeByte = e.Data[0];
							break;
						case "get Antenna Info":
							m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
							break;
						case "Stop Script":
							// Clearing ModeByte after stopping the script lets the "reader
							// Detected" marker that PerformStopScript queues next re-run
							// CheckReaderInformation without the SPC prompt.
							m_ReaderInfo.ModeByte = 0; //clear SPC bit 
							break;
						case "reader Detected":
							Tracer.WriteLine("Reader Detect Procedure completed");
							Tracer.WriteLine(m_ReaderInfo.ToString());
							// DetectionCompleted is set only when the check passes, so a failed
							// check lets detection be queued again on a later UNKNOWN_READER
							// event.
							if (!CheckReaderInformation())
							{
								return;
							}
							else
							{
								m_ReaderInfo.DetectionCompleted = true;
							}
							break;
						default:
							break;
					}
				}
				else if (e.Result == (byte)eCommandResult.Break)
				{
					//Alerting Repeat counter is count down = 0
					Dispatcher.Invoke(() =>
					{
						MessageBox.Show(WindowOwner, "Repeated errors occurred!\n\n(" + e.OperationName + ")");
						progressBar1.IsIndeterminate = false;
						progressBar1.Value = 0;
					});
				}

			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Shared by the read and write handlers. Type 2 and type 5 get a label and a memory size
		/// from their CC block; any other type leaves both fields empty. textBlock_LastTag_MemBytes
		/// is later parsed for the percent-used figure, so an empty field there means no percentage
		/// is shown.
		/// </summary>
		private void Ndef_TagFound(object sender, int _tagType, byte[] _tagID, CCBlock_Base _ccBlock)
		{
			string tagType = "";
			switch (_tagType)
			{
				case 2:
					tagType = "ISO 14443A - NFC Type 2";
					break;
				case 5:
					tagType = "ISO 15693 - NFC Type 5";
					break;
				default:
					break;
			}

			if (m_IsInitTool)
			{
				// The logging record is started at tag detection and finished by the read or write
				// completion handler, which consumes it.
				m_currentLoggingInfo = new XmlLoggingInfo(StringVersion, m_ReaderInfo.IdNumber, 0x0101, HEXString.FromByteArray(_tagID, " "), tagType);
			}

			Dispatcher.Invoke(() =>
			{
				try
				{
					switch (_tagType)
					{
						case 2:
							textBlock_LastTag_Type.Text = tagType;
							// A missing CC block leaves the memory field empty, and percentage
							// calculation later fails quietly.
							if (_ccBlock != null)
							{
								CCblock_NfcType2 ccblock = (_ccBlock as CCblock_NfcType2);
								textBlock_LastTag_MemBytes.Text = string.Format("{0}", ccblock.MemoryInBytes);
							}
							break;

						case 5:
							textBlock_LastTag_Type.Text = tagType;
							if (_ccBlock != null)
							{
								CCblock_NfcType5 ccblock = (_ccBlock as CCblock_NfcType5);
								textBlock_LastTag_MemBytes.Text = string.Format("{0}", ccblock.MemoryInBytes);
							}
							break;
						default:
							break;
					}
					textBlock_LastTag_UID.Text = HEXString.FromByteArray(_tagID, " ");
				}
				catch { }
			});
		}

		private void NdefRead_NdefFormatError(object sender)
		{
			Dispatcher.Invoke(() =>
			{
				MessageBox.Show(WindowOwner, "TAG not formatted or not found!");
				progressBar1.IsIndeterminate = false;
				progressBar1.Value = 0;
			});
		}

		/// <summary>
		/// Updates only when both counts are positive; e.g. 48 of 96 bytes sets Maximum 96 and
		/// Value 48, a half-full bar.
		/// </summary>
		private void NdefRead_ReadingProgressChanged(object sender, int _numBytesRead, int _numBytesToRead)
		{
			if (_numBytesRead > 0 & _numBytesToRead > 0)
			{
				Dispatcher.Invoke(() =>
				{
					progressBar1.IsIndeterminate = false;
					progressBar1.Maximum = _numBytesToRead;
					progressBar1.Value = _numBytesRead;
				});
			}
		}

		/// <summary>
		/// Sums the TLV block lengths to give the used bytes. E.g. blocks of 4, 30 and 1 bytes on a
		/// 112-byte tag give 35*100/112, integer division, so 31%. Parse errors and division by
		/// zero are swallowed, but the progress bar is always reset.
		/// </summary>
		private void NdefRead_NfcTlvReadCompleted(object sender, List<NFC_TLV> _nfcTlvList)
		{
			if (_nfcTlvList != null)
			{
				int numBytesUsed = 0;
				try
				{
					foreach (NFC_TLV tlv in _nfcTlvList)
					{
						numBytesUsed += tlv.TotalByteLength;
					}
					Dispatcher.Invoke(() =>
					{
						int totalMem = int.Parse(textBlock_LastTag_MemBytes.Text);
						double percUsed = numBytesUsed * 100 / totalMem;
						textBlock_LastTag_MemPercUsed.Text = string.Format("{0} Bytes ({1}%)", numBytesUsed, percUsed);
					});
				}
				catch { }
			}
			Dispatcher.Invoke(() =>
			{
				progressBar1.IsIndeterminate = false;
				progressBar1.Value = 0;
			});
		}

		/// <summary>
		/// Beeps, checks the read message against a loaded layout, then rebuilds the panel from the
		/// read records. A layout mismatch returns from the dispatched lambda only, so the panel
		/// stays unchanged while logging below still runs.
		/// </summary>
		private void NdefRead_NdefMessageRead(object sender, NdefMessageTlv _ndefMessage)
		{
			if (_ndefMessage != null)
			{
				NdefMessageTlv.NDEF_Record[] records = _ndefMessage.GetRecords();
				if (records.Length > 0)
				{
					//play sound on successful read operation
					if (m_beepEnabled)
					{
						try
						{
							SystemSounds.Beep.Play();
						}
						catch { }
					}
					Dispatcher.Invoke(() =>
					{
						// Controls are present here only if the panel was not cleared at read
						// start, i.e. in m_IsInitTool mode with a config file loaded.
						if ((panelScroll.Children.Count > 0) && (this.GetNdefMessage() != null))
						{
							//check existing Records
							NdefMessageTlv.NDEF_Record[] prevRecords = this.GetNdefMessage().GetRecords();

							// check 1: number of records
							if (prevRecords.Length != records.Length)
							{
								MessageBox.Show(WindowOwner, "NDEF Message format doesn't fit loaded config file");
								return;
							}

							//check 2: TNF
							bool wrongConfig = false;
							// Records are compared position by position; TNF must match, and
							// well-known records must also carry the same type, so a "T" record
							// where the config has "U" is rejected.
							for (int i = 0; i < prevRecords.Length; i++)
							{
								if (prevRecords[i].Tnf != records[i].Tnf)
								{
									wrongConfig = true;
								}
								else if (prevRecords[i].Tnf == (byte)Tnf_NdefRecord.WELL_KNOWN)
								{
									if (prevRecords[i].TypeLength > 0)
									{
										string prev = ASCII.FromByteArray(prevRecords[i].TypeBytes); 
										string read = ASCII.FromByteArray(records[i].TypeBytes); 
										wrongConfig = (prev.CompareTo(read) != 0);
									}
								}

								if (wrongConfig)
								{
									MessageBox.Show(WindowOwner, "NDEF Message format doesn't fit loaded config file structure");
									return;
								}
							}
						}

						panelScroll.Children.Clear();
						foreach (NdefMessageTlv.NDEF_Record rec in records)
						{
							bool res = false;
							switch (rec.Tnf)
							{
								case (byte)Tnf_NdefRecord.WELL_KNOWN:
									res = AddWktRecord(rec);
									break;
								case (byte)Tnf_NdefRecord.MEDIA_TYPE:
									res = AddMimeRecord(rec);
									break;
								case (byte)Tnf_NdefRecord.ABSOLUTE_URI:
									res = AddAbsoluteUriRecord(rec);
									break;
								case (byte)Tnf_NdefRecord.EXTERNAL_TYPE:
									res = AddExternalTypeRecord(rec);
									break;
								default:
									break;
							}
							if (!res)
							{
								AddCustomRecord(rec);
							}
						}
					});
				}

				// LogResult returns early for READ, so reads write no log files; the logging
				// record is still consumed.
				if ((m_IsInitTool) && (m_currentLoggingInfo != null))
				{
					m_currentLoggingInfo.OperationType = "READ";
					this.LogResult(m_currentLoggingInfo, _ndefMessage);
					m_currentLoggingInfo = null;
				}
			}
		}

		private void AddCustomRecord(NdefMessageTlv.NDEF_Record rec)
		{
			try
			{
				this.panelScroll.Children.Add(new CustomRecordControl(rec));
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}
		}

		/// <summary>
		/// Handles only the "T" and "U" well-known types; any other type, an empty type, or an
		/// exception returns false, and the caller then adds a CustomRecordControl.
		/// </summary>
		private bool AddWktRecord(NdefMessageTlv.NDEF_Record _rec)
		{
			try
			{
				if (_rec.TypeLength > 0)
				{
					string type = ASCII.FromByteArray(_rec.TypeBytes);
					switch (type)
					{
						case "T":
							try
							{
								// Text records are first offered to UrlISO61406RecordControl; if
								// its constructor throws, the record falls back to a plain
								// TextRecordControl.
								this.panelScroll.Children.Add(new UrlISO61406RecordControl(_rec));
							}
							catch (Exception)
							{
								this.panelScroll.Children.Add(new TextRecordControl(_rec));
							}
							return true;
						// Passes true here, while AddAbsoluteUriRecord passes false for the same
						// control type.
						case "U":
							this.panelScroll.Children.Add(new UriRecordControl(_rec, true));
							return true;
						default:
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}

			return false;
		}

		private bool AddMimeRecord(NdefMessageTlv.NDEF_Record _rec)
		{
			try
			{
				// Without a type there is no media type to show, so the caller falls back to a
				// CustomRecordControl.
				if (_rec.TypeLength > 0)
				{
					this.panelScroll.Children.Add(new MimeRecordControl(_rec));
					return true;
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}

			return false;
		}

		private bool AddAbsoluteUriRecord(NdefMessageTlv.NDEF_Record _rec)
		{
			try
			{
				if (_rec.TypeLength > 0)
				{
					this.panelScroll.Children.Add(new UriRecordControl(_rec, false));
					return true;
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}

			return false;
		}

		private bool AddExternalTypeRecord(NdefMessageTlv.NDEF_Record _rec)
		{
			try
			{
				// Unlike the other builders, no type-length check is made; only a constructor
				// exception leads to the fallback.
				this.panelScroll.Children.Add(new ExternalRecordControl(_rec));
				return true;
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(ex.ToString());
				Tracer.WriteLine(ex.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Reached when the write handler finds an unformatted tag. No resets the progress bar; Yes
		/// replaces all handlers with a format handler, whose completion handler starts the write
		/// again.
		/// </summary>
		private void NdefWrite_NdefFormatError(object sender)
		{
			Dispatcher.Invoke(() =>
			{
				string s = textBlock_LastTag_Type.Text + " found without NFC format.\nDo you wish to format it?";
				if (MessageBox.Show(WindowOwner, s, "TAG not formatted", MessageBoxButton.YesNo) == MessageBoxResult.No)
				{
					progressBar1.IsIndeterminate = false;
					progressBar1.Value = 0;
				}
				else
				{
					m_IntControl_NdefFormat?.Dispose();
					m_IntControl_NdefRead?.Dispose();
					m_IntControl_NdefWrite?.Dispose();

					m_IntControl_NdefFormat = new IntControlHandler_NDEF_Format(m_IntControl, 500, 80);
					m_IntControl_NdefFormat.NdefFormatCompleted += NdefFormat_NdefFormatCompleted;
					m_IntControl_NdefFormat.StartFormatting();
				}
			});
		}

		private void NdefWrite_WritingProgressChanged(object sender, int _numOpsDone, int _numOpsToPerform)
		{
			if (_numOpsDone > 0 & _numOpsToPerform > 0)
			{
				Dispatcher.Invoke(() =>
				{
					progressBar1.IsIndeterminate = false;
					progressBar1.Maximum = _numOpsToPerform;
					progressBar1.Value = _numOpsDone;
				});
			}
		}

		private void NdefWrite_NdefMessageWritten(object sender, NdefMessageTlv _ndefMessage, int _numBytesUsedInTag)
		{
			Dispatcher.Invoke(() =>
			{
				progressBar1.IsIndeterminate = false;
				progressBar1.Value = 0;
				if (_ndefMessage != null)
				{
					if (_numBytesUsedInTag > 0)
					{
						try
						{
							int totalMem = int.Parse(textBlock_LastTag_MemBytes.Text);
							// Integer division, e.g. 60 used of 112 bytes gives 6000/112 = 53%; a
							// missing or zero memory size is swallowed and no percentage is shown.
							double percUsed = _numBytesUsedInTag * 100 / totalMem;
							textBlock_LastTag_MemPercUsed.Text = string.Format("{0} Bytes ({1}%)", _numBytesUsedInTag, percUsed);
						}
						catch { }
					}
					//play sound on successfull write operation
					if (m_beepEnabled)
					{
						try
						{
							SystemSounds.Beep.Play();
						}
						catch { }
					}

					MessageBox.Show(WindowOwner, "DATA written to TAG successsfully");
					// In m_IsInitTool mode each successful write is logged with its dataset number
					// and contents, then the pointer advances, e.g. from 3 to 4, and the next
					// dataset is loaded through the InitToolDataset overload.
					if (m_IsInitTool)
					{
						if (m_currentLoggingInfo != null)
						{
							m_currentLoggingInfo.OperationType = "WRITE";
							m_currentLoggingInfo.ConfigFileName = m_DatasetParams.LastLoadedFile;
							m_currentLoggingInfo.DatasetsFileName = m_DatasetParams.LastLoadedDatasetFile;
							m_currentLoggingInfo.DatasetNumber = m_DatasetParams.DatasetPointer;
							m_currentLoggingInfo.DatasetContents = m_DatasetParams.GetCurrentDatasetContentList();

							this.LogResult(m_currentLoggingInfo, _ndefMessage);
							m_currentLoggingInfo = null;
						}

						m_DatasetParams.DatasetPointer++;

						LoadDatasetContentsToControls(m_DatasetParams.CurrentDataset);
						Tracer.WriteLine("Next Dataset selected if available");
					}

				}
				else
				{
					MessageBox.Show(WindowOwner, "No TAG found or there was an error with NFC TAG");
				}

			});
		}

		/// <summary>
		/// Retries the write only when the formatted tag reports it is writable; the message is
		/// rebuilt from the panel at that point.
		/// </summary>
		private void NdefFormat_NdefFormatCompleted(object sender, CCBlock_Base _ccBlock)
		{
			if (_ccBlock != null)
			{
				if (!_ccBlock.IsWriteDisabled)
				{
					Dispatcher.Invoke(() =>
					{
						Button_Write_Click(null, null);
					});
				}
			}
		}

		/// <summary>
		/// Returns true only when detection may finish. In SPC mode it always returns false: No
		/// exits or removes the control, Yes stops the script, whose queued marker brings the flow
		/// back here. An unsupported frequency with saved settings ends the session, without saved
		/// settings the first supported interface type is used. Success shows the reader ID, closes
		/// the detecting window and enables the UI.
		/// </summary>
		public bool CheckReaderInformation()
		{
			if (m_ReaderInfo.IsSpcMode)
			{
				Dispatcher.Invoke(() =>
				{
					string windowName = "iID® DEMOsoft";
					if (m_IsInitTool)
					{
						windowName = AppName;
					}

					if (MessageBox.Show(WindowOwner, string.Format("Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the {0}?", windowName), "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
					{
						Tracer.WriteLine("Reader is configured in SPC mode. Unload control");
						m_IntControl.CancelOperation();

						//unload control from main window
						if (m_IsInitTool)
						{
							Environment.Exit(0);
						}
						else
						{
							try
							{
								ForceRemove?.Invoke(this);
							}
							catch { }
						}
					}
					else
					{
						Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
						PerformStopScript();
					}
				});

				// Returned before the user answers only if Dispatcher.Invoke runs the dialog
				// asynchronously; either way, detection is not marked complete.
				return false;
			}

			//if frequency is not set, reload config with correct frequency
			if (!m_ReaderInfo.IsFrequencyOk)
			{
				// With saved connection settings the user's choice is kept and the session ends;
				// only default settings are adjusted automatically.
				if (ReaderConnectionSettings.ExistReaderConnectionSettings())
				{
					Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");
					m_IntControl.CancelOperation();

					Dispatcher.Invoke(() =>
					{
						MessageBox.Show(WindowOwner, "Selected Frequency is not supported.\nPlease check reader iID®CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					});

					//unload control from main window
					if (m_IsInitTool)
					{
						Environment.Exit(0);
					}
					else
					{
						try
						{
							ForceRemove?.Invoke(this);
						}
						catch { }
					}
					return false;
				}
				else
				{
					//get first allowed interface type
					m_IntControl.ConnectionSettings.InterfaceType = (short)m_ReaderInfo.GetFirstSupportedInterfaceType();
				}
			}

			Dispatcher.Invoke(() =>
			{
				textBlock_ReaderID.Text = string.Format("{0}", m_ReaderInfo.IdNumber);
				textBlock_ReaderID.Tag = m_ReaderInfo.IdNumber;

				if (m_detectingWindow != null)
				{
					m_detectingWindow.Close();
					m_detectingWindow = null;
				}

				// Unlock controls
				UI_SetEnabled();
			});

			return true;
		}

		private void PerformStopScript()
		{
			// The marker command repeats the detection end, so CheckReaderInformation runs again
			// once the stop command has cleared ModeByte.
			List<Command> lista = new List<Command>
			{
				new Command("Stop Script", m_IntControl.getv4Command(0x10, Reader_CMDs.StopScript, StdParams.SET), null, new CommandInfo.ErrorHandling(true, true)),
				//Inform User Interface about Reader Detection result
				new Command("reader Detected")
			};
			m_IntControl.StartSendingCommands(lista);
		}

		private void UI_SetDisabled()
		{
			Dispatcher.Invoke(() =>
			{
				// Each flag is written only if it differs; the result is the same as disabling all
				// eight controls.
				if (this.button_EditControlList.IsEnabled) { this.button_EditControlList.IsEnabled = false; }
				if (this.button_Clear.IsEnabled) { this.button_Clear.IsEnabled = false; }
				if (this.button_Help.IsEnabled) { this.button_Help.IsEnabled = false; }
				if (this.button_LoadConfigFile.IsEnabled) { this.button_LoadConfigFile.IsEnabled = false; }
				if (this.button_SaveConfigFile.IsEnabled) { this.button_SaveConfigFile.IsEnabled = false; }
				if (this.button_Read.IsEnabled) { this.button_Read.IsEnabled = false; }
				if (this.button_Write.IsEnabled) { this.button_Write.IsEnabled = false; }
				if (this.panelScroll.IsEnabled) { this.panelScroll.IsEnabled = false; }
			});
		}

		private void UI_SetEnabled()
		{
			Dispatcher.Invoke(() =>
			{
				if (!this.button_EditControlList.IsEnabled) { this.button_EditControlList.IsEnabled = true; }
				if (!this.button_Clear.IsEnabled) { this.button_Clear.IsEnabled = true; }
				if (!this.button_Help.IsEnabled) { this.button_Help.IsEnabled = true; }
				if (!this.button_LoadConfigFile.IsEnabled) { this.button_LoadConfigFile.IsEnabled = true; }
				if (!this.button_SaveConfigFile.IsEnabled) { this.button_SaveConfigFile.IsEnabled = true; }
				if (!this.button_Read.IsEnabled) { this.button_Read.IsEnabled = true; }
				if (!this.button_Write.IsEnabled) { this.button_Write.IsEnabled = true; }
				if (!this.panelScroll.IsEnabled) { this.panelScroll.IsEnabled = true; }

				//exceptions: Dataset are present
				if ((m_DatasetParams.DatasetList != null) && (m_DatasetParams.DatasetList.Count > 0))
				{
					// While datasets are loaded, Read and direct editing stay off, so tag contents
					// come only from the selected dataset.
					this.button_Read.IsEnabled = false;
					this.panelScroll.IsEnabled = false;
				}
			});
		}

		public void ShowHelp()
		{

			// Only one help window exists at a time; a second press while it is open does nothing.
			if (m_helpWindow != null && !m_helpWindow.IsClosed)
			{
				//do nothing, help already opened
				return;
			}
			else
			{
				m_helpWindow = new WindowHelp();
				m_helpWindow.Owner = WindowOwner;
				m_helpWindow.Show();
			}
		}

		/// <summary>
		/// Finds the dataset whose DatasetNumber equals the argument and copies content i into
		/// control i. Nothing changes when no datasets are present, the number is not found, or the
		/// content count differs from the control count.
		/// </summary>
		private void LoadDatasetContentsToControls(uint _selectedDataset)
		{
			if (m_DatasetParams.DatasetsPresent)
			{
				InitToolDataset selectedDataset = null;
				selectedDataset = m_DatasetParams.DatasetList.Find(set => set.DatasetNumber == _selectedDataset);
				if (selectedDataset != null)
				{
					if (selectedDataset.ContentList.Count != panelScroll.Children.Count)
					{
						return;
					}
					for (int i = 0; i < panelScroll.Children.Count; i++)
					{
						if (panelScroll.Children[i] is CustomRecordControl)
						{
							(panelScroll.Children[i] as CustomRecordControl).LoadDatasetContents(selectedDataset.ContentList[i]);
						}
						if (panelScroll.Children[i] is ExternalRecordControl)
						{
							(panelScroll.Children[i] as ExternalRecordControl).LoadDatasetContents(selectedDataset.ContentList[i]);
						}
						if (panelScroll.Children[i] is MimeRecordControl)
						{
							(panelScroll.Children[i] as MimeRecordControl).LoadDatasetContents(selectedDataset.ContentList[i]);
						}
						if (panelScroll.Children[i] is TextRecordControl)
						{
							(panelScroll.Children[i] as TextRecordControl).LoadDatasetContents(selectedDataset.ContentList[i]);
						}
						if (panelScroll.Children[i] is UriRecordControl)
						{
							(panelScroll.Children[i] as UriRecordControl).LoadDatasetContents(selectedDataset.ContentList[i]);
						}
						if (panelScroll.Children[i] is UrlISO61406RecordControl)
						{
							(panelScroll.Children[i] as UrlISO61406RecordControl).LoadDatasetContents(selectedDataset.ContentList[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same column-to-control copy as the numbered overload, used after a write; a null dataset
		/// or a count mismatch leaves the controls unchanged.
		/// </summary>
		private void LoadDatasetContentsToControls(InitToolDataset _dataset)
		{
			if (_dataset != null)
			{
				if (_dataset.ContentList.Count != panelScroll.Children.Count)
				{
					return;
				}
				for (int i = 0; i < panelScroll.Children.Count; i++)
				{
					if (panelScroll.Children[i] is CustomRecordControl)
					{
						(panelScroll.Children[i] as CustomRecordControl).LoadDatasetContents(_dataset.ContentList[i]);
					}
					if (panelScroll.Children[i] is ExternalRecordControl)
					{
						(panelScroll.Children[i] as ExternalRecordControl).LoadDatasetContents(_dataset.ContentList[i]);
					}
					if (panelScroll.Children[i] is MimeRecordControl)
					{
						(panelScroll.Children[i] as MimeRecordControl).LoadDatasetContents(_dataset.ContentList[i]);
					}
					if (panelScroll.Children[i] is TextRecordControl)
					{
						(panelScroll.Children[i] as TextRecordControl).LoadDatasetContents(_dataset.ContentList[i]);
					}
					if (panelScroll.Children[i] is UriRecordControl)
					{
						(panelScroll.Children[i] as UriRecordControl).LoadDatasetContents(_dataset.ContentList[i]);
					}
					if (panelScroll.Children[i] is UrlISO61406RecordControl)
					{
						(panelScroll.Children[i] as UrlISO61406RecordControl).LoadDatasetContents(_dataset.ContentList[i]);
					}
				}
			}
		}

		/// <summary>
		/// With true, the config file name is also cleared and the controls unlocked; every call
		/// shown here passes true. The dataset list and dataset file name are always cleared.
		/// </summary>
		private void ResetDatasetInfo(bool _resetConfigFileName = false)
		{
			if (_resetConfigFileName)
			{
				m_DatasetParams.LastLoadedFile = "";
				grid_ConfigFileName.Visibility = System.Windows.Visibility.Collapsed;
				SetControlsConfigEnabled(true);
			}
			m_DatasetParams.DatasetList.Clear();
			m_DatasetParams.LastLoadedDatasetFile = "";
			HideDatasetsControls();
		}

		private void HideDatasetsControls()
		{
			panel_DatasetControls.Visibility = System.Windows.Visibility.Collapsed;
			grid_DatasetFileName.Visibility = System.Windows.Visibility.Collapsed;
		}

		private void ShowDatasetsControls()
		{
			panel_DatasetControls.Visibility = System.Windows.Visibility.Visible;
			grid_DatasetFileName.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Writes an XML and a CSV file for each WRITE operation, only in m_IsInitTool mode; READ
		/// returns before anything is saved. Files go under the documents folder for AppName, in a
		/// per-day subfolder that sits inside a folder named after the datasets file when one is
		/// set. Errors are traced and do not reach the caller.
		/// </summary>
		private void LogResult(XmlLoggingInfo _logInfo, NdefMessageTlv _ndefMessage)
		{
			//save log file only oin INITTool mode
			if (m_IsInitTool)
			{
				try
				{
					if (_logInfo != null)
					{
						_logInfo.Timestamp = DateTime.Now;
						_logInfo.SetNdefMessageInfo(_ndefMessage);
						//define filename to save automatic logging
						string filenameSub;
						string filename;
						string filenameMain = SpecialFolders.getMicrosensysDocumentsFolder(AppName);
						switch (_logInfo.OperationType)
						{
							case "READ":
								return;
							case "WRITE":
							default:
								// Example: dataset 4 from "batch.csv" on tag "04 A1 B2" goes to
								// "batch.csv\<day>\" as "4 - 04A1B2 - <time>.xml"; the spaces are
								// removed from the tag ID.
								if (!string.IsNullOrEmpty(_logInfo.DatasetsFileName))
								{
									filenameSub = _logInfo.DatasetsFileName + "\\" + _logInfo.Timestamp.ToString("yyyy_MM_dd") + "\\";
									filename = string.Format("{0} - {1} - {2}.xml", _logInfo.DatasetNumber, _logInfo.TransponderID.Replace(" ", ""), _logInfo.Timestamp.ToString("yyyy_MM_dd__HH_mm_ss"));
								}
								else
								{
									filenameSub = _logInfo.Timestamp.ToString("yyyy_MM_dd") + "\\";
									filename = string.Format("{0} - {1}.xml", _logInfo.TransponderID.Replace(" ", ""), _logInfo.Timestamp.ToString("yyyy_MM_dd__HH_mm_ss"));
								}
								break;
						}

						// The folder is created on demand, so the first write of each day starts a
						// new subfolder.
						filenameMain += filenameSub;
						if (!Folder.Exists(filenameMain))
						{
							Folder.Create(filenameMain);
						}

						if (!XML.SaveToXML<XmlLoggingInfo>(filenameMain + filename, _logInfo))
						{
							Tracer.WriteLine("XML logging file could not be saved");
						}

						//save csv logging file in the same folder

						filename = filename.Replace(".xml", ".csv");

						// The current culture's list separator is used, so the CSV opens as
						// columns in spreadsheet programs set to the same culture, e.g. ";" where
						// "," is the decimal mark.
						string sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

						// FileMode.Create overwrites a file with the same name; the seconds in the
						// timestamp keep names apart for writes to the same tag.
						using (StreamWriter sw = new StreamWriter(System.IO.File.Open(filenameMain + filename, FileMode.Create), Encoding.UTF8))
						{
							sw.AutoFlush = true;

							sw.WriteLine("*******************************************************");
							sw.WriteLine("INITtool NDEF ver.: " + _logInfo.INITtoolVersion + " logging file");
							sw.WriteLine("*******************************************************");
							sw.WriteLine("");
							sw.WriteLine("");

							//Log Timestamp and Reader infos
							sw.WriteLine("Timestamp" + sep + _logInfo.Timestamp.ToString("yyyy-MM-dd HH:mm:ss"));
							sw.WriteLine("Reader ID" + sep + _logInfo.ReaderID.ToString());
							sw.WriteLine("System Mask" + sep + _logInfo.SystemMask.ToString());

							sw.WriteLine("Operation Type" + sep + _logInfo.OperationType);
							sw.WriteLine("");

							sw.WriteLine("Transponder ID" + sep + _logInfo.TransponderID);
							sw.WriteLine("TagType" + sep + _logInfo.TagType);
							sw.WriteLine("");

							sw.WriteLine("Configuration file name" + sep + _logInfo.ConfigFileName);
							sw.WriteLine("Datasets file name" + sep + _logInfo.DatasetsFileName);
							sw.WriteLine("Dataset Number" + sep + _logInfo.DatasetNumber.ToString());
							string datasetItems = "";

							if (_logInfo.DatasetContents != null)
							{
								foreach (string item in _logInfo.DatasetContents)
								{
									datasetItems += item + sep;
								}
								// Removes the separator left after the last dataset item.
								if (datasetItems.EndsWith(sep))
								{
									datasetItems = datasetItems.Substring(0, datasetItems.Length - 1);
								}
							}
							sw.WriteLine("Dataset Contents" + sep + datasetItems);

							sw.WriteLine("");

							if (_logInfo.NdefMessage != null)
							{
								sw.WriteLine("NDEF Message");
								sw.WriteLine(sep + "HEX" + sep + _logInfo.NdefMessage.HexRepresentation);

								sw.WriteLine(sep + "RecordNum" + sep + "Type" + sep + "Payload");
								// Each record row starts with the separator, so the values line up
								// under the header columns written above.
								for (int i = 0; i < _logInfo.NdefMessage.Records.Count; i++)
								{
									sw.WriteLine(string.Format("{3}{0}{3}{1}{3}{2}",
										i, _logInfo.NdefMessage.Records[i].TypeInfo, _logInfo.NdefMessage.Records[i].PayloadInfo, sep));
								}
							}

							sw.Flush();
						}
					}
				}
				catch (Exception ex)
				{
					Tracer.WriteLine(ex.ToString());
					Tracer.WriteLine(ex.StackTrace);
				}
			}
		}
	}
}
