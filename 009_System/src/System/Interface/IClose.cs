namespace System
{
    /// <summary>
    /// A page that closes through the action its host sets.
    /// </summary>
    public interface IClose
    {
        Action action_close { get; set; }
    }
}
