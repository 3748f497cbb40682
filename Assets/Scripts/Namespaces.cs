// These namespaces are imported by some files but nothing from them is used: they only need to exist.
namespace RENTELIO.Social { }
namespace VeldaLin.Common { }
namespace VeldaLin.Wii { }
namespace VeldaLin.Iphone { }
