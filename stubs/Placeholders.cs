// Stand-ins for namespaces the scripts import but take nothing from: Pixelplacement (Surge) and
// Spine.Unity.Examples. Each holds one empty class so the using directives resolve.
namespace Pixelplacement
{
    public static class Tween
    {
    }
}

namespace Spine.Unity.Examples
{
    public static class SpineExamples
    {
    }
}
