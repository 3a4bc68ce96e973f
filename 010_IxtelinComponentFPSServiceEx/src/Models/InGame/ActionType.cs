/*
 * Five in-game action kinds, implicitly numbered 0 to 4 in the declared order.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public enum ActionType
    {
        Get,
        Set,
        Reset,
        Record,
        Stream
    }
}
