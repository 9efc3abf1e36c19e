namespace DotNetCommon.Structs
{
    /// <summary>
    /// The network device that the device-browsing events of EventAggregator carry. The program
    /// only passes it through those events and reads none of its members, so it declares none.
    /// </summary>
    public struct NetworkDevice
    {
    }
}
