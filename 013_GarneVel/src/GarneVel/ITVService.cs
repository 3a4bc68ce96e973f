/*
 * Contract for creating a stream from a title, tag and description.
 */
using System.Threading.Tasks;

namespace GarneVel
{
   public interface ITVService
    {

        Task<DataResult<StreamInfo>> CreateStream(string title, string tag, string description);
     
    }
}
