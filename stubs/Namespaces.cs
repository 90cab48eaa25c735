// Stand-ins for libraries the game names in using lines but whose members it does not call
// (Google Play Games, Voxel Busters, UnityEngine.Events, .Assertions, .iOS): empty namespaces.
namespace GooglePlayGames {
	internal class None {
	}
}

namespace GooglePlayGames.BasicApi {
	internal class None {
	}
}

namespace VoxelBusters.NativePlugins {
	internal class None {
	}
}

namespace UnityEngine.Events {
	internal class None {
	}
}

namespace UnityEngine.Assertions {
	internal class None {
	}
}

namespace UnityEngine.iOS {
	internal class None {
	}
}
