using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solrelio.Rentals
{
    public static class HttpContentExtensions
    {
        /// <summary>
        /// Copies the content to a file; without overwrite an existing file makes it throw
        /// IOException.
        /// </summary>
        public static async Task WriteToFileAsync(this HttpContent content, string fileName, bool overwrite)
        {
            using (var fileStream = new FileStream(fileName, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
            {
                await content.CopyToAsync(fileStream).ConfigureAwait(false);
            }
        }
    }
}
