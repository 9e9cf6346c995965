/*
 * One host pattern to exclude, with its reason and an on-switch.
 */
namespace TorroVel.Models;

public class ExcludedPattern
{
    public string Pattern { get; set; } = string.Empty;
    public string Reason { get; set; } = string.Empty;
    public bool IsEnabled { get; set; } = true;
}
