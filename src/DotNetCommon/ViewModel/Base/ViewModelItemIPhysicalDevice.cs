using EngineLib;

namespace DotNetCommon.ViewModel.Base
{
    /// <summary>
    /// A drive entry of a device list; a null value stands for a placeholder line such as "no
    /// drives found".
    /// </summary>
    public class ViewModelItemIPhysicalDevice : ViewModelItem<IPhysicalDevice>
    {
        public ViewModelItemIPhysicalDevice(int translationId, IPhysicalDevice value) : base(translationId, value)
        {
        }

        public ViewModelItemIPhysicalDevice(string displayName, IPhysicalDevice value) : base(displayName, value)
        {
        }
    }
}
