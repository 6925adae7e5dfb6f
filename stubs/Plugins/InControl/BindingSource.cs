// Stand-in for InControl: BindingSource (only named by src/InControl/BindingSourceListener; no member is used).
namespace InControl
{
    public abstract class BindingSource
    {
    }
}
