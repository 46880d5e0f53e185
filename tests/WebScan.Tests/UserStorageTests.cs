/*
 * A saved user persists in the blob-cache folder across separate UserStorage instances, and Delete
 * removes it. Get throws KeyNotFoundException whenever nothing is stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using WebScan.Models;
using WebScan.Storage;

namespace WebScan.Tests
{
    public class UserStorageTests
    {
        [Fact]
        public async Task SavedUserOutlivesTheStorageAndDeleteRemovesIt()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            await Assert.ThrowsAsync<KeyNotFoundException>(async () => await new UserStorage(new FileBlobCache(folder)).Get());

            // Every step uses a new storage and cache on the same folder, so each value read must
            // have come from disk.
            await new UserStorage(new FileBlobCache(folder)).Save(new User { Name = "Ann Lee" });
            Assert.Equal("Ann Lee", (await new UserStorage(new FileBlobCache(folder)).Get()).Name);

            await new UserStorage(new FileBlobCache(folder)).Delete();
            await Assert.ThrowsAsync<KeyNotFoundException>(async () => await new UserStorage(new FileBlobCache(folder)).Get());
        }
    }
}
