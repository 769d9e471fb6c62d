/*
 * Contract that reads a Xamarin.Forms Image asynchronously and returns its bytes.
 */
using System.Threading.Tasks;


using Xamarin.Forms;


namespace AlsaNex.Common.Abstraction
{
    public interface IImageHandler
    {
        Task<byte[]> GetImageStream(Image image);
        
    }
}
