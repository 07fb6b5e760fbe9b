/*
 * Single-flag enum: Component is bit 1, and no flags set is 0.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum MessageAccessFlags
    {
        Component = 1
    }
}
