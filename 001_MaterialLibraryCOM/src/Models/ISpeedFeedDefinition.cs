/*
 * Declares a plain .NET interface with no COM attributes: a SpeedFeedID plus four other long IDs.
 */
namespace MaterialLibraryCOM.Models
{
    public interface ISpeedFeedDefinition
    {
        long SpeedFeedID { get; set; }

        long MaterialID { get; set; }

        long OpID { get; set; }

        long MachineDutyID { get; set; }

        long ToolNameID { get; set; }

    }
}
