/*
 * Stores and reads image blobs in the "upload-image" container, clearing the current tenant around
 * every blob call so that all tenants share host-scope storage. The save overloads name a blob
 * with a random GUID, a caller-given name, or a name built from a path, an extension and an MD5 of
 * the content. The named overloads skip writing when the blob already exists and return a URL.
 * CheckBlobName guards every caller-supplied name before storage is touched.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Zalvotia.Abp.Upload.Uploads.Containers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Volo.Abp.BlobStoring;
using Volo.Abp.Settings;
using System.Security.Cryptography;

namespace Zalvotia.Abp.Upload.Uploads;

public class UploadFileAppService : UploadAppService, IUploadFileAppService
{
    private readonly ISettingProvider _settingProvider;
    private readonly IBlobContainer _blobContainer;
    private readonly IConfiguration _configuration;
    private ILogger<UploadFileAppService> _logger;
    public UploadFileAppService(
        ISettingProvider settingProvider,
        IBlobContainer<UploadImageContainer> blobContainer,
        IConfiguration configuration,
        ILogger<UploadFileAppService> logger
        )
    {
        _settingProvider = settingProvider;
        _blobContainer = blobContainer;
        _configuration = configuration;
        _logger = logger;
    }

    public virtual async Task<string> SaveImageAsync(byte[] file)
    {
        using( CurrentTenant.Change(null) )
        {
            // A fresh GUID string becomes the blob name and is returned as the id that callers
            // later pass to GetImageAsync or ExistsAsync.
            var id = Guid.NewGuid().ToString();
            await _blobContainer.SaveAsync(id, file);
            return id;
        }
    }
    public virtual async Task<byte[]> GetImageAsync(string id)
    {
        CheckBlobName(id);
        using (CurrentTenant.Change(null))
        {
            // Yields null rather than throwing when no blob has this id.
            return await _blobContainer.GetAllBytesOrNullAsync(id);
        }
    }

    public virtual async Task<string> SaveImageAsync(string fileName,byte[] file)
    {
        CheckBlobName(fileName);
        using(CurrentTenant.Change(null))
        {
            // An existing blob is left untouched, so a second upload under the same name keeps the
            // first content but still returns its URL.
            if(!await _blobContainer.ExistsAsync(fileName))
            {
                await _blobContainer.SaveAsync(fileName,file);
            }
        }
        // The configured FileSystem:BaseUrl wins when non-empty, otherwise the setting is used; no
        // separator is inserted, so any trailing slash has to come from the base.
        var baseUrl = _configuration["FileSystem:BaseUrl"];
        if (!string.IsNullOrEmpty(baseUrl))
        {
            return baseUrl + fileName;
        }
        // If the setting is null, string concatenation treats it as empty and only the file name
        // is returned.
        return  await _settingProvider.GetOrNullAsync("Zalvotia.Abp.Upload.UploadBaseUrl")+ fileName;
    }

    public virtual async Task<string> SaveImageAsync(string path, string hz, byte[] file)
    {
        // Naming by content hash stores identical bytes once: path "img" and hz "png" give
        // "img/<32 uppercase hex chars>.png".
        string key = Convert.ToHexString(MD5.HashData(file));
        string fileName = $"{path}/{key}.{hz}";
        CheckBlobName(fileName);
        using (CurrentTenant.Change(null))
        {
            if (!await _blobContainer.ExistsAsync(fileName))
            {
                await _blobContainer.SaveAsync(fileName, file);
            }
        }
        var baseUrl = _configuration["FileSystem:BaseUrl"];
        if (!string.IsNullOrEmpty(baseUrl))
        {
            return baseUrl + fileName;
        }
        return await _settingProvider.GetOrNullAsync("Zalvotia.Abp.Upload.UploadBaseUrl") + fileName;
    }


    public virtual async Task<bool> ExistsAsync(string id)
    {
        CheckBlobName(id);
        using (CurrentTenant.Change(null))
        {
            return await _blobContainer.ExistsAsync(id);
        }
    }

    private static void CheckBlobName(string name)
    {
        // Null passes unchecked here, leaving its handling to the blob container.
        if (name == null)
        {
            return;
        }
        // Rooted names such as "/etc/x" are rejected so that names stay relative to the container.
        if (Path.IsPathRooted(name))
        {
            throw new ArgumentException("The blob name must be a relative path.", nameof(name));
        }
        // Splitting on both separators catches ".." however it is written: "a/../b" or "a\..\b"
        // throws, while "a/b.png" passes.
        foreach (var segment in name.Split('/', '\\'))
        {
            if (segment == "..")
            {
                throw new ArgumentException("The blob name must not contain parent directory segments.", nameof(name));
            }
        }
    }
}
