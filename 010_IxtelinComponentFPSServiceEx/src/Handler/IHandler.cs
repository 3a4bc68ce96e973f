/*
 * Command handler contract: a named Command, a settable IsBusy flag, and ExecuteAsync taking a pid
 * and JSON text.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    interface IHandler
    {
        bool IsBusy { get; set; }
        string Command { get; }
        Task<HandleResult> ExecuteAsync(int pid, string json);
    }
}
