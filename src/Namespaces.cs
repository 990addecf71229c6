// Namespaces that the project's files import while nothing they use from them is in the build yet.
namespace Sollevik.Utility.Curves { }
namespace Sollevik { }
namespace Sollevik.Math { }
namespace Sollevik.Core.UniqueID { }
namespace Essentials.Crossplatform.WebRequests.HODL { }
namespace Adobe.Substance.Input { }
namespace UnityEngine.SocialPlatforms { }
namespace Sollevik.VoxelGen.Generators { }
namespace Unity.Mathematics { }
namespace UnityEngine.Jobs { }
namespace UnityEngine.UIElements { }
namespace UnityEngine.Rendering.VirtualTexturing { }
namespace PritaRel.UISystem { }
namespace UnityEngine.Assertions { }
