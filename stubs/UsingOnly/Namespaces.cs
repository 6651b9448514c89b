// Stand-ins for outside packages that files of the game name in using lines but never call:
// a namespace each, holding only an internal marker type (an empty namespace does not reach another assembly). RTS camera assets, Hover UI kit.
namespace RTSCamera { internal static class NamespaceMarker { } }
namespace RTS_Cam { internal static class NamespaceMarker { } }
namespace Hover.Common.Util { internal static class NamespaceMarker { } }
// Rewired input, SteamVR, ClassTypeReference, recyclable scroll view, Lean Touch, Unity's 3D Game Kit, CRB, Battlehub gizmos, Curvy splines.
namespace Rewired { internal static class NamespaceMarker { } }
namespace Valve.VR { internal static class NamespaceMarker { } }
namespace TypeReferences { internal static class NamespaceMarker { } }
namespace PolyAndCode.UI { internal static class NamespaceMarker { } }
namespace Lean.Touch { internal static class NamespaceMarker { } }
namespace Gamekit3D { internal static class NamespaceMarker { } }
namespace CRB { internal static class NamespaceMarker { } }
namespace Battlehub.RTGizmos { internal static class NamespaceMarker { } }
namespace FluffyUnderware.Curvy { internal static class NamespaceMarker { } }
