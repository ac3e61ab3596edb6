// Stand-in for the ribbon library: the library's namespace that the editor imports without taking a type from it.
namespace Infragistics.Windows.Controls { internal static class NamespaceMarker { } }
