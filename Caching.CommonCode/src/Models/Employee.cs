/*
 * One employee row: an integer id and a name that starts empty, not null.
 */
namespace Caching.EFCore.Models;

public class Employee
{
    public int EmployeeId { get; set; }
    public string EmployeeName { get; set; } = "";
}
