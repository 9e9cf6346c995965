/*
 * Holds the saved settings, which are just the trusted shop list.
 */
using System.Collections.Generic;

namespace TorroVel.Models;

public class AppSettings
{
    public List<TrustedShop> TrustedShops { get; set; } = new();
}
