// Namespaces that the project's files import while nothing they use from them is in the build yet.
namespace Sollevik.Utility.Curves { }
namespace Sollevik { }
namespace Sollevik.Math { }
namespace Sollevik.Utility { }
namespace Sollevik.Core.UniqueID { }
