/*
 * Wires the upload application layer into ABP. It depends on blob storing with the file system
 * provider, which backs the image container. It also registers an AutoMapper object mapper for
 * this module's context.
 */
using Volo.Abp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Zalvotia.Abp.Upload.Uploads;
using Zalvotia.Abp.Upload.Uploads.Containers;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.BlobStoring;
using Volo.Abp.BlobStoring.FileSystem;

namespace Zalvotia.Abp.Upload;
[DependsOn(typeof(UploadDomainModule),
    typeof(UploadApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule))]
[DependsOn(typeof(AbpBlobStoringModule))]
[DependsOn(typeof(AbpBlobStoringFileSystemModule))]
public class UploadApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<UploadApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // Adds every profile in this assembly and, with validation on, has ABP's AutoMapper
            // integration check their mapping configuration.
            options.AddMaps<UploadApplicationModule>(validate: true);
        });
    }
}
