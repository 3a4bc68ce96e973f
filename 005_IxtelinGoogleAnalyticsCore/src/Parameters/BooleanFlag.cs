namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    /// <summary>
    /// Represents boolean flag.
    /// </summary>
    public enum BooleanFlag : byte
    {
        False = 0,
        True
    }
}
