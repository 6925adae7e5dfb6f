// Stand-in for InControl: BindingListenOptions (only named by src/InControl/BindingSourceListener; no member is used).
namespace InControl
{
    public class BindingListenOptions
    {
    }
}
