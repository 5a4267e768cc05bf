// Stand-in for InControl, ModestTree (Zenject), LanteTec and ModelView: the game imports these
// namespaces but uses no type from them.
namespace InControl
{
}

namespace ModestTree
{
}

namespace LanteTec
{
}

namespace ModelView
{
}
