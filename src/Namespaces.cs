// Namespaces that files of the game name in their using lines but whose classes they don't use.
namespace Calnolio { }
namespace CodeControl { }
namespace Lander { }
namespace BuildingFunctionality { }
namespace Perk { }
namespace TechTree { }
namespace Gameplay { }
namespace ModMapConfig { }
namespace AbilitySystem { }
namespace calnelio.Scene { }
