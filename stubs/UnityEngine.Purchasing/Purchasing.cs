// Stand-in for the engine's purchasing module: MenuUiHandler.cs names the namespace and uses
// nothing from it.
namespace UnityEngine.Purchasing
{
}
