// Namespaces of the application that the editor imports but takes no type from.

namespace ABPDErrorReporter { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.BatchOperationAccess { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Configurator { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.ConfiguratorCommon { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.DAL { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.EditorCommon { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.EventListManager { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Exceptions { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.HelpSystem { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.IconCacheManager { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Operations.AccessControl { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Operations.Calculations { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Operations.CommandProcessor { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Operations.Configuration.Layout { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Operations.Dialog { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Operations.UnitNameManager { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.RecipeTextGenerator { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.SchemeTreeManager { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.SynchronizationHelper { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.Types.Serialization { internal static class NamespaceMarker { } }
namespace BelneLia.BatchPlus.TypesSimple { internal static class NamespaceMarker { } }
namespace BelneLia.Platform.ResourceDialogs { internal static class NamespaceMarker { } }
namespace BelneLia.Platform.ResourceDialogs.wpf.ConfigUI { internal static class NamespaceMarker { } }
namespace BelneLia.Plus.Types { internal static class NamespaceMarker { } }
