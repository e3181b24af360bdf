/*
 * Configures a minimal web API that serves employee data through two layers of caching: ASP.NET
 * Core output caching for whole responses, and a SQL Server backed distributed cache registered
 * for other services. Each request meets the output cache middleware first, and only on a miss
 * does an endpoint run, reading employees from the EF Core context or through the distributed
 * service.
 */
using Caching.CommonCode.Classes;
using Caching.CommonCode.Interfaces;
using Caching.EFCore.Database;
using Caching.EFCore.Models;
using Microsoft.AspNetCore.OutputCaching;
using Microsoft.EntityFrameworkCore;

internal class Program
{
    private static void Main(string[] args) {
        var builder = WebApplication.CreateBuilder(args);

        // Add services to the container.
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen();
        // Registers the output cache store, but the [OutputCache] attributes below take effect
        // only because UseOutputCache is also added to the pipeline.
        builder.Services.AddOutputCache();
        builder.Services.AddTransient<IDistributedService, DistributedService>();
        builder.Services.AddDbContext<EmployeeDatabaseContext>();

        builder.Services.AddDistributedSqlServerCache(opt => {
            opt.ConnectionString = builder.Configuration.GetConnectionString("DefaultConnection");
            opt.SchemaName = builder.Configuration.GetValue<string>("SqlDistributedCacheTable:Schema");
            opt.TableName = builder.Configuration.GetValue<string>("SqlDistributedCacheTable:TableName");
        });

        var app = builder.Build();

        app.UseOutputCache();

        // Configure the HTTP request pipeline.
        if (app.Environment.IsDevelopment()) {
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        app.UseHttpsRedirection();

        app.MapGet("/", () => "Healthy - Caching.ResponseAPI_2");

        app.MapGet("/Top10Employee", [OutputCache] async (ILogger<Program> logger, EmployeeDatabaseContext dbContext) => {
            logger.LogInformation("Top10Employee called");

            // AsNoTracking suits this read-only query, and with no ordering the database chooses
            // which ten rows are returned.
            var entities = await dbContext.Employees.Take(10).AsNoTracking().ToListAsync();
            return Results.Ok(entities);
        });

        // The output cache key includes the request path, so each employee name gets its own
        // cached response. On a cache hit, neither the log line nor the service call runs.
        app.MapGet("/GetEmployeeByName/{employeeName}", [OutputCache] async (IDistributedService distributedService,
                                                                              ILogger<Program> logger, string employeeName) => {
            logger.LogInformation($"Retrieving data for employee {employeeName}");

            var employee = await distributedService.RetrieveEmployeeByNameAsync(employeeName);

            return Results.Ok(employee);
        }).WithName("GetEmployeeByName")
        .WithOpenApi();

        app.Logger.LogInformation("Starting Caching.ResponseAPI_2 app ...");

        app.Run();
    }
}
