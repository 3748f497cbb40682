// These namespaces are imported by some files but nothing from them is used: they only need to exist.
namespace RENTELIO.Social
{
	internal static class NamespaceAnchor
	{
	}
}

namespace VeldaLin.Common
{
	internal static class NamespaceAnchor
	{
	}
}

namespace VeldaLin.Wii
{
	internal static class NamespaceAnchor
	{
	}
}

namespace VeldaLin.Iphone
{
	internal static class NamespaceAnchor
	{
	}
}
