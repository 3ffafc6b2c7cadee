/*
 * Collects the log of every sensor panel in the scroll area, lets the user pick CSV or XML in a
 * modal dialog, and writes one file per tag into a fixed documents subfolder. The click handler
 * pauses the reader search, gathers logs through GetTELIDLogInfo, and then calls SaveToCSV or
 * SaveToXML. Both save methods build names with GetLogFileName and ask before reusing an existing
 * name. They return only the names that were written, and the handler reports those in a message
 * box. Every step is wrapped in its own try/catch so that a failure is traced and the search is
 * still restarted afterwards.
 */
using SharedClasses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using microsensys.DevTools;
using System.Xml.Serialization;
using Control_SENSORdemo.SecondaryControls;
using Control_SENSORdemo.Properties;

namespace Control_SENSORdemo
{
    /// <summary>
    /// Interaction logic for SensorDemoUserControl.xaml
    /// </summary>
    public partial class SensorDemoUserControl : UserControl
    {
        /// <summary>
        /// Delegate used to force the removal of an element
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        public delegate void ForceRemoveEventHandler(object sender);

        /// <summary>
        /// Method called when Button_SaveFile is clicked, with this method the file saving proccess starts
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Args of this event</param>
        private void Button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            // Runs the whole save as a sequence: pause the search, collect, ask, write, report,
            // redraw the graphs, then resume the search.
            Tracer.WriteLine("Save Log button pressed");
            //First we need to know if the search is enabled to see if we have to stop the automatic search or we don't change anything
            bool isEnabled = false;
            // This try is separate from the main one, so a failure while pausing still lets the
            // save go ahead.
            try
            {
                if (IsSearchEnabled == true) //If the reader search is enabled
                {
                    // The same handler is called again at the end to restart the search, so the
                    // two calls have to stay paired through isEnabled.
                    this.Button_Start_Click(null, null); //Pause the reader search
                    isEnabled = true; //Save it for other methods
                    Tracer.WriteLine("Procedure paused from Save button"); //Set a trace
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }

            // Any exception from collecting, from the dialog or from reporting lands in the catch
            // below, which shows a generic error; the resume step after it still runs.
            try
            {
                List<TELIDLogInfo> toLog = new List<TELIDLogInfo>();
                toLog.AddRange(GetTELIDLogInfo()); //Make this actions as needed
                // With no panel returning a log, the dialog is skipped and only the warning is
                // shown.
                if (toLog.Count > 0)
                {
                    //Call the saving window and then choose what to do in call done
                    //This window will show the saving path and let you select the Saving file type
                    string basepath = microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + @"\" + "iID DemoSoft 2013";
                    // Failures while preparing folders are swallowed so that the dialog still
                    // opens.
                    try
                    {
                        if (microsensys.DevTools.Folder.Exists(basepath))
                        {
                            //Delete folder
                            DirectoryInfo diHidden = new DirectoryInfo(basepath);
                            diHidden.Attributes = diHidden.Attributes & ~FileAttributes.ReadOnly;
                            diHidden.Delete(true);
                        }
                    }
                    catch { }
                    try
                    {
                        if (!microsensys.DevTools.Folder.Exists(Folder.SpecialFolders.MicrosensysDocuments+"iID® DEMOsoft 2020\\SENSORdemo"))
                        {
                            microsensys.DevTools.Folder.Create(Folder.SpecialFolders.MicrosensysDocuments + "iID® DEMOsoft 2020\\SENSORdemo");
                            Tracer.WriteLine("Folder created: " + Folder.SpecialFolders.MicrosensysDocuments + "iID® DEMOsoft 2020\\SENSORdemo");
                        }
                    }
                    catch { }
                    // The dialog only displays the path; the folder passed to the save methods
                    // below is built separately from the same expression, so both must be changed
                    // together.
                    Save.WindowSave iw = new Save.WindowSave(Folder.SpecialFolders.MicrosensysDocuments + "iID® DEMOsoft 2020\\SENSORdemo");
                    iw.Owner = WindowOwner;
                    // A window closed without OK leaves DialogResult unset, so ShowDialog returns
                    // false and nothing is written.
                    if (iw.ShowDialog().Value)
                    {
                        List<string> savedFiles = new List<string>();
                        //Option selected, check it and save the file
                        if (iw.IsCSVSelected) //Save the Logs in CSV format
                        {
                            savedFiles.AddRange(SaveToCSV(toLog.ToArray(), Folder.SpecialFolders.MicrosensysDocuments + "iID® DEMOsoft 2020\\SENSORdemo"));
                        }
                        else //Save the Logs in XML format
                        {
                            savedFiles.AddRange(SaveToXML(toLog.ToArray(), Folder.SpecialFolders.MicrosensysDocuments + "iID® DEMOsoft 2020\\SENSORdemo"));
                        }
                        // An empty list means every file was cancelled, skipped or failed, because
                        // the save methods add a name only after writing it.
                        if (savedFiles.Count > 0)
                        {
                            string msg = string.Format("{0} Files saved under \"{1}\":\n", savedFiles.Count, Folder.SpecialFolders.MicrosensysDocuments + "iID® DEMOsoft 2020\\SENSORdemo");
                            for (int i = 0; i < savedFiles.Count; i++)
                            {
                                // For example, with 12 saved files, names 0 to 9 are listed, each
                                // followed by a newline, and then "..." is appended at index 10.
                                if (i >= 10) //Just show 10 items per message
                                {
                                    msg += "...";
                                    break;
                                }
                                msg += "- " + savedFiles[i];
                                if (i != savedFiles.Count - 1)
                                {
                                    msg += "\n";
                                }
                            }
                            MessageBox.Show(WindowOwner, msg, "Operation completed", MessageBoxButton.OK, MessageBoxImage.Information);
                            Tracer.WriteLine("File saved");
                        }
                        else
                        {
                            MessageBox.Show(WindowOwner, "No file saved. Please try again", "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
                            Tracer.WriteLine("No file saved");
                        }

                    }
                }
                else
                {
                    MessageBox.Show(WindowOwner, "No data to save. Please scan a TELID®", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Tracer.WriteLine("LogInfo Array empty!");
                }

                // Redraws every panel's graphs after the modal dialogs, whether or not anything
                // was saved.
                foreach (Control4Var panel in this.panelScroll.Children)
                {
                    panel.UpdateGraphs();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
                MessageBox.Show(WindowOwner, "Error while saving!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            //Finally we need to restore the reader search if it was enabled
            try
            {
                // Resumes only when this handler did the pausing, so a search the user had already
                // stopped stays stopped.
                if (isEnabled == true)
                {
                    this.Button_Start_Click(null, null); //Stars the read again
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Gets the TELIDLogInfo Array
        /// </summary>
        /// <returns>TELIDLogInfo Array</returns>
        private TELIDLogInfo[] GetTELIDLogInfo()
        {
            // Builds the log list from the panels in their on-screen order; each log is stamped
            // with the reader ID and a save time.
            List<TELIDLogInfo> tmp = new List<TELIDLogInfo>(); //List because is faster -> we don't need to preallocate memory for every finded Panel
            TELIDLogInfo tmpLogInfo;
            // A single timestamp is taken before the loop, so all files of one save carry the same
            // save time and the same date part in their names.
            DateTime saveTime = DateTime.Now;
            //Iterate with the Scroll Pane panels
            foreach (Control4Var controlPanel in panelScroll.Children)
            {
                tmpLogInfo = controlPanel.GetLogInfo();
                // Panels that return no log are left out, so the result can be shorter than the
                // number of panels, or empty.
                if (tmpLogInfo != null)
                {
                    tmpLogInfo.SoftwareName = "iID® DEMOsoft: SENSORdemo";
                    tmpLogInfo.SoftwareVersion = "v1.1.7";
                    tmpLogInfo.ReaderID = labelReaderID.Content.ToString(); //For the Reader ID use the one included in the Control
                    // This exact format is later parsed again by GetLogFileName to build the file
                    // name.
                    tmpLogInfo.SaveTime = saveTime.ToString("yyyy-MM-dd HH:mm:ss"); //Fill the SaveTime field
                    tmp.Add(tmpLogInfo);
                }
            }
            //Make a fixed array
            return tmp.ToArray();
        }

        /// <summary>
        /// Saves the toLog Array into the _path folder in the xml format
        /// </summary>
        /// <param name="_toLog">TELIDLogInfo array to be saved</param>
        /// <param name="_path">Path to save the files, no filenames just the path. The path must exist</param>
        /// <returns>Saved file names</returns>
        private string[] SaveToXML(TELIDLogInfo[] _toLog, string _path)
        {
            // Writes each log with the XML serializer, one file per log, and returns the names
            // that were written, without the folder.
            Tracer.WriteLine("XML selected to Save");
            List<string> tmp = new List<string>();
            string fileName = "";
            foreach (TELIDLogInfo li in _toLog)
            {
                try
                {
                    // Any exception for one log, including one from name building, is caught at
                    // the end of this iteration, so the remaining logs are still tried.
                    fileName = GetLogFileName(li);
                    fileName += ".xml"; //Add the XML extension
                    if (microsensys.DevTools.File.Exists(_path + @"\" + fileName))
                    {
                        Tracer.WriteLine("File already exists -> Override?");
                        MessageBoxResult mbr = MessageBox.Show(WindowOwner, "The file " + fileName + " already exists. Do you want overwrite it?"
                            + "\n(If you choose no, a number will be added to the file name)", "File Exist", MessageBoxButton.YesNoCancel, MessageBoxImage.Question); //Show YesNoCancel
                        // The block is empty on purpose: leaving fileName unchanged lets the write
                        // below use the existing name.
                        if (mbr == MessageBoxResult.Yes) //Yes, rewrite file
                        {
                            //Write file
                        }
                        else if (mbr == MessageBoxResult.No) //No, rename the file
                        {
                            // Tries "name (1).xml" up to "name (99).xml" and stops at the first
                            // free one; when all 99 exist, the loop ends with i equal to 100.
                            int i = 1;
                            // Strips the extension added above so that the counter goes before it.
                            string prefix = fileName.Substring(0, fileName.LastIndexOf(".xml"));
                            for (i = 1; i < 100; i++) //Count 1 - 99
                            {
                                fileName = string.Format("{0} ({1}).xml", prefix, i);
                                if (!microsensys.DevTools.File.Exists(_path + @"\" + fileName))
                                {
                                    break;
                                }
                            }
                            if (i == 100) //No free filename, give a message but continue with the following Log file
                            {
                                // The warning shows the base name without the extension or a
                                // counter.
                                MessageBox.Show(WindowOwner, "Could not save the file! Please delete some Log files with name: " + GetLogFileName(li), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                continue; //Skip this execution
                            }
                        }
                        else //Cancel
                        {
                            continue; //Skip this execution
                        }
                    }
                    // Only a true result from the serializer counts the file as saved.
                    bool result = microsensys.DevTools.Serializer.XML.SaveToXML<TELIDLogInfo>(_path + @"\" + fileName, li);
                    if (result)
                    {
                        tmp.Add(fileName);
                        Tracer.WriteLine("File saved: " + _path + @"\" + fileName);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine("Exception saving file: " + fileName);
                    Tracer.WriteLine(ex.ToString());
                    Tracer.WriteLine(ex.StackTrace);
                }
            }
            return tmp.ToArray();
        }

        /// <summary>
        /// Saves the toLog Array into the _path folder in the csv format
        /// </summary>
        /// <param name="_toLog">TELIDLogInfo array to be saved</param>
        /// <param name="_path">Path to save the files, no filenames just the path. The path must exist</param>
        /// <returns>Saved file names</returns>
        private string[] SaveToCSV(TELIDLogInfo[] _toLog, string _path)
        {
            // Writes each log as a CSV table with a short header block, one file per log, and
            // returns the names that were written.
            Tracer.WriteLine("CSV selected to Save");
            List<string> tmp = new List<string>();
            string fileName = "";
            foreach (TELIDLogInfo li in _toLog)
            {
                try
                {
                    fileName = GetLogFileName(li);
                    fileName += ".csv"; //Add the CSV extension
                    // The existing-file dialog and numbering work the same way as in SaveToXML,
                    // only with the .csv extension.
                    if (microsensys.DevTools.File.Exists(_path + @"\" + fileName))
                    {
                        Tracer.WriteLine("File already exists -> Override?");
                        MessageBoxResult mbr = MessageBox.Show(WindowOwner, "The file " + fileName + " already exists. Do you want overwrite it?"
                            + "\n(If you choose no, a number will be added to the file name)", "File Exist", MessageBoxButton.YesNoCancel, MessageBoxImage.Question); //Show YesNoCancel
                        if (mbr == MessageBoxResult.Yes) //Yes, rewrite file
                        {
                            //Write file
                        }
                        else if (mbr == MessageBoxResult.No) //No, rename the file
                        {
                            int i = 1;
                            string prefix = fileName.Substring(0, fileName.LastIndexOf(".csv"));
                            for (i = 1; i < 100; i++) //Count 1 - 99
                            {
                                fileName = string.Format("{0} ({1}).csv", prefix, i);
                                if (!microsensys.DevTools.File.Exists(_path + @"\" + fileName))
                                {
                                    break;
                                }
                            }
                            if (i == 100) //No free filename, give a message but continue with the following Log file
                            {
                                MessageBox.Show(WindowOwner, "Could not save the file! Please delete some Log files with name: " + GetLogFileName(li), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                continue; //Skip this execution
                            }
                        }
                        else //Cancel
                        {
                            continue; //Skip this execution
                        }
                    }
                    string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator; //Returns ";" or "," depending on the regional settings of this PC. IMPORTANT FOR EXCEL TO OPEN THE CSV FILE CORRECTLY!
                    // FileMode.Create truncates an existing file, which is what makes the Yes
                    // answer above an overwrite.
                    using (StreamWriter sw = new StreamWriter(System.IO.File.Open(_path + @"\" + fileName, FileMode.Create), Encoding.UTF8)) //New: Use UTF8 to write Letters with accent mark (Québec, Français)
                    {
                        sw.AutoFlush = true; //The data are written into the file system when each sw.Write is called and not only when sw.Close() is called
                        //Write header
                        sw.WriteLine("iID® DEMOsoft 2020 SENSORdemo Logging File");
                        // The format arguments are reversed, so {1} is the separator and {0} is
                        // the value, giving label, separator, value.
                        sw.WriteLine(string.Format("Version{1}{0}", "v1.1.7", separator));
                        sw.WriteLine("");
                        // D4 pads the serial to four digits, so 42 is written as 0042; this
                        // requires an integral serial number.
                        sw.WriteLine(string.Format("Ser. number{1}{0:D4}", li.SerialNumber, separator));
                        sw.WriteLine(string.Format("Type{1}{0}", li.Type, separator));
                        sw.WriteLine(string.Format("Product Info{1}{0}", li.ProductInfo, separator));
                        sw.WriteLine(string.Format("Save Time{1}{0}", li.SaveTime, separator));
                        sw.WriteLine(string.Format("Reader ID{1}{0}", li.ReaderID, separator));
                        sw.WriteLine("");
                        sw.WriteLine("Values:");
                        // A log with no measurements still produces a file that holds only the
                        // header block, and it is reported as saved.
                        if (li.ValueList.Count > 0)
                        {
                            string headers = "Number" + separator + "Timestamps (Local Time)" + separator + "AntennaNum";
                            // The header gets one Axis/Value/Unit triple per value of the first
                            // measurement, while each row writes as many triples as its own Values
                            // list holds.
                            for (int i = 0; i < li.ValueList[0].Values.Count; i++)
                            {
                                headers += separator + "Axis" + separator + "Value" + separator + "Unit";
                            }
                            // The RSSI column exists only when Platform.IsMSSComputer is true, and
                            // the same check is made for every row so that header and rows match.
                            if (microsensys.DevTools.Platform.IsMSSComputer)
                            {
                                headers += separator + "RSSI [dBm]";
                            }
                            sw.WriteLine(headers);
                            //Write the values
                            foreach (Measurement meas in li.ValueList)
                            {
                                string row = string.Format("{0}{3}{1}{3}{2}", meas.Num, meas.Timestamp, meas.AntNumber, separator);
                                foreach (ValueInfo vi in meas.Values)
                                {
                                    row += string.Format("{3}{0}{3}{1}{3}{2}", vi.Axis, vi.Value, vi.Unit, separator);
                                }
                                if (microsensys.DevTools.Platform.IsMSSComputer)
                                {
                                    // A NaN reading leaves the cell empty but still writes the
                                    // separator, so the columns stay aligned.
                                    if(!double.IsNaN(meas.RSSIvalue))
                                    {
                                        // The 00.0 format gives at least two integer digits and
                                        // one decimal, so 7.4 becomes 07.4; the decimal mark
                                        // follows the current culture.
                                        row += separator + string.Format("{0:00.0}", meas.RSSIvalue);
                                    }
                                    else
                                    {
                                        row += separator;
                                    }
                                }
                                sw.WriteLine(row);
                            }
                        }
                        // Added only after all lines are written inside the using block; an
                        // exception before this point leaves the name out of the result.
                        tmp.Add(fileName);
                        Tracer.WriteLine("File saved: " + _path + @"\" + fileName);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine("Exception saving file: " + fileName);
                    Tracer.WriteLine(ex.ToString());
                    Tracer.WriteLine(ex.StackTrace);
                }
            }
            return tmp.ToArray();
        }

        /// <summary>
        /// Returns the file name to save a TELIDLogInfo object depending on its type and the serial number
        /// </summary>
        /// <param name="_logInfo">TELIDLogInfo that will be saved</param>
        /// <returns>Filename to save this TELIDLogInfo</returns>
        private string GetLogFileName(TELIDLogInfo _logInfo)
        {
            //Super easy! - just "4digit_SensorTypeWithout_i_i_sym200 _YYYY-MM-dd_HH-mm"
            string retVal = ""; //4Digit
            // Builds names such as "42_X_" followed by the date and time for a serial of 42 and a
            // Type of "X - description", without zero padding.
            retVal += _logInfo.SerialNumber.ToString() + "_";
            // If Type has no " - ", IndexOf returns -1 and Substring throws; the calling save
            // method catches this, and that log is skipped.
            int index = _logInfo.Type.IndexOf(" - ");
            retVal += _logInfo.Type.Substring(0, index) + "_"; //No need to remove i_i_sym200
            DateTime dtm;
            // SaveTime is normally the "yyyy-MM-dd HH:mm:ss" string set in GetTELIDLogInfo, so
            // parsing succeeds and the name matches the time written into the file.
            if (!DateTime.TryParse(_logInfo.SaveTime, out dtm)) //This string already comes in ISO format but we change it to not have annoying ":" inside the name
            {
                dtm = DateTime.Now; //"Invent" the dateTime if it wasn't parsed
            }
            // Dashes replace colons, which Windows file names cannot contain; since seconds are
            // dropped, two saves within the same minute produce the same name and trigger the
            // overwrite question.
            retVal += dtm.ToString(@"yyyy-MM-dd_HH-mm");
            return retVal;
        }


    }
}
