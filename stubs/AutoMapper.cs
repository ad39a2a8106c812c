// Stand-in for Volo.Abp.AutoMapper, which no reachable registry serves: it hands on to the real
// AutoMapper, configured from the profiles of the assemblies given to AddMaps.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AutoMapper;
using AutoMapper.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;

namespace Volo.Abp.AutoMapper;

public class AbpAutoMapperOptions
{
    public List<(Assembly Assembly, bool Validate)> Maps { get; } = new List<(Assembly, bool)>();

    public void AddMaps<TModule>(bool validate = false)
    {
        Maps.Add((typeof(TModule).Assembly, validate));
    }
}

public class AbpAutoMapperModule : AbpModule
{
    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // The mapper is built at start, so a map that fails validation stops the application.
        context.ServiceProvider.GetService<IMapper>();
    }
}

public static class AbpAutoMapperServiceCollectionExtensions
{
    public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
    {
        services.TryAddSingleton(provider => CreateMapper(provider.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value));
        return services;
    }

    private static IMapper CreateMapper(AbpAutoMapperOptions options)
    {
        var configuration = new MapperConfiguration(expression => expression.AddMaps(options.Maps.Select(map => map.Assembly)));
        foreach (var (assembly, _) in options.Maps.Where(map => map.Validate))
        {
            foreach (var profile in assembly.GetTypes().Where(typeof(Profile).IsAssignableFrom))
            {
                configuration.Internal().AssertConfigurationIsValid(profile.FullName);
            }
        }
        return configuration.CreateMapper();
    }
}
