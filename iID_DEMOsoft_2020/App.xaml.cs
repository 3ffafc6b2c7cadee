/*
 * Switches which language's strings the application uses by moving the matching dictionary to the
 * end of the application's merged dictionaries. WPF searches merged dictionaries from last to
 * first, so keys in the moved dictionary win over the same keys elsewhere.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace iID_DEMOsoft_2020
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public partial class App : Application
    {
        public static void SelectUICulture(string _culture)
        {
            // Copy the dictionaries into a list first, because the live collection is changed at
            // the end of this method.
            List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in Current.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }
            // Built to match Source.OriginalString exactly; for example "en" gives
            // "Language\StringResources.en.xaml".
            string requestedCulture = string.Format("Language\\StringResources.{0}.xaml", _culture);
            ResourceDictionary resourceDictionary = null;
            foreach(ResourceDictionary d in dictionaryList)
            {
                if(d.Source.OriginalString == requestedCulture)
                {
                    resourceDictionary = d;
                    break;
                }
            }
            // An unknown culture falls back to the German dictionary.
            if(resourceDictionary == null)
            {
                requestedCulture = "Language\\StringResources.de.xaml";
                resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);
            }

            // If neither dictionary is loaded, the resources stay as they are.
            if (resourceDictionary != null)
            {
                // Remove and then Add moves the dictionary to the last position, so it takes
                // priority.
                Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }
    }
}
