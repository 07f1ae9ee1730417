// Namespaces that the code names only in "using" lines; nothing inside them is used. Each needs
// one type to exist.

namespace Core.Controller
{
    internal static class NamespaceMarker { }
}

namespace Core.Int.ISOModel
{
    internal static class NamespaceMarker { }
}

namespace Core.Entities
{
    internal static class NamespaceMarker { }
}

namespace Core.Log
{
    internal static class NamespaceMarker { }
}

namespace Core.AppException.Report
{
    internal static class NamespaceMarker { }
}

namespace Core.Utilities.Exceptions
{
    internal static class NamespaceMarker { }
}

namespace Core.DAL.CBS
{
    internal static class NamespaceMarker { }
}

namespace Core.DAL.Utilities
{
    internal static class NamespaceMarker { }
}

namespace Core.DAL.Utils
{
    internal static class NamespaceMarker { }
}

namespace RtgsWeb.Reports.DataSets
{
    internal static class NamespaceMarker { }
}

namespace RtgsWeb.PageAccessLogAfis
{
    internal static class NamespaceMarker { }
}
