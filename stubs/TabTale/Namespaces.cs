// Stand-in for the TabTale framework: namespaces the game imports without using a type of theirs.
namespace TabTale.MenuCore
{
}

namespace TabTale.Plugins.Ga
{
}

namespace TabTale.Plugins.GoogleMobileVer3
{
}
