// Stand-in for SQL Server's distributed cache: SQL Server does not run here, so this keeps the options that
// Program.cs sets and hands them on to Microsoft.Extensions.Caching.Postgres, which stores the entries in a
// PostgreSQL table (and creates that table where it is missing).
namespace Microsoft.Extensions.DependencyInjection;

public class SqlServerCacheOptions
{
    public string? ConnectionString { get; set; }
    public string? SchemaName { get; set; }
    public string? TableName { get; set; }
}

public static class SqlServerCachingServicesExtensions
{
    public static IServiceCollection AddDistributedSqlServerCache(this IServiceCollection services, Action<SqlServerCacheOptions> setupAction)
    {
        return services.AddDistributedPostgresCache(opt => {
            var options = new SqlServerCacheOptions();
            setupAction(options);
            opt.ConnectionString = options.ConnectionString;
            opt.SchemaName = options.SchemaName;
            opt.TableName = options.TableName;
            opt.CreateIfNotExists = true;
        });
    }
}
