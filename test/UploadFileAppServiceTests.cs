/*
 * Integration tests for IUploadFileAppService. xUnit creates a new class instance per test, so
 * each test builds a fresh ABP application from UploadTestModule. Its in-memory configuration
 * points the "upload-image" container at a unique temp folder and sets a files base URL and an
 * upload base URL setting. Dispose deletes that folder. The tests pin down id round-trips, the URL
 * fallback order, MD5-based naming, rejection of rooted or parent-segment names, and that tenants
 * share stored images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.BlobStoring;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Xunit;
using Zalvotia.Abp.Upload.Uploads;

namespace Zalvotia.Abp.Upload.Tests;

/// <summary>
/// The host's part, as in the example; the base path comes from the configuration.
/// </summary>
[DependsOn(typeof(UploadApplicationModule))]
public class UploadTestModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // GetConfiguration returns the root passed to ReplaceConfiguration, so this is the
        // per-test temp folder.
        var basePath = context.Services.GetConfiguration()["BlobPath"];
        Configure<AbpBlobStoringOptions>(options => options.BasePaths["upload-image"] = basePath);
    }
}

public class UploadFileAppServiceTests : IDisposable
{
    /// <summary>
    /// A new GUID folder per instance keeps every test's blobs apart and lets Dispose remove them
    /// all.
    /// </summary>
    private readonly string _blobPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly IConfigurationRoot _configuration;
    private readonly IAbpApplicationWithInternalServiceProvider _application;
    private readonly IUploadFileAppService _uploads;

    public UploadFileAppServiceTests()
    {
        // The in-memory collection is added after the environment variables, so its keys win over
        // environment variables of the same name.
        _configuration = new ConfigurationBuilder().AddEnvironmentVariables().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["BlobPath"] = _blobPath,
            ["FileSystem:BaseUrl"] = "http://files/",
            ["Settings:Zalvotia.Abp.Upload.UploadBaseUrl"] = "http://setting/"
        }).Build();
        // Handing this root to the application lets a test change keys later, as the URL test
        // does, and have the service read the new values.
        _application = AbpApplicationFactory.Create<UploadTestModule>(options => options.Services.ReplaceConfiguration(_configuration));
        _application.Initialize();
        _uploads = _application.ServiceProvider.GetRequiredService<IUploadFileAppService>();
    }

    public void Dispose()
    {
        // The application is disposed before its blob folder is deleted.
        _application.Dispose();
        if (Directory.Exists(_blobPath))
        {
            Directory.Delete(_blobPath, true);
        }
    }

    [Fact]
    public async Task SaveById_ThenGetAndExists()
    {
        var id = await _uploads.SaveImageAsync(new byte[] { 1, 2 });
        Assert.Equal(new byte[] { 1, 2 }, await _uploads.GetImageAsync(id));
        Assert.True(await _uploads.ExistsAsync(id));
        // Unknown ids must give null and false, not an exception.
        Assert.Null(await _uploads.GetImageAsync("unknown"));
        Assert.False(await _uploads.ExistsAsync("unknown"));
    }

    [Fact]
    public async Task SaveAs_KeepsTheFirstContent_AndTheUrlFallsBackToTheSettingThenTheName()
    {
        Assert.Equal("http://files/a/b.png", await _uploads.SaveImageAsync("a/b.png", new byte[] { 1 }));
        _configuration["FileSystem:BaseUrl"] = "";
        // Once FileSystem:BaseUrl is empty, the upload base URL setting is expected to be used
        // instead.
        Assert.Equal("http://setting/a/b.png", await _uploads.SaveImageAsync("a/b.png", new byte[] { 2 }));
        _configuration["Settings:Zalvotia.Abp.Upload.UploadBaseUrl"] = null;
        // With both the base URL and the setting gone, only the bare name comes back.
        Assert.Equal("a/b.png", await _uploads.SaveImageAsync("a/b.png", new byte[] { 3 }));
        // All three saves reported success, yet the stored bytes are still those of the first, so
        // saving under an existing name must keep the old content.
        Assert.Equal(new byte[] { 1 }, await _uploads.GetImageAsync("a/b.png"));
    }

    [Fact]
    public async Task SaveHash_NamesTheBlobByTheMd5OfItsBytes()
    {
        // The expected name is the path, the upper-case hex MD5 of the bytes of "abc", and hz as
        // the extension.
        var name = "img/900150983CD24FB0D6963F7D28E17F72.png";
        Assert.Equal("http://files/" + name, await _uploads.SaveImageAsync("img", "png", "abc"u8.ToArray()));
        // The same bytes map to the same name, so a second save returns the identical URL.
        Assert.Equal("http://files/" + name, await _uploads.SaveImageAsync("img", "png", "abc"u8.ToArray()));
        Assert.Equal("abc"u8.ToArray(), await _uploads.GetImageAsync(name));
    }

    [Fact]
    public async Task RootedNamesAndParentSegments_Throw()
    {
        // Every method must reject a rooted name, and ".." as a segment with either separator or
        // as the whole path, by throwing ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => _uploads.GetImageAsync("/etc/passwd"));
        await Assert.ThrowsAsync<ArgumentException>(() => _uploads.ExistsAsync("a/../b"));
        await Assert.ThrowsAsync<ArgumentException>(() => _uploads.SaveImageAsync(@"a\..\b", new byte[] { 1 }));
        await Assert.ThrowsAsync<ArgumentException>(() => _uploads.SaveImageAsync("..", "png", new byte[] { 1 }));
    }

    [Fact]
    public async Task AllTenantsShareOneStore()
    {
        // Change sets an ambient tenant id and returns a disposable that restores the previous one
        // when the using block ends.
        var currentTenant = _application.ServiceProvider.GetRequiredService<ICurrentTenant>();
        string id;
        using (currentTenant.Change(Guid.NewGuid()))
        {
            id = await _uploads.SaveImageAsync(new byte[] { 7 });
        }
        using (currentTenant.Change(Guid.NewGuid()))
        {
            // The two tenant ids differ, so this read succeeds only if where the image is stored
            // does not depend on the tenant current at save time.
            Assert.Equal(new byte[] { 7 }, await _uploads.GetImageAsync(id));
        }
    }
}
