/*
 * Runs a handler's work through one shared wrapper. ExecuteAsync uses the instance's IsBusy flag
 * so that a single handler object does not run two commands at once, and passes the real work to
 * DoExecuteAsync, which each subclass overrides. A call that arrives while a run is in progress
 * returns at once: null by default, or a failed result when BusyReturnNull is false.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    public class BaseHandler : IHandler
    {
        public bool IsBusy { get; set; }

        public virtual string Command { get; protected set; }

        public virtual async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            if (IsBusy)
            {
                if (BusyReturnNull) return null;
                else return new HandleResult(false, null);
            }

            IsBusy = true;
            try
            {
                return await DoExecuteAsync(pid, json);
            }
            finally
            {
                // Cleared in finally, so an exception from DoExecuteAsync does not leave the
                // handler stuck as busy for every later command.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Default work reports failure with no payload, so a subclass that does not override this
        /// always fails.
        /// </summary>
        protected virtual Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                return new HandleResult(false, null);
            });
        }

        public bool BusyReturnNull { get; set; } = true;

    }
}
