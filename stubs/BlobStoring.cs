// Stand-in for Volo.Abp.BlobStoring and Volo.Abp.BlobStoring.FileSystem, which no reachable registry
// serves: a container keeps each blob as a file under the base path set for its name, in "host" or
// "tenants/<id>" after the current tenant.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.BlobStoring
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BlobContainerNameAttribute : Attribute
    {
        public BlobContainerNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public interface IBlobContainer
    {
        Task SaveAsync(string name, byte[] bytes);
        Task<byte[]> GetAllBytesOrNullAsync(string name);
        Task<bool> ExistsAsync(string name);
    }

    public interface IBlobContainer<TContainer> : IBlobContainer
        where TContainer : class
    {
    }

    public class AbpBlobStoringOptions
    {
        // The base folder of each container, by container name.
        public Dictionary<string, string> BasePaths { get; } = new Dictionary<string, string>();
    }

    public class BlobContainer<TContainer> : IBlobContainer<TContainer>
        where TContainer : class
    {
        private readonly string _basePath;
        private readonly ICurrentTenant _currentTenant;

        public BlobContainer(IOptions<AbpBlobStoringOptions> options, ICurrentTenant currentTenant)
        {
            _basePath = options.Value.BasePaths[typeof(TContainer).GetCustomAttribute<BlobContainerNameAttribute>().Name];
            _currentTenant = currentTenant;
        }

        /// <summary>
        /// ABP's SaveAsync throws when the blob exists unless overwrite is true; this stub always
        /// overwrites the file.
        /// </summary>
        public async Task SaveAsync(string name, byte[] bytes)
        {
            var filePath = GetFilePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            await File.WriteAllBytesAsync(filePath, bytes);
        }

        public async Task<byte[]> GetAllBytesOrNullAsync(string name)
        {
            var filePath = GetFilePath(name);
            return File.Exists(filePath) ? await File.ReadAllBytesAsync(filePath) : null;
        }

        public Task<bool> ExistsAsync(string name)
        {
            return Task.FromResult(File.Exists(GetFilePath(name)));
        }

        private string GetFilePath(string name)
        {
            var owner = _currentTenant.Id == null ? "host" : "tenants/" + _currentTenant.Id;
            // ABP's file system provider by default adds a folder named after the container
            // between the owner folder and the blob name; this stub does not.
            return Path.Combine(_basePath, owner, name);
        }
    }

    public class AbpBlobStoringModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddTransient(typeof(IBlobContainer<>), typeof(BlobContainer<>));
        }
    }
}

namespace Volo.Abp.BlobStoring.FileSystem
{
    [DependsOn(typeof(AbpBlobStoringModule))]
    public class AbpBlobStoringFileSystemModule : AbpModule
    {
    }
}
