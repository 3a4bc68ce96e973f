/*
 * Describes a streaming channel by its name, Dealy value, game name and status.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class StreamingChannel
    {
        public string Name { get; set; }

        public int Dealy { get; set; }

        public string GameName { get; set; }

        public string Status { get; set; }



    }
}
