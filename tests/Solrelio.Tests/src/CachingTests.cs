/*
 * Registers caches by name in a CacheRegistry, fills them with entries that each carry an absolute
 * expiry time, and reads them back once some of those times have passed. The file-backed test
 * opens a second provider on the same folder to show that entries outlive the provider that wrote
 * them and stay scoped to their cache name. The last test checks that the registry refuses a name
 * registered twice or never registered.
 */
using System;
using System.IO;
using System.Threading;
using Belvodex.Caching;
using Belvodex.Caching.Providers;
using Xunit;

namespace Solrelio.Tests
{
    public class CachingTests
    {
        [Fact]
        public void MemoryCacheThroughRegistrySetsGetsAndExpires()
        {
            var registry = new CacheRegistry();
            registry.RegisterCache("api-requests", new MemoryCacheProvider("tests").GetCache());
            var cache = registry["api-requests"];

            cache.Set("page-1", "value", DateTimeOffset.Now.AddMinutes(5));
            cache.Set("page-2", "short", DateTimeOffset.Now.AddMilliseconds(200));
            // The 1.5 s sleep is well past page-2's 200 ms expiry and far short of page-1's five
            // minutes, so only page-2 has lapsed when read.
            Thread.Sleep(1500);

            Assert.Equal("value", cache.Get<string>("page-1"));
            Assert.Null(cache.Get<string>("page-2"));
        }

        [Fact]
        public void FileCacheKeepsEntriesForANewProviderOnTheSameFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "solrelio-cache-" + Guid.NewGuid().ToString("N"));
            var registry = new CacheRegistry();
            registry.RegisterCache(new FileCacheProvider(root).GetCache("images"));
            registry["images"].Add("https://example.test/a.png", new byte[] { 1, 2, 3 }, DateTimeOffset.Now.AddDays(1));
            // This expiry is a day in the past, so the entry must read as absent from the start.
            registry["images"].Add("https://example.test/old.png", new byte[] { 9 }, DateTimeOffset.Now.AddDays(-1));

            var reopened = new FileCacheProvider(root).GetCache("images");

            Assert.Equal(new byte[] { 1, 2, 3 }, reopened.Get<byte[]>("https://example.test/a.png"));
            Assert.Null(reopened.Get<byte[]>("https://example.test/old.png"));
            // The same folder opened under another cache name does not see the "images" entries.
            Assert.Null(new FileCacheProvider(root).GetCache("other").Get<byte[]>("https://example.test/a.png"));
        }

        [Fact]
        public void RegistryRefusesDuplicateAndUnknownNames()
        {
            var registry = new CacheRegistry();
            registry.RegisterCache("a", new MemoryCacheProvider("dup").GetCache());

            Assert.Throws<CacheServiceException>(() => registry.RegisterCache("a", new MemoryCacheProvider("dup2").GetCache()));
            Assert.Throws<CacheServiceException>(() => registry["missing"]);
        }
    }
}
