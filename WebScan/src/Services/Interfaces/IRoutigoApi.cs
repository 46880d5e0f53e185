/*
 * Refit interface that uploads a photo as multipart form data to an endpoint keyed by barcode. The
 * response body comes back as a string.
 */
using System;
using System.Net.Http;
using System.Threading;
using Refit;

namespace WebScan.Services.Interfaces
{
    /// <summary>
    /// Keeps every member of the interface from being stripped by the linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IRoutigoApi
    {
        [Multipart]
        [Post("/phone/foto/{barcode}")]
        IObservable<string> SendPhoto([AliasAs("barcode")] string barcode,
                                      [AliasAs("file")] ByteArrayPart file,
                                      CancellationToken cancellationToken = default);
    }
}
