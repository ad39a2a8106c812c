/*
 * An empty AutoMapper profile that the module's AddMaps call registers.
 */
using AutoMapper;

namespace Zalvotia.Abp.Upload;
public class UploadApplicationAutoMapperProfile : Profile
{
    public UploadApplicationAutoMapperProfile()
    {
    }
}
