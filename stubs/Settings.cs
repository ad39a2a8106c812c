// Stand-in for Volo.Abp.Settings, which no reachable registry serves: a setting is the value of the
// configuration key "Settings:<name>".
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings;

public interface ISettingProvider
{
    Task<string> GetOrNullAsync(string name);
}

public class SettingProvider : ISettingProvider, ITransientDependency
{
    private readonly IConfiguration _configuration;

    public SettingProvider(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public Task<string> GetOrNullAsync(string name)
    {
        return Task.FromResult(_configuration["Settings:" + name]);
    }
}
