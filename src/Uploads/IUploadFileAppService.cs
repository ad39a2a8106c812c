/*
 * Contract for storing image bytes under a generated id, a given name, or a path and hz, then
 * reading or checking them by id.
 */
using System.Threading.Tasks;

namespace Zalvotia.Abp.Upload.Uploads;
public interface IUploadFileAppService
{
    Task<string> SaveImageAsync(byte[] file);

    Task<byte[]> GetImageAsync(string id);

    Task<string> SaveImageAsync(string fileName, byte[] file);

    Task<string> SaveImageAsync(string path, string hz, byte[] file);

    Task<bool> ExistsAsync(string id);
}
