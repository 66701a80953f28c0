/*
 * Status values and the members a host reads to learn a plugin's state, message and visibility.
 */
namespace Common.Plugin.Platform.Common
{
    public enum Status
    {
        Idle,
        Waiting,
        Active,
        Suspended,
        NotResponding,
        Disabled,
        Error,
        Critical,
        Other,
        // Other names plugins use for the states above.
        Running = Active,
        Busy = Active,
        Available = Idle,
        Paused = Suspended
    }

    public interface IStatusQuery
    {
        Status Status { get; set; }
        string StatusMessage { get; }
        bool IsVisible { get; }
    }
}
