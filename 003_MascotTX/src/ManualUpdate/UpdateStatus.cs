namespace Mascot_TX.ManualUpdate
{
    /// <summary>
    /// The updatecheck status of an app in the server's answer: "noupdate" or anything else.
    /// </summary>
    public enum UpdateStatus
    {
        NoUpdate,
        Update
    }
}
