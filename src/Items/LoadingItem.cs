using Quasar;

namespace FiringRange2.Items
{
    /// <summary>
    /// Loading indicator that LoadingSection adds to its scene while the stage loads.
    /// </summary>
    class LoadingItem : RenderItem
    {
    }
}
