/*
 * Tests that the cache registry keeps image entries as files under its root folder, where a second
 * registry over the same root can read them, while API request entries go to the process-wide
 * MemoryCache.Default.
 */
using System;
using System.IO;
using System.Runtime.Caching;
using Solrelio.Services.Cache;
using Xunit;

namespace Solrelio.Tests
{
    public class SolrelioCacheRegistryTests
    {
        [Fact]
        public void ImagesGoToDiskUnderTheRootAndApiRequestsToTheDefaultMemoryCache()
        {
            var root = Path.Combine(Path.GetTempPath(), "solrelio-registry-" + Guid.NewGuid().ToString("N"));
            var registry = new SolrelioCacheRegistry(root);
            var imageKey = "https://example.test/" + Guid.NewGuid() + ".png";
            var requestKey = "https://example.test/api/v2/fonts?" + Guid.NewGuid();

            registry[SolrelioCacheRegistry.IMAGES_CACHE].Set(imageKey, new byte[] { 1, 2, 3 });
            registry[SolrelioCacheRegistry.API_REQUEST_CACHE].Set(requestKey, "response");

            Assert.NotEmpty(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
            // A fresh registry on the same root returning the bytes shows they were read back from
            // disk, not held by the first instance.
            Assert.Equal(new byte[] { 1, 2, 3 }, new SolrelioCacheRegistry(root)[SolrelioCacheRegistry.IMAGES_CACHE].Get<byte[]>(imageKey));
            Assert.Null(MemoryCache.Default.Get(imageKey));
            Assert.Equal("response", MemoryCache.Default.Get(requestKey));
        }
    }
}
