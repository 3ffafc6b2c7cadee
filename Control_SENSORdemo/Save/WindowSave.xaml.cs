/*
 * Implements a modal dialog that shows the target folder and the naming pattern and offers a CSV
 * or XML choice. The caller reads IsCSVSelected after ShowDialog returns true, and OK or Enter are
 * the only paths that set that result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Control_SENSORdemo.Save
{
    /// <summary>
    /// Interaction logic for WindowSave.xaml
    /// </summary>
    public partial class WindowSave : Window
    {

        /// <summary>
        /// Gets if the CSV Saving option is selected
        /// </summary>
        public bool IsCSVSelected
        {
            get
            {
                // IsChecked is a nullable bool; the constructor checks CSV, so one of the two
                // grouped radio buttons always holds a value.
                return radioButton_CSV.IsChecked.Value;
            }
        }

        /// <summary>
        /// Gets if the XML Saving option is selected
        /// </summary>
        public bool IsXMLSelected
        {
            get
            {
                return radioButton_XML.IsChecked.Value;
            }
        }

        /// <summary>
        /// Constructor with the path where the files will be saved
        /// </summary>
        /// <param name="_path">Path where the file will be saved</param>
        public WindowSave(string _path)
        {
            // InitializeComponent must run first, because it creates the named elements used
            // below.
            InitializeComponent();
            this.label_Description.Text = "The files will be saved under:\n";
            this.label_Description.Text += "\"" + _path + "\"\n\n";
            this.label_Description.Text += "File names will be formated using the following pattern:\n";
            this.label_Description.Text += "\"TagID_ProductName_YYYY-MM-dd_HH-mm\"";
            // CSV is the default, so pressing Enter right away saves as CSV.
            radioButton_CSV.IsChecked = true;
        }

        /// <summary>
        /// Method called when the OK button is pressed
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Arguments of this event</param>
        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true is what makes ShowDialog return true to the caller.
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Method called when the Cancel button is pressed
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Arguments of this event</param>
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, and the caller
            // then writes nothing.
            this.Close();
        }

        /// <summary>
        /// To close the window by pressing enter key
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Arguments of this event</param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Listens on key-up in the preview phase, so Enter and Escape work whichever control
            // has focus; other keys are ignored.
            switch(e.Key)
            {
                case Key.Return: //Save
                    DialogResult = true;
                    this.Close();
                    break;
                case Key.Escape: //Just close window, like cancel
                    this.Close();
                    break;

            }
        }



    }
}
