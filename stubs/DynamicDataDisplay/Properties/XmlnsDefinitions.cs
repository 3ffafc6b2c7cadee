// Stand-in for the DynamicDataDisplay chart library: maps its XAML namespace URI onto the CLR namespaces the markup uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts")]
