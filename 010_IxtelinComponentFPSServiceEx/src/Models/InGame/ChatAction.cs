/*
 * Three chat action kinds, numbered 0 to 2 in the declared order.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public enum ChatAction
    {
        Join,
        Part,
        Message
    }
}
