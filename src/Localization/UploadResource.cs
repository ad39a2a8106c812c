/*
 * Declares an empty class with no members or behavior of its own.
 */
namespace Zalvotia.Abp.Upload.Localization;
public class UploadResource
{
}
