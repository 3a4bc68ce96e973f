/*
 * Declares the value sets used to group, order, filter and label products, reviews and regions;
 * several are parameters of the client interface.
 */
namespace Ixtelin.VR
{
    /// <summary>
    /// None is declared first, so it has the value 0 and is the default of an unset field; Approval
    /// is 1 and Disapproval 2.
    /// </summary>
    public enum ApprovalStatuses
    {
        None,
        Approval,
        Disapproval
    }

    /// <summary>
    /// Members take integer values from 0 in declaration order, so inserting or reordering a name
    /// shifts later values, e.g. ComingSoon is 6.
    /// </summary>
    public enum ProductCategories
    {
        All,
        Experience,
        FullGame,
        TechDemo,
        PreRelease,
        Applications,
        ComingSoon
    }

    public enum ProductGenres
    {
        All,
        Action,
        Adventure,
        Puzzle,
        Racing,
        Simulation,
        Sports,
        Strategy,
        RPG,
        FPS,
        Casual,
        Exploration
    }

    public enum ProductGroups
    {
        All,
        EditorPicks,
        NewAndNoteworthy,
        Popular,
        Upcoming
    }

    public enum ProductOrders
    {
        Popular,
        AToZ,
        ReleaseDate,
        HighestRated
    }

    public enum ProductPackageFormats
    {
        CustomExe,
        Zip
    }

    public enum ProductPlatforms
    {
        All,
        Windows,
        Mac,
        Linux,
        Android
    }

    public enum ProductReleaseStatuses
    {
        PreRelease,
        Released,
        Closed
    }

    public enum RegionStatuses
    {
        Green,
        Close,
        Maintenance
    }

    public enum ReportStatuses
    {
        Reported,
        Unreported
    }
}
