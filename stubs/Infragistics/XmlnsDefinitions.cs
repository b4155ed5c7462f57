// Stand-in for the Infragistics XAML namespace mapping: maps http://infragistics.com/Windows onto the stand-in controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/Windows", "Infragistics.Windows.Controls")]
[assembly: XmlnsDefinition("http://infragistics.com/Windows", "Infragistics.Windows.Ribbon")]
