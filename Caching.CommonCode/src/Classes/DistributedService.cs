/*
 * Looks up an employee by name, cache first: it reads JSON from the distributed cache under a
 * name-based key. On a miss it queries the EF Core context without change tracking, stores the
 * serialized row, then returns it. A cached entry lapses one minute after its last read, and at
 * most three minutes after it was written. Names with no matching row are never cached, so each
 * lookup for them reaches the database.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caching.CommonCode.Interfaces;
using Caching.EFCore.Database;
using Caching.EFCore.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Caching.CommonCode.Classes;

public class DistributedService : IDistributedService
{
    private readonly IDistributedCache _distributedCache;
    private readonly ILogger<DistributedService> _logger;
    private readonly EmployeeDatabaseContext _dbContext;

    public DistributedService(IDistributedCache distributedCache, ILogger<DistributedService> logger, EmployeeDatabaseContext dbContext)
    {
        _logger = logger;
        _distributedCache = distributedCache;
        _dbContext = dbContext;
    }
    public async Task<Employee> RetrieveEmployeeByNameAsync(string employeeName, CancellationToken cancellationToken = default)
    {
        // Each name maps to its own key, e.g. "Ann" becomes "employee-Ann".
        var key = "employee-" + employeeName;
        _logger.LogInformation(key);
        var cacheOptions = new DistributedCacheEntryOptions
        {
            AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(3),
            SlidingExpiration = TimeSpan.FromMinutes(1)
        };
        var cachedJsonEmployee = await _distributedCache.GetStringAsync(key,cancellationToken);
        
        
        Employee? employee;
        // A null or empty cached string counts as a miss.
        if(String.IsNullOrEmpty(cachedJsonEmployee))
        {
            employee = await _dbContext.Employees.AsNoTracking().Where(e => e.EmployeeName == employeeName).FirstOrDefaultAsync(cancellationToken);
            if (employee==null) return employee;
            

            await _distributedCache.SetStringAsync(key, JsonConvert.SerializeObject(employee), cacheOptions,cancellationToken);
        }
        else
        {
            employee = JsonConvert.DeserializeObject<Employee>(cachedJsonEmployee);
        }
        return employee;
    }
}
