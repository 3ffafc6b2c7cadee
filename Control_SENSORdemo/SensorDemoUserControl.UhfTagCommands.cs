/*
 * Turns one inventory report from the reader into an ordered batch of commands that fetch each
 * recognised tag's sensor values. FoundEPCs splits the report into antenna groups and tags, and
 * separates each tag's RSSI bytes from its UII bytes. It finds or creates one display control per
 * tag and holds it in the shared field m_temporalControl. The product group, code and version in
 * the tag's UID choose the setup, calibration and read commands, and local flags keep the auto-off
 * and RF-on steps from repeating. The batch ends with closing, pause and completion steps and is
 * sent unless disposal has begun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Timers;

using SharedClasses;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.DataStructures;
using microsensys.DevTools.DataStructures.ISO15459;
using Converter = microsensys.DevTools.Converter;
using CommandInfo = microsensys.DevTools.Communication.InterfaceControl.CommandInfo;

using Control_SENSORdemo.Commands;
using Control_SENSORdemo.HelperClasses;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl : UserControl
    {
        #region ReaderResponsesHandling

        /// <summary>
        /// Takes the raw report. Its first byte counts the antennas that saw tags; after it, each
        /// antenna has a port byte, a tag count and that many length-prefixed tag records. The list
        /// must hold at least one byte, because index 0 is read unconditionally. The method returns
        /// nothing: its result is the command batch queued at the end, plus the controls it updates
        /// on the way. An early return before the end leaves the reader with no new batch from this
        /// call.
        /// </summary>
        private void FoundEPCs(List<byte> _epcReadResponse)
        {
            // Logs the whole report as space-separated hex before any parsing. A malformed report
            // can then still be inspected in the trace, even if the parsing below throws or breaks
            // off.
            Tracer.WriteLine(String.Format("FoundEPCs (and PCs). {0}", Converter.HEXString.FromByteArray(_epcReadResponse.ToArray(), " ")));

            // Stops before any control is touched or any command is built when the control is
            // being disposed. The same flag is checked again before sending, because it can change
            // while the batch is being built.
            if (m_Disposing)
                return;

            // Collects every command in the order the reader has to run them. Nothing is sent
            // until the whole report is parsed, so one batch covers all tags and antennas of this
            // report.
            List<Command> l_CommandsToSend = new List<Command>();
            // Scratch buffer that only product code 'I' of group 'M' uses. It lives for the whole
            // call and is cleared right before each use.
            List<byte> l_tmp = new List<byte>();
            List<byte> l_EpcList = new List<byte>();
            // Working copy of the report, consumed from the front with RemoveAt and RemoveRange,
            // so index 0 is always the next unread byte. Because AddRange copies the bytes, the
            // caller's list is never shortened.
            l_EpcList.AddRange(_epcReadResponse);
            // Reused for every tag. It first receives the tag's PC+UII bytes from the report. Once
            // cleared, it is rebuilt as the parameter bytes of that tag's open or read command.
            List<byte> l_UII = new List<byte>();

            /*
              [EPC+PC Report Format]
              Response: Number-of-antennae-found, 
              (Antenna1, Number-of1 { [eP][C+E+P][Int16RSSI’s] }*), 
              (Antenna2”, Number-of2 { [eP][C+E+P][Int16RSSI’s] }*), …
              */

            byte l_PC_EPC_Length = 0;
            // The first byte is the antenna count of the report. It only decides whether the found
            // indicator starts; the real port numbers are read per group inside the loop.
            byte l_NumberOfAntennasFound = _epcReadResponse[0];
            byte l_NumberOfTagsFoundPerAntenna = 0;
            byte l_currentAntennaPortNumber = 0;
            // Starts at Double.MinValue and is never reset per tag. A tag whose RSSI is not
            // decoded therefore passes the previous tag's value to SetRssiValue, or
            // Double.MinValue if it is the first tag.
            Double l_RssiValue = Double.MinValue;

            // Rebuilt for every tag record; the UID-dependent commands take their UII bytes from
            // it rather than from the report buffer.
            UHF_TagUII l_TagUii;

            // Bit mask of the antenna ports already selected in this report, so a select command
            // is queued only the first time a port appears. It starts at zero on every call, so
            // each report selects its antennas again.
            byte l_Antennas = 0;

            // Becomes true once the auto-off step has been considered in this report. The step is
            // then queued at most once per report, even when several tags of different types need
            // it.
            bool l_UhfAutoOffSet = false;
            // Becomes true once RF-on and its charge wait are queued. It is reset at the start of
            // each antenna group, so each newly selected antenna gets its own RF-on and wait
            // before the first tag that needs them.
            bool l_RfOn = false;
            // Set by the tag types that open an extended custom session. When it is true, the
            // batch ends with the closing command, RF off and a 100 ms wait. Group 'K' tags and a
            // few group 'M' versions never set it.
            bool TagTypeFound = false;

            // A non-zero antenna count means at least one antenna reported tags, so the found
            // indicator animation starts before parsing begins.
            if (l_NumberOfAntennasFound > 0)
                StartFoundLEDStoryboard();

            l_EpcList.RemoveAt(0); // first byte / l_NumberOfAntennasFound is for amount of found antennas

            // Each pass consumes one antenna group: a port byte, a tag-count byte and then the tag
            // records. For example, after the count byte is removed, the bytes 02 03 mean port
            // 0x02 with three tag records following. The loop ends once every byte has been
            // consumed.
            while (l_EpcList.Count > 0)
            {
                l_currentAntennaPortNumber = l_EpcList[0];
                l_EpcList.RemoveAt(0);
                l_NumberOfTagsFoundPerAntenna = l_EpcList[0];
                l_EpcList.RemoveAt(0);

                l_RfOn = false;

                // Reads exactly as many tag records as the report announced for this port. If the
                // remaining bytes are too few for a record, the length checks below leave this
                // loop, or a GetRange call throws.
                for (int i = 0; i < l_NumberOfTagsFoundPerAntenna; i++)
                {
                    l_UII.Clear();
                    // The length byte counts everything in the record after it, including the RSSI
                    // bytes when the reader reports RSSI. The UII length is therefore found by
                    // subtracting the RSSI part.
                    l_PC_EPC_Length = l_EpcList[0];
                    l_EpcList.RemoveAt(0);

                    if (m_ReaderInfo.IsUhfRssiSupported)
                    {
                        // An even length means the record carries two RSSI bytes before the
                        // PC+UII. For example, a length of 14 gives 2 RSSI bytes and a 12-byte
                        // PC+UII.
                        if (l_PC_EPC_Length % 2 == 0)
                        {
                            // Converts the two RSSI bytes to a value. It also writes the reader's
                            // current RSSI maximum and minimum into m_ReaderInfo, and every later
                            // SetRssiValue call in this method uses them as its scale.
                            SharedClasses.UhfRssiHelperClass.CalculateRssiValues(l_EpcList.GetRange(0, 2).ToArray(), out l_RssiValue, out m_ReaderInfo.UhfRssiMax, out m_ReaderInfo.UhfRssiMin);
                            l_EpcList.RemoveRange(0, 2);
                            // Checks that the announced PC+UII bytes are really present before
                            // slicing them. On a short report, the break leaves only this
                            // antenna's tag loop.
                            if (l_EpcList.Count < l_PC_EPC_Length - 2)
                            {
                                break; //if something went wrong with calculation; break there
                            }
                            // GetRange copies the PC+UII bytes, and RemoveRange then consumes
                            // them, so the next length byte moves to index 0.
                            l_UII.AddRange(l_EpcList.GetRange(0, l_PC_EPC_Length - 2));
                            l_EpcList.RemoveRange(0, l_PC_EPC_Length - 2);
                        }
                        else
                        {
                            // An odd length means three extra bytes: a leading byte followed by
                            // two RSSI bytes. The two bytes are converted only when the leading
                            // byte is zero; otherwise l_RssiValue keeps its earlier value. For
                            // example, a length of 15 removes 3 bytes and leaves a 12-byte PC+UII.
                            if (l_EpcList[0] == 0)   // first byte behind length --> if NULL than next
                            {
                                UhfRssiHelperClass.CalculateRssiValuesInt(l_EpcList.GetRange(1, 2).ToArray(), out l_RssiValue);
                            }
                            l_EpcList.RemoveRange(0, 3); // remove RSSI

                            // The same guard as in the even case, with three bytes already taken
                            // off the announced length.
                            if (l_EpcList.Count < l_PC_EPC_Length - 3)
                            {
                                break; //if something went wrong with calculation; break there
                            }
                            l_UII.AddRange(l_EpcList.GetRange(0, l_PC_EPC_Length - 3));
                            l_EpcList.RemoveRange(0, l_PC_EPC_Length - 3);
                        }
                    }
                    else
                    {
                        // Without RSSI support, the whole announced length is PC+UII, and
                        // l_RssiValue stays Double.MinValue for every tag of the report.
                        l_UII.AddRange(l_EpcList.GetRange(0, l_PC_EPC_Length));
                        l_EpcList.RemoveRange(0, l_PC_EPC_Length);
                    }

                    // Logs each tag's PC+UII with its index within the current antenna group,
                    // before its UID is checked.
                    Tracer.WriteLine(String.Format("PC+UII [{0}]: {1}", i, Converter.HEXString.FromByteArray(l_UII.ToArray(), " ")));


                    // Wraps the raw PC+UII bytes. Its IsMssUID result alone decides whether the
                    // tag is processed; any other tag is logged above and then skipped, with no
                    // control and no commands.
                    l_TagUii = new UHF_TagUII(l_UII.ToArray());
                    if (l_TagUii.IsMssUID)
                    {
                        // The product group, code and version characters of this UID drive every
                        // decision below, and the serial number identifies the tag's display
                        // control.
                        UID_QCMICS uid = l_TagUii.Get_UID_QCMICS();

                        // Looks up an existing control by product group, code, version and serial
                        // number. The result is kept in the shared field, so the rest of this
                        // iteration works on the control of the tag being parsed.
                        m_temporalControl = FindCustomControl_UHF(uid.ProductGroup, uid.ProductCode, uid.ProductVersion, uid.SerNum);

                        if (m_temporalControl != null)
                        {
                            // Antenna ports are passed to the control only when the reader has
                            // several antennas.
                            if (m_ReaderInfo.HasMultipleAntenna)
                                m_temporalControl.SetAntenna(l_currentAntennaPortNumber);

                            // Marks the existing control as seen in this scan. It then passes the
                            // RSSI together with the reader's current RSSI range and the port.
                            m_temporalControl.SetFound();
                            m_temporalControl.SetRssiValue(l_RssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, l_currentAntennaPortNumber);
                        }
                        else   // Customized user control not found, create  new one
                        {
                            // Declared outside the dispatcher call so that the reference survives
                            // the lambda and can be stored in the shared field afterwards.
                            SecondaryControls.Control4Var l_newUserControl  = null;

                            // WPF elements must be built and added on the UI thread.
                            // Dispatcher.Invoke runs synchronously, so when it returns the new
                            // control already sits in panelScroll. The list scrolls to the bottom
                            // so the new tag is visible.
                            this.Dispatcher.Invoke(() =>
                            {
                                l_newUserControl = new SecondaryControls.Control4Var(uid.SerNum);
                                panelScroll.Children.Add(l_newUserControl);
                                scrollViewerTELIDs.ScrollToBottom();

                                if (m_ReaderInfo.HasMultipleAntenna)
                                    l_newUserControl.SetAntenna(l_currentAntennaPortNumber);
                                l_newUserControl.SetType_PgPcPv(uid.ProductGroup, uid.ProductCode, uid.ProductVersion);
                                l_newUserControl.SetRssiValue(l_RssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, l_currentAntennaPortNumber);
                            });

                            // Puts the new control in the shared field, so the code below treats
                            // it the same way as a found one.
                            m_temporalControl = l_newUserControl;

                            Tracer.WriteLine("New SensorControl added");
                        }

                        // Reached only if no control could be found or created. Scanning is
                        // restarted, and the commands gathered so far for this report are dropped
                        // instead of being sent.
                        if (m_temporalControl == null)
                        {
                            Tracer.WriteLine("Error finding/initializing control!");
                            StartSearchingForTELID();
                            return;
                        }

                        // The port byte is treated as a bit value. Example: port 0x01 with an
                        // empty mask is selected and the mask becomes 0x01. A second tag on port
                        // 0x01 gives 0x01 & 0x01 = 1 and is skipped. Port 0x02 then gives 0 and is
                        // selected, making the mask 0x03.
                        if (m_ReaderInfo.HasMultipleAntenna && (l_Antennas & l_currentAntennaPortNumber) == 0)
                        {
                            l_Antennas |= l_currentAntennaPortNumber;

                            // For these connection types, the select command is queued by name
                            // only, with no v4 frame attached. All other readers get a frame built
                            // by getv4Command.
                            if (m_IntControl.ConnectionSettings.IsPCanReader || m_IntControl.ConnectionSettings.IsTcpReader || m_IntControl.ConnectionSettings.IsUdpReader)
                                l_CommandsToSend.Add(new Command(String.Format("{0}{1}", "select IND 0906 Antenna bus_", l_currentAntennaPortNumber)));
                            else
                            {
                                // Ports with bit 0x80 set get one extra trailing parameter byte in
                                // the select frame. The name shows the port in hex: for example,
                                // 0x81 gives "select IND 0906 Antenna_0x81".
                                if (0 != (l_currentAntennaPortNumber & 0x80))
                                    l_CommandsToSend.Add(new Command(String.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", l_currentAntennaPortNumber),
                                        m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, l_currentAntennaPortNumber, 0x01 })));
                                else
                                    l_CommandsToSend.Add(new Command(String.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", l_currentAntennaPortNumber),
                                        m_IntControl.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, l_currentAntennaPortNumber })));

                                // Only for group 'M' code 'G' tags on these readers, an EPC search
                                // command follows the antenna change. Unlike the other commands
                                // here, its second error-handling flag is false.
                                if (uid.ProductGroup == 'M' && uid.ProductCode == 'G')
                                {
                                    l_CommandsToSend.Add(new Command("dummy search EPC", m_IntControl.getv4Command(0x30, UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 0x01, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, false)));
                                }
                            }
                        }

                        // Empties the buffer that held the parsed PC+UII so it can be rebuilt as
                        // command parameters. From here on the UII bytes come from l_TagUii.
                        l_UII.Clear();

                        // Only groups 'K' and 'M' queue sensor commands. A tag of any other group
                        // still gets its control updated and its antenna selected, but no reads.
                        switch (uid.ProductGroup)
                        {
                            // Every group 'K' tag gets auto-off, RF-on and an ISO18000-6C open
                            // carrying the tag's UII. The product code then decides which frames
                            // follow on the opened tag.
                            case 'K':
                                // Auto-off is queued only while m_UhfAutoOffPerformed is still
                                // false, but l_UhfAutoOffSet is set either way. This check
                                // therefore runs only once per report.
                                if (!l_UhfAutoOffSet)
                                {
                                    if (!m_UhfAutoOffPerformed)
                                        l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                    l_UhfAutoOffSet = true;
                                }
                                // RF is switched on, and the tag gets m_Settings.T4xxChargeTime_ms
                                // to charge before the first command on this antenna. Later tags
                                // in the same antenna group skip both steps.
                                if (!l_RfOn)
                                {
                                    l_CommandsToSend.Add(new Command("Set RF State ON", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                    l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T4xxChargeTime_ms)));
                                    l_RfOn = true;
                                }

                                l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                l_UII.AddRange(l_TagUii.GetUIIBytes());

                                // The open frame carries the access info, the password length and
                                // the UII bytes built just above. The frames queued after it carry
                                // no UII bytes of their own, and they keep their place after this
                                // open.
                                l_CommandsToSend.Add(new Command("ISO18000-6C_Open", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, l_UII.ToArray()),
                                        null, new CommandInfo.ErrorHandling(true, true)));

                                // A product code not listed below gets the open command but no
                                // read.
                                switch (uid.ProductCode)
                                {
                                    case 'A':
                                        break;

                                    // Sends the same frame twice, 350 ms apart. Only the second
                                    // command's name carries the port and UII: for example, port 1
                                    // gives "TELID412.R sensor_01_" followed by the UII in hex.
                                    case 'B':
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(350)));
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID412.R sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // Calibration is read only while the control holds none, or
                                    // holds values whose IsValid is false. The cast requires
                                    // Calibration to be of that calibration type, otherwise an
                                    // InvalidCastException is thrown. Once the values are valid,
                                    // later scans skip both calibration reads.
                                    case 'C':
                                        if (m_temporalControl != null)
                                        {
                                            if (m_temporalControl.Calibration == null || !((BME280CalibrationValues)m_temporalControl.Calibration).IsValid)
                                            {
                                                Tracer.WriteLine("TELID 432 calibration still not read --> Read calibration");
                                                l_CommandsToSend.Add(new Command(string.Format("TELID432.R calib1_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x88, 0x00, 0x00, 0x0F }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID432.R calib2_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xE1, 0x00, 0x00, 0x04 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            }
                                        }
                                        // Two preparatory frames and a 5 ms wait come before the
                                        // named read, whose name carries the port as two hex
                                        // digits and the UII in hex.
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x72, 0x01, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x21, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID432.R sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x05 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // Code 'D' follows the same calibration-then-read pattern as
                                    // 'C', with one preparatory frame instead of two, and its
                                    // names use the TELID442 prefix.
                                    case 'D':
                                        if (m_temporalControl != null)
                                        {
                                            if (m_temporalControl.Calibration == null || !((BME280CalibrationValues)m_temporalControl.Calibration).IsValid)
                                            {
                                                Tracer.WriteLine("TELID 432 calibration still not read --> Read calibration");
                                                l_CommandsToSend.Add(new Command(string.Format("TELID442.R calib1_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x88, 0x00, 0x00, 0x0F }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID442.R calib2_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xE1, 0x00, 0x00, 0x04 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            }
                                        }
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x25, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID442.R sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x05 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // Code 'E' depends on the product version. Versions '0' and
                                    // '9' queue reads; any other version gets only the open.
                                    case 'E':
                                        switch (uid.ProductVersion)
                                        {
                                            case '0':
                                                // Version '0' sends one preparatory frame, waits 100
                                                // ms and then sends the named read.
                                                l_CommandsToSend.Add(new Command("dummy_ext_iso18000", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x85, 0xE3, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(100)));
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID452.R sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                   m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x05, 0xE3, 0x00, 0x01 }),
                                                   null, new CommandInfo.ErrorHandling(true, true)));
                                                break;

                                            case '9':
                                                // Version '9' queues two named reads, the ADC one
                                                // and then the temperature one, 10 ms apart and with
                                                // no preparatory frame.
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID452.R.T-ADC sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xC5, 0xE2, 0x00, 0x05 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID452.R.T-Temp sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x81, 0xFB, 0x00, 0x06 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }
                                        break;
                                    // In group 'K', only code 'K' uses a read whose first
                                    // error-handling flag is false; every other command here
                                    // passes true for it.
                                    case 'K':
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0A, 0x2D, 0x02, 0x00, 0x02 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID482.R sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0B, 0x08, 0x00, 0x00, 0x03 }),
                                            null, new CommandInfo.ErrorHandling(false, true)));
                                        break;
                                    // Code 'L' repeats the calibration-then-read sequence of 'C'
                                    // under the TELID492 prefix, with a different second
                                    // preparatory frame.
                                    case 'L':
                                        if (m_temporalControl != null)
                                        {
                                            if (m_temporalControl.Calibration == null || !((BME280CalibrationValues)m_temporalControl.Calibration).IsValid)
                                            {
                                                Tracer.WriteLine("TELID 492 calibration still not read --> Read calibration");
                                                l_CommandsToSend.Add(new Command(string.Format("TELID492.R calib1_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x88, 0x00, 0x00, 0x0F }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID492.R calib2_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xE1, 0x00, 0x00, 0x04 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            }
                                        }
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x72, 0x01, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("dummy_ext_iso18000", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x25, 0x00, 0x01 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID492.R sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x05 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // Code 'M' chooses by version. Versions '0' and '1' queue one
                                    // read each. Version '2' queues two reads that send the
                                    // version '1' frame and then the version '0' frame under their
                                    // own names. Other versions read nothing.
                                    case 'M':
                                        switch (uid.ProductVersion)
                                        {
                                            case '0':
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID422.R.l sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xC7, 0xE3, 0x00, 0x05 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;

                                            case '1':
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID422.R.uv sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xD7, 0xE3, 0x00, 0x05 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '2':
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID422.R.l.uv UVI sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xD7, 0xE3, 0x00, 0x05 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID422.R.l.uv LUX sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xC7, 0xE3, 0x00, 0x05 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }
                                        break;
                                }
                                break;

                            // Group 'M' has no shared open, so each product code queues its own
                            // open (if any) and its own auto-off and RF-on steps.
                            case 'M':
                                switch (uid.ProductCode)
                                {
                                    // Codes 'K' through 'O' are recognised but queue nothing for
                                    // this group.
                                    case 'K':
                                        break;
                                    case 'L':
                                        break;
                                    case 'M':
                                        break;
                                    case 'N':
                                        break;
                                    case 'O':
                                        break;

                                    // Codes 'A' and 'B', like 'E' and 'F' below, send one read:
                                    // the fixed parameters from SensorCommandBytes followed by the
                                    // UII, under the shared command bytes getT403_IO_CMDs. No
                                    // auto-off, RF-on or open is queued for them.
                                    case 'A':
                                    case 'B':
                                        l_UII.AddRange(SensorCommandBytes.getT403_IO_Params);
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID403 sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, SensorCommandBytes.getT403_IO_CMDs, l_UII.ToArray()),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    case 'C':
                                        // Code 'C' builds a single ReadTemperature frame from its
                                        // fixed parameters followed by the UII, again with no
                                        // setup steps.
                                        l_UII.AddRange(SensorCommandBytes.getTemperature412EM_Params);
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID412 sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ReadTemperature, l_UII.ToArray()),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;

                                    // Code 'D' opens an extended custom session after auto-off and
                                    // RF-on. It then sends the same custom frame twice, 10 ms
                                    // apart, and only the second one is named with the port and
                                    // UII. It sets TagTypeFound, so the session is closed at the
                                    // end of the batch.
                                    case 'D':
                                        if (!l_UhfAutoOffSet)
                                        {
                                            if (!m_UhfAutoOffPerformed)
                                                l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_UhfAutoOffSet = true;
                                        }
                                        if (!l_RfOn)
                                        {
                                            l_CommandsToSend.Add(new Command("Set RF State ON", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T4xxChargeTime_ms)));
                                            l_RfOn = true;
                                        }
                                        l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command("Custom Ext Open", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, l_UII.ToArray()),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("dummy_ext", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x08, 0x04, 0xE0, 0x02, 0x53, 0x08, 0x1F, 0xB0 }),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID412.HT 02 sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                           m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x08, 0x04, 0xE0, 0x02, 0x53, 0x08, 0x1F, 0xB0 }),
                                           null, new CommandInfo.ErrorHandling(true, true)));

                                        if (!TagTypeFound)
                                            TagTypeFound = true;
                                        break;
                                    case 'E':
                                    case 'F':
                                        l_UII.AddRange(SensorCommandBytes.getT403_IO_Params);
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID403 sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                            m_IntControl.getv4Command(0x30, SensorCommandBytes.getT403_IO_CMDs, l_UII.ToArray()),
                                            null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // Code 'G' has only a default branch, so every version is
                                    // handled the same way. It queues auto-off but neither RF-on
                                    // nor an open, and reads through GetSensorUHF with the UII
                                    // appended to each parameter set.
                                    case 'G':
                                        switch (uid.ProductVersion)
                                        {
                                            default:
                                                if (!l_UhfAutoOffSet)
                                                {
                                                    if (!m_UhfAutoOffPerformed)
                                                        l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                    l_UhfAutoOffSet = true;
                                                }

                                                // The control is looked up again by the same four
                                                // keys. The calibration read is queued only while
                                                // that control's Calibration is null, so once
                                                // calibration is stored it is not read again.
                                                if (FindCustomControl_UHF(uid.ProductGroup, uid.ProductCode, uid.ProductVersion, uid.SerNum).Calibration == null)
                                                {
                                                    l_UII.AddRange(SensorCommandBytes.getSensor412rfmicronCalib_Params);
                                                    l_UII.AddRange(l_TagUii.GetUIIBytes());
                                                    l_CommandsToSend.Add(new Command(string.Format("TELID412.Rfmicron calib_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                       m_IntControl.getv4Command(0x30, UHF_CMDs.GetSensorUHF, l_UII.ToArray()),
                                                       null, new CommandInfo.ErrorHandling(true, true)));
                                                    // Cleared so that the value read below starts from
                                                    // its own parameters instead of following the
                                                    // calibration bytes.
                                                    l_UII.Clear();
                                                }

                                                l_UII.AddRange(SensorCommandBytes.getSensor412rfmicronValue_Params);
                                                l_UII.AddRange(l_TagUii.GetUIIBytes());
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID412.Rfmicron sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, UHF_CMDs.GetSensorUHF, l_UII.ToArray()),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }
                                        break;

                                    // Code 'H' always queues auto-off and RF-on. Version '3' then
                                    // uses the ISO18000-6C open and read; every other version uses
                                    // the extended custom open and read, and only those versions
                                    // set TagTypeFound.
                                    case 'H':
                                        if (!l_UhfAutoOffSet)
                                        {
                                            if (!m_UhfAutoOffPerformed)
                                                l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_UhfAutoOffSet = true;
                                        }
                                        if (!l_RfOn)
                                        {
                                            l_CommandsToSend.Add(new Command("Set RF State ON", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T4xxChargeTime_ms)));
                                            l_RfOn = true;
                                        }
                                        switch (uid.ProductVersion)
                                        {
                                            case '3':
                                                l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                                l_UII.AddRange(l_TagUii.GetUIIBytes());
                                                l_CommandsToSend.Add(new Command("ISO18000-6C_Open", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, l_UII.ToArray()),
                                                        null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID451.CiS sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                break;

                                            default:
                                                l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                                l_UII.AddRange(l_TagUii.GetUIIBytes());
                                                l_CommandsToSend.Add(new Command("Custom Ext Open", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, l_UII.ToArray()),
                                                        null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID451 sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x06, 0x04, 0xE0, 0x02, 0x2B, 0x01, 0x20 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                if (!TagTypeFound)
                                                    TagTypeFound = true;
                                                break;
                                        }
                                        break;
                                    // Code 'I' opens through ISO18000_6C_Direct and then sends one
                                    // read assembled field by field in l_tmp, with the UII
                                    // appended after the payload length. No auto-off or RF-on is
                                    // queued for it.
                                    case 'I':
                                        l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command("Custom Ext Open", m_IntControl.getv4Command(0x30, UHF_CMDs.ISO18000_6C_Direct, l_UII.ToArray()),
                                                null, new CommandInfo.ErrorHandling(true, true)));
                                        // l_tmp is shared by all tags of the call, so it is
                                        // emptied first and no earlier tag's bytes carry over.
                                        l_tmp.Clear();
                                        l_tmp.AddRange(new byte[] { 0x00, 0xA1 });         // configuration word
                                        l_tmp.AddRange(new byte[] { 0xFF, 0xFF });         // mask
                                        l_tmp.Add(0x01);                                   // region bank = USER
                                        // 32 Bit address / offset (BYTE1|BYTE2|...)
                                        l_tmp.AddRange(new byte[] { 0x00, 0x00, 0x00, 0x20 });                                           // address offset
                                        l_tmp.AddRange(new byte[] { 0x00, 0x01 });                                         // 1 byte data payload
                                        l_tmp.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID432.strip sensor_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                m_IntControl.getv4Command(0x30, UHF_CMDs.ISO18000_6C_Direct, l_tmp.ToArray()),
                                                null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // Code 'J' picks its steps by version. Versions 0x30 to 0x33
                                    // queue the full calibration, temperature and pressure
                                    // sequence, 0x34 queues a short ISO18000-6C read, and any
                                    // other version gets nothing.
                                    case 'J':
                                        // Default label, used for version 0x30. The nested switch
                                        // below replaces it for versions 0x31 to 0x33.
                                        string l_sensorString = "TELID44x sensorP-02BA_";
                                        switch (uid.ProductVersion)
                                        {
                                            case ((char)0x30):
                                            case ((char)0x31):
                                            case ((char)0x32):
                                            case ((char)0x33):
                                                switch (uid.ProductVersion)
                                                {
                                                    case ((char)0x31):
                                                        l_sensorString = "TELID44x sensorP-05BA_";
                                                        break;
                                                    case ((char)0x32):
                                                        l_sensorString = "TELID44x sensorP-14BA_";
                                                        break;
                                                    case ((char)0x33):
                                                        l_sensorString = "TELID44x sensorP-30BA_";
                                                        break;
                                                }

                                                if (!l_UhfAutoOffSet)
                                                {
                                                    if (!m_UhfAutoOffPerformed)
                                                        l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                    l_UhfAutoOffSet = true;
                                                }
                                                if (!l_RfOn)
                                                {
                                                    l_CommandsToSend.Add(new Command("Set RF State ON", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x01 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                    l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T4xxChargeTime_ms)));
                                                    l_RfOn = true;
                                                }

                                                l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                                l_UII.AddRange(l_TagUii.GetUIIBytes());
                                                // This open uses the Command constructor without an
                                                // ErrorHandling argument, unlike the other opens in
                                                // this method.
                                                l_CommandsToSend.Add(new Command("Custom Ext Open", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, l_UII.ToArray())));
                                                l_CommandsToSend.Add(new Command("dummy_ext", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x21, 0x04, 0x04, 0xE0, 0x02, 0x23, 0x01, 0xE0 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                if (m_temporalControl != null)
                                                {
                                                    // Calibration is read only while the control's
                                                    // values are missing or not valid, and the cast
                                                    // requires Calibration to be of that type. The six
                                                    // reads differ only in their last byte, which steps
                                                    // by 0x20, from 0x20 up to 0xC0.
                                                    if (m_temporalControl.Calibration == null || !((MSxxxx_CalibrationValues)m_temporalControl.Calibration).IsValid)
                                                    {
                                                        Tracer.WriteLine("TELID 44x calibration still not read --> Read calibration");
                                                        l_CommandsToSend.Add(new Command(string.Format("TELID44x calib1_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x20 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                        l_CommandsToSend.Add(new Command(string.Format("TELID44x calib2_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x40 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                        l_CommandsToSend.Add(new Command(string.Format("TELID44x calib3_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x60 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                        l_CommandsToSend.Add(new Command(string.Format("TELID44x calib4_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x80 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                        l_CommandsToSend.Add(new Command(string.Format("TELID44x calib5_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0xA0 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                        l_CommandsToSend.Add(new Command(string.Format("TELID44x calib6_{0}", Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0xC0 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                    }
                                                }
                                                // Temperature and pressure are read with the same
                                                // frame. Each read comes after its own preparatory
                                                // frame and a 10 ms wait.
                                                l_CommandsToSend.Add(new Command("dummy_ext", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x21, 0x07, 0x04, 0xE0, 0x02, 0x23, 0x04, 0x00 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", "TELID44x sensorT_", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                   m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x39, 0x07, 0x04, 0xE0, 0x02, 0x2F, 0x00, 0x00 }),
                                                   null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("dummy_ext", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x21, 0x07, 0x04, 0xE0, 0x02, 0x23, 0x05, 0x00 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                // Named with the pressure label chosen above. For
                                                // example, version 0x32 on port 1 gives "TELID44x
                                                // sensorP-14BA_01_" followed by the UII in hex.
                                                l_CommandsToSend.Add(new Command(string.Format("{0}{1:X2}_{2}", l_sensorString, l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                   m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x39, 0x07, 0x04, 0xE0, 0x02, 0x2F, 0x00, 0x00 }),
                                                   null, new CommandInfo.ErrorHandling(true, true)));
                                                if (!TagTypeFound)
                                                    TagTypeFound = true;
                                                // Clears the control's stored T44x_TempBytes before
                                                // the queued reads run. m_temporalControl cannot be
                                                // null here, because the null case returned earlier.
                                                m_temporalControl.T44x_TempBytes = null;

                                                break;
                                            // Version 0x34 uses the ISO18000-6C open and a single
                                            // read. Unlike the other 'J' versions, it does not set
                                            // TagTypeFound.
                                            case ((char)0x34):
                                                if (!l_UhfAutoOffSet)
                                                {
                                                    if (!m_UhfAutoOffPerformed)
                                                        l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                    l_UhfAutoOffSet = true;
                                                }
                                                if (!l_RfOn)
                                                {
                                                    l_CommandsToSend.Add(new Command("Set RF State ON", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x01 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));
                                                    l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T4xxChargeTime_ms)));
                                                    l_RfOn = true;
                                                }

                                                l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                                l_UII.AddRange(l_TagUii.GetUIIBytes());
                                                l_CommandsToSend.Add(new Command("ISO18000-6C_Open", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, l_UII.ToArray()),
                                                        null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID442.AL sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                            m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 }),
                                                            null, new CommandInfo.ErrorHandling(true, true)));

                                                break;
                                        }
                                        break;
                                    // Code 'P' queues auto-off but no RF-on, then opens the tag.
                                    // It sends two block writes 320 ms apart, follows the second
                                    // write directly with one named read, and sets TagTypeFound.
                                    case 'P':
                                        if (!l_UhfAutoOffSet)
                                        {
                                            if (!m_UhfAutoOffPerformed)
                                                l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_UhfAutoOffSet = true;
                                        }

                                        l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command("ISO18000-6C_Open", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, l_UII.ToArray()),
                                                null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("ISO18000-6C_BlockWrite", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA6, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x0F, 0x00, 0x03, 0x10, 0x11, 0x00, 0x00, 0x81, 0x00 }),
                                                null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(320)));
                                        l_CommandsToSend.Add(new Command("ISO18000-6C_BlockWrite", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA6, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x0F, 0x20, 0x02, 0x61, 0x00, 0x00, 0x00 }),
                                                null, new CommandInfo.ErrorHandling(true, true)));
                                        l_CommandsToSend.Add(new Command(string.Format("TELID412+Fuji sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x0F, 0x31, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                        if (!TagTypeFound)
                                            TagTypeFound = true;
                                        break;
                                    // Code 'Z' opens the tag after auto-off and RF-on, then reads
                                    // according to version '0' to '3'. TagTypeFound is set after
                                    // the version switch, so it is set even for a version that
                                    // queued no read.
                                    case 'Z':
                                        if (!l_UhfAutoOffSet)
                                        {
                                            if (!m_UhfAutoOffPerformed)
                                                l_CommandsToSend.Add(new Command("Set AutoOff", m_IntControl.getv4Command(0x10, Reader_CMDs.AutoOffUhf, SensorCommandBytes.setAutoOffUhfParams),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_UhfAutoOffSet = true;
                                        }
                                        if (!l_RfOn)
                                        {
                                            l_CommandsToSend.Add(new Command("Set RF State ON", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                            l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T4xxChargeTime_ms)));
                                            l_RfOn = true;
                                        }
                                        l_UII.AddRange(new byte[] { 0x01, 0x00 });     // access info field + password length
                                        l_UII.AddRange(l_TagUii.GetUIIBytes());
                                        l_CommandsToSend.Add(new Command("ISO18000-6C_Open", m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, l_UII.ToArray()),
                                                null, new CommandInfo.ErrorHandling(true, true)));
                                        switch (uid.ProductVersion)
                                        {
                                            // Version '0' queues the same two frames, with the
                                            // same 350 ms wait between them, as group 'K' code
                                            // 'B'.
                                            case '0':
                                                l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(350)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID412+Rocky100+TMP121 sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())), m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '1':
                                                l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x81, 0xFA, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(100)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID412+Rocky100+ADS1118 sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0xFA, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '2':
                                                l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x22, 0x00, 0x01 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID412+Rocky100+BME280 sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x04 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '3':
                                                // Version '3' sends the same two frames as group 'K'
                                                // code 'K', including the false first error-handling
                                                // flag on the read.
                                                l_CommandsToSend.Add(new Command("dummy_ext_iso18000",
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0A, 0x2D, 0x02, 0x00, 0x02 }),
                                                    null, new CommandInfo.ErrorHandling(true, true)));
                                                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                                l_CommandsToSend.Add(new Command(string.Format("TELID412+Rocky100+ADXL362 sensor_{0:X2}_{1}", l_currentAntennaPortNumber, Converter.HEXString.FromByteArray(l_TagUii.GetUIIBytes())),
                                                    m_IntControl.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0B, 0x08, 0x00, 0x00, 0x03 }),
                                                    null, new CommandInfo.ErrorHandling(false, true)));
                                                break;
                                        }
                                        if (!TagTypeFound)
                                            TagTypeFound = true;
                                        break;
                                }
                                break;
                        }
                    }
                }
            }

            // Queued once after all tags if any tag set TagTypeFound: close the extended custom
            // session, switch RF off and wait 100 ms.
            if (TagTypeFound)
            {
                l_CommandsToSend.Add(new Command("Custom Ext Close", m_IntControl.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x01}),
                        null, new CommandInfo.ErrorHandling(true, true)));
                l_CommandsToSend.Add(new Command("Set RF State OFF", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x00 }),
                        null, new CommandInfo.ErrorHandling(true, true)));
                l_CommandsToSend.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(100)));
            }

            // A configured pause is appended after all reads and closing steps of this report.
            // With TurnOfFieldDuringPauseEnabled, the field is switched off first. A pause of zero
            // or less adds nothing.
            if (m_Settings.PauseBetweenScans_ms > 0)
            {
                if (m_Settings.TurnOfFieldDuringPauseEnabled)
                    l_CommandsToSend.Add(new Command("Set RF State OFF", m_IntControl.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { 0x10, 0x00 }),
                            null, new CommandInfo.ErrorHandling(true, true)));

                // This WAIT uses the constructor that takes only a name and a wait time, with no
                // frame argument.
                l_CommandsToSend.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(m_Settings.PauseBetweenScans_ms)));
            }

            // A name-only command queued last, so it runs after every read, closing step and pause
            // of this report.
            l_CommandsToSend.Add(new Command("get TELID Sensor values completed"));

            // Checked again because disposal may have begun while the batch was being built,
            // including during the blocking Dispatcher.Invoke. If it has, the whole batch is
            // discarded.
            if (!m_Disposing)
                m_IntControl.StartSendingCommands(l_CommandsToSend);

            // Logged whether or not the batch was actually handed over for sending.
            Tracer.WriteLine("Start get Sensor values");
        }
        #endregion
    }
}
