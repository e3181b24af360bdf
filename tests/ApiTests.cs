/*
 * Drives the API end to end through one WebApplicationFactory shared by every test, which also
 * hands out the database context and the distributed cache directly. Tests seed rows under a fresh
 * GUID name so they never depend on what is already stored, then check the routes, the JSON casing
 * and the "employee-" cache key. Cache-first reads are tested by writing entries straight into the
 * cache and then calling IDistributedService.
 */
using Caching.CommonCode.Interfaces;
using Caching.EFCore.Database;
using Caching.EFCore.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

public class ApiTests
{
    /// <summary>
    /// Static, so the app host starts once and its database and cache persist across tests, which
    /// is why each test works with its own unique name.
    /// </summary>
    private static readonly WebApplicationFactory<Program> Factory = new();

    private static string AddEmployees(int count)
    {
        // Every row added in one call gets the same GUID name, which is returned so the caller can
        // query by it.
        var name = Guid.NewGuid().ToString();
        // The scope bounds the context's lifetime; both are disposed after SaveChanges when the
        // method returns.
        using var scope = Factory.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<EmployeeDatabaseContext>();
        for (var i = 0; i < count; i++) db.Employees.Add(new Employee { EmployeeName = name });
        db.SaveChanges();
        return name;
    }

    /// <summary>
    /// Resolved from the root provider on each access, so tests can read and write entries
    /// directly.
    /// </summary>
    private static IDistributedCache Cache => Factory.Services.GetRequiredService<IDistributedCache>();

    [Fact]
    public async Task HealthAnswers()
    {
        Assert.Equal("Healthy - Caching.ResponseAPI_2", await Factory.CreateClient().GetStringAsync("/"));
    }

    [Fact]
    public async Task Top10ReturnsTenWhenTheTableHoldsMore()
    {
        // Eleven new rows guarantee the table holds more than ten, so getting exactly ten back
        // shows that the route caps its result.
        AddEmployees(11);
        var body = await Factory.CreateClient().GetStringAsync("/Top10Employee");
        Assert.Equal(10, System.Text.Json.JsonDocument.Parse(body).RootElement.GetArrayLength());
    }

    [Fact]
    public async Task EmployeeByNameIsReturnedAndCachedAsJson()
    {
        var name = AddEmployees(1);
        var body = await Factory.CreateClient().GetStringAsync("/GetEmployeeByName/" + name);
        Assert.Contains($"\"employeeName\":\"{name}\"", body);
        // The HTTP body uses camelCase names while the cached value uses PascalCase, so the two
        // strings are checked with different casing.
        Assert.Contains($"\"EmployeeName\":\"{name}\"", await Cache.GetStringAsync("employee-" + name));
    }

    [Fact]
    public async Task UnknownNameIsAnsweredEmptyAndNotCached()
    {
        var name = Guid.NewGuid().ToString();
        var response = await Factory.CreateClient().GetAsync("/GetEmployeeByName/" + name);
        Assert.True(response.IsSuccessStatusCode);
        // An unknown name still gives a success status with an empty body, and nothing is written
        // under its cache key.
        Assert.Equal("", await response.Content.ReadAsStringAsync());
        Assert.Null(await Cache.GetStringAsync("employee-" + name));
    }

    [Fact]
    public async Task OpenApiDocumentListsTheRoutes()
    {
        var body = await Factory.CreateClient().GetStringAsync("/swagger/v1/swagger.json");
        Assert.Contains("\"/Top10Employee\"", body);
        Assert.Contains("\"/GetEmployeeByName/{employeeName}\"", body);
    }

    [Fact]
    public async Task CachedEntryIsServedWithoutTheDatabase()
    {
        var name = Guid.NewGuid().ToString();
        // No database row exists for this fresh name, so getting back id -1 proves the result came
        // from the cache alone.
        await Cache.SetStringAsync("employee-" + name, $"{{\"EmployeeId\":-1,\"EmployeeName\":\"{name}\"}}");
        using var scope = Factory.Services.CreateScope();
        var employee = await scope.ServiceProvider.GetRequiredService<IDistributedService>().RetrieveEmployeeByNameAsync(name);
        Assert.Equal(-1, employee!.EmployeeId);
    }

    [Fact]
    public async Task EmptyCachedStringReadsTheDatabase()
    {
        var name = AddEmployees(1);
        // An empty cached string counts as a miss: the service reads the database and replaces the
        // entry, which then contains the name.
        await Cache.SetStringAsync("employee-" + name, "");
        using var scope = Factory.Services.CreateScope();
        var employee = await scope.ServiceProvider.GetRequiredService<IDistributedService>().RetrieveEmployeeByNameAsync(name);
        Assert.Equal(name, employee!.EmployeeName);
        Assert.Contains(name, await Cache.GetStringAsync("employee-" + name));
    }
}
