// Stand-in for Volo.Abp.MultiTenancy, which no reachable registry serves: the current tenant id,
// following the async flow.
using System;
using System.Threading;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

public interface ICurrentTenant
{
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private static readonly AsyncLocal<Guid?> _currentId = new AsyncLocal<Guid?>();

    public Guid? Id => _currentId.Value;

    public IDisposable Change(Guid? id)
    {
        var previousId = _currentId.Value;
        _currentId.Value = id;
        return new DisposeAction(() => _currentId.Value = previousId);
    }
}
