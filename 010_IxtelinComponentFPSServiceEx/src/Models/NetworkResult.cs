/*
 * Pairs a result with a network-error flag that defaults to false. Because this is a struct,
 * default(NetworkResult<T>) reports no error and a default Result.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public struct NetworkResult<T>
    {
        public NetworkResult(T result, bool isNetworkError = false)
        {
            Result = result;
            IsNetworkErr = isNetworkError;
        }
        public T Result { get; set; }

        public bool IsNetworkErr { get; set; }
    }
}
