// Stand-in for outside namespaces that the sources name in `using` lines and nothing else:
// declared empty so the usings resolve. Nothing in them is used.
namespace Cymetec.GDK.Schema { }
namespace Cymetec.GDK.Schemas { }
namespace Cymetec.GDK.Models { }
namespace Cymetec.GDK.ClientCommunication { }
namespace Cymetec.ShipDestroyer { }
namespace Cymetec.PlatformLogin { }
namespace Slinky { }
namespace TypedCoreCommunication { }
