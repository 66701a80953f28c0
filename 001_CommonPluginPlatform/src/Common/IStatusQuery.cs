namespace Common.Plugin.Platform.Common
{
    /// <summary>
    /// Current state of a plugin, reported through IStatusQuery.
    /// </summary>
    public enum Status
    {
        Idle,
        Waiting,
        Active,
        Suspended,
        NotResponding
    }

    public interface IStatusQuery
    {
        Status Status { get; set; }
        string StatusMessage { get; }
        bool IsVisible { get; }
    }
}
