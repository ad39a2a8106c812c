// Stand-in for Volo.Abp.Ddd.Application, which no reachable registry serves: only the members this module calls.
using System;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule
    {
    }
}

namespace Volo.Abp.Application.Services
{
    public abstract class ApplicationService : ITransientDependency
    {
        public Type LocalizationResource { get; set; }

        public Type ObjectMapperContext { get; set; }

        // There is no property injection without Autofac; the current tenant is ambient, so every
        // instance sees the one that the registered ICurrentTenant sets.
        protected ICurrentTenant CurrentTenant { get; } = new CurrentTenant();
    }
}
