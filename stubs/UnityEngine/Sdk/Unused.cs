// Stand-in for the GameAnalytics SDK and the Stores plugin: the scripts import these namespaces
// (GameAnalyticsSDK, Stores, Stores.Singletons) but call nothing in them; one empty class each.
namespace GameAnalyticsSDK
{
	public class GameAnalytics { }
}

namespace Stores
{
	public class StoresStandIn { }
}

namespace Stores.Singletons
{
	public class SingletonsStandIn { }
}
