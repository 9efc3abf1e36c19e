namespace DotNetCommon.Structs
{
    /// <summary>
    /// The network device that the device-browsing events of EventAggregator carry. The sources
    /// only pass it through those events and read none of its members, so it declares none.
    /// </summary>
    public struct NetworkDevice
    {
    }
}
