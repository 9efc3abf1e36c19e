// The class id below is the one the program creates the service with; the rest of the service's
// type library is not in the sources.
namespace DSECore
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass of the background bus service. It carries only the class id; its members are
    /// reached through the DSBusService interface.
    /// </summary>
    [ComImport]
    [Guid("1BB2CAF7-8881-4CE8-B16A-3CA37C7C6F33")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DSBusServiceClass
    {
    }
}
