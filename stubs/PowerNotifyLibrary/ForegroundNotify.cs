// Stand-in for ForegroundNotify of PowerNotifyLibrary.dll, an outside library no package registry
// serves. The app only declares a field of this type and never creates it, so the class is empty.
namespace PowerNotifyLibrary
{
    /// <summary>
    /// The type of MainWindow's unused foregroundNotifyHelper field.
    /// </summary>
    public class ForegroundNotify
    {
    }
}
