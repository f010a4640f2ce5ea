using System;
using System.IO;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.StorageServices.Configuration;
using Xunit;
using Fonts = Dalrivex.DesignAtoms.StorageServices.AssetStorage.Dto.Fonts;

namespace Dalrivex.DesignAtoms.StorageServices.Tests
{
    public class RetryTests
    {
        [Fact]
        public async Task ServerErrorsAreRetriedUpToTheCountButClientErrorsAreNot()
        {
            var flaky = new FailingFonts(503, failures: 2);
            var service = new AssetStorageService(null, new Configuration(), flaky, null, null, null, null, 1);
            Assert.Equal("f1", (await service.GetFontById("f1")).Id);
            Assert.Equal(3, flaky.Calls);

            var missing = new FailingFonts(404, failures: 5);
            service = new AssetStorageService(null, new Configuration(), missing, null, null, null, null, 1);
            await Assert.ThrowsAsync<StatusException>(() => service.GetFontById("f1"));
            Assert.Equal(1, missing.Calls);
        }

        private sealed class Configuration : IConfiguration
        {
            public int RetryCount => 3;
            public string AssetStorageEndpoint => null;
            public string AssetStorageApiKey => null;
            public string AssetProcessorEndpoint => null;
            public string AssetProcessorApiKey => null;
        }

        private sealed class StatusException : Exception
        {
            public StatusException(int status) => Status = status;

            public int Status { get; }
        }

        /// <summary>
        /// A font client whose first calls fail with the given status.
        /// </summary>
        private sealed class FailingFonts : IPublicFontsApiClient
        {
            private readonly int _status;
            private readonly int _failures;

            public FailingFonts(int status, int failures)
            {
                _status = status;
                _failures = failures;
            }

            public int Calls { get; private set; }

            public int? GetExceptionStatusCode(Exception e) => (e as StatusException)?.Status;

            public Task<Fonts.FontDto> GetAsync(int tenantId, string id)
            {
                if (++Calls <= _failures)
                    throw new StatusException(_status);
                return Task.FromResult(new Fonts.FontDto { Id = id });
            }

            public Task<Stream> GetFileAsync(int tenantId, string id) => throw new NotSupportedException();

            public Task<Fonts.PagedOfFontDto> GetAllAsync(int tenantId, string path, bool includeSubfolders, int? take = null, int? skip = null, string search = null) => throw new NotSupportedException();
        }
    }
}
