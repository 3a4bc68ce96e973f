namespace Ixtelin.Component.FPSServiceEx.Models
{
    /// <summary>What a command handler gives back: whether it worked and the result sent to the overlay.</summary>
    public class HandleResult
    {
        public HandleResult(bool isOk, object result = null)
        {
            IsOk = isOk;
            Result = result;
        }

        public bool IsOk { get; set; }

        public object Result { get; set; }
    }
}
