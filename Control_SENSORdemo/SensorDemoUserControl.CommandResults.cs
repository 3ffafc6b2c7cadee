/*
 * Handles each finished reader command and drives the tag scan loop, with every step ending in a
 * new search. A search result goes to FoundUID, or to FoundEPCs when the interface type is 868.
 * That method queues calibration reads or sensor reads for one tag, and the results come back here
 * as named operations. The calibration and sensor cases then write into m_temporalControl, the tag
 * panel currently being served, and call StartSearchingForTELID again. m_failWrongStateCounter,
 * m_repeatedErrors and RN16 are shared between calls of this handler, so results must arrive one
 * at a time and in the order they were queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Control_SENSORdemo.Commands;
using Control_SENSORdemo.HelperClasses;
using Control_SENSORdemo.SecondaryControls;
using microsensys.DevTools;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures;
using microsensys.DevTools.DataStructures.ISO15459;
using Control_SENSORdemo.Settings;
using SharedClasses;
using SharedControls.HelperWindows;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaktionslogik für SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Runs once per completed command. It first dispatches successful results by operation
        /// name, then applies a second switch on the raw result code that runs for every result.
        /// Any exception thrown while handling is caught at the bottom and restarts the search, so
        /// a malformed answer cannot stop the scan loop.
        /// </summary>
        private void InterfaceControl_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            try
            {
                Tracer.WriteCMD_Result(e.Result, e.OperationName);

                // The whole name-based dispatch below applies only to successful results. Failures
                // reach only the result-code switch further down.
                if(e.Result == (byte)eCommandResult.Success)
                {
                    // A successful command normally clears the run of wrong-state errors.
                    // "Reader-ID" and "REPEAT_ALL" are left out, so the field-off command queued
                    // during pauses cannot hide a run of consecutive errors.
                    if ((e.OperationName != "Reader-ID") && (e.OperationName != "REPEAT_ALL"))
                    {
                        m_failWrongStateCounter = 0;
                    }

                    // The names must match exactly the names given to the Command objects when
                    // they were queued. A renamed command silently falls into the default branch.
                    switch(e.OperationName)
                    {
                        case "start get calibration":
                            break;
                        case "get HW Information":
                            if (e.Data != null)
                            {
                                m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
                            }
                            break;
                        case "get Reader Mode":
                            // These reader-info cases read the first byte of the response. They
                            // rely on the reader returning at least one byte for these operations.
                            m_ReaderInfo.ModeByte = e.Data[0];
                            break;
                        case "get Reader Button Mode":
                            m_ReaderInfo.ConfigByte = e.Data[0];
                            break;
                        case "get Auto Off HF/UHF":
                            m_ReaderInfo.AutoOffValue = e.Data[0];
                            break;
                        case "get Antenna Info":
                            m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
                            break;
                        case "get UHF parameters":
                            if (e.Data != null)
                            {
                                m_ReaderInfo.SetUhfParameters(e.Data.ToArray());
                            }
                            break;
                        case "Stop SCRIPT":
                            m_ReaderInfo.ModeByte = 0;
                            break;
                        case "DISPOSE":
                            // Marks the control as disposed and then disposes the tracer. Nothing
                            // should log through Tracer after this case.
                            IsDisposed = true;
                            Tracer.WriteLine("Unloaded and \"disposed\"");
                            Tracer.Dispose();
                            break;
                        case "reader Detected":
                            Tracer.WriteLine("Reader Detect Procedure completed");
                            Tracer.WriteLine(m_ReaderInfo.ToString());

                            // If the reader information is rejected, the handler returns straight
                            // away. This skips the result-code switch, and DetectionCompleted
                            // stays false.
                            if (!CheckReaderInformation())
                            {
                                return;
                            }

                            m_ReaderInfo.DetectionCompleted = true;

                            break;
                        case "start searching":
                            // Closes the detection window on the UI thread before the first search
                            // starts. Invoke is synchronous, so the field is cleared only after
                            // the window has closed.
                            if (m_detectingWindow != null)
                            {
                                this.Dispatcher.Invoke(() => { m_detectingWindow.Close(); }); m_detectingWindow = null;
                            }
                            StartSearchingForTELID();
                            break;
                        case "search for a TELID":
                            // The interface type decides how the search response is parsed: 868
                            // goes to the EPC path, and anything else goes to the UID path, which
                            // is FoundUID below.
                            if (m_IntControl.ConnectionSettings.InterfaceType == (short)microsensys.DevTools.Communication.InterfaceControl.InterfaceType.UHF)
                                FoundEPCs(e.Data);
                            else
                                FoundUID(e.Data);
                            break;

                        case "get TELID 241 calibration":
                            // Stores the calibration on the tag panel chosen by the last FoundUID
                            // call, then searches again. On the next detection of the same tag,
                            // Calibration is set and FoundUID goes on to read sensor values.
                            if (m_temporalControl != null)
                                m_temporalControl.Calibration = new MSxxxx_CalibrationValues(e.Data.ToArray());

                            StartSearchingForTELID();
                            break;
                        case "get TELID 243 calibration":
                            if (m_temporalControl != null)
                                m_temporalControl.Calibration = new T243CalibrationValues(e.Data);

                            StartSearchingForTELID();
                            break;
                        case "get Calibration values D8101A (IMMMS)":
                            // For this board the first two response bytes are dropped before the
                            // rest is handed to the calibration parser. For example, a 26-byte
                            // response gives 24 calibration bytes taken from indices 2 to 25.
                            if (m_temporalControl != null)
                                m_temporalControl.Calibration = new BME280CalibrationValues(e.Data.GetRange(2, e.Data.Count - 2));

                            StartSearchingForTELID();
                            break;
                        case "get Weight Module calibration":
                            if (m_temporalControl != null)
                                m_temporalControl.Calibration = new WeightCalibrationValues(e.Data);

                            StartSearchingForTELID();
                            break;
                        case "get TELID sensor values":
                            FoundValue(e.Data.ToArray());
                            break;
                        case "get TELID Sensor values completed":
                            StartSearchingForTELID();
                            break;
                        case "Set AutoOff":
                            if (!m_UhfAutoOffPerformed)
                            {
                                m_UhfAutoOffPerformed = true;
                            }
                            break;
                        case "Custom Ext Open":
                            if (e.Data != null)
                            {
                                // Keeps the first two bytes of the open response in RN16, where
                                // later commands in this class can pick them up.
                                RN16[0] = e.Data[0];
                                RN16[1] = e.Data[1];
                                Tracer.WriteLine("Custom OPEN OK ->RN16 received");
                            }
                            break;
                        case "ISO18000-6C_Open":
                            if (e.Data != null)
                            {
                                RN16[0] = e.Data[0];
                                RN16[1] = e.Data[1];

                                Tracer.WriteLine("ISO18000-6C OPEN OK ->RN16 received");
                            }
                            break;

                        default:
                            // Operation names starting with "TELID4" carry their own parameters
                            // after '_' separators. Names with one of the listed calibration
                            // prefixes are passed to FoundUhfCalib, and all others to
                            // FoundUHFValue, each with the full name so that method can parse it.
                            if (e.OperationName.StartsWith("TELID4"))
                            { // UHF EPC TELID found
                                
                                if(e.OperationName.StartsWith("TELID412.Rfmicron calib_")
                                    || e.OperationName.StartsWith("TELID492.R calib1_")
                                    || e.OperationName.StartsWith("TELID492.R calib2_")
                                    || e.OperationName.StartsWith("TELID432.R calib1_")
                                    || e.OperationName.StartsWith("TELID432.R calib2_")
                                    || e.OperationName.StartsWith("TELID442.R calib1_")
                                    || e.OperationName.StartsWith("TELID442.R calib2_")
                                    || e.OperationName.StartsWith("TELID44x calib1_") 
                                    || e.OperationName.StartsWith("TELID44x calib2_")
                                    || e.OperationName.StartsWith("TELID44x calib3_") 
                                    || e.OperationName.StartsWith("TELID44x calib4_")
                                    || e.OperationName.StartsWith("TELID44x calib5_")
                                    || e.OperationName.StartsWith("TELID44x calib6_"))
                                    FoundUhfCalib(e.OperationName, e.Data.ToArray()); // get read data
                                else
                                    FoundUHFValue(e.OperationName, e.Data.ToArray()); // get read data
                            }

                            // The antenna bus number is the text after the last underscore. A
                            // suffix that is not digits makes Parse throw, which the outer catch
                            // turns into a restarted search.
                            if (e.OperationName.StartsWith("select IND 0906 Antenna bus_"))
                            {
                                uint cnt = UInt32.Parse(e.OperationName.Substring(e.OperationName.LastIndexOf('_') + 1));

                                // Keeps the upper three bytes of RemotePCanAddr and replaces the
                                // lowest byte with the bus number. For example, 0x00A01203 with
                                // "_5" becomes 0x00A01205.
                                m_IntControl.ConnectionSettings.RemotePCanAddr = (m_IntControl.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + cnt;
                            }
                            break;
                    }
                }

                // Runs for every result, successful or not, after the name dispatch above.
                switch(e.Result)
                {
                    // These three codes count as wrong-state errors. Only the success path and the
                    // not-found or time-out codes clear the counter.
                    case (byte)eCommandResult.PragmaNotAllowedInCurrentState:
                    case (byte)eCommandResult.OperationNotPossibleDueToAFI:
                    case (byte)eCommandResult.WrongState:
                        m_failWrongStateCounter++;

                        // In button mode the reader may legitimately reject commands, so the
                        // counter is kept but never triggers removal there.
                        if (!m_ReaderInfo.IsButtonModeEnabled)
                        {
                            // The 21st error in a row without a clearing result stops the current
                            // operation, warns the user on the UI thread and asks the host,
                            // through ForceRemove, to remove this control.
                            if (m_failWrongStateCounter > 20)
                            {
                                Tracer.WriteLine("Reader is only returning 0x26/0x54/0x56 errors. Unload control");
                                m_IntControl.CancelOperation();
                                this.Dispatcher.Invoke(() => 
                                {
                                    MessageBox.Show(WindowOwner, "microsensys RFID interface detected. Due to permanent scanning errors it seems, that there are configuration issues.\nPlease check iID® CONNECTIONtool and try again!"
                                        , "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    try { ForceRemove?.Invoke(this); } catch { }
                                });
                            }
                        }
                        break;

                    // No tag answering is normal during a search, so it also ends any run of
                    // wrong-state errors.
                    case (byte)eCommandResult.TransponderNotFound:
                    case (byte)eCommandResult.TransponderTimeOut:
                        m_failWrongStateCounter = 0;

                        // For a UHF tag that stopped answering, the tag ID is recovered from the
                        // operation name so that its panel's RSSI values can be cleared.
                        if(e.OperationName.StartsWith("TELID4"))
                        { // UHF EPC TELID found
                            try 
                            {
                                // The name is split on '_'. Part 1 is parsed as the hex antenna
                                // port, and part 2 is a hex string holding the 6-bit packed tag ID.
                                // A name with fewer parts throws inside this try and is ignored.
                                string[] split = e.OperationName.Split('_');
                                if (!int.TryParse(split[1], NumberStyles.HexNumber, CultureInfo.CurrentCulture, out int antennaPort)) antennaPort = 0;  
                                
                                // Converts the hex text to bytes, unpacks them from 6-bit
                                // characters starting at offset 0, and parses the text into
                                // product group, code, version and serial number.
                                UID_QCMICS uid = new UID_QCMICS(ASCII_6bit.ToASCIIString(HEXString.ToByteArray(split[2]), 0));
                                if (uid == null) return;

                                // Looks up an existing UHF panel only. If no panel matches,
                                // nothing is cleared.
                                Control4Var c = FindCustomControl_UHF(uid.ProductGroup, uid.ProductCode, uid.ProductVersion, uid.SerNum);
                                c?.ClearRssiValues();
                            }catch { }
                        }
                        break;

                    // A Break result is remembered so that the FunctionStopped result that follows
                    // can restart the search.
                    case (byte)eCommandResult.Break:
                        m_repeatedErrors = true;
                        break;

                    // The search is restarted only after a Break was seen, and the flag is cleared
                    // afterwards. A FunctionStopped result without a Break leaves the loop idle.
                    case (byte)eCommandResult.FunctionStopped:
                        if(m_repeatedErrors)
                        {
                            StartSearchingForTELID();
                            m_repeatedErrors = false;
                        }
                        break;
                }
                    
            }
            catch (Exception _ex)
            {
                // Logs the full exception and then restarts the search, so a failure in any case
                // above still keeps scanning.
                Tracer.WriteLine(_ex.ToString());
                Tracer.WriteLine(_ex.StackTrace);
                StartSearchingForTELID();
            }
        }
        
        /// <summary>
        /// Parses one search response, finds or creates the matching tag panel, stores it in
        /// m_temporalControl, and queues one command sequence. That sequence either reads
        /// calibration once or reads sensor values followed by optional pauses. Both sequences end
        /// in a result that calls StartSearchingForTELID again.
        /// </summary>
        private void FoundUID(List<byte> _readData)
        {
            Tracer.WriteLine(string.Format("FoundUID. {0}", HEXString.FromByteArray(_readData.ToArray(), " ")));

            // While the control is being disposed, found tags are logged but otherwise ignored, so
            // no new commands are started.
            if (m_Disposing)
            {
                return;
            }

            // Only 15-byte or 19-byte responses are handled. Byte 0 is the UID prefix, byte 1 the
            // DSFID, and the last byte the sensor wait time in units of 10 ms.
            switch (_readData.Count)
            {
                case 15:
                case 19:
                    {
                        UID_QCMICS dinUidMss = null;
                        byte[] uid = null;

                        // Exactly one of dinUidMss or uid is set below, and it decides whether the
                        // panel is looked up by structured ID or by raw 8-byte UID.
                        byte iso_15963_uid_prefix = _readData[0];
                        byte dsfid = _readData[1];
                        byte waitTimeByte = _readData[_readData.Count - 1];

                        //full ID 15963?
                        if (iso_15963_uid_prefix == 0xA0)
                        {
                            // A 0xA0 prefix means the ID is stored as plain ASCII text from byte 2
                            // on.
                            dinUidMss = new UID_QCMICS(ASCII.FromByteArray(_readData.GetRange(2, 16).ToArray()));
                            Tracer.WriteLine(string.Format("PG: {0}, PC: {1}, VC: {2}, WaitTimeByte: 0x{3:X}",
                                dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion, waitTimeByte));
                        }
                        else if (dsfid >= 0x80 && dsfid < 0xA0)
                        {
                            // A DSFID from 0x80 to 0x9F means 12 bytes from index 2 hold a 6-bit
                            // packed ID, which is unpacked to text before parsing.
                            dinUidMss = new UID_QCMICS(ASCII_6bit.ToASCIIString(_readData.GetRange(2, 12).ToArray(), 0));
                            Tracer.WriteLine(string.Format("PG: {0}, PC: {1}, VC: {2}, WaitTimeByte: 0x{3:X}",
                                                dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion, waitTimeByte));
                        }
                        else
                        {
                            // Any other response uses bytes 2 to 9 as the raw UID. Bytes 10 and 11
                            // are logged as the product and version codes.
                            uid = _readData.GetRange(2, 8).ToArray();

                            Tracer.WriteLine(string.Format("PC: 0x{0:X}, VC: 0x{1:X}, WaitTimeByte: 0x{2:X}", _readData[10], _readData[11], waitTimeByte));
                        }


                        // Collects the commands for this tag. The list is sent either as a
                        // calibration sequence or as a sensor-reading sequence, never both.
                        List<Command> CommandList = new List<Command>();

                        StartFoundLEDStoryboard();

                        // Reuses an existing panel when the tag was seen before, so calibration
                        // read earlier is kept on that panel.
                        if (dinUidMss != null)
                        {
                            m_temporalControl = FindCustomControl_UHF(dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion, dinUidMss.SerNum);
                        }
                        else
                        {
                            m_temporalControl = FindCustomControl_HF(uid);
                        }

                        // Scrolls an existing panel into view on the UI thread and marks it as
                        // found.
                        if (m_temporalControl != null)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                m_temporalControl.BringIntoView();
                            });
                            m_temporalControl.SetFound();
                        }
                        else
                        {
                            // New panels must be created and added on the UI thread. Invoke waits
                            // for that, so userControl is assigned before it is stored below.
                            Control4Var userControl = null;

                            if (dinUidMss != null)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    userControl = new Control4Var(dinUidMss.SerNum);
                                    userControl.SetType_PgPcPv(dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion);
                                    panelScroll.Children.Add(userControl);
                                    scrollViewerTELIDs.ScrollToBottom();
                                });
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    userControl = new Control4Var(string.Format("{0}", GetTELID_ID(uid)));
                                    userControl.SetType_PcVcSVcAc(_readData.GetRange(10, 4));
                                    panelScroll.Children.Add(userControl);
                                    scrollViewerTELIDs.ScrollToBottom();
                                });
                            }
                            // From here on, m_temporalControl is the tag that the queued results
                            // will update.
                            m_temporalControl = userControl;

                            Tracer.WriteLine("New SensorControl added");
                        }

                        //check if m_temporalControl has been loaded
                        if (m_temporalControl == null)
                        {
                            Tracer.WriteLine("Error finding/initializing control!");
                            StartSearchingForTELID();
                            return;
                        }
                        //check, if Wait (ms/10) has one. This EVALkit does not support GetSensor it.
                        if (waitTimeByte == 0xFF)
                        {
                            // A wait-time byte of 0xFF means the tag offers no sensor read, so
                            // only the search is repeated.
                            Tracer.WriteLine("GetSensor NOT SUPPORTED");
                            StartSearchingForTELID();
                            return;
                        }

                        //HF or UHF TELID?
                        if (m_temporalControl.TELID_HF_BytesCodes != null)
                        {
                            //TELID® 381.3Da
                            if (m_temporalControl.TELID_HF_BytesCodes.ProductCode == 0x28 && m_temporalControl.TELID_HF_BytesCodes.VersionCode == 0x10)
                            {
                                // t381.3Da not supported!!
                                Tracer.WriteLine("TELID® 381.3Da found -> NOT SUPPORTED in this DEMO");
                                StartSearchingForTELID();
                                return;
                            }

                            // Chooses a calibration read by HF product code. Each branch adds
                            // nothing once calibration is present, which lets the same tag go on
                            // to sensor reading on its next detection.
                            switch (m_temporalControl.TELID_HF_BytesCodes.ProductCode)
                            {
                                // The first command is added only when calibration is missing.
                                // When calibration exists, the break leaves the switch, so the
                                // wait and version-specific reads below also run only without
                                // calibration.
                                case 0x24:
                                    //if no calibration values has been read yet, read them now.
                                    if (m_temporalControl.Calibration != null)
                                        // nothing to do, standard workflow
                                        break;
                                    else //get one time the PC/VC calibration data.
                                        CommandList.Add(new Command("start get calibration", m_IntControl.get3000Command(
                                    SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                    // Pauses 100 ms between starting the calibration read and
                                    // fetching the data.
                                    CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));

                                    // The version code decides which parser the result reaches:
                                    // 0x11 and 0x21 to 0x23 go to the T241 parser, and 0x31 or
                                    // 0x32 to the T243 parser. Any other version queues no fetch,
                                    // so only the start command and the wait are sent.
                                    switch (m_temporalControl.TELID_HF_BytesCodes.VersionCode)
                                    {
                                        case 0x11:
                                        case 0x21:
                                        case 0x22:
                                        case 0x23:
                                            Tracer.WriteLine("T241 Calibration still not read -> Read T241 Calibration");
                                            CommandList.Add(new Command("get TELID 241 calibration", m_IntControl.get3000Command(SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));
                                            break;
                                        case 0x31:
                                        case 0x32:

                                            Tracer.WriteLine("T243(keller) Calibration still not read -> Read T243(keller) Calibration");
                                            CommandList.Add(new Command("get TELID 243 calibration", m_IntControl.get3000Command(
                                    SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                // Product code 0x50 uses the same calibration fetch and parser as
                                // the T243 case.
                                case 0x50:
                                    //old keller based data transfer: TELID® 343
                                    if (m_temporalControl.Calibration != null)
                                        break;
                                    //get one time the PC/VC calibration data.
                                    Tracer.WriteLine("T343(keller) Calibration still not read -> Read T343(keller) Calibration");
                                    // The calibration start command takes the first two response
                                    // bytes as parameters.
                                    CommandList.Add(new Command("start get calibration", m_IntControl.get3000Command(
                                SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                    CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));

                                    CommandList.Add(new Command("get TELID 243 calibration",
                                      m_IntControl.get3000Command(SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));
                                    break;

                                // Product code 0x00 also re-reads calibration when the stored
                                // values exist but are not valid.
                                case 0x00:
                                    //TELID Sensor board D8101A
                                    if (m_temporalControl.Calibration != null && ((BME280CalibrationValues)m_temporalControl.Calibration).IsValid)
                                        break;
                                    //get one time the PC/VC calibration data.
                                    Tracer.WriteLine("TELID D8101A (OBREVIO) Calibration still not read -> Read BME280 Sensor Calibration");
                                    CommandList.Add(new Command("start get calibration", m_IntControl.get3000Command(
                                SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                    CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));

                                    CommandList.Add(new Command("get Calibration values D8101A (IMMMS)",
                                      m_IntControl.get3000Command(SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));
                                    break;

                                // Only version 0x00 of product 0x59 reads weight calibration, and
                                // only once.
                                case 0x59: //electronic scales
                                    if (m_temporalControl.TELID_HF_BytesCodes.VersionCode == 0x00 && m_temporalControl.Calibration == null)
                                    {
                                        CommandList.Add(new Command("start get calibration", m_IntControl.get3000Command(
                                    SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                        CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));

                                        CommandList.Add(new Command("get Weight Module calibration",
                                          m_IntControl.get3000Command(SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));
                                    }
                                    break;
                            }
                        }


                        //get TELID 241 calibration parameters, if not read already
                        if (m_temporalControl.TELID_DIN_ProductInfo != null &&
                            m_temporalControl.TELID_DIN_ProductInfo.ProductGroup == 'L' &&
                            m_temporalControl.TELID_DIN_ProductInfo.ProductCode == 'D')
                        {
                            // Tags whose structured ID has product group 'L' and product code 'D'
                            // also need T241 calibration before sensor values can be read.
                            if (m_temporalControl.Calibration == null)
                            {
                                Tracer.WriteLine("T241.03 Calibration still not read -> Read T241 Calibration");
                                //get one time the PC/VC calibration data.
                                CommandList.Add(new Command("start get calibration", m_IntControl.get3000Command(
                                    SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                                CommandList.Add(new Command("get TELID 241 calibration", m_IntControl.get3000Command(SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));
                            }
                        }

                        //Start get PC/VC command if necessary
                        if (CommandList.Count > 0)
                        {
                            // Sends the calibration sequence and returns without reading sensor
                            // values. The matching calibration case in the result handler stores
                            // the data and restarts the search.
                            if (!m_Disposing)
                            {
                                m_IntControl.StartSendingCommands(CommandList);
                            }
                            Tracer.WriteLine("Start get Calibration values");
                            return;
                        }

                        //Build command sequence in order to gather sensor values
                        int dwell = 10 * waitTimeByte;

                        // Splits the tag's wait time into waits of at most 100 ms. For example, a
                        // wait-time byte of 25 gives 250 ms, which becomes waits of 100, 100 and
                        // 50 ms.
                        while (dwell > 0)
                        {
                            if (dwell > 100)
                            {
                                CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                                dwell -= 100;
                            }
                            else
                            {
                                CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(dwell)));
                                dwell = 0;
                            }
                        }
                        // Each sensor-value result is passed to FoundValue by the result handler.
                        CommandList.Add(new Command("get TELID sensor values", m_IntControl.get3000Command(
                                                        SensorCommandBytes.get_iIDL_Sensor_CMD, SensorCommandBytes.get_iIDL_SensorData_Param)));

                        //these TELIDs can control an output
                        if (m_temporalControl.TELID_HF_BytesCodes != null)
                        {
                            // Product 0x20 version 0x05 also gets its output set to the panel's
                            // T201_LED_State, right after the sensor read.
                            if (m_temporalControl.TELID_HF_BytesCodes.ProductCode == 0x20 && m_temporalControl.TELID_HF_BytesCodes.VersionCode == 0x05)
                            {
                                CommandList.Add(new Command("set TELID 201 out LED", m_IntControl.get3000Command(
                                                            SensorCommandBytes.set_T201_Out_CMD, new byte[] { m_temporalControl.T201_LED_State })));
                            }
                        }

                        //optional / additional pause if chosen:
                        if (m_Settings.PauseBetweenScans_ms > 0)
                        {
                            // The command sent with the "Reader-ID" name does not clear the
                            // wrong-state counter.
                            if (m_Settings.TurnOfFieldDuringPauseEnabled)
                            {
                                CommandList.Add(new Command("Reader-ID", m_IntControl.get3000Command(0xF6))); //switch off field during pause
                            }

                            // The configured pause is split the same way as the sensor wait. For
                            // example, 350 ms becomes 100, 100, 100 and 50 ms.
                            dwell = m_Settings.PauseBetweenScans_ms;

                            while (dwell > 0)
                            {
                                if (dwell > 100)
                                {
                                    CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                                    dwell -= 100;
                                }
                                else
                                {
                                    CommandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(dwell)));
                                    dwell = 0;
                                }
                            }
                        }

                        // This final command carries no reader bytes. Its success result makes the
                        // handler start the next search, which closes the loop.
                        CommandList.Add(new Command("get TELID Sensor values completed"));
                        
                        // The sequence is not sent if disposal started while it was being built.
                        if (!m_Disposing)
                        {
                            m_IntControl.StartSendingCommands(CommandList);
                        }
                        Tracer.WriteLine("Start get Sensor values");
                    }
                    break;
                // Any other response length cannot be parsed, so the search is simply repeated.
                default:
                    Tracer.WriteLine("Not enough bytes received");
                    StartSearchingForTELID();
                    break;
            }
        }
    }
}
