// Stand-in for Windows.Foundation.TypedEventHandler of the Windows Runtime, which a net48 build
// cannot reference here; the toast stand-ins' events use it.
namespace Windows.Foundation
{
    /// <summary>
    /// Event handler with a typed sender.
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
