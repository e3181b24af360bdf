/*
 * Gives EF Core access to the employee table. The configuration is injected through the
 * constructor and kept, then read in OnConfiguring, which points the context at Npgsql.
 */
using Caching.EFCore.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace Caching.EFCore.Database;

/// <summary>
/// Reads the staff records from PostgreSQL, through the connection string DefaultConnection.
/// </summary>
public class EmployeeDatabaseContext : DbContext
{
    private readonly IConfiguration _configuration;

    public EmployeeDatabaseContext(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Each read calls Set&lt;Employee&gt;() again, so no DbSet field has to be kept.
    /// </summary>
    public DbSet<Employee> Employees => Set<Employee>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseNpgsql(_configuration.GetConnectionString("DefaultConnection"));
    }
}
