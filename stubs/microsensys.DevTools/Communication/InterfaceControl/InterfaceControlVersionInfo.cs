// Stand-in for the vendor library's version label: markup places it with the interface library
// version it was built for; it draws nothing.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation/microsensys.Interfacecontrol", "microsensys.DevTools.Communication.InterfaceControl")]

namespace microsensys.DevTools.Communication.InterfaceControl
{
    public class InterfaceControlVersionInfo : FrameworkElement
    {
        public string ControlLibraryVer { get; set; }
    }
}
