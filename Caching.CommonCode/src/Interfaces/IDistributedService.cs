/*
 * Declares the async name-based employee lookup, which returns null when no employee matches.
 */
using System.Threading;
using System.Threading.Tasks;
using Caching.EFCore.Models;

namespace Caching.CommonCode.Interfaces;

public interface IDistributedService
{
    Task<Employee?> RetrieveEmployeeByNameAsync(string employeeName, CancellationToken cancellationToken = default);
}
