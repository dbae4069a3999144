// Stands in for Taobao's .NET SDK: namespaces that src/ names in using directives but takes no type from.
namespace TopSdk.Util { internal static class NamespaceMarker { } }
namespace TopSdk.Request { internal static class NamespaceMarker { } }
namespace TopSdk.Response { internal static class NamespaceMarker { } }
namespace TopSdk.Response.Domain { internal static class NamespaceMarker { } }
namespace TopSdk.Common { internal static class NamespaceMarker { } }
namespace TopSdk.Model { internal static class NamespaceMarker { } }
namespace TopSdk { internal static class NamespaceMarker { } }
namespace TopSdkWrapper { internal static class NamespaceMarker { } }
namespace Top.Api.Parser { internal static class NamespaceMarker { } }
namespace Top.Api.Services { internal static class NamespaceMarker { } }
namespace Top.Api.DataObject { internal static class NamespaceMarker { } }
namespace Top.Schema.Handler { internal static class NamespaceMarker { } }
namespace Top.Schema.Service { internal static class NamespaceMarker { } }
namespace Top.Schema.Service.Vo { internal static class NamespaceMarker { } }
namespace Top.Schema.Service.Request { internal static class NamespaceMarker { } }
namespace Top.Schema.Service.Response { internal static class NamespaceMarker { } }
