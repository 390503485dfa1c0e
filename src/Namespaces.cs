// Namespaces that only using lines name (AlohaFSM.cs, PlayerLocator.cs, AlohaGuiWorldSelector.cs);
// nothing of theirs is used.
namespace App
{
}

namespace Aloha.Serialize
{
}

namespace Aloha.PlayerPrefs
{
}
