/*
 * Adds a typed payload to the base outcome, starting at the type's default value.
 */
namespace GarneVel
{
    public class DataResult<T> : BaseResult
    {

        public T Data
        {
            get;
            set;
        }

        public DataResult()
           : base()
        {
            Data = default(T);
        }
    }




}
