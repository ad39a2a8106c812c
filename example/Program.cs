/*
 * Console host for the upload module. It builds an ABP application from ExampleModule, which adds
 * the upload application module and sets the "upload-image" base path. It then runs the verb named
 * by the first argument against IUploadFileAppService or ImageHelper and prints or writes the
 * result. The exit code is 0 on success, 1 when get finds no image and 2 for an unknown or missing
 * verb.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.BlobStoring;
using Volo.Abp.Modularity;
using Zalvotia.Abp.Upload.Uploads;

namespace Zalvotia.Abp.Upload.Example;

[DependsOn(typeof(UploadApplicationModule))]
public class ExampleModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // The folder is relative to the current directory, so blobs land in a different place
        // depending on where the program is started.
        Configure<AbpBlobStoringOptions>(options =>
            options.BasePaths["upload-image"] = Path.Combine(Directory.GetCurrentDirectory(), "blobs"));
    }
}

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        using var application = await AbpApplicationFactory.CreateAsync<ExampleModule>();
        await application.InitializeAsync();
        var uploads = application.ServiceProvider.GetRequiredService<IUploadFileAppService>();
        // With no arguments the switch sees an empty string and falls through to the usage
        // message.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "save":
                Console.WriteLine(await uploads.SaveImageAsync(File.ReadAllBytes(args[1])));
                break;
            case "get":
                var bytes = await uploads.GetImageAsync(args[1]);
                // An unknown id gives null rather than an exception, as the service tests also
                // expect.
                if (bytes == null)
                {
                    Console.WriteLine($"There is no image named {args[1]}.");
                    return 1;
                }
                File.WriteAllBytes(args[2], bytes);
                break;
            case "save-as":
                Console.WriteLine(await uploads.SaveImageAsync(args[1], File.ReadAllBytes(args[2])));
                break;
            case "save-hash":
                Console.WriteLine(await uploads.SaveImageAsync(args[1], args[2], File.ReadAllBytes(args[3])));
                break;
            case "exists":
                Console.WriteLine(await uploads.ExistsAsync(args[1]));
                break;
            case "thumb":
                // Arguments are source file, width, height, mode and output file, for example
                // thumb in.png 100 100 W out.png.
                File.WriteAllBytes(args[5], ImageHelper.MakeThumbnail(File.ReadAllBytes(args[1]), int.Parse(args[2]), int.Parse(args[3]), args[4]));
                break;
            default:
                Console.WriteLine("Verbs: save, get, save-as, save-hash, exists, thumb (see README.md)");
                // This early return, like the one for a missing image, skips ShutdownAsync; only
                // the using declaration disposes the application.
                return 2;
        }
        await application.ShutdownAsync();
        return 0;
    }
}
