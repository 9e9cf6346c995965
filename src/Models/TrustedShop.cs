using System;

namespace TorroVel.Models;

public class TrustedShop
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    // "{query}" is replaced by the escaped keyword. Empty when the shop has no search address.
    public string SearchUrlTemplate { get; set; } = string.Empty;
    public bool IsEnabled { get; set; } = true;
    // True for shops the user added; a reset to the defaults keeps them.
    public bool IsCustom { get; set; }
}
