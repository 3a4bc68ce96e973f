/*
 * In-game error kinds, whose only member has the value 0.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public enum ErrorMessageType
    {
        DriveNotExist
    }
}
