/*
 * A marker type whose attribute names the "upload-image" blob container that the file service
 * injects.
 */
using Volo.Abp.BlobStoring;

namespace Zalvotia.Abp.Upload.Uploads.Containers;
[BlobContainerName("upload-image")]
public class UploadImageContainer
{
}
