/*
 * Flags enum with one member, Component, at bit value 1.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum DocumentAccessFlags
    {
        Component = 1
    }
}
