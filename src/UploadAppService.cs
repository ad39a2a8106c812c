/*
 * Base for this module's application services; it points localization at the upload resource and
 * object mapping at this module's mappings.
 */
using Zalvotia.Abp.Upload.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Abp.Upload;
public abstract class UploadAppService : ApplicationService
{
    protected UploadAppService()
    {
        LocalizationResource = typeof(UploadResource);
        ObjectMapperContext = typeof(UploadApplicationModule);
    }
}
