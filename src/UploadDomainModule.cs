/*
 * An ABP module that registers no services and overrides nothing.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Abp.Upload;
public class UploadDomainModule : AbpModule
{
}
