// Namespaces the game imports without using any of their types: a using directive needs one type in each.
namespace Quavarel.Saving { internal static class ImportedNamespace { } }
namespace Quavarel.Economy { internal static class ImportedNamespace { } }
namespace Quavarel.Configuration.Adapters { internal static class ImportedNamespace { } }
namespace Quavarel.Externals { internal static class ImportedNamespace { } }
namespace Quavarel.Achievements { internal static class ImportedNamespace { } }
namespace Quavarel.Analytics { internal static class ImportedNamespace { } }
namespace Quavarel.Purchase { internal static class ImportedNamespace { } }
namespace Quavarel.Values { internal static class ImportedNamespace { } }
namespace PrideLin.Analytics { internal static class ImportedNamespace { } }
namespace PrideLin.EAnalytics { internal static class ImportedNamespace { } }
namespace PrideLin.NoAds { internal static class ImportedNamespace { } }
namespace PrideLin.Pool { internal static class ImportedNamespace { } }
namespace PrideLin.Interfaces { internal static class ImportedNamespace { } }
namespace EndlessEngine.LeanAnalytics { internal static class ImportedNamespace { } }
namespace QuavarelExtention { internal static class ImportedNamespace { } }
namespace UltimateRunFramework { internal static class ImportedNamespace { } }
