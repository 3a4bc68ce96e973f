/*
 * Holds the name color and the message text color as plain strings.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class ChatColor
    {
        public string NameColor { get; set; }

        public string TextColor { get; set; }
    }
}
